using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// A list of weather locations. Status is "OK", "Error" when a node fails to load, or an
    /// exception message when the load throws.
    /// </summary>
    public class WeatherLocationList : List<WeatherLocation>
    {       
        //initalize the object status
        private string m_strStatus = "NULL";

        public string Status
        {
            get { return m_strStatus; }
        }

        public WeatherLocationList() { }
        
        public WeatherLocationList(string strFilePath)
        {
            m_strStatus = "OK";

            try
            {
                // Load the Weather Locations
                XmlDocument xmlLibraryLocations = new XmlDocument();
                // With no resolver, no external DTD or entity is fetched while loading.
                xmlLibraryLocations.XmlResolver = null;
                xmlLibraryLocations.Load(strFilePath);

                // Get specific nodes from XML file
                XmlNodeList nodelistLocations = xmlLibraryLocations.SelectNodes(@"//Loc");
                
                // The list is sorted after loading by the static sort key, which defaults to
                // CountryCode. The lookups below depend on that order.
                LoadWeatherLocations(nodelistLocations);
            }
            catch (System.Exception e)
            {
                m_strStatus = e.Message;
            }
        }

        public WeatherLocationList( XmlNode nodeLocations )
        {
            m_strStatus = "OK";
            try
            {
                // "//Loc" searches from the document root, so every Loc in the owning document is
                // loaded, not only those under nodeLocations.
                XmlNodeList nodelist = nodeLocations.SelectNodes(@"//Loc");
                LoadWeatherLocations(nodelist);
            }
            catch (System.Exception e)
            {
                m_strStatus = e.Message;
            } 
        }

        //creates a weather location for each passed-in node, adds it to the list and sorts the list
        private void LoadWeatherLocations(XmlNodeList nodelistLocations)
        {
            //dive into all top-level 'Loc' nodes and create a weather location
            foreach (XmlNode node in nodelistLocations)
            {
                //initalize a weather location
                WeatherLocation wthLoc = new WeatherLocation(node);

                //if everything is A-OK, add the created weather location to the unordered list (generic list)
                if (wthLoc.Status == "OK")
                    this.Add(wthLoc);
               
                //something went wrong, abort!!!!
                else
                {
                    // Locations added before the failing node are kept, and the partial list is
                    // still sorted.
                    m_strStatus = "Error";
                    break;
                }
            }

            //native sort based on default (e.g. Country code first two chars) item comparer, i.e., IComparable implementation
            this.Sort();
        }

        //work-horse function to return a fully-populated WeatherLocation instance, given a country code, city and state code
        public WeatherLocation GetWeatherLocation(string strCountryCode, string strCity, string strStateCode)
        {
            //
            //for US weather locations, interpret first arg and use geo-coding
            //
            if (strStateCode.Length > 0) 
                return (new WeatherLocation(strCity,strStateCode));
            
            //for international weather locations, search precompiled api loc list
            else 
            {
                //to hold the first right country index
                int i = 0;
                // Reached only with an empty state code; a non-empty one returns a US location and
                // ignores the country. The city search runs from the first entry of the country and
                // takes only a city of that country.
                bool bFound = false; 

                //iterate to find first right country index
                for (i = 0; i < this.Count; i++)
                {
                    //get the location
                    WeatherLocation wthLoc = this[i];

                    //check for correct country
                    if (wthLoc.CountryCode == strCountryCode)
                    {
                        //to get outta here
                        bFound = true;

                        //right country found; get outta here
                        break;
                    }
                }

                //cannot locate location mathcing region and country
                if (!bFound)
                    return null;

                //walk the list of international weather staions and get the first one that matches the provolate city
                for (; i < this.Count; i++)
                {                  
                    //retrieve current weather location instance based on array index
                    WeatherLocation wthLoc = this[i];
                    //compare the current weather location's city-name value
                    if (wthLoc.City == strCity && wthLoc.CountryCode == strCountryCode)
                        return this[i];
                }

                //cannot locate location matching country code, state and city
                return null;
            }          
        }

        //work-horse function to return a fully-populated WeatherLocation instance, given an API location code
        public WeatherLocation GetWeatherLocation(string strAPILocationCode)
        {
            //user-specified city codes and zip codes(e.g. 92629)...no matching needed
            // e.g. "Boston, NY", "92629"
            if (strAPILocationCode.Contains("|") == false)
                return (new WeatherLocation(strAPILocationCode));

            //split the API location code
            string[] strAPILocationComponents = strAPILocationCode.Split(new char[] { '|' });

            //4 components required for validation; e.g. "Afr|CA|01|Algiers"
            if (strAPILocationComponents.Length == 4)                
            {
                //to hold the correct region index
                int i = 0;
                // Each search resumes where the one before stopped; the city search then checks all
                // four parts, so only the location the code names is returned.
                bool bFound = false;

                //iterate to find first right region
                for (i = 0; i < this.Count; i++)
                {
                    //get the location
                    WeatherLocation wthLoc = this[i];

                    //access the current weather location
                    if (wthLoc.Region == strAPILocationComponents[0])
                    {
                        //toggle a flag
                        bFound = true;

                        //right region found; get outta here
                        break;
                    }
                }

                //none found
                if (!bFound)
                    return null;


                //iterate to find first right country index
                bFound = false;
                // Finds the first entry with the country at or after the first region match.
                for (; i < this.Count; i++)
                {
                    WeatherLocation wthLoc = this[i];

                    //check for correct country
                    if (wthLoc.CountryCode == strAPILocationComponents[1])
                    {
                        //toggle a flag
                        bFound = true;

                        //right country found; get outta here
                        break;
                    }
                }

                //none found
                if (!bFound)
                    return null;

                //iterate to find first stae or province
                bFound = false;
                // Finds the first entry with the admin code at or after the first country match.
                for (; i < this.Count; i++)
                {
                    //get the instance
                    WeatherLocation wthLoc = this[i];
                    //compare the state code
                    if (wthLoc.AdminCode == strAPILocationComponents[2])
                    {
                        //toggle a flag
                        bFound = true;

                        //right state/province found; get outta here
                        break;
                    }
                }

                //none found
                if (!bFound)
                    return null;


                //walk the list of ext'l weather staions and get the first one that matches the provolate city
                for (; i < this.Count; i++)
                {
                    //access the current weather location instance
                    WeatherLocation wthLoc = this[i];                        

                    //compare the current weather location's city-name value
                    if (wthLoc.City == strAPILocationComponents[3] && wthLoc.AdminCode == strAPILocationComponents[2] && wthLoc.CountryCode == strAPILocationComponents[1] && wthLoc.Region == strAPILocationComponents[0])
                        return this[i];
                }

                //no city match
                return null;
            }

            //none found
            return null;
        }
    }
}
