/*
 * Exercises City as the program stores and orders it: a user city written out with GetXml and read
 * back through the XElement constructor, and list sorting driven by the static
 * City.gstrCitySortKey. NewCity fills only the fields both tests need, and it marks each city OK
 * with a fresh CityID.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BraveRel.SpaceTime;
using Xunit;

namespace BraveRel.Tests
{
    public class CitiesTests
    {
        static City NewCity(string name, string st, string cc, double lat)
        {
            City city = new City();
            city.CityID = Guid.NewGuid();
            city.CityName = name;
            city.StateCode = st;
            city.CountryCode = cc;
            city.Latitude = lat;
            city.Status = "OK";
            return city;
        }

        [Fact]
        public void UserCityIsReadBackFromItsSavedXml()
        {
            // As the add-city dialogs make it, and as SpaceTimeData saves and reloads it.
            City city = NewCity("Nome & Co", "AK", "US", 64.5011);
            // The ampersand in the name has to survive XML escaping for CityKey to come back
            // unchanged.
            city.Longitude = -165.4064;
            city.TimeZoneObject = new BraveRel.SpaceTime.TimeZone(XElement.Parse(
                "<timezone ZoneName=\"America/Nome\" GMTOffset=\"-540\" ZoneFormat=\"AKST\"><zonelocation CountryCode=\"US\" Latitude=\"+643004\" Longitude=\"-1652423\" /></timezone>"));
            city.UserCity = true;

            City back = new City(city.GetXml());
            Assert.Equal("OK", back.Status);
            Assert.Equal("Nome & Co, AK US", back.CityKey);
            Assert.Equal(city.CityID, back.CityID);
            Assert.Equal(-165.4064, back.Longitude, 6);
            Assert.True(back.UserCity);
            Assert.Equal("America/Nome", back.TimezoneName);
        }

        [Fact]
        public void CitiesSortByTheKeyTheCityListPassesAndInReverse()
        {
            List<City> lst = new List<City> { NewCity("Oslo", "", "NO", 59.9), NewCity("Cairo", "", "EG", 30.0), NewCity("Sydney", "NSW", "AU", -33.9) };
            // The sort key is a static field shared by every City comparison, so it is set right
            // before each Sort; ascending latitude puts Sydney (-33.9) first and Oslo (59.9) last.
            City.gstrCitySortKey = "Latitude";
            lst.Sort();
            Assert.Equal("Sydney, NSW AU", lst[0].CityKey);
            Assert.Equal("Oslo, NO", lst[2].CityKey);

            // Descending by country code gives NO, EG, AU.
            City.gstrCitySortKey = "CountryCode";
            lst.Sort(new CityReverseSort());
            Assert.Equal("Oslo, NO", lst[0].CityKey);
            Assert.Equal("Sydney, NSW AU", lst[2].CityKey);
        }
    }
}
