using System;
using System.IO;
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

        [Fact]
        public void WeatherLocationIsFoundForACityAndForEarth()
        {
            WeatherLocationList lst = new WeatherLocationList(DataFile("WeatherLocations.xml"));
            Assert.Equal("OK", lst.Status);

            WeatherLocation wl = lst.GetWeatherLocation("AU", "Sydney", "");
            Assert.Equal("Ocn|AU|NSW|Sydney", wl.APILocationCode);
            Assert.Same(wl, lst.GetWeatherLocation(wl.APILocationCode));
            Assert.Equal("UK", lst.GetWeatherLocation("UK", "Greenwich", "").CountryCode);
        }

        [Fact]
        public void WeatherSearchDoesNotReturnACityOfAnotherCountry()
        {
            WeatherLocationList lst = new WeatherLocationList(DataFile("WeatherLocations.xml"));

            // Paris is listed for FR only, which sorts after CH.
            Assert.Null(lst.GetWeatherLocation("CH", "Paris", ""));
            Assert.Null(lst.GetWeatherLocation("Eur|CH|ZH|Paris"));
        }
    }
}
