/*
 * TimeZone is built from a timezone XML element. It holds the base GMT offset in minutes, an
 * abbreviation format, a location and at most one STD and one DST rule in force in the year of
 * construction. Offsets, abbreviations and descriptions all come from those two rules, and
 * GetCurrentScheme picks between them by day of year. TimeZoneList is a dictionary of zones keyed
 * by ZoneName. It is filled from the data file (only zones with a current rule, plus Old→New
 * Backward links), from SpaceTimeManager.g_lstTimeZones filtered by country, or from the zones
 * named by a state list. Load failures go into Status rather than propagating.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// Inside BraveRel.SpaceTime this class hides System.TimeZone, so unqualified TimeZone in this
    /// namespace refers to it.
    /// </summary>
    public class TimeZone : IComparable
    { 
        private string m_strName = "";
        private string m_strZoneFormat = "";
        private TimeZoneRule m_tzrSTD;
        private TimeZoneRule m_tzrDST;
        /// <summary>
        /// The reference time is fixed at construction. Rule selection and each rule's EventDate
        /// use this year, so an instance kept into a new year still reports the old year's dates.
        /// </summary>
        private DateTime m_dtReference = DateTime.Now;
        /// <summary>
        /// This offset is in minutes: GetGMTOffset adds TotalMinutes to it, and CurrentOffset
        /// multiplies it by TicksPerMinute.
        /// </summary>
        private int m_nGMTOffset = 0;
        private string m_strCountryCode = "";
        /// <summary>
        /// The raw Latitude and Longitude strings are kept so that GetXml writes them back exactly
        /// as read.
        /// </summary>
        private string m_strLat = "";
        private string m_strLon = "";
        private bool m_bUser = false;
        /// <summary>
        /// Status stays NULL for the parameterless constructor. The XML constructor sets it to OK
        /// or to an exception message.
        /// </summary>
        private string m_strStatus = "NULL";
        private double m_fLat = 0.0;
        private double m_fLon = 0.0;

        public string Status
        {
            get
            {
                return m_strStatus;
            }
        }
        /// <summary>
        /// Holding a DST rule alone makes this true, whether or not an STD rule was kept.
        /// </summary>
        public bool HasDST
        {
            get
            {
                if (m_tzrDST != null)
                    return true;
                return false;
            }
        }
        public string ZoneName
        {
            get
            {
                return m_strName;
            }
        }
        /// <summary>
        /// When the STD rule is missing, the format's %s placeholder is dropped. Example: E%sT
        /// becomes ET. Without DST the format is returned unchanged.
        /// </summary>
        public string STDAbbreviation
        {
            get
            {
                if (HasDST)
                {
                    if (m_tzrSTD == null)
                        return m_strZoneFormat.Replace("%s", "");
                    return m_tzrSTD.ZoneAbbreviation;
                }
                return m_strZoneFormat;
            }
        }
        public string DSTAbbreviation
        {
            get
            {
                if (HasDST)
                {
                    if (m_tzrDST == null)
                        return "DST null";
                    return m_tzrDST.ZoneAbbreviation;
                }
                return m_strZoneFormat;
            }
        }
        /// <summary>
        /// A zone without DST fills the %s placeholder with S.
        /// </summary>
        public string CurrentAbbreviation
        {
            get
            {
                if (HasDST)
                {
                    if (GetCurrentScheme(System.DateTime.Now) == RuleType.DST)
                        return DSTAbbreviation;
                    return STDAbbreviation;
                }
                return m_strZoneFormat.Replace("%s", "S");
            }
        }
        /// <summary>
        /// Began or begins compares the current time with the event date in the reference year. The
        /// date and time are formatted with the current culture.
        /// </summary>
        public string DSTDescription
        {
            get
            {
                if (HasDST && m_tzrDST != null)
                {
                    string strText = "began";
                    if (DateTime.Now < m_tzrDST.EventDate)
                        strText = "begins";
                    return "Daylight Saving Time (" + DSTAbbreviation + ") " + strText + " " + m_tzrDST.EventDate.ToShortDateString() + " at " + m_tzrDST.EventDate.ToShortTimeString();
                }
                return "Does not observe Daylight Saving.";
            }
        }
        public string STDDescription
        {
            get
            {
                if (HasDST && m_tzrSTD != null)
                {
                    string strText = "began";
                    if (DateTime.Now < m_tzrSTD.EventDate)
                        strText = "begins";
                    return "Standard Time (" + STDAbbreviation + ") " + strText + " " + m_tzrSTD.EventDate.ToShortDateString() + " at " + m_tzrSTD.EventDate.ToShortTimeString();
                }
                return "Standard Time (" + STDAbbreviation + ") is all year.";
            }
        }
        /// <summary>
        /// The rule's saving offset is added to the base offset by GetGMTOffset. It is zero when
        /// the zone has no DST.
        /// </summary>
        public TimeSpan STDOffset
        {
            get
            {
                if (HasDST && m_tzrSTD != null)
                    return m_tzrSTD.SavingOffset;
                return new TimeSpan(0);
            }
        }
        public TimeSpan DSTOffset
        {
            get
            {
                if (HasDST && m_tzrDST != null)
                    return m_tzrDST.SavingOffset;
                return new TimeSpan(0);
            }
        }
        public TimeSpan CurrentOffset
        {
            get
            {
                // Minutes become ticks. Example: an offset of 330 minutes gives 05:30:00.
                return new TimeSpan(GetGMTOffset(System.DateTime.Now) * TimeSpan.TicksPerMinute);
            }
        }
        public DateTime STDDate
        {
            get
            {
                if (HasDST && m_tzrSTD != null)
                    return m_tzrSTD.EventDate;
                // 1 January 1900 stands for "no date" when no rule applies. The invariant culture
                // reads the string month first.
                return DateTime.Parse("1/1/1900", CultureInfo.InvariantCulture);
            }
        }
        public DateTime DSTDate
        {
            get
            {
                if (HasDST && m_tzrDST != null)
                    return m_tzrDST.EventDate;
                return DateTime.Parse("1/1/1900", CultureInfo.InvariantCulture);
            }
        }
        public RuleTimeIn STDRuleTimeIn
        {
            get
            {
                if (HasDST && m_tzrSTD != null)
                    return m_tzrSTD.ZoneRuleTimeIn;
                return RuleTimeIn.Local;
            }
        }
        public RuleTimeIn DSTRuleTimeIn
        {
            get
            {
                if (HasDST && m_tzrDST != null)
                    return m_tzrDST.ZoneRuleTimeIn;
                return RuleTimeIn.Local;
            }
        }
        /// <summary>
        /// A zone without DST always counts as current. Otherwise either kept rule must cover the
        /// current year in its FromYear..ToYear range. LoadTimeZones drops zones for which this is
        /// false.
        /// </summary>
        public bool HasCurrentRule
        {
            get
            {
                if (HasDST)
                {
                    if (m_tzrDST != null)
                    {
                        if (m_tzrDST.FromYear <= System.DateTime.Now.Year)
                        {
                            if (m_tzrDST.ToYear >= System.DateTime.Now.Year)
                                return true;
                        }
                    }
                    if (m_tzrSTD != null)
                    {
                        if (m_tzrSTD.FromYear <= System.DateTime.Now.Year)
                        {
                            if (m_tzrSTD.ToYear >= System.DateTime.Now.Year)
                                return true;
                        }
                    }
                }
                else
                    return true;
                return false;
            }
        }
        public double Lat
        {
            get { return m_fLat; }
            set { m_fLat = value; }
        }
        public string CountryCode
        {
            get { return m_strCountryCode; }
        }
        public double Lon
        {
            get { return m_fLon; }
            set { m_fLon = value; }
        }
        public bool User
        {
            set { m_bUser = value; }
            get { return m_bUser; }
        }

        public TimeZone()
        {
        }
        public TimeZone(XElement nodeTZ)
        {
            // Any parse error, such as a non-numeric GMTOffset or a coordinate string that is too
            // short, ends construction here. Fields read before the error keep their values and
            // Status holds the message.
            try
            {
                m_strStatus = "OK";
                if (nodeTZ.Attribute("ZoneName") != null)
                    m_strName = nodeTZ.Attribute("ZoneName").Value;

                if (nodeTZ.Attribute("GMTOffset") != null)
                    m_nGMTOffset = int.Parse(nodeTZ.Attribute("GMTOffset").Value);

                if (nodeTZ.Attribute("ZoneFormat") != null)
                    m_strZoneFormat = nodeTZ.Attribute("ZoneFormat").Value;

                XElement nodeLocation = nodeTZ.Element("zonelocation");

                if (nodeLocation != null)
                {
                    if (nodeLocation.Attribute("CountryCode") != null)
                        m_strCountryCode = nodeLocation.Attribute("CountryCode").Value;

                    if (nodeLocation.Attribute("Latitude") != null)
                    {
                        m_strLat = nodeLocation.Attribute("Latitude").Value;
                        m_fLat = ParseLatitude(m_strLat);
                    }
                    if (nodeLocation.Attribute("Longitude") != null)
                    {
                        m_strLon = nodeLocation.Attribute("Longitude").Value;
                        m_fLon = ParseLongitude(m_strLon);
                    }

                    IEnumerable<XElement> nodeRules = nodeLocation.Descendants("timezonerule");
                    if (nodeRules != null)
                    {
                        TimeZoneRule tzr = null;
                        foreach (XElement node in nodeRules)
                        {
                            // Rules are visited in document order, and each one computes its
                            // EventDate for the reference year.
                            tzr = new TimeZoneRule(node, m_dtReference, m_strZoneFormat);
                            // Example with reference year 2024 and rules DST 1990–2006, DST
                            // 2007–9999, STD 2007–9999: the first is rejected because 2006 < 2024,
                            // the second becomes the DST rule and the third the STD rule. A later
                            // matching rule of the same type overwrites an earlier one.
                            if (tzr.FromYear <= m_dtReference.Year)
                            {
                                if (tzr.ToYear >= m_dtReference.Year || tzr.ToYear == 9999)
                                {
                                    if (tzr.DSTorSTD == RuleType.STD)
                                        m_tzrSTD = tzr;
                                    else
                                        m_tzrDST = tzr;
                                }
                            }
                            // The loop stops as soon as one rule of each type is held.
                            if (m_tzrDST != null && m_tzrSTD != null)
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_strStatus = ex.Message;
            }
        }

        public int GetGMTOffset()
        {
            return GetGMTOffset(System.DateTime.Now);
        }
        /// <summary>
        /// The result is the base offset plus the saving offset of whichever rule is in force on
        /// dt. Example: a base of -300 with a DST saving of 60 minutes gives -240 while DST is in
        /// force.
        /// </summary>
        public int GetGMTOffset(System.DateTime dt)
        {
            if (HasDST)
            {
                if (GetCurrentScheme(dt) == RuleType.DST)
                    return m_nGMTOffset + (int)DSTOffset.TotalMinutes;
                return m_nGMTOffset + (int)STDOffset.TotalMinutes;
            }
            return m_nGMTOffset;
        }
        /// <summary>
        /// Only day of year is compared; the time of day and the year of dt are ignored. When DST
        /// starts earlier in the year than STD, days from the DST day through the STD day inclusive
        /// are DST. Example: DST on day 70, STD on day 308: day 200 is DST and day 320 is STD.
        /// </summary>
        public RuleType GetCurrentScheme(System.DateTime dt)
        {
            if (HasDST)
            {
                if (m_tzrDST != null && m_tzrSTD != null)
                {
                    if (m_tzrDST.EventDate.DayOfYear < m_tzrSTD.EventDate.DayOfYear)
                    {
                        if (m_tzrDST.EventDate.DayOfYear <= dt.DayOfYear)
                        {
                            if (m_tzrSTD.EventDate.DayOfYear >= dt.DayOfYear)
                                return RuleType.DST;
                        }
                        return RuleType.STD;
                    }
                }
                // This branch handles an STD event that comes before the DST event in the year.
                // Days from the STD day through the DST day inclusive are STD and all others are
                // DST. Example: STD on day 97, DST on day 274: day 200 is STD and day 10 is DST.
                if (m_tzrSTD != null)
                {
                    if (m_tzrSTD.EventDate.DayOfYear <= dt.DayOfYear)
                    {
                        if (m_tzrDST.EventDate.DayOfYear >= dt.DayOfYear)
                            return RuleType.STD;
                    }
                    return RuleType.DST;
                }
                return RuleType.STD;
            }
            return RuleType.STD;
        }

        /// <summary>
        /// The expected format is a sign character, two degree digits, two minute digits and
        /// optionally two second digits. Any first character other than - gives a positive value.
        /// Example: -3352 gives -(33 + 52/60) ≈ -33.8667. An empty string gives 0, and a string
        /// shorter than five characters throws into the constructor's catch.
        /// </summary>
        private double ParseLatitude(string strLat)
        {
            if (strLat.Length > 0)
            {
                char chrNorS = strLat[0];
                int nDegrees = int.Parse(strLat.Substring(1, 2));
                int nMinutes = int.Parse(strLat.Substring(3, 2));
                int nSeconds = 0;
                if (strLat.Length > 5)
                    nSeconds = int.Parse(strLat.Substring(5, 2));

                if (chrNorS == '-')
                    return -(nDegrees + nMinutes / 60.0 + nSeconds / 3600.0);
                return (nDegrees + nMinutes / 60.0 + nSeconds / 3600.0);
            }
            return 0.0;
        }
        /// <summary>
        /// This has the same layout as latitude but with three degree digits. Example: +1512230
        /// gives 151 + 22/60 + 30/3600 = 151.375.
        /// </summary>
        private double ParseLongitude(string strLon)
        {
            if (strLon.Length > 0)
            {
                char chrEorW = strLon[0];
                int nDegrees = int.Parse(strLon.Substring(1, 3));
                int nMinutes = int.Parse(strLon.Substring(4, 2));
                int nSeconds = 0;
                if (strLon.Length > 6)
                    nSeconds = int.Parse(strLon.Substring(6, 2));

                if (chrEorW == '-')
                    return -(nDegrees + nMinutes / 60.0 + nSeconds / 3600.0);
                return (nDegrees + nMinutes / 60.0 + nSeconds / 3600.0);
            }
            return 0.0;
        }
        /// <summary>
        /// Only ZoneName has &amp; escaped; the other values are written as stored. Only the kept
        /// rules are written, DST first, so reloading this text yields at most those two rules.
        /// </summary>
        public string GetXml()
        {
            string strXml = "<timezone ZoneName=\"" + m_strName.Replace("&", "&amp;") + "\" ";
            strXml = strXml + "GMTOffset=\"" + m_nGMTOffset.ToString() + "\" ";
            strXml = strXml + "ZoneFormat=\"" + m_strZoneFormat + "\" >";
            strXml = strXml + "<zonelocation CountryCode=\"" + m_strCountryCode + "\" ";
            strXml = strXml + "Latitude=\"" + m_strLat + "\" ";
            strXml = strXml + "Longitude=\"" + m_strLon + "\" >";
            if (m_tzrDST != null)
                strXml = strXml + m_tzrDST.GetXml();
            if (m_tzrSTD != null)
                strXml = strXml + m_tzrSTD.GetXml();
            strXml = strXml + "</zonelocation>";
            strXml = strXml + "</timezone>";
            return strXml;
        }
        public int CompareTo(object obj)
        {
            // An argument that is not a TimeZone throws InvalidCastException.
            TimeZone tz = (TimeZone)obj;
            return ZoneName.CompareTo(tz.ZoneName);
        }
    }
    public class TimeZoneList : Dictionary<string, TimeZone>
    {
        private string m_strFilePath = "";
        private string m_strStatus = "NULL";
        /// <summary>
        /// The dictionary maps each Old zone name to its New name.
        /// </summary>
        private Dictionary<string, string> m_htBackwardLinks = new Dictionary<string, string>();
        private string m_strTimeZoneDataVersion = "";

        public string FilePath
        {
            get
            {
                return m_strFilePath;
            }
            set
            {
                m_strFilePath = value;
            }
        }
        public string Status
        {
            get
            {
                return m_strStatus;
            }
        }
        public string TimeZoneDataVersion
        {
            get
            {
                return m_strTimeZoneDataVersion;
            }
        }
        public TimeZoneList()
        {
        }
        /// <summary>
        /// Zones are loaded before the Backward links. If the links fail, for example because the
        /// Backward element is missing, the zones already added stay. The message is then shown in
        /// a box and stored in Status.
        /// </summary>
        public TimeZoneList(string strFilePath)
        {
            m_strStatus = "OK";
            try
            {
                XElement doc = XElement.Load(strFilePath);
                if (doc.Attribute("version") != null)
                    m_strTimeZoneDataVersion = doc.Attribute("version").Value;

                IEnumerable<XElement> nodelistZones = doc.Descendants("timezone");
                LoadTimeZones(nodelistZones);

                IEnumerable<XElement> nodelistLinks = doc.Element("Backward").Elements("Link");
                LoadBackwardLinks(nodelistLinks);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to load timezone data: " + ex.Message);
                m_strStatus = ex.Message;
            }
        }
        private void LoadBackwardLinks(IEnumerable<XElement> nodelistLinks)
        {
            if (nodelistLinks != null)
            {
                foreach (XElement node in nodelistLinks)
                {
                    // A repeated Old name makes Add throw, which ends loading through the
                    // constructor's catch.
                    if (node.Attribute("New") != null && node.Attribute("Old") != null)
                        m_htBackwardLinks.Add(node.Attribute("Old").Value, node.Attribute("New").Value);
                }
            }
        }
        public string GetNewZoneName(string strOldZoneName)
        {
            // The method returns an empty string when the name is not a link. A null name throws
            // ArgumentNullException.
            if (m_htBackwardLinks.ContainsKey(strOldZoneName))
                return m_htBackwardLinks[strOldZoneName];
            return "";
        }
        /// <summary>
        /// The first zone that fails to parse sets Status to Error and stops loading, keeping the
        /// zones added so far. Zones without a current rule are skipped. For a repeated name, the
        /// first zone loaded is kept.
        /// </summary>
        private void LoadTimeZones(IEnumerable<XElement> nodelistZones)
        {
            TimeZone tz;
            foreach (XElement node in nodelistZones)
            {
                tz = new TimeZone(node);
                if (tz.Status == "OK")
                {
                    if (tz.HasCurrentRule)
                    {
                        if (this.ContainsKey(tz.ZoneName) == false)
                        {
                            this.Add(tz.ZoneName, tz);
                            Trace.WriteLine("Added: " + tz.ZoneName);
                        }
                        else
                            Trace.WriteLine("Already added: " + tz.ZoneName);
                    }
                    else
                        Trace.WriteLine("No current rule: " + tz.ZoneName);
                }
                else
                {
                    m_strStatus = "Error";
                    break;
                }
            }
        }
        /// <summary>
        /// The global list is loaded first if needed, then filtered by exact CountryCode match. Its
        /// keys are unique, so Add cannot collide here.
        /// </summary>
        public TimeZoneList(Country country)
        {
            m_strStatus = "OK";
            try
            {
                SpaceTimeManager.MakeSureTimeZonesAreLoaded();

                TimeZone tzz;
                foreach (KeyValuePair<string, TimeZone> kvp in SpaceTimeManager.g_lstTimeZones)
                {
                    tzz = kvp.Value;
                    if (tzz.Status == "OK")
                    {
                        if (tzz.CountryCode == country.CountryCode)
                            this.Add(tzz.ZoneName, tzz);
                    }
                }
            }
            catch (Exception e)
            {
                m_strStatus = e.Message;
            }
        }
        public TimeZoneList(State state)
        {
            m_strStatus = "OK";
            try
            {
                // Each state of this list contributes the zone named by its TimezoneName. Names
                // that do not resolve are skipped.
                StateList lstState = new StateList(state);

                State state1;
                TimeZone tzz;
                foreach (KeyValuePair<Guid, State> kvp in lstState)
                {
                    state1 = kvp.Value;
                    tzz = SpaceTimeManager.GetTimeZone(state1.TimezoneName);
                    if (tzz != null)
                    {
                        if (tzz.Status == "OK")
                        {
                            // Several states may map to the same zone, which is stored once.
                            this[tzz.ZoneName] = tzz;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_strStatus = e.Message;
            }
        }
        public TimeZone GetTimeZone(string strZoneName)
        {
            // A null name throws ArgumentNullException. An unknown name returns null.
            if (ContainsKey(strZoneName))
                return this[strZoneName];
            return null;
        }
    }
}
