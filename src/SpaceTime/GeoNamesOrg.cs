using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Net;
using System.Xml.Linq;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// A client of the GeoNames web service: place-name search, postal-code search and the
    /// nearest place to a point (reverse lookup). The results are in Geonames, which stays null
    /// when the service gives no answer.
    /// </summary>
    public class GeoNamesOrg
    {
        /// <summary>
        /// Base address of the service, from the GeoNamesServiceURL setting of the configuration
        /// file.
        /// </summary>
        public static string g_strGeoNamesServiceURL = ConfigurationManager.AppSettings["GeoNamesServiceURL"] ?? "http://api.geonames.org/";
        public static string g_strUserName = "braverel";

        public bool ReverseLookup { get { return m_bReverseLookup; } set { m_bReverseLookup = value; } }
        public double Latitude { get { return m_fLatitude; } set { m_fLatitude = value; } }
        public double Longitude { get { return m_fLongitude; } set { m_fLongitude = value; } }
        /// <summary>"Place name" or "Postal code" (the search type combo box).</summary>
        public string SearchFeature { get { return m_strSearchFeature; } set { m_strSearchFeature = value; } }
        public string SearchTerm { get { return m_strSearchTerm; } set { m_strSearchTerm = value; } }
        public gnGeonames Geonames { get { return m_geonames; } }

        private bool m_bReverseLookup = false;
        private double m_fLatitude = 0.0;
        private double m_fLongitude = 0.0;
        private string m_strSearchFeature = "Place name";
        private string m_strSearchTerm = "";
        private gnGeonames m_geonames = null;

        public GeoNamesOrg()
        {
        }

        /// <summary>
        /// Asks the service and fills Geonames; an error reply or a failed request leaves it null.
        /// </summary>
        public void PerformSearch()
        {
            m_geonames = null;
            string strQuery;
            if (m_bReverseLookup)
                strQuery = "findNearbyPlaceName?lat=" + m_fLatitude.ToString(CultureInfo.InvariantCulture) + "&lng=" + m_fLongitude.ToString(CultureInfo.InvariantCulture) + "&style=FULL";
            else if (m_strSearchFeature == "Postal code")
                strQuery = "postalCodeSearch?postalcode=" + Uri.EscapeDataString(m_strSearchTerm.Trim()) + "&maxRows=20";
            else
                strQuery = "search?q=" + Uri.EscapeDataString(m_strSearchTerm.Trim()) + "&maxRows=20&style=FULL&featureClass=P";
            strQuery += "&username=" + g_strUserName;

            try
            {
                WebClient wc = new WebClient();
                wc.Encoding = System.Text.Encoding.UTF8;
                XElement root = XElement.Parse(wc.DownloadString(g_strGeoNamesServiceURL + strQuery));
                if (root.Element("status") != null)
                {
                    System.Diagnostics.Trace.WriteLine("GeoNames: " + (string)root.Element("status").Attribute("message"));
                    return;
                }

                gnGeonames lstNames = new gnGeonames();
                lstNames.HasDistance = m_bReverseLookup;
                lstNames.HasInAEList = true;
                foreach (XElement node in root.Elements())
                {
                    if (node.Name == "geoname" || node.Name == "code")
                    {
                        gnGeoname gn = new gnGeoname(node);
                        if (gn.PostalCode.Length > 0)
                            lstNames.HasPostalCode = true;
                        if (gn.CountryName.Length > 0)
                            lstNames.HasCountryName = true;
                        if (gn.StateCode.Length > 0)
                            lstNames.HasStateCode = true;
                        lstNames.Add(gn);
                    }
                }
                m_geonames = lstNames;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GeoNames: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// The places found by a search, with the columns worth showing.
    /// </summary>
    public class gnGeonames : List<gnGeoname>
    {
        public bool HasPostalCode { get; set; }
        public bool HasCountryName { get; set; }
        public bool HasStateCode { get; set; }
        public bool HasDistance { get; set; }
        public bool HasInAEList { get; set; }
    }

    /// <summary>
    /// One place of a GeoNames reply (a &lt;geoname&gt; or, for postal codes, a &lt;code&gt;).
    /// </summary>
    public class gnGeoname
    {
        public string Name { get { return m_strName; } }
        public string PostalCode { get { return m_strPostalCode; } }
        public string CountryCode { get { return m_strCountryCode; } }
        public string CountryName { get { return m_strCountryName; } }
        public string StateCode { get { return m_strStateCode; } }
        public double Latitude { get { return m_fLatitude; } }
        public double Longitude { get { return m_fLongitude; } }
        public string Lat { get { return m_fLatitude.ToString("f4"); } }
        public string Lon { get { return m_fLongitude.ToString("f4"); } }
        public string Distance { get { return m_strDistance; } }

        /// <summary>
        /// The zone GeoNames gives, or, when it gives none, the only zone of the place's state or
        /// country (see ZoneCount).
        /// </summary>
        public string TimeZoneName
        {
            get
            {
                int n = ZoneCount;
                return m_strTimeZoneName;
            }
        }

        /// <summary>
        /// 1 when the place's zone is known to the program; otherwise the number of zones of its
        /// state or country, from which the user has to choose (0 when the country is unknown).
        /// </summary>
        public int ZoneCount
        {
            get
            {
                if (m_nZoneCount < 0)
                {
                    if (m_strTimeZoneName.Length > 0 && SpaceTimeManager.GetTimeZone(m_strTimeZoneName) != null)
                    {
                        m_nZoneCount = 1;
                    }
                    else
                    {
                        m_nZoneCount = 0;
                        Country country = SpaceTimeManager.GetCountry(m_strCountryCode);
                        if (country != null)
                        {
                            State state = country.HasStates ? SpaceTimeManager.GetState(m_strCountryCode, m_strStateCode) : null;
                            List<TimeZone> lstTZ = (state != null) ? SpaceTimeManager.GetTimeZoneValueList(state) : SpaceTimeManager.GetTimeZoneValueList(country);
                            m_nZoneCount = lstTZ.Count;
                            if (lstTZ.Count == 1)
                                m_strTimeZoneName = lstTZ[0].ZoneName;
                        }
                    }
                }
                return m_nZoneCount;
            }
        }

        /// <summary>"Yes" when the program's city list already holds this place.</summary>
        public string IsInAEListString
        {
            get
            {
                City city = (m_strStateCode.Length > 0) ? SpaceTimeManager.GetCity(m_strName, m_strStateCode, m_strCountryCode) : null;
                if (city == null)
                    city = SpaceTimeManager.GetCity(m_strName, m_strCountryCode);
                return (city != null) ? "Yes" : "No";
            }
        }

        private string m_strName = "";
        private string m_strPostalCode = "";
        private string m_strCountryCode = "";
        private string m_strCountryName = "";
        private string m_strStateCode = "";
        private string m_strTimeZoneName = "";
        private string m_strDistance = "";
        private double m_fLatitude = 0.0;
        private double m_fLongitude = 0.0;
        private int m_nZoneCount = -1;

        public gnGeoname(XElement node)
        {
            m_strName = (string)node.Element("name") ?? "";
            m_strPostalCode = (string)node.Element("postalcode") ?? "";
            m_strCountryCode = (string)node.Element("countryCode") ?? "";
            m_strCountryName = (string)node.Element("countryName") ?? "";
            m_strStateCode = (string)node.Element("adminCode1") ?? "";
            m_strTimeZoneName = (string)node.Element("timezone") ?? "";
            m_strDistance = (string)node.Element("distance") ?? "";
            if (node.Element("lat") != null)
                m_fLatitude = Double.Parse(node.Element("lat").Value, CultureInfo.InvariantCulture);
            if (node.Element("lng") != null)
                m_fLongitude = Double.Parse(node.Element("lng").Value, CultureInfo.InvariantCulture);
        }
    }
}
