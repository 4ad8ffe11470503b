using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Diagnostics;

namespace BraveRel.SpaceTime
{
    ///<summary>Represents a collection of City, keyed by CityKey.</summary>
    public class CityList : Dictionary<string, City>
    {
        ///<summary>Gets the status.</summary>
        public string Status
        {
            get { return m_strStatus; }
        }

        private string m_strStatus = "NULL";

        ///<summary>Initializes an instance of a CityList from the given XML file (CityData.xml).</summary>
        public CityList(string strFilePath)
            : base()
        {
            m_strStatus = "OK";

            try
            {
                XElement root = XElement.Load(strFilePath);
                LoadCities(root.Descendants("city"));
            }
            catch (Exception ex)
            {
                m_strStatus = ex.Message;
            }
        }

        /// <summary>
        /// The first city that fails to parse stops loading with Status "Error"; a repeated key
        /// is skipped.
        /// </summary>
        private void LoadCities(IEnumerable<XElement> nodelistCities)
        {
            City city;
            foreach (XElement node in nodelistCities)
            {
                city = new City(node);
                if (city.Status == "OK")
                {
                    if (this.ContainsKey(city.CityKey) == false)
                        this.Add(city.CityKey, city);
                    else
                        Trace.WriteLine("Already added: " + city.CityKey);
                }
                else
                {
                    m_strStatus = "Error";
                    break;
                }
            }
        }

        ///<summary>Looks up a city by its key ("Name, CC" or "Name, ST CC").</summary>
        ///<returns>The city or null if not found.</returns>
        public City GetCity(string strCityKey)
        {
            if (ContainsKey(strCityKey))
                return this[strCityKey];
            return null;
        }
    }
}
