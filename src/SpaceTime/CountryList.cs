using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace BraveRel.SpaceTime
{
    ///<summary>Represents a collection of Country, keyed by CountryCode.</summary>
    public class CountryList : Dictionary<string, Country>
    {
        ///<summary>Gets the status.</summary>
        public string Status
        {
            get { return m_strStatus; }
        }

        private string m_strStatus = "NULL";

        ///<summary>Initializes an instance of a CountryList from the given XML file (CountryData.xml).</summary>
        public CountryList(string strFilePath)
            : base()
        {
            m_strStatus = "OK";

            try
            {
                XElement root = XElement.Load(strFilePath);
                Country country;
                foreach (XElement node in root.Descendants("country"))
                {
                    country = new Country(node);
                    // The first country that fails to parse stops loading, as for the states.
                    if (country.Status == "OK")
                    {
                        this.Add(country.CountryCode, country);
                    }
                    else
                    {
                        m_strStatus = "Error";
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_strStatus = ex.Message;
            }
        }

        ///<summary>Looks up a country by its code.</summary>
        ///<returns>The country or null if not found.</returns>
        public Country GetCountry(string strCountryCode)
        {
            if (strCountryCode != null && ContainsKey(strCountryCode))
                return this[strCountryCode];
            return null;
        }
    }
}
