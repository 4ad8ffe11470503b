using System.Net;
using System.Xml;
using Xunit;

namespace BraveRel.Tests
{
    public class StandInTests
    {
        // The feed's reply as WeatherDocument loads it (namespace stripped, paths from the root).
        static XmlElement Weather(StandIn weather, string strLocation)
        {
            using (WebClient client = new WebClient())
            {
                string strXml = client.DownloadString(weather.BaseUrl + "widget/braverel/weather-data.asp?location=" + strLocation);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strXml.Replace(" xmlns=\"http://www.accuweather.com\"", ""));
                return doc.DocumentElement;
            }
        }

        [Fact]
        public void WeatherFeedAnswersEachLocationInItsUnits()
        {
            using (StandIn weather = new StandIn("weather_service.py"))
            {
                XmlElement paris = Weather(weather, "Eur|FR|IDF|Paris&metric=1");
                XmlElement seattle = Weather(weather, "98101");

                Assert.Equal("Paris", paris.SelectSingleNode("local/city").InnerText);
                Assert.Equal("Seattle", seattle.SelectSingleNode("local/city").InnerText);
                Assert.Equal("C", paris.SelectSingleNode("units/temp").InnerText);
                Assert.Equal("F", seattle.SelectSingleNode("units/temp").InnerText);
                Assert.NotEqual(paris.SelectSingleNode("local/time").InnerText, seattle.SelectSingleNode("local/time").InnerText);
                foreach (XmlElement doc in new[] { paris, seattle })
                {
                    int.Parse(doc.SelectSingleNode("currentconditions/temperature").InnerText);
                    Assert.InRange(int.Parse(doc.SelectSingleNode("currentconditions/weathericon").InnerText), 1, 44);
                    Assert.NotNull(doc.SelectSingleNode("currentconditions/winds/@dir"));
                    Assert.NotNull(doc.SelectSingleNode("forecast/day[@number='7']/nighttime/lowtemperature"));
                }

                WebException ex = Assert.Throws<WebException>(() => Weather(weather, "Nowhere|XX|00|Atlantis"));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)ex.Response).StatusCode);
            }
        }
    }
}
