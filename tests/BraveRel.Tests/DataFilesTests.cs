using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BraveRel.SpaceTime;
using Xunit;

namespace BraveRel.Tests
{
    // The shipped data files (src/Data) are copied next to the program, and so next to the tests.
    public class DataFilesTests
    {
        static string DataFile(string strName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strName);
        }

        static BraveRel.SpaceTime.TimeZone Zone(string strZoneName)
        {
            XElement root = XElement.Load(DataFile("TimeZoneData.xml"));
            return new BraveRel.SpaceTime.TimeZone(root.Descendants("timezone").First(z => z.Attribute("ZoneName").Value == strZoneName));
        }

        [Fact]
        public void EveryShippedZoneHasACurrentRule()
        {
            XElement root = XElement.Load(DataFile("TimeZoneData.xml"));
            Assert.NotNull(root.Element("Backward"));
            foreach (XElement node in root.Descendants("timezone"))
            {
                BraveRel.SpaceTime.TimeZone tz = new BraveRel.SpaceTime.TimeZone(node);
                Assert.Equal("OK", tz.Status);
                Assert.True(tz.HasCurrentRule, tz.ZoneName);
            }
        }

        [Fact]
        public void ZoneOffsetOnASummerAndAWinterDate()
        {
            int nYear = DateTime.Now.Year;
            BraveRel.SpaceTime.TimeZone tzNY = Zone("America/New_York");
            Assert.Equal(-240, tzNY.GetGMTOffset(new DateTime(nYear, 7, 1)));
            Assert.Equal(-300, tzNY.GetGMTOffset(new DateTime(nYear, 1, 15)));
            Assert.Equal("EDT", tzNY.DSTAbbreviation);

            BraveRel.SpaceTime.TimeZone tzSydney = Zone("Australia/Sydney");
            Assert.Equal(600, tzSydney.GetGMTOffset(new DateTime(nYear, 7, 1)));
            Assert.Equal(660, tzSydney.GetGMTOffset(new DateTime(nYear, 1, 15)));
        }

        [Fact]
        public void DefaultClockCitiesAreFoundByKeyInTheirZones()
        {
            CityList lst = new CityList(DataFile("CityData.xml"));
            Assert.Equal("OK", lst.Status);
            XElement root = XElement.Load(DataFile("TimeZoneData.xml"));
            // The keys SpaceTimeData builds the default clocks from; a missing one crashes the first run.
            string[] astrKeys = { "Seattle, WA US", "Denver, CO US", "Chicago, IL US", "New York, NY US", "Toronto, ON CA",
                "São Paulo, BR", "Buenos Aires, AR", "Santiago, CL", "Mexico City, MX", "London, UK", "UTC, EARTH",
                "Berlin, DE", "Brussels, BE", "Paris, FR", "Zurich, CH", "Moscow, RU", "Johannesburg, ZA", "Cairo, EG",
                "Tel Aviv, IL", "Shanghai, CN", "Hong Kong, CN", "Tokyo, JP", "Seoul, KR", "Taipei, TW", "Jakarta, ID",
                "Karachi, PK", "Kuala Lumpur, MY", "Makati, PH", "Mumbai, IN", "Singapore, SG", "Sydney, NSW AU" };
            foreach (string strKey in astrKeys)
            {
                City city = lst.GetCity(strKey);
                Assert.True(city != null, strKey);
                Assert.Contains(root.Descendants("timezone"), z => z.Attribute("ZoneName").Value == city.TimezoneName);
            }
            Assert.Equal(-33.8688, lst.GetCity("Sydney, NSW AU").Latitude, 4);
        }

        [Fact]
        public void CountriesAndStatesHaveTheirCapitals()
        {
            CityList lstCities = new CityList(DataFile("CityData.xml"));
            CountryList lstCountries = new CountryList(DataFile("CountryData.xml"));
            StateList lstStates = new StateList(DataFile("StateData.xml"));
            Assert.Equal("OK", lstCountries.Status);
            Assert.Equal("OK", lstStates.Status);

            foreach (Country country in lstCountries.Values)
                Assert.Contains(lstCities.Values, c => c.CityName == country.Capital && c.CountryCode == country.CountryCode);
            Assert.True(lstCountries.GetCountry("AU").HasStates);
            Assert.False(lstCountries.GetCountry("UK").HasStates);

            foreach (State state in lstStates.Values)
                Assert.NotNull(lstCities.GetCity(state.Capital + ", " + state.StateCode + " " + state.CountryCode));
            Assert.Equal("Olympia", lstStates.GetState("US", "WA").Capital);
            Assert.Null(lstStates.GetState("CA", "NSW"));
        }

        [Fact]
        public void WeatherLocationIsFoundForACityAndForEarth()
        {
            WeatherLocationList lst = new WeatherLocationList(DataFile("WeatherLocations.xml"));
            Assert.Equal("OK", lst.Status);

            WeatherLocation wl = lst.GetWeatherLocation("AU", "Sydney", "");
            Assert.Equal("Ocn|AU|NSW|Sydney", wl.APILocationCode);
            Assert.Same(wl, lst.GetWeatherLocation(wl.APILocationCode));
            Assert.Equal("UK", lst.GetWeatherLocation("UK", "Greenwich", "").CountryCode);

            // Paris is listed for FR only, which sorts after CH: no city of another country.
            Assert.Null(lst.GetWeatherLocation("CH", "Paris", ""));
            Assert.Null(lst.GetWeatherLocation("Eur|CH|ZH|Paris"));
        }
    }
}
