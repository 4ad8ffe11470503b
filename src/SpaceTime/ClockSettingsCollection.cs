using System.Collections.ObjectModel;
using BraveRel.Util;

namespace BraveRel.SpaceTime
{
    public class ClockSettingsCollection : ObservableCollection<BraveRel.Controls.ClockSettings>
    {
        // Instantiate the collection and add the clock settings held in the application's space time data
        public ClockSettingsCollection()
        {
            try
            {
                // Any exception while reading the stored settings is swallowed, so the collection
                // can end up empty or holding only the items added before the failure.
                foreach (BraveRel.Controls.ClockSettings cs in App.g_AESpaceTimeData.ClockSettings)
                {
                    this.Add(cs);
                }
            }
            catch
            {
            }
        }        
    }
}
