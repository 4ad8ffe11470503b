/*
 * Lists cities in a sortable grid so one can be picked and handed back to the enclosing
 * AddCityWizard. BuildGrid creates a fresh Cities collection for a sort key and direction and
 * rebuilds the columns. A header click maps the header text to a sort key and uses the remembered
 * last header and direction to decide between ascending and descending. Typing in the find box
 * selects the first city whose name starts with the text. Adding writes the city key and clock
 * group onto the wizard; removing deletes a user city and rebuilds the grid.
 */
namespace BraveRel.Dialogs.AddCity
{
    #region Using Directives
    using BraveRel.SpaceTime;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    #endregion	// Using Directicves

    public partial class CityListPage : Page
    {
        #region Private Member Variables
        /// <summary>
        /// Header text of the column last sorted by; starts empty so the first click on any header
        /// sorts ascending.
        /// </summary>
        private String m_strLastHeaderClicked = "";
        /// <summary>
        /// Paired with m_strLastHeaderClicked: a repeat click on the same header flips this value,
        /// and a click on another header resets it to Ascending.
        /// </summary>
        private ListSortDirection _lastDirection;
        private String m_strPreSelectedCityName;
        #endregion	// Private Member Variables

        #region Construction
        public CityListPage()
        {
            int nIndex;
             
            InitializeComponent();
            
            // Start sorted ascending by CityKey, the same order lnkRemoveUserCity_Click restores
            // after a deletion.
            BuildGrid("CityKey", false);
            // The checkbox stays hidden, and OnClickAddSelected sets AddClockWithCity to true
            // regardless.
            chkAddClockWithCity.Visibility = Visibility.Collapsed;
            // Items.Add returns the new index, which is used to preselect the group saved in
            // settings; if several names match the last one wins, and if none matches the combo
            // has no selection.
            for(int i = 0; i < App.g_AESpaceTimeData.ClockGroupNames.Count; i++)
            {
                nIndex = cmbClockGroups.Items.Add(App.g_AESpaceTimeData.ClockGroupNames[i]);
                if(App.g_AESpaceTimeData.ClockGroupNames[i] == BraveRel.Properties.Settings.Default.SelectedClockGroupName)
                    cmbClockGroups.SelectedIndex = nIndex;
            }
        }
        #endregion	// Construction

        #region Public Properties
        public String PreSelectedCityName
        {
            get { return m_strPreSelectedCityName; }
            set 
            { 
                m_strPreSelectedCityName = value;
                // Putting the name in the find box lets OnFindTextChanged select the first city
                // whose name starts with it.
                txtFind.Text = m_strPreSelectedCityName;
            }
        }
        #endregion	// Public Properties

        #region Private Methods
        /// <summary>
        /// Sorting is done by the Cities constructor, so every re-sort replaces ItemsSource with a
        /// new collection and re-adds the columns in the same order. The header strings set here
        /// are what OnGridColumnClicked switches on, so a header renamed without its matching case
        /// stops that column from sorting.
        /// </summary>
        private void BuildGrid(string strSortKey, bool bReverse)
        {
            // Create the AE Cities object
            Cities cities = new Cities(strSortKey, bReverse);

            // Remove the existing headers
            gridViewCities.Columns.Clear();

            // Set the new ItemSource for the list
            listViewCities.ItemsSource = cities;

            GridViewColumn gvcName = new GridViewColumn();
            gvcName.Header = "City name";
            gvcName.DisplayMemberBinding = new System.Windows.Data.Binding("CityName");
            gridViewCities.Columns.Add(gvcName);

            GridViewColumn gvcCountry = new GridViewColumn();
            gvcCountry.Header = "Country code";
            gvcCountry.DisplayMemberBinding = new System.Windows.Data.Binding("CountryCode");
            gridViewCities.Columns.Add(gvcCountry);

            GridViewColumn gvcState = new GridViewColumn();
            gvcState.Header = "State code";
            gvcState.DisplayMemberBinding = new System.Windows.Data.Binding("StateCode");
            gridViewCities.Columns.Add(gvcState);

            GridViewColumn gvcTimeZA = new GridViewColumn();
            gvcTimeZA.Header = "Time zone";
            gvcTimeZA.DisplayMemberBinding = new System.Windows.Data.Binding("CurrentTimeZoneAbbreviation");
            gridViewCities.Columns.Add(gvcTimeZA);

            // Several columns display a formatted string, while OnGridColumnClicked sorts them by
            // the underlying property (CurrentGMTOffset, Latitude, Longitude, UserCity) rather
            // than by that text.
            GridViewColumn gvcGMT = new GridViewColumn();
            gvcGMT.Header = "GMT offset";
            gvcGMT.DisplayMemberBinding = new System.Windows.Data.Binding("CurrentGMTOffsetString");
            gridViewCities.Columns.Add(gvcGMT);

            GridViewColumn gvcLat = new GridViewColumn();
            gvcLat.Header = "Latitude";
            gvcLat.DisplayMemberBinding = new System.Windows.Data.Binding("LatitudeString");
            gridViewCities.Columns.Add(gvcLat);

            GridViewColumn gvcLon = new GridViewColumn();
            gvcLon.Header = "Longitude";
            gvcLon.DisplayMemberBinding = new System.Windows.Data.Binding("LongitudeString");
            gridViewCities.Columns.Add(gvcLon);

            GridViewColumn gvcUserCity = new GridViewColumn();
            gvcUserCity.Header = "User-added";
            gvcUserCity.DisplayMemberBinding = new System.Windows.Data.Binding("UserCityString");
            gridViewCities.Columns.Add(gvcUserCity);
        }
        #endregion	// Private Methods

