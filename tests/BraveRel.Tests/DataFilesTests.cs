/*
 * Loads the shipped XML data files and checks them against each other and against the machine's
 * time zone database. Every zone must parse and have a current rule, and its January and July
 * offsets must match the system's. Backward links must lead to shipped zones, and the default
 * clock cities, capitals, states and weather locations must be present. DataFile resolves names
 * against the test assembly's base directory, and Zone reloads TimeZoneData.xml on every call.
 * Offsets are in minutes for the current year, so the results follow the rules in force when the
 * tests run.
 */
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
            // First throws if no timezone element has that ZoneName, so an unknown name fails the
            // calling test rather than giving null.
            return new BraveRel.SpaceTime.TimeZone(root.Descendants("timezone").First(z => z.Attribute("ZoneName").Value == strZoneName));
        }

        [Fact]
        public void EveryShippedZoneHasACurrentRule()
        {
            XElement root = XElement.Load(DataFile("TimeZoneData.xml"));
            Assert.NotNull(root.Element("Backward"));
            int nYear = DateTime.Now.Year;
            foreach (XElement node in root.Descendants("timezone"))
            {
                BraveRel.SpaceTime.TimeZone tz = new BraveRel.SpaceTime.TimeZone(node);
                Assert.Equal("OK", tz.Status);
                Assert.True(tz.HasCurrentRule, tz.ZoneName);
                // The offsets the machine's tz database (Mono reads /usr/share/zoneinfo) gives mid-January and mid-July.
                TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(tz.ZoneName);
                // The system offset is a TimeSpan, so it is turned into minutes before the
                // comparison with GetGMTOffset, which gets the same day without a time. A zone the
                // machine lacks makes FindSystemTimeZoneById throw, which fails the test as well.
                foreach (int nMonth in new[] { 1, 7 })
                    Assert.True(tzi.GetUtcOffset(new DateTime(nYear, nMonth, 15, 12, 0, 0, DateTimeKind.Utc)).TotalMinutes == tz.GetGMTOffset(new DateTime(nYear, nMonth, 15)), tz.ZoneName + " " + nMonth);
            }
            // GetTimeZone follows a retired name to a shipped zone; LoadBackwardLinks adds each name once.
            string[] astrZones = root.Descendants("timezone").Select(z => z.Attribute("ZoneName").Value).ToArray();
            // Each Link maps an Old zone name to a New one.
            XElement[] aLinks = root.Element("Backward").Elements("Link").ToArray();
            Assert.All(aLinks, l => Assert.Contains(l.Attribute("New").Value, astrZones));
            // Counting distinct Old names against all links catches a retired name that is listed
            // twice.
            Assert.Equal(aLinks.Length, aLinks.Select(l => l.Attribute("Old").Value).Distinct().Count());
        }

        [Fact]
        public void ZoneOffsetOnASummerAndAWinterDate()
        {
            int nYear = DateTime.Now.Year;
            BraveRel.SpaceTime.TimeZone tzNY = Zone("America/New_York");
            // New York is UTC-4 in July and UTC-5 in January, which gives -240 and -300 minutes.
            Assert.Equal(-240, tzNY.GetGMTOffset(new DateTime(nYear, 7, 1)));
            Assert.Equal(-300, tzNY.GetGMTOffset(new DateTime(nYear, 1, 15)));
            Assert.Equal("EDT", tzNY.DSTAbbreviation);

            // Zone, then its offsets on 15 January and 15 July (minutes) as the tz database (2025b) gives them.
            object[][] aZones = { new object[] { "Australia/Sydney", 660, 600 }, new object[] { "Europe/Oslo", 60, 120 },
                new object[] { "America/Sao_Paulo", -180, -180 }, new object[] { "Australia/Adelaide", 630, 570 },
                new object[] { "Asia/Kathmandu", 345, 345 }, new object[] { "Pacific/Chatham", 825, 765 },
                new object[] { "America/St_Johns", -210, -150 } };
            // Southern zones have the larger offset in January; Adelaide, Kathmandu, Chatham and
            // St Johns have offsets that are not whole hours, such as 825 minutes, which is 13 h
            // 45 m.
            foreach (object[] aZone in aZones)
            {
                BraveRel.SpaceTime.TimeZone tz = Zone((string)aZone[0]);
                // The expected values are boxed ints compared as objects, so the result must match
                // in type as well as in value.
                Assert.Equal(aZone[1], tz.GetGMTOffset(new DateTime(nYear, 1, 15)));
                Assert.Equal(aZone[2], tz.GetGMTOffset(new DateTime(nYear, 7, 15)));
            }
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
                // A missing key gives null and is reported with the key as its message; each
                // city's zone must also be a shipped zone name.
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

            // A capital is a shipped city or empty: SpaceTimeManager then names the capital's city after the country.
            foreach (Country country in lstCountries.Values)
                Assert.True(country.Capital.Length == 0 || lstCities.Values.Any(c => c.CityName == country.Capital && c.CountryCode == country.CountryCode), country.CountryCode);
            Assert.True(lstCountries.GetCountry("AU").HasStates);
            Assert.False(lstCountries.GetCountry("UK").HasStates);
            Assert.Equal("Norway", lstCountries.GetCountry("NO").CountryName);

            // TimeZoneList(country) and TimeZoneList(state), which go through SpaceTimeManager (no load under Mono),
            // take the zones whose location has the country's code, and the state's own zone by name.
            XElement[] aZones = XElement.Load(DataFile("TimeZoneData.xml")).Descendants("timezone").ToArray();
            // Exactly one shipped zone has its location in NO, so the country's zone list is the
            // Oslo zone alone.
            Assert.Equal(new[] { "Europe/Oslo" }, aZones.Where(z => z.Element("zonelocation").Attribute("CountryCode").Value == "NO").Select(z => z.Attribute("ZoneName").Value));
            foreach (State state in lstStates.Values)
                Assert.Contains(aZones, z => z.Attribute("ZoneName").Value == state.TimezoneName);
            State oregon = lstStates.GetState("US", "OR");
            Assert.Equal("Salem", oregon.Capital);
            Assert.Equal("America/Los_Angeles", oregon.TimezoneName);
            Assert.Equal("Olympia", lstStates.GetState("US", "WA").Capital);
            // States are looked up by country and state code together: NSW is listed only under
            // AU, so under CA the lookup gives null.
            Assert.Null(lstStates.GetState("CA", "NSW"));
        }

        [Fact]
        public void WeatherLocationIsFoundForACityAndForEarth()
        {
            WeatherLocationList lst = new WeatherLocationList(DataFile("WeatherLocations.xml"));
            Assert.Equal("OK", lst.Status);

            // The lookup takes country, city and state; Sydney is found with an empty state, and
            // the code it carries finds the same object again.
            WeatherLocation wl = lst.GetWeatherLocation("AU", "Sydney", "");
            Assert.Equal("Ocn|AU|NSW|Sydney", wl.APILocationCode);
            Assert.Same(wl, lst.GetWeatherLocation(wl.APILocationCode));
            Assert.Equal("UK", lst.GetWeatherLocation("UK", "Greenwich", "").CountryCode);

            // Paris is listed for FR only, which sorts after CH: no city of another country.
            Assert.Null(lst.GetWeatherLocation("CH", "Paris", ""));
            // A code made up from CH and Paris matches no entry either.
            Assert.Null(lst.GetWeatherLocation("Eur|CH|ZH|Paris"));
        }
    }
}
