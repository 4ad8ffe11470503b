/*
 * Holds one state or province record read from an XML element: name, codes, capital, coordinates
 * and timezone name, exposed as read-only properties. The XElement constructor fills fields from
 * the attributes that are present and records success or an exception message in Status. The
 * parameterless constructor leaves Status at "NULL". GetXml writes the record back as a single
 * state element string, and CompareTo orders states by name for sorting.
 */
using System;
using System.Xml.Linq;
using System.Globalization;
using System.ServiceModel;

using BraveRel.SpaceTime.Communtity;
using BraveRel.SpaceTime;

namespace BraveRel.SpaceTime
{
    public class State : System.IComparable
    {
        public string Status { get { return m_strStatus; } }
        public Guid StateID { get { return m_guidStateID; } }
        public string StateName { get { return m_strStateName; } }
        public string CountryCode { get { return m_strCountryCode; } }
        public string StateCode { get { return m_strStateCode; } }
        public string Capital { get { return m_strCapital; } }
        public double Latitude { get { return m_fLatitude; } }
        public double Longitude { get { return m_fLongitude; } }
        public string TimezoneName { get { return m_strTimezoneName; } }
        
        /// <summary>
        /// Status tells apart an unparsed instance ("NULL"), a parsed one ("OK") and a failed
        /// parse, which holds the exception message.
        /// </summary>
        private string m_strStatus = "NULL";
        private Guid m_guidStateID = Guid.Empty;
        private string m_strStateName = "";
        private string m_strCountryCode = "";
        private string m_strStateCode = "";
        private string m_strCapital = "";
        private double m_fLatitude = 0.0;
        private double m_fLongitude = 0.0;
        private string m_strTimezoneName = "";

        public State()
        {
        }

        public State(XElement node)
        {
            try
            {
                // Set before parsing, so any exception below overwrites it. Fields assigned before
                // the failure keep their values. For example, an invalid StateID throws a
                // FormatException, which leaves every field at its default and puts the message in
                // Status.
                m_strStatus = "OK";
                if (node.Attribute("StateID") != null)
                    m_guidStateID = new Guid(node.Attribute("StateID").Value);
                if (node.Attribute("StateName") != null)
                    m_strStateName = node.Attribute("StateName").Value;
                if (node.Attribute("CountryCode") != null)
                    m_strCountryCode = node.Attribute("CountryCode").Value;
                if (node.Attribute("StateCode") != null)
                    m_strStateCode = node.Attribute("StateCode").Value;
                if (node.Attribute("Capital") != null)
                    m_strCapital = node.Attribute("Capital").Value;
                // Coordinate parse errors are swallowed, leaving 0.0 with Status still "OK".
                // Invariant culture means "45.5" parses the same whatever the machine's decimal
                // separator is.
                if (node.Attribute("Latitude") != null)
                    try
                    {
                        m_fLatitude = Double.Parse(node.Attribute("Latitude").Value, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                if (node.Attributes("Longitude") != null)
                    try
                    {
                        m_fLongitude = Double.Parse(node.Attribute("Longitude").Value, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                if (node.Attribute("TimezoneName") != null)
                    m_strTimezoneName = node.Attribute("TimezoneName").Value;
                
            }
            catch(Exception ex)
            {
               m_strStatus = ex.Message;
            }
        }

        public string GetXml()
        {
            // Attributes are written in a fixed order; escaping ampersands in StateName lets a
            // name such as "A & B" be read back through the XElement constructor.
            string strXml = "<state StateID=\"" + m_guidStateID.ToString() + "\" ";
            strXml += "StateName=\"" + m_strStateName.Replace("&", "&amp;") + "\" ";    // Needed to avoid XML parse errors
            strXml += "CountryCode=\"" + m_strCountryCode + "\" ";
            strXml += "StateCode=\"" + m_strStateCode + "\" ";
            strXml += "Capital=\"" + m_strCapital + "\" ";
            // The "f6" format with invariant culture writes 45.5 as "45.500000", which matches the
            // invariant parsing in the constructor.
            strXml += "Latitude=\"" + m_fLatitude.ToString("f6", CultureInfo.InvariantCulture) + "\" ";
            strXml += "Longitude=\"" + m_fLongitude.ToString("f6", CultureInfo.InvariantCulture) + "\" ";
            strXml += "TimezoneName=\"" + m_strTimezoneName + "\" ";
            strXml += " />";
            
            return strXml;
        }

        /// <summary>
        /// The cast throws when obj is not a State. Ordering is a culture-sensitive string
        /// comparison of StateName.
        /// </summary>
        public int CompareTo(object obj)
        {
            State cs = (State)obj;
            return this.StateName.CompareTo(cs.StateName);
        }
    }
}
