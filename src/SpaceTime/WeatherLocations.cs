using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// This class represents a typed ObservableCollection of WeatherLocation objects.
    /// </summary>
    public class WeatherLocations : ObservableCollection<WeatherLocation>
    {
        #region Constructor
        public WeatherLocations(string strCountryCode, string strSortKey, bool bReverse)
        {
            // Takes a sorted copy of the global weather list, then keeps only entries whose
            // CountryCode exactly matches (case-sensitive).
            List<WeatherLocation> lstwl = SpaceTimeManager.GetWeatherLocationValueList(strSortKey, bReverse);
            foreach (WeatherLocation wl in lstwl)
            {
                if (strCountryCode == wl.CountryCode) {
                    this.Add(wl);
                }
            }
        }
        #endregion
    }
}
