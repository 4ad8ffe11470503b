using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// This class represents a typed ObservableCollection of State objects.
    /// </summary>
    public class States : ObservableCollection<State>
    {
        #region Constructor
        public States(Country country)
        {
            // Snapshot of the states for the given country, in sorted order.
            List<State> lstCT = SpaceTimeManager.GetStateValueList(country);
            foreach (State s in lstCT)
            {
                this.Add(s);
            }
        }
        #endregion
    }
}
