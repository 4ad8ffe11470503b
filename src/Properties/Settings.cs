/*
 * Declares the application's per-user settings as typed properties over ApplicationSettingsBase.
 * Each property reads and writes the base class's string-keyed value store under its own name and
 * casts the stored object back to the declared type, so stored and declared types must agree. The
 * whole process shares one synchronized instance through Default, and the SettingsProvider
 * attribute hands loading and saving to AESettingsProvider. Every setting is user-scoped, so each
 * can be assigned at run time. Each keeps its default as text in a DefaultSettingValue attribute,
 * which the settings system converts to the property's type.
 */
namespace BraveRel.Properties {
    
    
    /// <summary>
    /// The user settings, kept by AESettingsProvider in the per-user configuration file.
    /// </summary>
    [global::System.Configuration.SettingsProvider(typeof(global::BraveRel.Tools.AESettingsProvider))]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the new instance so its members lock before they touch the shared
        /// values, which lets several threads use it together. The static initializer runs once, so
        /// every caller of Default gets this same object and sees the others' changes.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// This class creates no other instance, so Default is the way to reach the loaded values.
        /// A separately constructed Settings would hold its own copy of the values.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The folder of the given configuration file (App copies an older settings file there).
        /// </summary>
        public static string GetPath(string strConfigFilePath) {
            return global::System.IO.Path.GetDirectoryName(strConfigFilePath);
        }
        
