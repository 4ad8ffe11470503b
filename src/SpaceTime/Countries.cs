using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// This class represents a typed ObservableCollection of Country objects.
    /// </summary>
    public class Countries : ObservableCollection<Country>
    {
        #region Constructor
        public Countries()
        {
            // Snapshot of all countries, sorted by Country's default comparison.
            List<Country> lstCT = SpaceTimeManager.GetCountryValueList();
            foreach (Country c in lstCT)
            {
                this.Add(c);
            }
        }
        #endregion
    }
}
