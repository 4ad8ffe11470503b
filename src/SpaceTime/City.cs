/*
 * Holds one city's name, country and state codes, coordinates, time-zone name and a user flag. A
 * city is built from a <city> XML element, from a country's or a state's capital, or left empty.
 * GetXml writes the same attributes that the XElement constructor reads, so a city survives a
 * round trip through a string. The zone object is looked up through SpaceTimeManager from the
 * stored name on first use. The display properties derive offset, abbreviation and coordinate text
 * from these fields, and CompareTo orders cities by whichever property the shared static
 * gstrCitySortKey names, an order that CityReverseSort inverts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// A city of CityData.xml or one added by the user: name, country and state codes, position
    /// and the time zone it keeps.
    /// </summary>
    public class City : System.IComparable
    {
        /// <summary>
        /// The property that CompareTo sorts by (see SpaceTimeManager.GetCityValueList).
        /// </summary>
        public static string gstrCitySortKey = "CityKey";

        public string Status { get { return m_strStatus; } set { m_strStatus = value; } }
        public Guid CityID { get { return m_guidCityID; } set { m_guidCityID = value; } }
        public string CityName { get { return m_strCityName; } set { m_strCityName = value; } }
        public string CountryCode { get { return m_strCountryCode; } set { m_strCountryCode = value; } }
        public string StateCode { get { return m_strStateCode; } set { m_strStateCode = value; } }
        public double Latitude { get { return m_fLatitude; } set { m_fLatitude = value; } }
        public double Longitude { get { return m_fLongitude; } set { m_fLongitude = value; } }
        public bool UserCity { get { return m_bUserCity; } set { m_bUserCity = value; } }
        public WeatherLocation WeatherLocation { get { return m_weatherLocation; } set { m_weatherLocation = value; } }

        /// <summary>
        /// "Name, CC", or "Name, ST CC" for a city with a state code.
        /// </summary>
        public string CityKey
        {
            // For CityName "Paris" and CountryCode "FR" this gives "Paris, FR". With StateCode
            // "TX", "Austin" and "US" it gives "Austin, TX US". CityList uses this text as its
            // dictionary key, so two cities that produce the same text cannot both be loaded.
            get
            {
                if (m_strStateCode.Length > 0)
                    return m_strCityName + ", " + m_strStateCode + " " + m_strCountryCode;
                return m_strCityName + ", " + m_strCountryCode;
            }
        }

        /// <summary>
        /// The zone is looked up by its name the first time it is asked for, so the city list can
        /// be read before the zone list.
        /// </summary>
        public TimeZone TimeZoneObject
        {
            get
            {
                // A failed lookup leaves m_tz null, so the lookup is tried again on each later
                // read. An empty name skips the lookup, and the zone stays null.
                if (m_tz == null && m_strTimezoneName.Length > 0)
                    m_tz = SpaceTimeManager.GetTimeZone(m_strTimezoneName);
                return m_tz;
            }
            set
            {
                m_tz = value;
                // Keeping the name in step means GetXml writes the new zone. Assigning null clears
                // the name, which also stops later lookups.
                m_strTimezoneName = (value != null) ? value.ZoneName : "";
            }
        }

        public string TimezoneName { get { return m_strTimezoneName; } }

        public TimeSpan CurrentGMTOffset
        {
            get
            {
                if (TimeZoneObject == null)
                    return TimeSpan.Zero;
                return TimeZoneObject.CurrentOffset;
            }
        }

        public string CurrentTimeZoneAbbreviation
        {
            get
            {
                if (TimeZoneObject == null)
                    return "";
                return TimeZoneObject.CurrentAbbreviation;
            }
        }

        public string CurrentGMTOffsetString
        {
            get
            {
                TimeSpan ts = CurrentGMTOffset;
                // Duration strips the sign, so the format sees a positive span. An offset of minus
                // five hours gives "-05:00", five and a half hours gives "+05:30", and zero or no
                // zone gives "+00:00".
                return ((ts < TimeSpan.Zero) ? "-" : "+") + ts.Duration().ToString(@"hh\:mm");
            }
        }

        public string LatitudeString
        {
            // A latitude of -33.8688 prints as "33.8688° S". Zero counts as north, and by the same
            // rule a zero longitude counts as east below.
            get { return Math.Abs(m_fLatitude).ToString("f4") + "° " + ((m_fLatitude < 0) ? "S" : "N"); }
        }

        public string LongitudeString
        {
            get { return Math.Abs(m_fLongitude).ToString("f4") + "° " + ((m_fLongitude < 0) ? "W" : "E"); }
        }

        public string UserCityString
        {
            get { return m_bUserCity ? "Yes" : "No"; }
        }

        /// <summary>
        /// Status stays "NULL" for a city made with the empty constructor, and CityList treats any
        /// Status other than "OK" as a failure.
        /// </summary>
        private string m_strStatus = "NULL";
        private Guid m_guidCityID = Guid.Empty;
        private string m_strCityName = "";
        private string m_strCountryCode = "";
        private string m_strStateCode = "";
        private double m_fLatitude = 0.0;
        private double m_fLongitude = 0.0;
        private string m_strTimezoneName = "";
        private TimeZone m_tz = null;
        private bool m_bUserCity = false;
        private WeatherLocation m_weatherLocation = null;

        public City()
        {
        }

        /// <summary>
        /// Reads what GetXml writes (the user-added cities kept in the settings).
        /// </summary>
        public City(string strXml)
            : this(XElement.Parse(strXml))
        {
        }

        /// <summary>
        /// Reads one &lt;city&gt; element. A parse failure puts the exception message into Status.
        /// </summary>
        public City(XElement node)
        {
            // Only the attribute reading is guarded. City(string) calls XElement.Parse before this
            // body runs, so malformed text throws to its caller. Attributes read before a failing
            // one keep their values in the half-built city.
            try
            {
                m_strStatus = "OK";
                if (node.Attribute("CityID") != null)
                    m_guidCityID = new Guid(node.Attribute("CityID").Value);
                if (node.Attribute("CityName") != null)
                    m_strCityName = node.Attribute("CityName").Value;
                if (node.Attribute("CountryCode") != null)
                    m_strCountryCode = node.Attribute("CountryCode").Value;
                if (node.Attribute("StateCode") != null)
                    m_strStateCode = node.Attribute("StateCode").Value;
                if (node.Attribute("Latitude") != null)
                    m_fLatitude = Double.Parse(node.Attribute("Latitude").Value, CultureInfo.InvariantCulture);
                if (node.Attribute("Longitude") != null)
                    m_fLongitude = Double.Parse(node.Attribute("Longitude").Value, CultureInfo.InvariantCulture);
                if (node.Attribute("TimezoneName") != null)
                    m_strTimezoneName = node.Attribute("TimezoneName").Value;
                if (node.Attribute("UserCity") != null)
                    m_bUserCity = Boolean.Parse(node.Attribute("UserCity").Value);
            }
            catch (Exception ex)
            {
                m_strStatus = ex.Message;
            }
        }

        /// <summary>
        /// The capital of a country, placed where the country's first time zone is located.
        /// </summary>
        public City(Country country)
        {
            m_strStatus = "OK";
            m_guidCityID = Guid.NewGuid();
            m_strCityName = country.Capital;
            m_strCountryCode = country.CountryCode;
            List<TimeZone> lstTZ = SpaceTimeManager.GetTimeZoneValueList(country);
            // A country with no zones gives a capital with no zone, at latitude 0 and longitude 0.
            if (lstTZ != null && lstTZ.Count > 0)
            {
                // The zone is set through the property, so the zone name is filled in too and
                // GetXml records it.
                TimeZoneObject = lstTZ[0];
                m_fLatitude = lstTZ[0].Lat;
                m_fLongitude = lstTZ[0].Lon;
            }
        }

        /// <summary>
        /// The capital of a state, at the state's position and in the state's zone.
        /// </summary>
        public City(State state)
        {
            m_strStatus = "OK";
            m_guidCityID = Guid.NewGuid();
            m_strCityName = state.Capital;
            m_strCountryCode = state.CountryCode;
            m_strStateCode = state.StateCode;
            m_fLatitude = state.Latitude;
            m_fLongitude = state.Longitude;
            m_strTimezoneName = state.TimezoneName;
        }

        public string GetXml()
        {
            // The "B" format wraps the Guid in braces, a form the Guid constructor above accepts
            // when reading it back.
            XElement node = new XElement("city",
                new XAttribute("CityID", m_guidCityID.ToString("B")),
                new XAttribute("CityName", m_strCityName),
                new XAttribute("CountryCode", m_strCountryCode),
                new XAttribute("StateCode", m_strStateCode),
                new XAttribute("Latitude", m_fLatitude.ToString("f6", CultureInfo.InvariantCulture)),
                new XAttribute("Longitude", m_fLongitude.ToString("f6", CultureInfo.InvariantCulture)),
                new XAttribute("TimezoneName", m_strTimezoneName),
                new XAttribute("UserCity", m_bUserCity ? "true" : "false"));
            return node.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Compares by the property named in gstrCitySortKey; any other key sorts by CityKey.
        /// </summary>
        public int CompareTo(object obj)
        {
            City c = (City)obj;
            // The sort key is static, so it affects every comparison in the process and must be
            // set before sorting. Ordering by CountryCode compares the country code joined with
            // CityKey, so cities of one country fall in CityKey order.
            if (gstrCitySortKey == "CountryCode")
                return (this.CountryCode + this.CityKey).CompareTo(c.CountryCode + c.CityKey);
            else if (gstrCitySortKey == "CurrentTimeZoneAbbreviation")
                return this.CurrentTimeZoneAbbreviation.CompareTo(c.CurrentTimeZoneAbbreviation);
            else if (gstrCitySortKey == "CurrentGMTOffset")
                return this.CurrentGMTOffset.CompareTo(c.CurrentGMTOffset);
            else if (gstrCitySortKey == "Latitude")
                return this.Latitude.CompareTo(c.Latitude);
            else if (gstrCitySortKey == "Longitude")
                return this.Longitude.CompareTo(c.Longitude);
            else if (gstrCitySortKey == "UserCity")
                return this.UserCity.CompareTo(c.UserCity);
            return this.CityKey.CompareTo(c.CityKey);
        }
    }

    /// <summary>
    /// Sorts cities in the reverse of their CompareTo order.
    /// </summary>
    public class CityReverseSort : IComparer<City>
    {
        public int Compare(City x, City y)
        {
            // Swapping the arguments reverses whatever order gstrCitySortKey selects.
            return y.CompareTo(x);
        }
    }
}