        #region Event Handlers
        /// <summary>
        /// Clicking Latitude twice, for example, calls BuildGrid("Latitude", false) and then
        /// BuildGrid("Latitude", true); clicking another header after that starts ascending again.
        /// </summary>
        private void OnGridColumnClicked(object sender, RoutedEventArgs args)
        {
            // Any exception during the re-sort is discarded by the empty catch, so it does not
            // leave this handler.
            try
            {
                string strTag;
                ListSortDirection lsdDirection;

                GridViewColumnHeader gvchHeader = args.OriginalSource as GridViewColumnHeader;
                if(gvchHeader != null)
                {
                    strTag = gvchHeader.Column.Header as String;
                    if(strTag != m_strLastHeaderClicked)
                        lsdDirection = ListSortDirection.Ascending;
                    else
                    {
                        if(_lastDirection == ListSortDirection.Ascending)
                            lsdDirection = ListSortDirection.Descending;
                        else
                            lsdDirection = ListSortDirection.Ascending;
                    }

                    // Headers without a case here, such as State code, leave the grid as it is but
                    // are still recorded as the last header below.
                    switch(strTag)
                    {
                    case "City name":
                        BuildGrid("CityKey", (lsdDirection == ListSortDirection.Descending) ? true : false);
                        break;
                    case "Country code":
                        BuildGrid("CountryCode", (lsdDirection == ListSortDirection.Descending) ? true : false);
                        break;
                    case "Time zone":
                        BuildGrid("CurrentTimeZoneAbbreviation", (lsdDirection == ListSortDirection.Descending) ? true : false);
                        break;
                    case "GMT offset":
                        BuildGrid("CurrentGMTOffset", (lsdDirection == ListSortDirection.Descending) ? true : false);
                        break;
                    case "Latitude":
                        BuildGrid("Latitude", (lsdDirection == ListSortDirection.Descending) ? true : false);
                        break;
                    case "Longitude":
                        BuildGrid("Longitude", (lsdDirection == ListSortDirection.Descending) ? true : false);
                        break;
                    case "User-added":
                        BuildGrid("UserCity", (lsdDirection == ListSortDirection.Descending) ? true : false);
                        break;
                    }

                    // Recorded only after the rebuild, so the next click compares against this
                    // header and direction.
                    m_strLastHeaderClicked = strTag;
                    _lastDirection = lsdDirection;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When the selection is cleared neither link is changed here; lnkRemoveUserCity_Click
        /// disables the add link itself.
        /// </summary>
        private void OnListSelectionChanged(object sender, RoutedEventArgs args)
        {
            if(listViewCities.SelectedIndex >= 0)
            {
                lnkAddCity.IsEnabled = true;

                City c = (City)listViewCities.SelectedItem;
                if(c.UserCity)
                    lnkRemoveUserCity.Visibility = Visibility.Visible;
                else
                    lnkRemoveUserCity.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Parent is cast to AddCityWizard, so the page must be hosted directly in one. The group
        /// name is written only when a group is chosen, leaving the wizard's value otherwise.
        /// DialogResult is set last, after the key and group are in place.
        /// </summary>
        private void OnClickAddSelected(object sender, RoutedEventArgs args)
        {
            if(this.Parent != null && listViewCities.SelectedIndex != -1)
            {
                City c = (City)listViewCities.SelectedItem;
                ((AddCityWizard)this.Parent).CityKeyToAdd = c.CityKey;

                if(cmbClockGroups.SelectedIndex != -1)
                    ((AddCityWizard)this.Parent).GroupName = (String)cmbClockGroups.SelectedItem;
                ((AddCityWizard)this.Parent).AddClockWithCity = true;

                ((AddCityWizard)this.Parent).DialogResult = true;
            }
        }

        private void OnClickGoBack(object sender, RoutedEventArgs args)
        {
            this.NavigationService.GoBack();
        }

        /// <summary>
        /// Matching ignores case through ToLower and follows the current sort order, so "par"
        /// selects Paris if Paris sorts before Parma. If nothing matches, the previous selection
        /// stays; an empty box clears the selection.
        /// </summary>
        private void OnFindTextChanged(object sender, RoutedEventArgs args)
        {
            if(txtFind.Text.Length > 0)
            {
                for(int i = 0; i < listViewCities.Items.Count; i++)
                {
                    City c = (City)listViewCities.Items[i];
                    if(c.CityName.ToLower().StartsWith(txtFind.Text.ToLower()))
                    {
                        listViewCities.SelectedIndex = i;
                        listViewCities.ScrollIntoView(listViewCities.Items[i]);
                        return;
                    }
                }
            }
            else
                listViewCities.SelectedIndex = -1;
        }

        private void lnkRemoveUserCity_Click(object sender, RoutedEventArgs e)
        {
            if(listViewCities.SelectedIndex >= 0)
            {
                City c = (City)listViewCities.SelectedItem;
                if(c.UserCity)
                {
                    lnkRemoveUserCity.Visibility = Visibility.Collapsed;
                    BraveRel.SpaceTime.SpaceTimeManager.DeleteUserCity(c);
                    // The rebuild restores the default CityKey ascending order and drops any
                    // column sort, but the remembered last header and direction are not reset.
                    BuildGrid("CityKey", false);
                    // The rebuilt list has no selection, so the add link is disabled to match.
                    listViewCities.SelectedIndex = -1;
                    lnkAddCity.IsEnabled = false;
                }
            }
        }
        #endregion	// Event Handlers
    }
}
