namespace BraveRel.Controls
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// The label styles as a list the label dialogs bind their style combo to. It is a copy of
    /// the application's style list, so the dialogs change both.
    /// </summary>
    public class SiteLabelStyles : ObservableCollection<SiteLabelStyle>
    {
        public SiteLabelStyles()
        {
            foreach (SiteLabelStyle sls in App.g_AESpaceTimeData.SiteLabelStyles)
            {
                sls.ListIndex = Count;
                Add(sls);
            }
        }

        /// <summary>
        /// The application's style of that display name; the first style ("Default") when no
        /// style has the name, e.g. after the label's style was deleted.
        /// </summary>
        public static SiteLabelStyle GetNamedSiteLabelStyle(string strStyle)
        {
            foreach (SiteLabelStyle sls in App.g_AESpaceTimeData.SiteLabelStyles)
            {
                if (sls.StyleDisplayName == strStyle)
                    return sls;
            }

            return App.g_AESpaceTimeData.SiteLabelStyles.Count > 0 ? App.g_AESpaceTimeData.SiteLabelStyles[0] : null;
        }

        public void RemoveNamedSiteLabelStyle(string strStyle)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].StyleDisplayName == strStyle)
                {
                    RemoveAt(i);
                    break;
                }
            }

            for (int i = 0; i < Count; i++)
                this[i].ListIndex = i;
        }

        /// <summary>
        /// Puts the style in the place of the first one with the same display name and returns
        /// that position; -1 (nothing changed) when no name matches.
        /// </summary>
        public int ReplaceSiteLabelStyle(SiteLabelStyle slsNew)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].StyleDisplayName == slsNew.StyleDisplayName)
                {
                    slsNew.ListIndex = i;
                    this[i] = slsNew;
                    return i;
                }
            }

            return -1;
        }
    }
}
