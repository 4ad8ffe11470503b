using System.Collections.Specialized;
using System.Configuration;
using BraveRel.Tools;
using Xunit;

namespace BraveRel.Tests
{
    public class SettingsTests
    {
        static SettingsProperty Prop(string name, System.Type type, SettingsSerializeAs serializeAs)
        {
            SettingsProperty prop = new SettingsProperty(name) { PropertyType = type, SerializeAs = serializeAs };
            prop.Attributes.Add(typeof(UserScopedSettingAttribute), new UserScopedSettingAttribute());
            return prop;
        }

        [Fact]
        public void SavedSettingsAreReadBackByANewProvider()
        {
            SettingsProperty group = Prop("SelectedClockGroupName", typeof(string), SettingsSerializeAs.String);
            SettingsProperty cities = Prop("UserAddedCities", typeof(StringCollection), SettingsSerializeAs.Xml);
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            values.Add(new SettingsPropertyValue(group) { PropertyValue = "Travel" });
            values.Add(new SettingsPropertyValue(cities) { PropertyValue = new StringCollection { "Empty", "<city CityName=\"Nome\" />" } });
            new AESettingsProvider().SetPropertyValues(new SettingsContext(), values);

            SettingsPropertyCollection props = new SettingsPropertyCollection { group, cities };
            SettingsPropertyValueCollection read = new AESettingsProvider().GetPropertyValues(new SettingsContext(), props);
            Assert.Equal("Travel", read["SelectedClockGroupName"].PropertyValue);
            StringCollection readCities = (StringCollection)read["UserAddedCities"].PropertyValue;
            Assert.Equal("<city CityName=\"Nome\" />", readCities[1]);
        }
    }
}
