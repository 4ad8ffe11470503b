using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BraveRel.SpaceTime
{    
    /// <summary>
    /// Instances are "OK" when built from a US code, a city and state, or an XML node; the default
    /// constructor leaves Status "NULL".
    /// </summary>
    public class WeatherLocation : IComparable
    {
        //manually selected?
        private bool m_bManuallySelected = false;

        //indictor re: which sort key to use
        public static string gstrWeatherLocationSortKey = "CountryCode";

        //location instance's status
        private string m_strStatus = "NULL";
        public string Status
        {
            get { return m_strStatus; }
        }

        private string m_strRegion = "";            //Rg
        public string Region
        {
            get { return m_strRegion; }
        }

        //Very important, not only for sorting, but also for API calls e.g. US vs. UK
        private string m_strCountryCode = "";       //Ctry
        public string CountryCode
        {
            get { return m_strCountryCode; }
        }

        private string m_strAdminCode = "";         //AC
        public string AdminCode
        {
            get { return m_strAdminCode; }
        }

        private string m_strCity = "";              //C
        public string City
        {
            get { return m_strCity; }
        }

        /// <summary>
        /// Set only from the XML "Alt" attribute and used only by APILocationCode, in place of
        /// City.
        /// </summary>
        private string m_strAltCity = "";           //Alt
        //for some strings, the official API city name is different from listed name
        // we use it to populate the m_strCity member variable

        private string m_strAdminName = "";         //AN
        public string AdminName
        {
            get
            {
                // "*" stands for no admin name, so it reads as empty and sorts before any real
                // name.
                if (m_strAdminName == "*")
                    return "";
                else
                    return m_strAdminName;
            }
        }

        //state code as stored in weather friendly namespace
        private string m_strStateCode = "";
        public string StateCode
        {
            get { return m_strStateCode; }
        }

        //member variable location zip code, e.g. 92629
        private string m_strZipCode = "";
        public string ZipCode
        {
            get { return m_strZipCode; }
            set { m_strZipCode = value; }
        }

        /// <summary>
        /// US: the zip code wins, otherwise "City, ST". Elsewhere "Region|Country|Admin|City", with
        /// the alternate city when one is set. Example: Afr, CA, 01, Algiers gives
        /// "Afr|CA|01|Algiers".
        /// </summary>
        public string APILocationCode
        {
            get
            {
                if (m_bUSLocation)
                {
                    if (m_strZipCode.Length > 0)
                        return m_strZipCode;
                    else 
                        return m_strCity+", "+m_strStateCode;
                }
                else
                {
                    if (m_strAltCity.Length > 0)
                        return m_strRegion + "|" + m_strCountryCode + "|" + m_strAdminCode + "|" + m_strAltCity;
                    else
                        return m_strRegion + "|" + m_strCountryCode + "|" + m_strAdminCode + "|" + m_strCity;
                }
            }
        }

        //USA-specific location knowledge
        private bool m_bUSLocation = false;
        public bool USLocation
        {
            get { return m_bUSLocation; }
        }

        public bool ManuallySelected
        {
            get { return m_bManuallySelected; }
            set { m_bManuallySelected = value; }
        }

        //default constructor(e.g. null object for slot 1)
        public WeatherLocation() { }

        //US API list constructor, e.g. "Laguna Niguel, CA" or 92629
        public WeatherLocation(string strUSAPILocationCode)
        {
            // Any string passed here is taken as US. The separator must be comma-space, so
            // "Boston,MA" is stored as a zip code.
            m_bUSLocation = true;
            
            if (strUSAPILocationCode.Contains(", "))
            {
                //parse out city/state, e.g. "Laguna Niguel, CA"

                //remove any spaces between comma delimiters, e.g. "1,2" instead of "1, 2"
                strUSAPILocationCode = strUSAPILocationCode.Replace(", ", ",");

                //split the string into city part and state part
                string[] strCityState = strUSAPILocationCode.Split(new char[] {','});
                // With more or fewer than two parts, for example "A, B, C", city, state and zip
                // all stay empty, yet Status is still "OK".
                if (strCityState.Length == 2)
                {
                    m_strCity = strCityState[0];            //"Laguna Niguel"
                    m_strStateCode = strCityState[1];       //"CA"
                }
            }
            //must have had just a zip code string passed-in, e.g. "92629"
            else
                m_strZipCode = strUSAPILocationCode;

            m_strStatus = "OK";
        }

        //US live geocoding constructor
        public WeatherLocation(string strCity, string strStateCode) 
        {
            m_strCity = strCity;
            m_strStateCode = strStateCode;
            m_bUSLocation = true;
            m_strStatus = "OK";
        }

        //International weather location constructor based on XML node
        public WeatherLocation(XmlNode node)
        {
            // Missing attributes leave their fields "". A node without attributes throws, and the
            // message becomes Status.
            try
            {
                //we're OK until proven wrong
                m_strStatus = "OK";

                if (node.Attributes["Rg"] != null)
                    m_strRegion = node.Attributes["Rg"].InnerText;

                if (node.Attributes["Ctry"] != null)
                    m_strCountryCode = node.Attributes["Ctry"].InnerText;

                if (node.Attributes["AC"] != null)
                    m_strAdminCode = node.Attributes["AC"].InnerText;

                if (node.Attributes["C"] != null)
                    m_strCity = node.Attributes["C"].InnerText;

                if (node.Attributes["Alt"] != null)
                    m_strAltCity = node.Attributes["Alt"].InnerText;

                if (node.Attributes["AN"] != null)
                    m_strAdminName = node.Attributes["AN"].InnerText;

            }
            catch (System.Exception e)
            {
                m_strStatus = e.Message;
            }
           
        }
        
        //individual weather location type must also implement the IComparable interface for WeatherLocations .Sort()
        public int CompareTo(object obj)
        {
            // The static sort key applies to every comparison. "City" and "AdminName" pick those
            // fields; any other value sorts by CountryCode. obj must be a WeatherLocation.
            WeatherLocation wthLoc = (WeatherLocation)obj;

            //sort on city only?
            if (WeatherLocation.gstrWeatherLocationSortKey == "City")
            {
                //base class IComparable string comparison
                return (this.City.CompareTo(wthLoc.City));
            }
            //sort on last component of API loc code
            else if (WeatherLocation.gstrWeatherLocationSortKey == "AdminName")
            {
                //to sort on API location grabing the AdminName
                //e.g. Week|CA|*|Week, Week|CA|WCE|Week
                return (this.AdminName.CompareTo(wthLoc.AdminName));
            }
            //sort by the 2-letter weather country API code, e.g.  Week|CA|*|Week
            else
                return (this.CountryCode.CompareTo(wthLoc.CountryCode));
        } 
    }
   
    //sort weather locations into descending order using this list comparer
    public class WeatherLocationReverseSort : IComparer<WeatherLocation>
    {
        //perform the reverse-sort of weather locations
        public int Compare(WeatherLocation x, WeatherLocation y)
        {
            // Negates the normal comparison, so the order follows the current static sort key,
            // reversed.
            int iReverseSortIndicator = -1;
            return (iReverseSortIndicator*((IComparable)x).CompareTo(y));
        }
    }
}
