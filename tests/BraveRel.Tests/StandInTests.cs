/*
 * Runs the program's network clients against local Python services: the weather feed read into
 * WeatherDocument, the SOAP update service through MetaphorSoapClient, and GeoNamesOrg searches.
 * Each service is started in a using block, so its process is killed when the test ends, even
 * after a failed assertion.
 */
using System.IO;
using System.Net;
using System.ServiceModel;
using BraveRel.Controls;
using BraveRel.EvriVio;
using BraveRel.SpaceTime;
using Xunit;

namespace BraveRel.Tests
{
    public class StandInTests
    {
        // The feed's reply read by the program's WeatherDocument (its constructor's own download
        // reads SpaceTimeManager, which does not load under Mono; the rest is its loading).
        static WeatherDocument Weather(StandIn weather, string strLocation)
        {
            using (WebClient client = new WebClient())
            {
                string strXml = client.DownloadString(weather.BaseUrl + "widget/braverel/weather-data.asp?location=" + strLocation);
                WeatherDocument wd = new WeatherDocument();
                // With no resolver, loading never fetches an external DTD or entity.
                wd.XmlResolver = null;
                // Left in place, the default namespace would put every element in that namespace
                // instead of the empty one.
                wd.LoadXml(strXml.Replace(" xmlns=\"http://www.accuweather.com\"", ""));
                return wd;
            }
        }

        [Fact]
        public void WeatherFeedAnswersEachLocationInItsUnits()
        {
            using (StandIn weather = new StandIn("weather_service.py"))
            {
                // The &metric=1 tail becomes its own query parameter; the asserts expect C for
                // Paris and F for Seattle, which has no such parameter.
                WeatherDocument paris = Weather(weather, "Eur|FR|IDF|Paris&metric=1");
                WeatherDocument seattle = Weather(weather, "Seattle, WA");

                Assert.Equal("Paris", paris.City);
                Assert.Equal("Seattle", seattle.City);
                Assert.Equal("C", paris.UnitsTemp);
                Assert.Equal("F", seattle.UnitsTemp);
                Assert.NotEqual(paris.Time, seattle.Time);
                foreach (WeatherDocument wd in new[] { paris, seattle })
                {
                    // int.Parse throws on a temperature that is not a number, which fails the
                    // test.
                    int.Parse(wd.CCTemperature);
                    Assert.NotEqual(WeatherDocument.WeatherCondition.NotSet, wd.CurrentCondition);
                    Assert.NotEqual("", wd.CCWindDirection);
                    Assert.True(int.Parse(wd.GetLowNightTemp(7)) < int.Parse(wd.GetHighDayTemp(7)));
                }
            }
        }

        [Fact]
        public void UpdateServiceChecksBuildsRecordsErrorsAndRefusesKeys()
        {
            // The service writes its error reports to this temporary file, which is read only
            // after the process has been killed.
            string strReports = Path.GetTempFileName();
            using (StandIn service = new StandIn("metaphor_service.py", "--reports \"" + strReports + "\""))
            {
                MetaphorSoapClient client = new MetaphorSoapClient(new BasicHttpBinding(),
                    new EndpointAddress(service.BaseUrl + "Metaphor.asmx"));

                // The argument is a version and a code joined by |: the current version gives OK,
                // and an older one gives the newer version number.
                Assert.Equal("OK", client.CheckForUpdates("1.0.0|AE"));
                Assert.Equal("1.0.0", client.CheckForUpdates("0.9.7|AE"));
                client.SendApplicationError("AE3", "AE3 evaluation user has experienced the following error:|Error message: boom|||");
                Assert.Equal("---ILLEGALKEY---", client.Work("ABCD-EFGH"));
                client.Close();
            }
            string strReport = File.ReadAllText(strReports);
            File.Delete(strReports);
            Assert.Contains("AE3", strReport);
            Assert.Contains("Error message: boom", strReport);
        }

        [Fact]
        public void GeoNamesSearchByNameAndByPointAndNothingFound()
        {
            using (StandIn geonames = new StandIn("geonames_service.py"))
            {
                // The service URL is a static field, so every GeoNamesOrg made after this line
                // calls the local service.
                GeoNamesOrg.g_strGeoNamesServiceURL = geonames.BaseUrl;
                GeoNamesOrg byName = new GeoNamesOrg();
                byName.SearchTerm = "Paris";
                byName.PerformSearch();
                // A search by name gives Paris, US (state TX) before Paris, FR.
                Assert.Equal(new[] { "US", "FR" }, byName.Geonames.ConvertAll(g => g.CountryCode));
                Assert.Equal("TX", byName.Geonames[0].StateCode);
                Assert.Equal(48.8566, byName.Geonames[1].Latitude);

                GeoNamesOrg byPoint = new GeoNamesOrg();
                byPoint.ReverseLookup = true;
                byPoint.Latitude = -33.9;
                byPoint.Longitude = 151.1;
                byPoint.PerformSearch();
                Assert.Equal("Sydney", byPoint.Geonames[0].Name);
                Assert.Equal("NSW", byPoint.Geonames[0].StateCode);
                Assert.True(byPoint.Geonames.HasDistance);

                GeoNamesOrg nothing = new GeoNamesOrg();
                nothing.SearchFeature = "Postal code";
                nothing.SearchTerm = "00000";
                nothing.PerformSearch();
                // When nothing matches, Geonames stays null rather than becoming an empty list.
                Assert.Null(nothing.Geonames);
            }
        }
    }
}
