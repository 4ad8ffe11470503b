/*
 * Observable list of TimeZone objects, filled once at construction from SpaceTimeManager for
 * either a Country or a State. Items keep the order of the list it returns, and later changes come
 * only through the standard collection methods.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace BraveRel.SpaceTime
{
    /// <summary>
    /// This class represents a typed ObservableCollection of TimeZone objects.
    /// </summary>
    public class TimeZones : ObservableCollection<TimeZone>
    {
        #region Constructor

        public TimeZones(Country country)
        {
            List<TimeZone> lstCT = SpaceTimeManager.GetTimeZoneValueList(country);
            foreach (TimeZone tz in lstCT)
            {
                this.Add(tz);
            }
        }

        public TimeZones(State state)
        {
            List<TimeZone> lstCT = SpaceTimeManager.GetTimeZoneValueList(state);
            foreach (TimeZone tz in lstCT)
            {
                this.Add(tz);
            }
        }
        #endregion
    }
}
