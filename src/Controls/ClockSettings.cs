using System;
using System.Drawing.Design;
using System.Windows.Media;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using BraveRel.SpaceTime;

namespace BraveRel.Controls
{
    /// <summary>
    /// Clocks are ordered by CompareTo, which sorts on the field named by the shared
    /// City.gstrCitySortKey, so every clock in one sort uses the same key.
    /// </summary>
    [XmlRoot(ElementName = "ClockSettings", IsNullable = false)]
    public class ClockSettings : IComparable
    {
        /// <summary>
        /// Each new instance gets a fresh ID. Deserialization and CopySettings overwrite it through
        /// the setter.
        /// </summary>
        private Guid m_guidID = System.Guid.NewGuid();
        /// <summary>
        /// GUID identifying the clock.
        /// </summary>
        public Guid ID
        {
            get { return m_guidID; }
            set { m_guidID = value; }
        }

        /// <summary>
        /// -1 means no user order has been stored yet.
        /// </summary>
        private int m_nSortOrder = -1;
        /// <summary>
        /// In case a custom sort order is applied to a group of clocks by the user, we need a way to persist that sorting order. 
        /// </summary>
        public int UserSortOrder
        {
            get { return m_nSortOrder; }
            set { m_nSortOrder = value; }
        }

        /// <summary>
        /// Status has no setter, so XmlSerializer neither writes nor reads it.
        /// </summary>
        private string m_strStatus = "NULL";
        /// <summary>
        /// Status of the clock. Initial value is NULL.
        /// </summary>
        public string Status { get { return m_strStatus; } }

        private string m_strGroupName = "Default";
        /// <summary>
        /// Each clock is associated with a named group.
        /// </summary>
        public string GroupName { get { return m_strGroupName; } set { m_strGroupName = value; } }

        private MediaSettings m_mediaSettings = new MediaSettings();
        public MediaSettings MediaSettings { get { return m_mediaSettings; } set { m_mediaSettings = value; } }

        private string m_strData = "";    // holds extra data
        public string Data { get { return m_strData; } set { m_strData = value; } }

        /// <summary>
        /// Citykey is the key to finding the correct city in the city database file; so the value here
        /// can be looked up to return the desired city when the clock is initialised.
        /// </summary>
        private string m_strCityKey = "London, UK";
        private ClockType m_ClockType;
        /// <summary>
        /// Clocks can be either "analog" or "digital". Setting the type creates the matching clock style.
        /// </summary>
        public ClockType ClockType
        {
            get { return m_ClockType; }
            // Each assignment replaces ClockStyle with a default style for the new type. Any style
            // set earlier is lost, so the type has to be set before the style.
            set
            {
                m_ClockType = value;

                switch (m_ClockType)
                {
                    case ClockType.Analog:
                        m_clockStyle = new AnalogClockStyle();
                        break;
                    case ClockType.Digital:
                        m_clockStyle = new DigitalClockStyle();
                        break;
                }
            }
        }

        private ClockStyleBase m_clockStyle;
        /// <summary>
        /// Clock styles define how a clock appears in the UI window.
        /// </summary>
        public ClockStyleBase ClockStyle { get { return m_clockStyle; } set { m_clockStyle = value; } }

        private SiteLabelSettings m_labelSettings;
        /// <summary>
        /// Label setting defines clock label colour, height etc
        /// </summary>
        public SiteLabelSettings LabelSettings { get { return m_labelSettings; } set { m_labelSettings = value; } }

        private City m_City;
        /// <summary>
        /// City shown by the clock; setting it also updates the city key.
        /// </summary>
        [XmlIgnore]
        public City City { get { return m_City; } set { m_City = value; if (m_City != null) { m_strCityKey = m_City.CityKey; } } }
        public string CityKey { get { return m_strCityKey; } set { m_strCityKey = value; } }

        private bool m_bWeatherLocationSearchCancelled = false;
        [XmlIgnore]
        public bool WeatherLocationSearchCancelled { get { return m_bWeatherLocationSearchCancelled; } set { m_bWeatherLocationSearchCancelled = value; } }

        private string m_strAltWeatherLocKey = "";
        public string AltWeatherLocKey { get { return m_strAltWeatherLocKey; } set { m_strAltWeatherLocKey = value; } }

        private bool m_bCountdownClock = false;
        public bool IsCountdownClock
        {
            get { return m_bCountdownClock; }
            // Setting true keeps any existing countdown settings and creates defaults only when
            // there are none. Setting false discards them.
            set
            {
                m_bCountdownClock = value;
                if (m_bCountdownClock)  // set up default settings
                {
                    if (m_countdownClockSettings == null)
                        m_countdownClockSettings = new CountdownClockSettings();
                }
                else
                {
                    m_countdownClockSettings = null;
                }
            }
        }

        private CountdownClockSettings m_countdownClockSettings;
        public CountdownClockSettings CountdownClockSettings { get { return m_countdownClockSettings; } set { m_countdownClockSettings = value; } }

        private bool m_bIs24Hour = false;
        /// <summary>
        /// Whether the clock shows 24-hour time; not persisted.
        /// </summary>
        [XmlIgnore]
        public bool Is24Hour { get { return m_bIs24Hour; } set { m_bIs24Hour = value; } }

        private bool m_bWeatherRequested = false;   // flags whether weather is requested by user
        [XmlIgnore]
        public bool WeatherRequested { get { return m_bWeatherRequested; } set { m_bWeatherRequested = value; } }