        /// <summary>
        /// The default is the literal text "Empty", not String.Empty. An unset value therefore
        /// reads back as those five letters, and string.IsNullOrEmpty will not detect it. The same
        /// holds for every string setting here whose default is "Empty".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Empty")]
        public string DefaultClockSettings {
            get {
                // The indexer key must equal the property name, because the base class builds its
                // property list from this class's properties by name. A mismatch throws
                // SettingsPropertyNotFoundException. The first read of any setting makes the
                // provider load the stored values.
                return ((string)(this["DefaultClockSettings"]));
            }
            set {
                // Assigning through the indexer first raises SettingChanging, which a handler can
                // cancel, and then PropertyChanged. The value stays in memory until Save is called
                // on this instance.
                this["DefaultClockSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Empty")]
        public string DefaultCountdownClockSettings {
            get {
                return ((string)(this["DefaultCountdownClockSettings"]));
            }
            set {
                this["DefaultCountdownClockSettings"] = value;
            }
        }
        
        /// <summary>
        /// The XML default is deserialized into a StringCollection holding one entry, the text
        /// "Empty", so a fresh collection has Count 1, not 0, and code that walks it meets that
        /// entry. The getter returns the stored collection itself, so adding to or removing from it
        /// in place is not an assignment and raises no change events.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>Empty</string>\r\n</ArrayOfString>")]
        public System.Collections.Specialized.StringCollection ClockSettings {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["ClockSettings"]));
            }
            set {
                this["ClockSettings"] = value;
            }
        }
        
        /// <summary>
        /// Like ClockSettings, this collection and the four below it start with the single entry
        /// "Empty". Each is a separate collection, so clearing one leaves the others untouched.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>Empty</string>\r\n</ArrayOfString>")]
        public System.Collections.Specialized.StringCollection CountdownClockSettings {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["CountdownClockSettings"]));
            }
            set {
                this["CountdownClockSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>Empty</string>\r\n</ArrayOfString>")]
        public System.Collections.Specialized.StringCollection DesktopClockSettings {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["DesktopClockSettings"]));
            }
            set {
                this["DesktopClockSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>Empty</string>\r\n</ArrayOfString>")]
        public System.Collections.Specialized.StringCollection SiteLabelSettings {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["SiteLabelSettings"]));
            }
            set {
                this["SiteLabelSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>Empty</string>\r\n</ArrayOfString>")]
        public System.Collections.Specialized.StringCollection SiteLabelStyles {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["SiteLabelStyles"]));
            }
            set {
                this["SiteLabelStyles"] = value;
            }
        }
        
        /// <summary>
        /// City.GetXml produces one-line strings of the form that City(string) parses. That
        /// constructor calls XElement.Parse on its argument, so the default entry "Empty", which is
        /// not XML, throws there instead of setting a City's Status.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>Empty</string>\r\n</ArrayOfString>")]
        public System.Collections.Specialized.StringCollection UserAddedCities {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["UserAddedCities"]));
            }
            set {
                this["UserAddedCities"] = value;
            }
        }
        
        /// <summary>
        /// The four corner settings and ScreenSaverSettings are free-form strings with the "Empty"
        /// default. Nothing here checks their contents, so their readers must cope with any text.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Empty")]
        public string ULCornerSettings {
            get {
                return ((string)(this["ULCornerSettings"]));
            }
            set {
                this["ULCornerSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Empty")]
        public string URCornerSettings {
            get {
                return ((string)(this["URCornerSettings"]));
            }
            set {
                this["URCornerSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Empty")]
        public string LLCornerSettings {
            get {
                return ((string)(this["LLCornerSettings"]));
            }
            set {
                this["LLCornerSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Empty")]
        public string LRCornerSettings {
            get {
                return ((string)(this["LRCornerSettings"]));
            }
            set {
                this["LRCornerSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Empty")]
        public string ScreenSaverSettings {
            get {
                return ((string)(this["ScreenSaverSettings"]));
            }
            set {
                this["ScreenSaverSettings"] = value;
            }
        }
        
        /// <summary>
        /// The getters cast the stored value to Guid. The four ID settings are independent, so
        /// nothing here stops two of them from holding the same Guid.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public global::System.Guid MoreInformationClockSettingsID {
            get {
                return ((global::System.Guid)(this["MoreInformationClockSettingsID"]));
            }
            set {
                this["MoreInformationClockSettingsID"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public global::System.Guid WeatherClockSettingsID {
            get {
                return ((global::System.Guid)(this["WeatherClockSettingsID"]));
            }
            set {
                this["WeatherClockSettingsID"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public global::System.Guid LeftClockSettingsID {
            get {
                return ((global::System.Guid)(this["LeftClockSettingsID"]));
            }
            set {
                this["LeftClockSettingsID"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public global::System.Guid RightClockSettingsID {
            get {
                return ((global::System.Guid)(this["RightClockSettingsID"]));
            }
            set {
                this["RightClockSettingsID"] = value;
            }
        }
        
        /// <summary>
        /// This is a plain string, and nothing here checks that a group with the default name
        /// "Default" exists.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Default")]
        public string SelectedClockGroupName {
            get {
                return ((string)(this["SelectedClockGroupName"]));
            }
            set {
                this["SelectedClockGroupName"] = value;
            }
        }
        
        /// <summary>
        /// The enum's type converter turns the text "Normal" into WindowState.Normal. This setting
        /// therefore holds a typed value, while the visibility settings below hold plain strings.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.WindowState WindowState {
            get {
                return ((global::System.Windows.WindowState)(this["WindowState"]));
            }
            set {
                this["WindowState"] = value;
            }
        }
        
        /// <summary>
        /// The default is 15. The setter accepts any int, zero and negatives included, because
        /// nothing here bounds it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int AnimationFrameRate {
            get {
                return ((int)(this["AnimationFrameRate"]));
            }
            set {
                this["AnimationFrameRate"] = value;
            }
        }
        
        /// <summary>
        /// Window position and size default to 50, 50, 1024 and 700. They are doubles and nothing
        /// here checks them against any screen bounds.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public double AppLeft {
            get {
                return ((double)(this["AppLeft"]));
            }
            set {
                this["AppLeft"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public double AppTop {
            get {
                return ((double)(this["AppTop"]));
            }
            set {
                this["AppTop"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024")]
        public double AppWidth {
            get {
                return ((double)(this["AppWidth"]));
            }
            set {
                this["AppWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("700")]
        public double AppHeight {
            get {
                return ((double)(this["AppHeight"]));
            }
            set {
                this["AppHeight"] = value;
            }
        }
        
        /// <summary>
        /// MapVisibility and ClockTrayVisibility are strings, not Visibility values. The code that
        /// applies the text "Visible" has to interpret it, and a misspelt value is stored without
        /// complaint.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public string MapVisibility {
            get {
                return ((string)(this["MapVisibility"]));
            }
            set {
                this["MapVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Visible")]
        public string ClockTrayVisibility {
            get {
                return ((string)(this["ClockTrayVisibility"]));
            }
            set {
                this["ClockTrayVisibility"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("User")]
        public string ClockTraySort {
            get {
                return ((string)(this["ClockTraySort"]));
            }
            set {
                this["ClockTraySort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ZoomGlobe")]
        public string ZoomRegion {
            get {
                return ((string)(this["ZoomRegion"]));
            }
            set {
                this["ZoomRegion"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LatLong")]
        public string MapProjection {
            get {
                return ((string)(this["MapProjection"]));
            }
            set {
                this["MapProjection"] = value;
            }
        }
        
        /// <summary>
        /// This double defaults to 2, and nothing here rejects zero or negative values.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double MapAspectRatio {
            get {
                return ((double)(this["MapAspectRatio"]));
            }
            set {
                this["MapAspectRatio"] = value;
            }
        }
        
        /// <summary>
        /// This int defaults to 0 and is not range-checked here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SelectedTab {
            get {
                return ((int)(this["SelectedTab"]));
            }
            set {
                this["SelectedTab"] = value;
            }
        }
        
        /// <summary>
        /// Boolean settings parse their defaults from the text "True" or "False". ShowStartup and
        /// FitWallpaperToScreen start true, and MinimizeAcknowledged and DesktopWallpaper start
        /// false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowStartup {
            get {
                return ((bool)(this["ShowStartup"]));
            }
            set {
                this["ShowStartup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MinimizeAcknowledged {
            get {
                return ((bool)(this["MinimizeAcknowledged"]));
            }
            set {
                this["MinimizeAcknowledged"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DesktopWallpaper {
            get {
                return ((bool)(this["DesktopWallpaper"]));
            }
            set {
                this["DesktopWallpaper"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FitWallpaperToScreen {
            get {
                return ((bool)(this["FitWallpaperToScreen"]));
            }
            set {
                this["FitWallpaperToScreen"] = value;
            }
        }
        
        /// <summary>
        /// Hemisphere, TemperatureUnits and DistanceUnits are short free-form strings that default
        /// to "North", "F" and "M". No check ties them to a fixed set of values.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("North")]
        public string Hemisphere {
            get {
                return ((string)(this["Hemisphere"]));
            }
            set {
                this["Hemisphere"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("F")]
        public string TemperatureUnits {
            get {
                return ((string)(this["TemperatureUnits"]));
            }
            set {
                this["TemperatureUnits"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("M")]
        public string DistanceUnits {
            get {
                return ((string)(this["DistanceUnits"]));
            }
            set {
                this["DistanceUnits"] = value;
            }
        }
        
        /// <summary>
        /// This value is converted from its date text with no time zone attached, so the default
        /// has an unspecified DateTimeKind. DateTime comparisons ignore Kind and compare ticks
        /// alone, whether the other side comes from Now or UtcNow.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public global::System.DateTime LastUpdateCheck {
            get {
                return ((global::System.DateTime)(this["LastUpdateCheck"]));
            }
            set {
                this["LastUpdateCheck"] = value;
            }
        }
        
        /// <summary>
        /// This setting is an int with a default of 200, unlike the double window sizes above, so
        /// it holds whole numbers only.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public int AOGCountdownPanelHeight {
            get {
                return ((int)(this["AOGCountdownPanelHeight"]));
            }
            set {
                this["AOGCountdownPanelHeight"] = value;
            }
        }
        
        /// <summary>
        /// This double defaults to 2 and is not range-checked.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double LineConnectorWidth {
            get {
                return ((double)(this["LineConnectorWidth"]));
            }
            set {
                this["LineConnectorWidth"] = value;
            }
        }
        
        /// <summary>
        /// The default is 60, and the code that reads the value decides its unit. Nothing here
        /// rejects zero or negative values.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int LabelFilePollingInterval {
            get {
                return ((int)(this["LabelFilePollingInterval"]));
            }
            set {
                this["LabelFilePollingInterval"] = value;
            }
        }
        
        /// <summary>
        /// The default is 3, and any int is accepted, zero included.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int NumberOfPollingRetries {
            get {
                return ((int)(this["NumberOfPollingRetries"]));
            }
            set {
                this["NumberOfPollingRetries"] = value;
            }
        }
    }
}
