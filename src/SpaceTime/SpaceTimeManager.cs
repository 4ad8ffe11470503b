/*
 * Holds the program's time zone, city, country, state and weather location data in public static
 * lists, loaded from XML files whose names are joined to g_strAppPath. The getters check their
 * list for null and then call InitializeStaticData, which builds all four main lists again; the
 * first lookup of any kind loads everything, and any later reload replaces the lists along with
 * the cities added to them. Weather lookups load only the weather list and answer only while
 * TimeZoneVersion.g_bWeatherUnlocked is true. Value-list methods return sorted copies after
 * setting a static sort key on City or WeatherLocation. User cities are kept both in g_lstCities
 * and in App.g_AESpaceTimeData.UserAddedCities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using BraveRel.SpaceTime;
using BraveRel.Tools;   

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// This class provides static data and methods that can be used for working with
    /// City, TimeZone, Country and State spacetime data.
    /// </summary>
    public class SpaceTimeManager
    {
        #region Public Static Fields

        public static bool g_bDesktopClockUnlocked = true;
        /// <summary>
        /// These stay null until InitializeStaticData runs; the getters below treat null as the
        /// signal to load.
        /// </summary>
        public static TimeZoneList g_lstTimeZones = null;
        public static CityList g_lstCities = null;
        public static CountryList g_lstCountries = null;
        public static StateList g_lstStates = null;
        /// <summary>
        /// Counter for user city IDs. GetNextUserCityID increments before returning, so the first
        /// ID handed out is 100000001.
        /// </summary>
        public static int g_nUserCityID = 100000000;

        /// <summary>
        /// Joined to the file names by plain concatenation, so it must be empty or end with a path
        /// separator; when empty, the names stay relative to the working directory.
        /// </summary>
        public static string g_strAppPath = "";
        public static string g_strTimeZoneDataPath = "TimeZoneData.xml";
        public static string g_strTimeZoneIndex = "hF1YvNu1ydzI4mcyRnFifvqIc1s8xQlgu1ydzI0lT6Q+4Ns1Yf0hF1YvNu1yv0hF1Yv0hF1YvNu1=ydzI4mcvNu1ydzI4dzIouQ+NsnFiyRnlT6osn=FifvqIc1s8xQu4NllT6ouQ+g+NsnnqmcyRn";
        public static string g_strTimeZoneVersion = "{11E6804B-346F-48cd-AD75-119AFBBA0806}";
        public static string g_strCityDataPath = "CityData.xml";
        public static string g_strCountryDataPath = "CountryData.xml";
        public static string g_strStateDataPath = "StateData.xml";
        public static string g_strWeatherDataPath = "WeatherLocations.xml";

        public static WeatherLocationList g_lstWeatherLocations = null;
        public static string g_strAccuWeatherInternationalURL = "http://wwwa.accuweather.com/world-index-forecast.asp?partner=braverel&locCode=";
        /// <summary>
        /// Read from the WeatherServiceURL application setting; the built-in value is used only
        /// when that key is absent.
        /// </summary>
        public static string g_strAccuWeatherServiceURL = System.Configuration.ConfigurationManager.AppSettings["WeatherServiceURL"] ?? "http://braverel.accuweather.com/widget/braverel/weather-data.asp?location=";
        /// <summary>
        /// 3600 seconds is one hour; the 240 below is four minutes.
        /// </summary>
        public static int g_nWeatherUpdateSeconds = 3600;
        public static int g_nTimeShadeUpdateSeconds = 240;
        /// <summary>
        /// Backdated by (240 - 23) = 217 seconds when the static fields are initialised, so only 23
        /// seconds remain of the first 240-second time shade interval.
        /// </summary>
        public static DateTime g_dtLastDesktopBackgroundUpdate = DateTime.UtcNow.AddSeconds((g_nTimeShadeUpdateSeconds - 23) * -1);
        public static System.Windows.Media.Imaging.BitmapSource g_bmpTS = null;
        public static System.Windows.Media.Imaging.BitmapSource g_bmpLatLonTS = null;

        #endregion

        #region Constructor

        public SpaceTimeManager()
        {
        }
        #endregion

        #region Initialization Methods

        /// <summary>
        /// Uses the default file names under g_strAppPath; every lazy load of the main lists in
        /// this class comes through here.
        /// </summary>
        public static void InitializeStaticData() {
            InitializeStaticData(g_strAppPath + g_strTimeZoneDataPath, g_strAppPath + g_strCityDataPath, g_strAppPath + g_strCountryDataPath, g_strAppPath + g_strStateDataPath, g_strAppPath + g_strWeatherDataPath);
        }

        /// <summary>
        /// Each call builds new list objects and overwrites the globals, so anything added at run
        /// time to the old lists, such as user cities, is dropped.
        /// </summary>
        public static void InitializeStaticData(string strTZPath, string strCityPath, string strCountryPath, string strStatePath, string strWeatherLocationsPath)
        {
            g_lstTimeZones = new TimeZoneList(strTZPath);
            g_lstCities = new CityList(strCityPath);
            g_lstCountries = new CountryList(strCountryPath);
            g_lstStates = new StateList(strStatePath);

            // The weather list is built only when a path is given and weather is unlocked.
            // Otherwise g_lstWeatherLocations keeps its previous value, which may be null. The
            // path itself must not be null, since its Length is read.
            if (strWeatherLocationsPath.Length > 0 && BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked == true)
            {
                g_lstWeatherLocations = new WeatherLocationList(strWeatherLocationsPath);
            }
        }

        /// <summary>
        /// For each country with Status "OK" whose capital has no city entry, creates one from the
        /// country and adds it. When the country gives no capital, the city is named after the
        /// country. A matching city XML element with a fresh GUID is written to trace output. A
        /// failed add is traced and the loop goes on; any other exception ends the loop and only
        /// its message is traced.
        /// </summary>
        private static void AddCountryCapitals()
        {
            try
            {
                SpaceTimeManager.MakeSureCountryDataLoaded();
                foreach (KeyValuePair<string, Country> kvpC in SpaceTimeManager.g_lstCountries)
                {
                    Country objCountry = kvpC.Value;
                    if (objCountry.Status == "OK")
                    {
                        City objCity = null;
                        objCity = SpaceTimeManager.GetCity(objCountry.Capital, objCountry.CountryCode);
                        if (objCity == null)
                        {
                            objCity = new City(objCountry);
                            if (objCountry.Capital.Length == 0)
                            {
                                objCity.CityName = objCountry.CountryName;
                            }

                            try
                            {
                                // Cities are stored under CityKey, which GetCity and
                                // DeleteUserCity later use to find them.
                                g_lstCities.Add(objCity.CityKey, objCity);
                                System.Diagnostics.Trace.WriteLine("<city CityID=\"" + System.Guid.NewGuid().ToString() + "\" CityName=\"" + objCity.CityName + "\" TimezoneName=\"\" Latitude=\"" + objCity.Latitude.ToString() + "\" Longitude=\"" + objCity.Longitude.ToString() + "\" CountryCode=\"" + objCity.CountryCode + "\" StateCode=\"" + objCity.StateCode + "\" />");
                            }
                            catch
                            {
                                string strError = "Failed to add city: " + objCity.CityName;
                                System.Diagnostics.Trace.WriteLine(strError);
                            }
                        }
                    }
                }
            }
            catch (Exception objE)
            {
                System.Diagnostics.Trace.WriteLine(objE.Message);
            }
        }

        /// <summary>
        /// Does for each state with Status "OK" what AddCountryCapitals does for countries, without
        /// the fallback to a name when the capital is empty.
        /// </summary>
        private static void AddStateCapitals()
        {
            try
            {
                SpaceTimeManager.MakeSureStatesAreLoaded();
                foreach (KeyValuePair<Guid, State> kvpS in SpaceTimeManager.g_lstStates)
                {
                    State objState = kvpS.Value;
                    if (objState.Status == "OK")
                    {
                        City objCity = null;
                        objCity = SpaceTimeManager.GetCity(objState.Capital, objState.StateCode, objState.CountryCode);
                        if (objCity == null)
                        {
                            objCity = new City(objState);
                            try
                            {
                                g_lstCities.Add(objCity.CityKey, objCity);
                                System.Diagnostics.Trace.WriteLine("<city CityID=\"" + System.Guid.NewGuid().ToString() + "\" CityName=\"" + objCity.CityName + "\" TimezoneName=\"\" Latitude=\"" + objCity.Latitude.ToString() + "\" Longitude=\"" + objCity.Longitude.ToString() + "\" CountryCode=\"" + objCity.CountryCode + "\" StateCode=\"" + objCity.StateCode + "\" />");
                            }
                            catch
                            {
                                string strError = "Failed to add city: " + objCity.CityName;
                                System.Diagnostics.Trace.WriteLine(strError);
                            }
                        }
                    }
                }
            }
            catch (Exception objE)
            {
                System.Diagnostics.Trace.WriteLine(objE.Message);
            }
        }

        #endregion

        #region TimeZone Methods
        /// <summary>
        /// Tries the name as given, then asks the list for a replacement name and tries that. An
        /// empty replacement leaves the result null.
        /// </summary>
        public static TimeZone GetTimeZone(string strTimeZoneName)
        {
            TimeZone tz = null;

            if (g_lstTimeZones == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }

            tz = g_lstTimeZones.GetTimeZone(strTimeZoneName);

            if (tz == null)
            {
                string strNewZoneName = g_lstTimeZones.GetNewZoneName(strTimeZoneName);
                if (strNewZoneName.Length > 0)
                {
                    tz = g_lstTimeZones.GetTimeZone(strNewZoneName);
                }
            }

            return tz;
        }
        public static List<TimeZone> GetTimeZoneValueList(Country country)
        {
            if (g_lstTimeZones == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }

            // Each call builds a new TimeZoneList from the country and returns a sorted copy of
            // its values, ordered by TimeZone's own comparison.
            TimeZoneList lstTimeZones = new TimeZoneList(country);
            if (lstTimeZones != null)
            {
                List<TimeZone> lstTZ = new List<TimeZone>(lstTimeZones.Values);
                lstTZ.Sort();
                return lstTZ;
            }
            return null;
        }
        public static List<TimeZone> GetTimeZoneValueList(State state)
        {
            if (g_lstTimeZones == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }

            TimeZoneList lstTimeZones = new TimeZoneList(state);
            if (lstTimeZones != null)
            {
                List<TimeZone> lstTZ = new List<TimeZone>(lstTimeZones.Values);
                lstTZ.Sort();
                return lstTZ;
            }
            return null;
        }

        public static void MakeSureTimeZonesAreLoaded()
        {
            if (g_lstTimeZones == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }
        }
        #endregion

        #region City Methods
        /// <summary>
        /// Builds the key "Name, CountryCode", for example "Paris, FR"; only a city stored under
        /// exactly that key is found.
        /// </summary>
        public static City GetCity(string strCityName, string strCountryCode)
        {
            return GetCity(strCityName + ", " + strCountryCode);
        }

        /// <summary>
        /// Key form is "Name, StateCode CountryCode", so "Austin", "TX", "US" looks up "Austin, TX
        /// US".
        /// </summary>
        public static City GetCity(string strCityName, string strStateCode, string strCountryCode)
        {
            return GetCity(strCityName + ", " + strStateCode + " " + strCountryCode);
        }

        public static City GetCity(string strCityKey)
        {
            City city = null;

            if (city == null)
            {
                if (g_lstCities == null)
                {
                    SpaceTimeManager.InitializeStaticData();
                }
                city = g_lstCities.GetCity(strCityKey);
            }

            return city;
        }

        /// <summary>
        /// Copies the values so sorting never reorders g_lstCities itself. The key stored in
        /// City.gstrCitySortKey stays set after the sort, and bReverse switches to CityReverseSort.
        /// </summary>
        public static List<City> GetCityValueList(string strSortKey, bool bReverse)
        {
            if (g_lstCities == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }
            List<City> lstCitySort = new List<City>(g_lstCities.Values);
            City.gstrCitySortKey = strSortKey;

            if (bReverse)
            {
                lstCitySort.Sort(new CityReverseSort());
            }
            else
            {
                lstCitySort.Sort();
            }

            return lstCitySort;
        }
        public static void MakeSureCityDataLoaded()
        {
            if (g_lstCities == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }
        }
        #endregion

        #region User added city methods
        /// <summary>
        /// Increments and then returns, so successive calls from the initial value give 100000001,
        /// 100000002 and so on.
        /// </summary>
        public static int GetNextUserCityID()
        {
            return (g_nUserCityID = g_nUserCityID + 1);
        }

        /// <summary>
        /// Returns "OK" or the exception message. If the dictionary Add throws on a duplicate key,
        /// the city is not appended to UserAddedCities.
        /// </summary>
        public static string AddUserCity(City city)
        {
            // Unlike the getters, this does not load data first, so city data must already be
            // loaded. The UserCity flag set below stays true even when the Add fails.
            string strError = "OK";

            try
            {
                city.UserCity = true;
                g_lstCities.Add(city.CityKey, city);
                App.g_AESpaceTimeData.UserAddedCities.Add(city);
                
            }
            catch (Exception objE)
            {
                strError = objE.Message;
            }

            return strError;
        }

        public static string DeleteUserCity(City city)
        {
            string strError = "OK";

            try
            {
                // Removes only the first user city with a matching CityID. The city's key is then
                // removed from g_lstCities whether or not it was in the user list, and any
                // exception comes back as its message.
                for (int n = 0; n < App.g_AESpaceTimeData.UserAddedCities.Count; n++)
                {
                    City objC = App.g_AESpaceTimeData.UserAddedCities[n];
                    if (objC.CityID == city.CityID)
                    {
                        App.g_AESpaceTimeData.UserAddedCities.RemoveAt(n);
                        break;
                    }
                }

                g_lstCities.Remove(city.CityKey);

            }
            catch (Exception objE)
            {
                strError = objE.Message;
            }

            return strError;
        }
        #endregion

        #region Country methods
        public static Country GetCountry(string strCountryCode)
        {
            Country country = null;

            if (country == null)
            {
                if (g_lstCountries == null)
                {
                    SpaceTimeManager.InitializeStaticData();
                }
                country = g_lstCountries.GetCountry(strCountryCode);
            }
            return country;
        }

        public static List<Country> GetCountryValueList()
        {
            if (g_lstCountries == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }

            // The sorted result is a copy, so g_lstCountries keeps its own order.
            List<Country> lstCT = new List<Country>(g_lstCountries.Values);           
            lstCT.Sort();
            return lstCT;
        }

        public static void MakeSureCountryDataLoaded()
        {
            if (g_lstCountries == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }
        }
        #endregion

        #region State methods
        public static List<State> GetStateValueList(Country country)
        {
            if (g_lstStates == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }

            // States come from a new StateList built from the country and are returned as a sorted
            // copy.
            StateList lstStates = new StateList(country);
            if (lstStates != null)
            {
                List<State> lstS = new List<State>(lstStates.Values);
                lstS.Sort();
                return lstS;
            }
            return null;
        }

        public static void MakeSureStatesAreLoaded()
        {
            if (g_lstStates == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }
        }

        public static State GetState(string strCountryCode, string strStateCode)
        {
            State state = null;

            if (g_lstStates == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }

            // Matches on country code and state code together; a null result passes straight back
            // to the caller.
            state = g_lstStates.GetState(strCountryCode, strStateCode);
            return state;
        }

        public static State GetUSState(string strStateName)
        {
            State state = null;

            if (g_lstStates == null)
            {
                SpaceTimeManager.InitializeStaticData();
            }

            // Looks up a US state by its name rather than by its code.
            state = g_lstStates.GetUSState(strStateName);
            return state;
        }
        #endregion

        #region Weather Location methods

        public static WeatherLocation GetWeatherLocation(string strCountryCode, string strCity, string strStateCode)
        {
            WeatherLocation objWeatherLocation = null;
            // While weather is locked, this returns null without loading anything.
            if (BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked == true)
            {
                // Only the weather list is loaded here: weather may have been unlocked after
                // start-up, and reloading every list would drop the user-added cities.
                if (g_lstWeatherLocations == null)
                {
                    g_lstWeatherLocations = new WeatherLocationList(g_strAppPath + g_strWeatherDataPath);
                }

                objWeatherLocation = g_lstWeatherLocations.GetWeatherLocation(strCountryCode, strCity, strStateCode);
            }
            return objWeatherLocation;
        }

        public static WeatherLocation GetWeatherLocation(string strAPILocationCode)
        {
            WeatherLocation objWeatherLocation = null;
            if (BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked == true)
            {
                // Only the weather list is loaded here: weather may have been unlocked after
                // start-up, and reloading every list would drop the user-added cities.
                if (g_lstWeatherLocations == null)
                {
                    g_lstWeatherLocations = new WeatherLocationList(g_strAppPath + g_strWeatherDataPath);
                }

                // Looks up by the weather service's own location code instead of by country, city
                // and state.
                objWeatherLocation = g_lstWeatherLocations.GetWeatherLocation(strAPILocationCode);
            }
            return objWeatherLocation;
        }

        /// <summary>
        /// Returns a sorted copy: the lookups above need g_lstWeatherLocations to stay in its
        /// country order.
        /// </summary>
        public static List<WeatherLocation> GetWeatherLocationValueList(string strSortKey, bool bReverse)
        {
            // Unlike the two lookups above, this loads the weather list without checking
            // g_bWeatherUnlocked.
            if (g_lstWeatherLocations == null)
            {
                g_lstWeatherLocations = new WeatherLocationList(g_strAppPath + g_strWeatherDataPath);
            }
            List<WeatherLocation> lstWL = new List<WeatherLocation>(g_lstWeatherLocations);
            
            // This static sort key stays in effect after the method returns.
            WeatherLocation.gstrWeatherLocationSortKey = strSortKey;

            if (bReverse)
            {
                IComparer<WeatherLocation> wlRevSort = new WeatherLocationReverseSort();
                lstWL.Sort(wlRevSort);
            }
            else
            {
                lstWL.Sort();
            }

            return lstWL;
        }
        #endregion
    }
}