        private Color m_clrGlowColor = Color.FromRgb(116, 248, 255); // default blueish glow
        /// <summary>
        /// Glow colour of the clock; the default value is a blueish glow.
        /// </summary>
        public Color GlowColor
        {
            get { return m_clrGlowColor; }
            set { m_clrGlowColor = value; }
        }

        /// <summary>
        /// Whether the glow colour varies or remains constant.
        /// </summary>
        private VaryGlowColor m_varyGlowColor;
        public VaryGlowColor VaryGlowColor { get { return m_varyGlowColor; } set { m_varyGlowColor = value; } }

        public ClockSettings()
        {
            ClockType = ClockType.Analog;   // use set property to get creation of proper clock style object...
        }

        public ClockSettings(bool bCountdown)
        {
            ClockType = ClockType.Analog;   // use set property to get creation of proper clock style object...
            IsCountdownClock = true;
        }

        /// <summary>
        /// city must not be null, because its key is read at once.
        /// </summary>
        public ClockSettings(City city)
        {
            ClockType = ClockType.Analog;
            m_City = city;
            m_strCityKey = city.CityKey;
        }

        public ClockSettings(ClockSettings csDefault, City city)
        {
            // The template's ID is copied first, then replaced, so the new clock never shares the
            // template's identity.
            CopySettings(csDefault);
            ID = System.Guid.NewGuid();
            // The city is assigned after the copy so that it overrides the template's city and
            // key.
            m_City = city;
            m_strCityKey = city.CityKey;
        }


        #region IComparable members
        /// <summary>
        /// obj must be a ClockSettings with City set. Unknown sort keys fall back to CityID.
        /// </summary>
        public int CompareTo(object obj)
        {
            ClockSettings csHere = (ClockSettings)obj;
            if (City.gstrCitySortKey == "CityKey")
            {
                return this.City.CityKey.CompareTo(csHere.City.CityKey);
            }
            else if (City.gstrCitySortKey == "CountryCode")
            {
                // Country code with the city key appended, so clocks in the same country are
                // ordered by key.
                return (this.City.CountryCode + this.City.CityKey).CompareTo(csHere.City.CountryCode + csHere.City.CityKey);
            }
            else if (City.gstrCitySortKey == "CurrentTimeZoneAbbreviation")
            {
                return this.City.CurrentTimeZoneAbbreviation.CompareTo(csHere.City.CurrentTimeZoneAbbreviation);
            }
            else if (City.gstrCitySortKey == "CurrentGMTOffset")
            {
                return this.City.CurrentGMTOffset.CompareTo(csHere.City.CurrentGMTOffset);
            }
            else if (City.gstrCitySortKey == "Latitude")
            {
                return this.City.Latitude.CompareTo(csHere.City.Latitude);
            }
            else if (City.gstrCitySortKey == "Longitude")
            {
                return this.City.Longitude.CompareTo(csHere.City.Longitude);
            }
            else if (City.gstrCitySortKey == "CountdownEventDesc")
            {
                // When either clock has no countdown settings, the comparison falls through to the
                // CityID order below.
                if (this.CountdownClockSettings != null && csHere.CountdownClockSettings != null)
                {
                    return this.CountdownClockSettings.EventDescription.CompareTo(csHere.CountdownClockSettings.EventDescription);
                }
            }
            else if (City.gstrCitySortKey == "CountdownTime")
            {
                if (this.CountdownClockSettings != null && csHere.CountdownClockSettings != null)
                {
                    return this.CountdownClockSettings.EventDateTime.CompareTo(csHere.CountdownClockSettings.EventDateTime);
                }
            }
            else if (City.gstrCitySortKey == "UserSortOrder")
            {
                // for user-defined sort order of clocks, we use the stored user sort order
                return this.UserSortOrder.CompareTo(csHere.UserSortOrder);
            }
            else
            {
                return this.City.CityID.CompareTo(csHere.City.CityID);
            }
            return this.City.CityID.CompareTo(csHere.City.CityID);
        }
        #endregion IComparable members

        public void CopySettings(ClockSettings cs)
        {
            // The source's ID is kept, so the copy counts as the same clock.
            this.ID = new Guid(cs.ID.ToString("D"));   // use Guid.ToString() with the "D" specifier to create a string which can be used to recreate the origin Guid
            // The ClockType setter builds a default style. It is replaced at once with a copy of
            // the source style, and the cast assumes the source style matches its type.
            this.ClockType = cs.ClockType;
            if (cs.ClockType == ClockType.Analog)
                this.ClockStyle = new AnalogClockStyle((AnalogClockStyle)cs.ClockStyle);
            else
                this.ClockStyle = new DigitalClockStyle((DigitalClockStyle)cs.ClockStyle);

            // The City reference is shared, not cloned. The setter also takes CityKey from it.
            this.City = cs.City;

            // Setting the flag creates default countdown settings, which are then replaced by a
            // copy of the source's.
            this.IsCountdownClock = cs.IsCountdownClock;
            if (this.IsCountdownClock)
            {
                this.CountdownClockSettings = new CountdownClockSettings(cs.CountdownClockSettings);
            }
            // GroupName, UserSortOrder, Data, LabelSettings, AltWeatherLocKey and Is24Hour are not
            // copied and keep this instance's values.
            this.MediaSettings = new MediaSettings(cs.MediaSettings);

            this.GlowColor = cs.GlowColor;
            this.VaryGlowColor = cs.VaryGlowColor;
        }
    }
}
