/*
 * Holds a time server's host name, location and a status string, loaded from an XML node's
 * attributes and written back as a single XML element. CompareTo picks its sort field from the
 * static gstrTimeServerSortKey, so every sort in the process follows whatever that key currently
 * holds. TimeServerReverseSort is a separate comparer that orders any values in descending,
 * case-insensitive order.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace BraveRel.SpaceTime {
    /// <summary>
    /// Passing the arguments in reverse order (y, x) turns the case-insensitive comparison into a
    /// descending sort.
    /// </summary>
    public class TimeServerReverseSort : System.Collections.IComparer {
        public int Compare(object x, object y) {
            System.Collections.CaseInsensitiveComparer caseinsensitive = new System.Collections.CaseInsensitiveComparer();
            return caseinsensitive.Compare(y, x);
        }
    }

    public class TimeServer : System.IComparable {
        /// <summary>
        /// Static and shared by all instances. Set it before sorting, because CompareTo reads it on
        /// every comparison.
        /// </summary>
        public static String gstrTimeServerSortKey = "HostName";
        public String Status {
            set { m_strStatus = value; }
            get { return m_strStatus; }
        }
        public String HostName {
            set { m_strHostName = value; }
            get { return m_strHostName; }
        }
        public String Location {
            set { m_strLocation = value; }
            get { return m_strLocation; }
        }
        private String m_strHostName = "";
        private String m_strLocation = "";
        /// <summary>
        /// "NULL" marks an instance made with the parameterless constructor. The XML constructor
        /// sets "OK", or the exception message if reading fails.
        /// </summary>
        private String m_strStatus = "NULL";
        public TimeServer() {
        }
        /// <summary>
        /// A missing HostName or Location attribute leaves that field as "". If reading the
        /// attributes throws, the exception message replaces "OK" in Status instead of being
        /// raised.
        /// </summary>
        public TimeServer(XmlNode node) {
            try {
                m_strStatus = "OK";
                if (node.Attributes["HostName"] != null) {
                    m_strHostName = node.Attributes["HostName"].InnerText;
                }
                if (node.Attributes["Location"] != null) {
                    m_strLocation = node.Attributes["Location"].InnerText;
                }
            }
            catch (Exception e) {
                m_strStatus = e.Message;
            }
        }
        /// <summary>
        /// Produces one self-closing element, e.g. &lt;TimeServer HostName="h" Location="l"  /&gt;
        /// (note the two spaces before "/&gt;").
        /// </summary>
        public String GetXml() {
            string strTemp = "<TimeServer ";
            strTemp += "HostName=\"" + m_strHostName + "\" ";
            strTemp += "Location=\"" + m_strLocation + "\" ";
            strTemp += " />";
            return strTemp;
        }
        /// <summary>
        /// Uses case- and culture-sensitive string.CompareTo on the chosen field.
        /// </summary>
        public int CompareTo(object obj) {
            TimeServer thatts = (TimeServer)obj;
            if (gstrTimeServerSortKey == "HostName") {
                return this.HostName.CompareTo(thatts.HostName);
            }
            else if (gstrTimeServerSortKey == "Location") {
                return this.Location.CompareTo(thatts.Location);
            }
            // Any sort key other than "HostName" or "Location" falls back to sorting by host name.
            return this.HostName.CompareTo(thatts.HostName);
        }
    }
}
