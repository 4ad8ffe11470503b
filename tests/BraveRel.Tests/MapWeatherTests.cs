/*
 * Feeds WeatherDocument a fixed reply and checks how it reads current conditions and the forecast,
 * and then what a document that never loaded gives. Values come back as the feed's strings, not as
 * numbers. The weathericon codes map to WeatherCondition members, and forecast days are asked for
 * by day number, starting at 1.
 */
using BraveRel.Controls;
using Xunit;

namespace BraveRel.Tests
{
    public class MapWeatherTests
    {
        // The feed's reply as WeatherDocument loads it (namespace removed, as its constructor does).
        const string Feed =
            "<adc_database><units><temp>C</temp><speed>km/h</speed></units>" +
            "<local><city>Paris</city><time>08:21</time></local>" +
            "<currentconditions><temperature>18</temperature><realfeel>17</realfeel><pres>-999</pres>" +
            "<winds dir=\"WSW\">11</winds><humidity>59%</humidity><weathericon>06</weathericon>" +
            "<weathertext>Mostly Cloudy</weathertext></currentconditions>" +
            "<forecast><day number=\"1\" name=\"Monday\"><obsdate>3/11/2008</obsdate>" +
            "<daytime><weathericon>12</weathericon><weathertext>Showers</weathertext><hightemperature>20</hightemperature></daytime>" +
            "<nighttime><weathericon>33</weathericon><weathertext>Clear</weathertext><lowtemperature>9</lowtemperature></nighttime>" +
            "</day></forecast></adc_database>";

        [Fact]
        public void CurrentConditionsAndForecastAreReadFromTheFeed()
        {
            WeatherDocument wd = new WeatherDocument();
            wd.LoadXml(Feed);

            Assert.Equal("18", wd.CCTemperature);
            Assert.Equal("11", wd.CCWindSpeed);
            Assert.Equal("WSW", wd.CCWindDirection);
            // Icon 06 in the reply maps to Icon06_MostlyCloudy, and the day and night icons 12 and
            // 33 map the same way.
            Assert.Equal(WeatherDocument.WeatherCondition.Icon06_MostlyCloudy, wd.CurrentCondition);
            // Monday in the day's name attribute comes back as Mon.
            Assert.Equal("Mon", wd.GetShortDayName(1));
            Assert.Equal(WeatherDocument.WeatherCondition.Icon12_Showers, wd.GetDayCondition(1));
            Assert.Equal(WeatherDocument.WeatherCondition.Icon33_Clear, wd.GetNightCondition(1));
            Assert.Equal("9", wd.GetLowNightTemp(1));
        }

        [Fact]
        public void ADocumentThatDidNotLoadHasNoConditionAndEmptyValues()
        {
            // NotSet is the "no weather" marker the labels and corner objects test for.
            WeatherDocument wd = new WeatherDocument();

            // Without LoadXml, the condition is NotSet and the text values are empty strings, with
            // no exception.
            Assert.Equal(WeatherDocument.WeatherCondition.NotSet, wd.CurrentCondition);
            Assert.Equal("", wd.CCWindDirection);
            Assert.Equal("", wd.CCTemperature);
        }
    }
}
