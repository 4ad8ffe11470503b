/*
 * Country reads one country element's CountryCode, CountryName, Capital and HasStates attributes
 * into read-only fields and orders countries by name. A parse failure does not throw: its message
 * goes into Status.
 */
using System;
using System.Xml.Linq;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// A country of CountryData.xml: its code, name, capital and whether it has states.
    /// </summary>
    public class Country : System.IComparable
    {
        public string Status { get { return m_strStatus; } }
        public string CountryCode { get { return m_strCountryCode; } }
        public string CountryName { get { return m_strCountryName; } }
        public string Capital { get { return m_strCapital; } }
        public bool HasStates { get { return m_bHasStates; } }

        private string m_strStatus = "NULL";
        private string m_strCountryCode = "";
        private string m_strCountryName = "";
        private string m_strCapital = "";
        private bool m_bHasStates = false;

        /// <summary>
        /// A parse failure puts the exception message into Status.
        /// </summary>
        public Country(XElement node)
        {
            try
            {
                // Status is set to OK before any attribute is read, so a later exception
                // overwrites it. Attributes read before the failure keep their values.
                m_strStatus = "OK";
                if (node.Attribute("CountryCode") != null)
                    m_strCountryCode = node.Attribute("CountryCode").Value;
                if (node.Attribute("CountryName") != null)
                    m_strCountryName = node.Attribute("CountryName").Value;
                if (node.Attribute("Capital") != null)
                    m_strCapital = node.Attribute("Capital").Value;
                // Boolean.Parse accepts True or False in any letter case. Any other text throws,
                // and the catch turns that into the Status message.
                if (node.Attribute("HasStates") != null)
                    m_bHasStates = Boolean.Parse(node.Attribute("HasStates").Value);
            }
            catch (Exception ex)
            {
                m_strStatus = ex.Message;
            }
        }

        /// <summary>
        /// Countries sort by CountryName.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Passing a non-Country object throws InvalidCastException. Passing null leaves c
            // null, so the next line throws NullReferenceException.
            Country c = (Country)obj;
            // string.CompareTo compares by the current culture, so the sort order can differ
            // between cultures.
            return this.CountryName.CompareTo(c.CountryName);
        }
    }
}
