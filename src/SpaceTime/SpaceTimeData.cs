/*
 * Keeps the program's user settings in memory: grouped clocks, countdown clocks, desktop clocks,
 * site labels and their styles, user-added cities, weather documents, four corner objects and the
 * screen saver. The constructor stores the application path in SpaceTimeManager.g_strAppPath and
 * loads from BraveRel.Properties.Settings.Default, where lists are XML string collections headed
 * by an "Empty" sentinel and single objects are one XML string or "Empty". With no saved site
 * label styles, built-in clocks, seasonal countdowns and styles are generated instead. Callers
 * edit the live lists through the properties and helpers, rerun DiscernClockGroups after changing
 * groups, and write back with SaveToApplicationSettings.
 */
using System.Collections.Generic;
using BraveRel.Controls;
using BraveRel.Tools;
using System.Windows;
using System;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// All collections come from field initializers, so the list properties never return null
    /// unless a caller passes null to the ClockSettings setter. The properties hand out the lists
    /// themselves, not copies, so whatever callers change in them is exactly what
    /// SaveToApplicationSettings writes.
    /// </summary>
    public class SpaceTimeData
    {
        /// <summary>
        /// A plain string-to-string map that this class neither loads nor saves; the setter
        /// replaces the whole dictionary rather than merging into it.
        /// </summary>
        public Dictionary<string, string> Products
        {
            set { m_dictProducts = value; }
            get { return m_dictProducts; }
        }

        /// <summary>
        /// Template that AddClock passes to the ClockSettings constructor, so every clock added
        /// there starts from these values; it is read from and written to the DefaultClockSettings
        /// setting.
        /// </summary>
        public ClockSettings DefaultClockSettings
        {
            get { return m_ClockSettingsDefault; }
        }

        /// <summary>
        /// Read from and written to the DefaultCountdownClockSettings setting; rebuilt with the
        /// true flag whenever nothing usable is stored.
        /// </summary>
        public ClockSettings DefaultCountdownClockSettings
        {
            get { return m_CountdownClockSettingsDefault; }
        }

        public ClockSettings DefaultCornerClockSettings
        {
            get { return m_CornerClockSettingsDefault; }
        }

        /// <summary>
        /// The setter swaps in a whole list; ClockGroupNames keeps its old contents until
        /// DiscernClockGroups runs again.
        /// </summary>
        public List<ClockSettings> ClockSettings
        {
            get { return m_alClockSettings; }
            set { m_alClockSettings = value; }
        }

        /// <summary>
        /// Countdown clocks are held apart from ClockSettings, so the group names and the clock
        /// lookups by ID ignore them; GetCountdownClockSettingsByID and RemoveCountdownClock work
        /// on this list instead.
        /// </summary>
        public List<ClockSettings> CountdownSettings
        {
            get { return m_alCountdownSettings; }
        }

        public List<DesktopClockSettings> DesktopClockSettings
        {
            get { return m_alDesktopClockSettings; }
        }

        public List<SiteLabelSettings> SiteLabelSettings
        {
            get { return m_alSiteLabelSettings; }
        }

        public List<SiteLabelStyle> SiteLabelStyles
        {
            get { return m_alSiteLabelStyles; }
        }

        /// <summary>
        /// Cities restored from the UserAddedCities setting, each also registered in
        /// SpaceTimeManager.g_lstCities when it was loaded.
        /// </summary>
        public List<City> UserAddedCities
        {
            get { return m_alUserAddedCities; }
        }

        /// <summary>
        /// Never filled, loaded or saved by this class; the weather lookups and RefreshWeather work
        /// on whatever callers put in it.
        /// </summary>
        public List<WeatherDocument> WeatherConditions
        {
            get { return m_alWeatherConditions; }
        }

        /// <summary>
        /// Each corner property starts with the position and content from its field initializer;
        /// when saved settings are found, LoadSavedSettings replaces it with the saved object or a
        /// position-only default.
        /// </summary>
        public CornerObjectSettings ULCornerSettings
        {
            get { return m_cornerULSettings; }
        }

        public CornerObjectSettings URCornerSettings
        {
            get { return m_cornerURSettings; }
        }

        public CornerObjectSettings LLCornerSettings
        {
            get { return m_cornerLLSettings; }
        }

        public CornerObjectSettings LRCornerSettings
        {
            get { return m_cornerLRSettings; }
        }

        /// <summary>
        /// Derived data: the distinct GroupName values of the clock list, sorted. It is rebuilt
        /// only by DiscernClockGroups and is never saved.
        /// </summary>
        public List<string> ClockGroupNames
        {
            get { return m_alClockGroupNames; }
        }

        /// <summary>
        /// Backed by m_ScreenSaverSettingsDefault and stored in the ScreenSaverSettings setting as
        /// a single XML string.
        /// </summary>
        public ScreenSaverSettings ScreenSaverSettings
        {
            get { return m_ScreenSaverSettingsDefault; }
        }

        protected Dictionary<string, string> m_dictProducts = new Dictionary<string, string>();
        /// <summary>
        /// Template copied by AddClock; LoadSavedSettings replaces it with the saved version or a
        /// fresh ClockSettings before any saved clock is read.
        /// </summary>
        protected ClockSettings m_ClockSettingsDefault = new ClockSettings();
        protected ClockSettings m_CountdownClockSettingsDefault = new ClockSettings(true); // Countdown Clocks
        protected ClockSettings m_CornerClockSettingsDefault = new ClockSettings(true); // Corner Clock --leave as countdown

        /// <summary>
        /// Each list below is saved to a settings string collection of the same purpose, except
        /// m_alWeatherConditions, which this class reads but neither loads nor saves.
        /// </summary>
        protected List<ClockSettings> m_alClockSettings = new List<ClockSettings>();
        protected List<ClockSettings> m_alCountdownSettings = new List<ClockSettings>();
        protected List<DesktopClockSettings> m_alDesktopClockSettings = new List<DesktopClockSettings>();
        protected List<SiteLabelSettings> m_alSiteLabelSettings = new List<SiteLabelSettings>();
        protected List<SiteLabelStyle> m_alSiteLabelStyles = new List<SiteLabelStyle>();
        protected List<City> m_alUserAddedCities = new List<City>();
        protected List<WeatherDocument> m_alWeatherConditions = new List<WeatherDocument>();

        /// <summary>
        /// Initial corners used when nothing is saved: globe upper left, moon upper right, clock
        /// lower left and countdown clock lower right.
        /// </summary>
        protected CornerObjectSettings m_cornerULSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.ULCorner, CornerObjectSettings.CornerContent.Globe);
        protected CornerObjectSettings m_cornerURSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.URCorner, CornerObjectSettings.CornerContent.Moon);
        protected CornerObjectSettings m_cornerLLSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.LLCorner, CornerObjectSettings.CornerContent.Clock);
        protected CornerObjectSettings m_cornerLRSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.LRCorner, CornerObjectSettings.CornerContent.CountdownClock);

        protected List<string> m_alClockGroupNames = new List<string>();

        protected ScreenSaverSettings m_ScreenSaverSettingsDefault = new ScreenSaverSettings();


        /// <summary>
        /// The path goes into a static field before loading, so anything reached from LoadSettings
        /// already sees it; building a second instance overwrites it for the whole process.
        /// </summary>
        public SpaceTimeData(string strAppPath)
        {
            SpaceTimeManager.g_strAppPath = strAppPath;

            LoadSettings();
        }

        /// <summary>
        /// Either restores saved state or, when LoadSavedSettings reports none, builds defaults
        /// into the lists it has just cleared, so nothing is doubled. DiscernClockGroups runs on
        /// both paths so ClockGroupNames matches whichever clock list ends up loaded.
        /// </summary>
        private void LoadSettings()
        {
            if (!LoadSavedSettings())
            {
                // On this path the corners and screen saver keep their field-initializer values,
                // no user-added cities are loaded, and the two default clock templates keep what
                // LoadSavedSettings read before it returned false.
                BuildDefaultClockList();
                SpaceTimeManager.InitializeStaticData(); // force initialization of static data
                BuildDefaultCountdownList();
                BuildDefaultSiteLabelStyles();
            }

            DiscernClockGroups();
        }

        /// <summary>
        /// Linear scan with ordinal, case-sensitive string equality, so "Default" and "default"
        /// count as two groups. The empty catch turns any failure during the scan into false.
        /// </summary>
        private bool DoesClockGroupExist(string strGroupName)
        {
            try
            {
                foreach (string strGN in m_alClockGroupNames)
                {
                    if (strGN == strGroupName)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the list from scratch on each call. Example: clocks in groups "World Markets",
        /// "Default", "Default" give ["Default", "World Markets"]; the first clock with each name
        /// adds it, later ones are skipped, and Sort orders the result with the default string
        /// comparer.
        /// </summary>
        public void DiscernClockGroups()
        {
            m_alClockGroupNames.Clear();

            foreach (ClockSettings cs in m_alClockSettings)
            {
                if (DoesClockGroupExist(cs.GroupName) == false)
                {
                    m_alClockGroupNames.Add(cs.GroupName);
                }
            }

            m_alClockGroupNames.Sort();
        }

        /// <summary>
        /// Looks up a weather location and stores it on the City itself. US cities are looked up by
        /// country, name and state code; the "EARTH" pseudo-country used by the "UTC, EARTH" clock
        /// maps to Greenwich in the UK; every other city uses country and name with an empty state.
        /// LoadSavedSettings treats a null result as no location found.
        /// </summary>
        public void GetWeatherLocation(City city)
        {
            if (city.CountryCode == "US")
            {
                city.WeatherLocation = SpaceTimeManager.GetWeatherLocation(city.CountryCode, city.CityName, city.StateCode);
            }
            else if (city.CountryCode == "EARTH")
            {
                city.WeatherLocation = SpaceTimeManager.GetWeatherLocation("UK", "Greenwich", "");
            }
            else
            {
                city.WeatherLocation = SpaceTimeManager.GetWeatherLocation(city.CountryCode, city.CityName, "");
            }
        }

        /// <summary>
        /// Looks the location up by a single stored key instead of by country and city;
        /// LoadSavedSettings uses it for clocks carrying an AltWeatherLocKey.
        /// </summary>
        public void GetAltWeatherLocation(City city, string strAltWeatherLocKey)
        {
            city.WeatherLocation = SpaceTimeManager.GetWeatherLocation(strAltWeatherLocKey);
        }

        /// <summary>
        /// Returns false only when the saved site label styles hold at most one entry.
        /// SaveToApplicationSettings always writes the "Empty" sentinel first, so a count of 1
        /// means nothing real was stored and the caller regenerates defaults; with the nine or ten
        /// built-in styles saved, the count is 10 or 11.
        /// </summary>
        private bool LoadSavedSettings()
        {
            // Every single-object setting follows this pattern: the literal "Empty" means nothing
            // stored, and an XML string that fails to deserialize is logged to the console and
            // replaced by a fresh default, so one bad setting never stops the load.
            if (BraveRel.Properties.Settings.Default.DefaultClockSettings != "Empty")
            {
                try
                {
                    m_ClockSettingsDefault = (ClockSettings)SerializationUtility.DeserializeFromXml(BraveRel.Properties.Settings.Default.DefaultClockSettings, typeof(ClockSettings));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    m_ClockSettingsDefault = new ClockSettings();
                }
            }
            else
            {
                m_ClockSettingsDefault = new ClockSettings();
            }

            if (BraveRel.Properties.Settings.Default.DefaultCountdownClockSettings != "Empty")
            {
                try
                {
                    m_CountdownClockSettingsDefault = (ClockSettings)SerializationUtility.DeserializeFromXml(BraveRel.Properties.Settings.Default.DefaultCountdownClockSettings, typeof(ClockSettings));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    m_CountdownClockSettingsDefault = new ClockSettings(true); // else Countdown
                }
            }
            else
            {
                m_CountdownClockSettingsDefault = new ClockSettings(true); // else Countdown
            }

            // The lists are cleared before the early return below, so the default builders in
            // LoadSettings always start from empty lists.
            m_alClockSettings.Clear();
            m_alDesktopClockSettings.Clear();
            m_alSiteLabelSettings.Clear();
            m_alCountdownSettings.Clear();
            m_alSiteLabelStyles.Clear();

            if (BraveRel.Properties.Settings.Default.SiteLabelStyles.Count <= 1)
            {
                return false;
            }

            // User-added cities are registered in SpaceTimeManager.g_lstCities before the clock
            // and countdown loops, so those loops can look up keys that refer to them through
            // GetCity. Each entry is handled on its own: the "Empty" sentinel is skipped and a
            // failing entry is logged and dropped.
            foreach (string strCitySettings in BraveRel.Properties.Settings.Default.UserAddedCities)
            {
                if (strCitySettings != "Empty")
                {
                    try
                    {
                        City city = new City(strCitySettings);

                        // In this file InitializeStaticData is otherwise called only on the
                        // default branch of LoadSettings, so the city table is built here if it
                        // does not yet exist, before the first Add.
                        if (SpaceTimeManager.g_lstCities == null)
                        {
                            SpaceTimeManager.InitializeStaticData();
                        }

                        // Dictionary Add throws on a key already present; the catch below logs it
                        // and moves on, and the city is not added to m_alUserAddedCities.
                        SpaceTimeManager.g_lstCities.Add(city.CityKey, city);
                        m_alUserAddedCities.Add(city);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }

            foreach (string strClockSettings in BraveRel.Properties.Settings.Default.ClockSettings)
            {
                if (strClockSettings != "Empty")
                {
                    try
                    {
                        // Each saved string is one ClockSettings XML document; the City reference
                        // is set further down from CityKey.
                        ClockSettings cs = (ClockSettings)SerializationUtility.DeserializeFromXml(strClockSettings, typeof(ClockSettings));
                        City city = SpaceTimeManager.GetCity(cs.CityKey);
                        // A clock whose city cannot be resolved (a removed user-added city) or
                        // whose status is not "OK" is dropped, so nothing lays out a clock without
                        // a City.
                        if (city != null && city.Status == "OK")
                        {
                            // The lookup by country and city happens only when the weather flag is
                            // set.
                            if (TimeZoneVersion.g_bWeatherUnlocked)
                            {
                                GetWeatherLocation(city);
                            }

                            // When the weather lookup is locked or finds nothing, the saved
                            // alternative key, if any, is used instead.
                            if (city.WeatherLocation == null && cs.AltWeatherLocKey.Length > 0)
                            {
                                GetAltWeatherLocation(city, cs.AltWeatherLocKey);
                            }

                            // The City is attached after the weather lookups, so the clock carries
                            // whatever location was just stored on it.
                            cs.City = city;
                            m_alClockSettings.Add(cs);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }
            // Countdowns are kept whenever their city resolves, without the "OK" status test
            // applied to clocks, and no weather lookup is done for them.
            foreach (string strClockSettings in BraveRel.Properties.Settings.Default.CountdownClockSettings)
            {
                if (strClockSettings != "Empty")
                {
                    try
                    {
                        ClockSettings cs = (ClockSettings)SerializationUtility.DeserializeFromXml(strClockSettings, typeof(ClockSettings));
                        // Likewise a countdown whose city is gone; the city found is kept, as for clocks.
                        cs.City = SpaceTimeManager.GetCity(cs.CityKey);
                        if (cs.City != null)
                            m_alCountdownSettings.Add(cs);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }
            // Desktop clocks, site labels and site label styles need no city lookup; each entry is
            // deserialized on its own, and a failing one is logged and left out while the rest
            // still load.
            foreach (string strClockSettings in BraveRel.Properties.Settings.Default.DesktopClockSettings)
            {
                if (strClockSettings != "Empty")
                {
                    try
                    {
                        DesktopClockSettings dcs = (DesktopClockSettings)SerializationUtility.DeserializeFromXml(strClockSettings, typeof(DesktopClockSettings));
                        m_alDesktopClockSettings.Add(dcs);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }
            foreach (string strSiteLabelSettings in BraveRel.Properties.Settings.Default.SiteLabelSettings)
            {
                if (strSiteLabelSettings != "Empty")
                {
                    try
                    {
                        SiteLabelSettings sls = (SiteLabelSettings)SerializationUtility.DeserializeFromXml(strSiteLabelSettings, typeof(SiteLabelSettings));
                        m_alSiteLabelSettings.Add(sls);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }

            foreach (string strSiteLabelStyle in BraveRel.Properties.Settings.Default.SiteLabelStyles)
            {
                if (strSiteLabelStyle != "Empty")
                {
                    try
                    {
                        SiteLabelStyle sty = (SiteLabelStyle)SerializationUtility.DeserializeFromXml(strSiteLabelStyle, typeof(SiteLabelStyle));
                        m_alSiteLabelStyles.Add(sty);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }

            // When a corner setting is "Empty" or unreadable, the fallback is built from the
            // position alone, without the content argument that the field initializers pass.
            if (BraveRel.Properties.Settings.Default.ULCornerSettings != "Empty")
            {
                try
                {
                    m_cornerULSettings = (CornerObjectSettings)SerializationUtility.DeserializeFromXml(BraveRel.Properties.Settings.Default.ULCornerSettings, typeof(CornerObjectSettings));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    m_cornerULSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.ULCorner);
                }
            }
            else
            {
                m_cornerULSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.ULCorner);
            }
            if (BraveRel.Properties.Settings.Default.URCornerSettings != "Empty")
            {
                try
                {
                    m_cornerURSettings = (CornerObjectSettings)SerializationUtility.DeserializeFromXml(BraveRel.Properties.Settings.Default.URCornerSettings, typeof(CornerObjectSettings));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    m_cornerURSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.URCorner);
                }
            }
            else
            {
                m_cornerURSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.URCorner);
            }
            if (BraveRel.Properties.Settings.Default.LLCornerSettings != "Empty")
            {
                try
                {
                    m_cornerLLSettings = (CornerObjectSettings)SerializationUtility.DeserializeFromXml(BraveRel.Properties.Settings.Default.LLCornerSettings, typeof(CornerObjectSettings));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    m_cornerLLSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.LLCorner);
                }
            }
            else
            {
                m_cornerLLSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.LLCorner);
            }
            if (BraveRel.Properties.Settings.Default.LRCornerSettings != "Empty")
            {
                try
                {
                    m_cornerLRSettings = (CornerObjectSettings)SerializationUtility.DeserializeFromXml(BraveRel.Properties.Settings.Default.LRCornerSettings, typeof(CornerObjectSettings));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    m_cornerLRSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.LRCorner);
                }
            }
            else
            {
                m_cornerLRSettings = new CornerObjectSettings(CornerObjectSettings.CornerPosition.LRCorner);
            }

            if (BraveRel.Properties.Settings.Default.ScreenSaverSettings != "Empty")
            {
                try
                {
                    m_ScreenSaverSettingsDefault = (ScreenSaverSettings)SerializationUtility.DeserializeFromXml(BraveRel.Properties.Settings.Default.ScreenSaverSettings, typeof(ScreenSaverSettings));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    m_ScreenSaverSettingsDefault = new ScreenSaverSettings();
                }
            }
            else
            {
                m_ScreenSaverSettingsDefault = new ScreenSaverSettings();
            }


            // Reaching here means saved data was used, even if some individual entries were
            // dropped along the way.
            return true;
        }

        /// <summary>
        /// Writes every list back in its current order, one XML string per item. Each collection is
        /// cleared and headed by the "Empty" sentinel that LoadSavedSettings skips and counts on.
        /// Single objects are written as plain XML, so after one save none of them reads "Empty"
        /// any more. Weather documents, Products and ClockGroupNames are not written.
        /// </summary>
        public void SaveToApplicationSettings()
        {
            string strXml = SerializationUtility.SerializeToXml(m_ClockSettingsDefault, typeof(ClockSettings));
            BraveRel.Properties.Settings.Default.DefaultClockSettings = strXml;

            strXml = SerializationUtility.SerializeToXml(m_CountdownClockSettingsDefault, typeof(ClockSettings));
            BraveRel.Properties.Settings.Default.DefaultCountdownClockSettings = strXml;

            // Clearing first means clocks the user has removed do not come back on the next load.
            BraveRel.Properties.Settings.Default.ClockSettings.Clear();
            BraveRel.Properties.Settings.Default.ClockSettings.Add("Empty");

            foreach (ClockSettings cs in m_alClockSettings)
            {
                strXml = SerializationUtility.SerializeToXml(cs, typeof(ClockSettings));
                BraveRel.Properties.Settings.Default.ClockSettings.Add(strXml);
            }

            BraveRel.Properties.Settings.Default.CountdownClockSettings.Clear();
            BraveRel.Properties.Settings.Default.CountdownClockSettings.Add("Empty");

            foreach (ClockSettings cs in m_alCountdownSettings)
            {
                strXml = SerializationUtility.SerializeToXml(cs, typeof(ClockSettings));
                BraveRel.Properties.Settings.Default.CountdownClockSettings.Add(strXml);
            }

            BraveRel.Properties.Settings.Default.DesktopClockSettings.Clear();
            BraveRel.Properties.Settings.Default.DesktopClockSettings.Add("Empty");

            foreach (DesktopClockSettings dcs in m_alDesktopClockSettings)
            {
                strXml = SerializationUtility.SerializeToXml(dcs, typeof(DesktopClockSettings));
                BraveRel.Properties.Settings.Default.DesktopClockSettings.Add(strXml);
            }

            BraveRel.Properties.Settings.Default.SiteLabelSettings.Clear();
            BraveRel.Properties.Settings.Default.SiteLabelSettings.Add("Empty");

            foreach (SiteLabelSettings sit in m_alSiteLabelSettings)
            {
                strXml = SerializationUtility.SerializeToXml(sit, typeof(SiteLabelSettings));
                BraveRel.Properties.Settings.Default.SiteLabelSettings.Add(strXml);
            }

            BraveRel.Properties.Settings.Default.SiteLabelStyles.Clear();
            BraveRel.Properties.Settings.Default.SiteLabelStyles.Add("Empty");

            foreach (SiteLabelStyle sty in m_alSiteLabelStyles)
            {
                strXml = SerializationUtility.SerializeToXml(sty, typeof(SiteLabelStyle));
                BraveRel.Properties.Settings.Default.SiteLabelStyles.Add(strXml);
            }

            // Every user-added city is saved, whether or not a clock uses it, so on the next load
            // it is registered again before any clock is read.
            BraveRel.Properties.Settings.Default.UserAddedCities.Clear();
            BraveRel.Properties.Settings.Default.UserAddedCities.Add("Empty");

            foreach (City city in m_alUserAddedCities)
            {
                // The City's own XML form is what LoadSavedSettings later passes to the
                // City(string) constructor.
                strXml = city.GetXml();
                BraveRel.Properties.Settings.Default.UserAddedCities.Add(strXml);
            }

            strXml = SerializationUtility.SerializeToXml(m_cornerULSettings, typeof(CornerObjectSettings));
            BraveRel.Properties.Settings.Default.ULCornerSettings = strXml;
            strXml = SerializationUtility.SerializeToXml(m_cornerURSettings, typeof(CornerObjectSettings));
            BraveRel.Properties.Settings.Default.URCornerSettings = strXml;
            strXml = SerializationUtility.SerializeToXml(m_cornerLRSettings, typeof(CornerObjectSettings));
            BraveRel.Properties.Settings.Default.LRCornerSettings = strXml;
            strXml = SerializationUtility.SerializeToXml(m_cornerLLSettings, typeof(CornerObjectSettings));
            BraveRel.Properties.Settings.Default.LLCornerSettings = strXml;

            strXml = SerializationUtility.SerializeToXml(m_ScreenSaverSettingsDefault, typeof(ScreenSaverSettings));
            BraveRel.Properties.Settings.Default.ScreenSaverSettings = strXml;
        }

        /// <summary>
        /// Built-in styles, all marked UserStyle false, using btnDefault and a 20-point italic
        /// sub-label. In each style SymbolCenter is half of SymbolWidth, for example 19 gives 9.5
        /// and 33 gives 16.5. The order in which they are added is the order in which they are
        /// saved.
        /// </summary>
        protected void BuildDefaultSiteLabelStyles()
        {
            // "Default" is added first and is the style name that AddSiteLabel gives to new
            // labels.
            SiteLabelStyle sty = new SiteLabelStyle();
            sty.StyleDisplayName = "Default";
            sty.UserStyle = false;
            sty.SubLabelStyle.FontStyle = FontStyles.Italic;
            sty.SubLabelStyle.FontSize = 20;
            sty.SymbolTemplateName = "dotDefault";
            sty.ButtonTemplateName = "btnDefault";
            sty.SymbolWidth = 19;
            sty.SymbolCenter = 9.5;
            sty.TextOffset = 9;
            m_alSiteLabelStyles.Add(sty);

            // The Weather style exists only when the weather flag is set, so the defaults hold ten
            // styles with it and nine without.
            if (TimeZoneVersion.g_bWeatherUnlocked)
            {
                sty = new SiteLabelStyle();
                sty.StyleDisplayName = "Weather";
                sty.ShowWeatherCondition = true;
                sty.UserStyle = false;
                sty.SubLabelStyle.FontStyle = FontStyles.Italic;
                sty.SubLabelStyle.FontSize = 20;
                sty.SymbolTemplateName = "dotWeather";
                sty.ButtonTemplateName = "btnDefault";
                sty.SymbolWidth = 40;
                sty.SymbolCenter = 20;
                sty.TextOffset = 20;
                m_alSiteLabelStyles.Add(sty);
            }

            sty = new SiteLabelStyle();
            sty.StyleDisplayName = "Aircraft";
            sty.UserStyle = false;
            sty.SubLabelStyle.FontStyle = FontStyles.Italic;
            sty.SubLabelStyle.FontSize = 20;
            sty.SymbolTemplateName = "dotAircraft";
            sty.ButtonTemplateName = "btnDefault";
            sty.SymbolWidth = 24;
            sty.SymbolCenter = 12;
            sty.TextOffset = 22;
            m_alSiteLabelStyles.Add(sty);

            sty = new SiteLabelStyle();
            sty.StyleDisplayName = "Tool";
            sty.UserStyle = false;
            sty.SubLabelStyle.FontStyle = FontStyles.Italic;
            sty.SubLabelStyle.FontSize = 20;
            sty.SymbolTemplateName = "dotTool";
            sty.ButtonTemplateName = "btnDefault";
            sty.SymbolWidth = 28;
            sty.SymbolCenter = 14;
            sty.TextOffset = 20;
            m_alSiteLabelStyles.Add(sty);

            sty = new SiteLabelStyle();
            sty.StyleDisplayName = "Person";
            sty.UserStyle = false;
            sty.SubLabelStyle.FontStyle = FontStyles.Italic;
            sty.SubLabelStyle.FontSize = 20;
            sty.SymbolTemplateName = "dotPerson";
            sty.ButtonTemplateName = "btnDefault";
            sty.SymbolWidth = 28;
            sty.SymbolCenter = 14;
            sty.TextOffset = 20;
            m_alSiteLabelStyles.Add(sty);

            sty = new SiteLabelStyle();
            sty.StyleDisplayName = "People";
            sty.UserStyle = false;
            sty.SubLabelStyle.FontStyle = FontStyles.Italic;
            sty.SubLabelStyle.FontSize = 20;
            sty.SymbolTemplateName = "dotPeople";
            sty.ButtonTemplateName = "btnDefault";
            sty.SymbolWidth = 30;
            sty.SymbolCenter = 15;
            sty.TextOffset = 20;
            m_alSiteLabelStyles.Add(sty);

            sty = new SiteLabelStyle();
            sty.StyleDisplayName = "Team";
            sty.UserStyle = false;
            sty.SubLabelStyle.FontStyle = FontStyles.Italic;
            sty.SubLabelStyle.FontSize = 20;
            sty.SymbolTemplateName = "dotTeam";
            sty.ButtonTemplateName = "btnDefault";
            sty.SymbolWidth = 34;
            sty.SymbolCenter = 17;
            sty.TextOffset = 22;
            m_alSiteLabelStyles.Add(sty);

            sty = new SiteLabelStyle();
            sty.StyleDisplayName = "Simple";
            sty.UserStyle = false;
            sty.SubLabelStyle.FontStyle = FontStyles.Italic;
            sty.SubLabelStyle.FontSize = 20;
            sty.SymbolTemplateName = "dotSimple";
            sty.ButtonTemplateName = "btnDefault";
            sty.SymbolWidth = 19;
            sty.SymbolCenter = 9.5;
            sty.TextOffset = 9;
            m_alSiteLabelStyles.Add(sty);

            sty = new SiteLabelStyle();
            sty.StyleDisplayName = "Square";
            sty.UserStyle = false;
            sty.SubLabelStyle.FontStyle = FontStyles.Italic;
            sty.SubLabelStyle.FontSize = 20;
            sty.SymbolTemplateName = "dotSquare";
            sty.ButtonTemplateName = "btnDefault";
            sty.SymbolWidth = 17;
            sty.SymbolCenter = 8.5;
            sty.TextOffset = 9;
            m_alSiteLabelStyles.Add(sty);

            sty = new SiteLabelStyle();
            sty.StyleDisplayName = "Star";
            sty.UserStyle = false;
            sty.SubLabelStyle.FontStyle = FontStyles.Italic;
            sty.SubLabelStyle.FontSize = 20;
            sty.SymbolTemplateName = "dotStar";
            sty.ButtonTemplateName = "btnDefault";
            sty.SymbolWidth = 33;
            sty.SymbolCenter = 16.5;
            sty.TextOffset = 22;
            m_alSiteLabelStyles.Add(sty);
        }

        /// <summary>
        /// Returns the first clock with the given ID, or null when none matches; the empty catch
        /// also yields null if the scan throws.
        /// </summary>
        public ClockSettings GetClockSettingsByID(Guid id)
        {
            try
            {
                foreach (ClockSettings cs in m_alClockSettings)
                {
                    if (cs.ID == id)
                    {
                        return cs;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Matches on the label attached to a clock, passing over clocks whose LabelSettings is
        /// null.
        /// </summary>
        public ClockSettings GetClockSettingsByLabelID(Guid id)
        {
            try
            {
                foreach (ClockSettings cs in m_alClockSettings)
                {
                    if (cs.LabelSettings != null && cs.LabelSettings.LabelID == id)
                    {
                        return cs;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Same first-match search by ID, over the countdown list instead of the clock list.
        /// </summary>
        public ClockSettings GetCountdownClockSettingsByID(Guid id)
        {
            try
            {
                foreach (ClockSettings cs in m_alCountdownSettings)
                {
                    if (cs.ID == id)
                    {
                        return cs;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Finds the weather document whose ClockSettings has the given ID; the first match wins,
        /// otherwise null.
        /// </summary>
        public WeatherDocument GetWeatherConditionsByID(Guid id)
        {
            try
            {
                foreach (WeatherDocument wd in m_alWeatherConditions)
                {
                    if (wd.ClockSettings.ID == id)
                    {
                        return wd;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Same search keyed by the clock's label ID; the null checks let documents without a clock
        /// or a label be passed over.
        /// </summary>
        public WeatherDocument GetWeatherConditionsByLabelID(Guid id)
        {
            try
            {
                foreach (WeatherDocument wd in m_alWeatherConditions)
                {
                    if (wd.ClockSettings != null && 
                        wd.ClockSettings.LabelSettings != null && wd.ClockSettings.LabelSettings.LabelID == id)
                    {
                        return wd;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// The break right after Remove stops the foreach before it advances again, since a List
        /// enumerator throws once its list has changed. When no countdown has the ID, the list is
        /// left as it is.
        /// </summary>
        public void RemoveCountdownClock(ClockSettings cs)
        {
            try
            {
                foreach (ClockSettings csTest in m_alCountdownSettings)
                {
                    if (csTest.ID == cs.ID)
                    {
                        m_alCountdownSettings.Remove(cs);
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the first entry equal to dcs, and the loop ends at once after Remove so the
        /// enumerator is never advanced over a changed list. Nothing happens when dcs is not in the
        /// list.
        /// </summary>
        public void RemoveDesktopClock(DesktopClockSettings dcs)
        {
            try
            {
                foreach (DesktopClockSettings dcsTest in m_alDesktopClockSettings)
                {
                    if (dcsTest == dcs)
                    {
                        m_alDesktopClockSettings.Remove(dcs);
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Styles are keyed by StyleDisplayName: only the first style with that name is removed,
        /// and an unknown name leaves the list unchanged. Site labels that refer to the name are
        /// not touched here.
        /// </summary>
        public void RemoveNamedSiteLabelStyle(string strStyle)
        {
            try
            {
                foreach (SiteLabelStyle sls in m_alSiteLabelStyles)
                {
                    if (sls.StyleDisplayName == strStyle)
                    {
                        m_alSiteLabelStyles.Remove(sls);
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces the style in place so it keeps its position in the list. Only the first style
        /// with the same display name is swapped; when none matches, nothing is added. An index
        /// loop is used because RemoveAt and Insert work by position, and the break ends it right
        /// after the change.
        /// </summary>
        public void ReplaceSiteLabelStyle(SiteLabelStyle slsNew)
        {
            try
            {
                for (int i = 0; i < m_alSiteLabelStyles.Count; i++)
                {
                    SiteLabelStyle sls = m_alSiteLabelStyles[i];
                    if (sls.StyleDisplayName == slsNew.StyleDisplayName)
                    {
                        m_alSiteLabelStyles.RemoveAt(i);
                        m_alSiteLabelStyles.Insert(i, slsNew);
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the first-run clocks: a "Default" group of thirteen cities and a "World Markets"
        /// group of twenty-four. AddClock appends each clock, then the next line casts its style to
        /// AnalogClockStyle and picks the WallClock or DarkWallClock face. The explicit
        /// UserSortOrder values number each group from 0; for the first clock of a group AddClock
        /// leaves the order as copied from the template, so the explicit 0 is what sets it.
        /// </summary>
        protected void BuildDefaultClockList()
        {
            // Major North American Cities

            ClockSettings cs = AddClock("Seattle, WA US", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 0;

            cs = AddClock("Denver, CO US", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 1;

            // Denver's ID is stored as both the MoreInformation and the Weather clock ID in the
            // application settings; New York and London are stored the same way below as the left
            // and right clocks, all from the "Default" group.
            BraveRel.Properties.Settings.Default.MoreInformationClockSettingsID = cs.ID;
            BraveRel.Properties.Settings.Default.WeatherClockSettingsID = cs.ID;

            cs = AddClock("Chicago, IL US", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 2;

            cs = AddClock("New York, NY US", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 3;

            BraveRel.Properties.Settings.Default.LeftClockSettingsID = cs.ID;

            // World

            cs = AddClock("São Paulo, BR", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 4;

            cs = AddClock("London, UK", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 5;

            // This is the London clock of the "Default" group; a separate London clock is added to
            // "World Markets" further down.
            BraveRel.Properties.Settings.Default.RightClockSettingsID = cs.ID;

            cs = AddClock("UTC, EARTH", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 6;

            cs = AddClock("Berlin, DE", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 7;

            cs = AddClock("Johannesburg, ZA", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 8;

            cs = AddClock("Moscow, RU", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 9;

            cs = AddClock("Shanghai, CN", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 10;

            cs = AddClock("Tokyo, JP", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 11;

            cs = AddClock("Sydney, NSW AU", "Default");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 12;

            // World Markets

            cs = AddClock("Brussels, BE", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 0;

            cs = AddClock("Buenos Aires, AR", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 1;

            cs = AddClock("Cairo, EG", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 2;

            cs = AddClock("Hong Kong, CN", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 3;

            cs = AddClock("Jakarta, ID", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 4;

            cs = AddClock("Karachi, PK", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 5;

            cs = AddClock("Kuala Lumpur, MY", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 6;

            cs = AddClock("London, UK", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 7;

            cs = AddClock("Makati, PH", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 8;

            cs = AddClock("Mexico City, MX", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 9;

            cs = AddClock("Mumbai, IN", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 10;

            cs = AddClock("New York, NY US", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 11;

            cs = AddClock("Paris, FR", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 12;

            cs = AddClock("Santiago, CL", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 13;

            cs = AddClock("São Paulo, BR", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 14;

            cs = AddClock("Seoul, KR", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 15;

            cs = AddClock("Shanghai, CN", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 16;

            cs = AddClock("Singapore, SG", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 17;

            cs = AddClock("Sydney, NSW AU", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 18;

            cs = AddClock("Taipei, TW", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 19;

            cs = AddClock("Tel Aviv, IL", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 20;

            cs = AddClock("Tokyo, JP", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 21;

            cs = AddClock("Toronto, ON CA", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "WallClock";
            cs.UserSortOrder = 22;

            cs = AddClock("Zurich, CH", "World Markets");
            ((AnalogClockStyle)cs.ClockStyle).ClockStyleName = "DarkWallClock";
            cs.UserSortOrder = 23;
        }

        /// <summary>
        /// Four preset countdowns, spring through winter, each on the "UTC, EARTH" key, with its
        /// next date taken from SeasonsTable when the list is built. Only CityKey is set here; the
        /// City object is not resolved as it is on the load path.
        /// </summary>
        protected void BuildDefaultCountdownList()
        {
            ClockSettings cs = new ClockSettings();
            cs.CityKey = "UTC, EARTH";
            cs.IsCountdownClock = true;
            cs.CountdownClockSettings.PresetEvent = true;
            cs.CountdownClockSettings.EventDescription = "Spring";
            cs.CountdownClockSettings.EventDateTime = SeasonsTable.GetNextSpring();
            m_alCountdownSettings.Add(cs);

            cs = new ClockSettings();
            cs.CityKey = "UTC, EARTH";
            cs.IsCountdownClock = true;
            cs.CountdownClockSettings.PresetEvent = true;
            cs.CountdownClockSettings.EventDescription = "Summer";
            cs.CountdownClockSettings.EventDateTime = SeasonsTable.GetNextSummer();
            m_alCountdownSettings.Add(cs);

            cs = new ClockSettings();
            cs.CityKey = "UTC, EARTH";
            cs.IsCountdownClock = true;
            cs.CountdownClockSettings.PresetEvent = true;
            cs.CountdownClockSettings.EventDescription = "Autumn";
            cs.CountdownClockSettings.EventDateTime = SeasonsTable.GetNextAutumn();
            m_alCountdownSettings.Add(cs);

            cs = new ClockSettings();
            cs.CityKey = "UTC, EARTH";
            cs.IsCountdownClock = true;
            cs.CountdownClockSettings.PresetEvent = true;
            cs.CountdownClockSettings.EventDescription = "Winter";
            cs.CountdownClockSettings.EventDateTime = SeasonsTable.GetNextWinter();
            m_alCountdownSettings.Add(cs);
        }

        /// <summary>
        /// Adds a clock for a city key to a group and returns it, or returns null and adds nothing
        /// when the city is unknown or its status is not "OK". The new clock copies
        /// DefaultClockSettings and gets the next UserSortOrder in its group. Example: a group
        /// holding orders 0 to 5, with another group at 12, gives 6; an empty group leaves the
        /// order as copied from the template.
        /// </summary>
        public ClockSettings AddClock(string strCityKey, string strGroupName)
        {
            City city = SpaceTimeManager.GetCity(strCityKey);
            if (city != null && city.Status == "OK")
            {
                // The same country rules as GetWeatherLocation, applied only when the weather flag
                // is set.
                if (TimeZoneVersion.g_bWeatherUnlocked)
                {
                    if (city.CountryCode == "US")
                    {
                        city.WeatherLocation = SpaceTimeManager.GetWeatherLocation(city.CountryCode, city.CityName, city.StateCode);
                    }
                    else if (city.CountryCode == "EARTH")
                    {
                        city.WeatherLocation = SpaceTimeManager.GetWeatherLocation("UK", "Greenwich", "");
                    }
                    else
                    {
                        city.WeatherLocation = SpaceTimeManager.GetWeatherLocation(city.CountryCode, city.CityName, "");
                    }
                }

                ClockSettings cs = new ClockSettings(DefaultClockSettings, city);
                cs.GroupName = strGroupName;

                // -1 means no clock in the group has been seen yet; the outer test only skips
                // lower orders, and the group test decides whether a clock counts at all.
                int nMaxSortOrder = -1;
                foreach (ClockSettings cs2 in m_alClockSettings)
                {
                    if (cs2.UserSortOrder > nMaxSortOrder)
                    {
                        if (cs2.GroupName == strGroupName)
                        {
                            nMaxSortOrder = cs2.UserSortOrder;
                        }
                    }
                }
                if (nMaxSortOrder > -1)
                {
                    cs.UserSortOrder = nMaxSortOrder + 1;
                }

                // Appended at the end, so list order does not follow UserSortOrder;
                // DiscernClockGroups is not called here, so a new group name shows in
                // ClockGroupNames only after it runs.
                m_alClockSettings.Add(cs);

                return cs;
            }

            return null;
        }

        /// <summary>
        /// Creates a site label at the city's coordinates, named after the city, with automatic
        /// placement, a position dot, lower-right position and the "Default" style, and appends it
        /// to the site label list. Returns the City, or null when the city is unknown or not "OK",
        /// in which case slsNew is left unchanged.
        /// </summary>
        public City AddSiteLabel(string strCityKey, ref SiteLabelSettings slsNew)
        {
            City city = SpaceTimeManager.GetCity(strCityKey);
            if (city != null && city.Status == "OK")
            {
                SiteLabelSettings sls = new SiteLabelSettings();
                sls.LabelID = Guid.NewGuid();
                sls.Latitude = city.Latitude;
                sls.Longitude = city.Longitude;
                sls.SiteLabel = city.CityName;
                sls.SubTextLabel = "";
                sls.UseAutoLabelPlacement = true;
                sls.DisplayPositionDot = true;
                sls.LabelPosition = BraveRel.Controls.SiteLabelSettings.SiteLabelPosition.LowerRight;
                sls.SiteLabelStyleDisplayName = "Default";
                m_alSiteLabelSettings.Add(sls);
                // The ref parameter receives the very object stored in the list, so the caller's
                // later edits change the saved label.
                slsNew = sls;

                return city;
            }

            return null;
        }

        /// <summary>
        /// Ages each document's LastWeatherUpdate by one day, so 10:00 today becomes 10:00
        /// yesterday; nothing is fetched by this method itself.
        /// </summary>
        public void RefreshWeather()
        {
            foreach (WeatherDocument wd in WeatherConditions)
            {
                wd.LastWeatherUpdate = wd.LastWeatherUpdate.AddDays(-1);
            }
        }
    }
}
