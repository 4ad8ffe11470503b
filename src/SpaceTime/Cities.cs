/*
 * Wraps a sorted copy of the manager's city list in an observable collection for binding; the
 * parameterless constructor sorts ascending by "CityKey".
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// This class represents a typed ObservableCollection of City objects.
    /// </summary>
    public class Cities : ObservableCollection<City>
    {
        #region Constructor
        public Cities()
        {
            List<City> lstCT = SpaceTime.SpaceTimeManager.GetCityValueList("CityKey", false);
            foreach (City c in lstCT)
            {
                this.Add(c);
            }
        }

        /// <summary>
        /// The sort key goes into the static City.gstrCitySortKey through GetCityValueList and
        /// stays set after this constructor returns.
        /// </summary>
        public Cities(string strSortKey, bool bReverse)
        {
            List<City> lstCT = SpaceTime.SpaceTimeManager.GetCityValueList(strSortKey, bReverse);
            foreach (City c in lstCT)
            {
                this.Add(c);
            }
        }
        #endregion
    }
}
