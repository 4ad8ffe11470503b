/*
 * Lets the user search a place-name service and turn a chosen result into a stored city, as one
 * page in a navigation flow. OnClickPerformSearch fills a GeoNamesOrg query from the form and from
 * the page's Latitude and Longitude, runs it, and passes it to BuildGrid. BuildGrid rebuilds the
 * result columns from the fields the result set reports. Selecting a row enables the add link.
 * OnAddCity then stores the city directly, or forwards to a ManuallyAddCity page with the known
 * values locked, depending on how many time zones the result carries.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using BraveRel.SpaceTime;

namespace BraveRel.Dialogs.AddCity
{
    /// <summary>
    /// Interaction logic for LocationSearchPage.xaml
    /// </summary>
    public partial class LocationSearchPage : Page
    {
        /// <summary>
        /// Coordinates passed to each search. Both start at 0 until a caller sets Latitude and
        /// Longitude before the search runs.
        /// </summary>
        double m_fLat = 0;
        double m_fLon = 0;

        public LocationSearchPage()
        {
            InitializeComponent();
        }

        public double Latitude { get { return m_fLat; } set { m_fLat = value; } }

        public double Longitude { get { return m_fLon; } set { m_fLon = value; } }

        private void OnResultsSelectionChanged(object sender, RoutedEventArgs args)
        {
            // This only ever enables the add link, and clearing the selection leaves it enabled.
            // OnAddCity covers that case by returning when nothing is selected.
            if (listViewResults.SelectedIndex != -1)
                lnkAddCity.IsEnabled = true;
        }

        private void OnAddCity(object sender, RoutedEventArgs args)
        {
            // The cast relies on the list holding gnGeoname items, since BuildGrid sets
            // ItemsSource to the search results. A null selection ends the handler.
            gnGeoname geoname = (gnGeoname) listViewResults.SelectedItem;
            if (geoname == null)
                return;
            // The zone count picks one of three paths: more than one zone, no zone, or any other
            // count (such as exactly one), which is stored without asking the user.
            if (geoname.ZoneCount > 1)
            {
                // Every field the result can supply is filled and locked, so the time zone is the
                // only open choice on the next page.
                ManuallyAddCity macPage = new ManuallyAddCity();
                macPage.CoordinatesLocked = true;
                macPage.Latitude = geoname.Latitude;
                macPage.Longitude = geoname.Longitude;
                macPage.SiteNameLocked = true;
                macPage.SiteName = geoname.Name;
                macPage.CountryLocked = true;
                macPage.SelectedCountry = SpaceTimeManager.GetCountry(geoname.CountryCode);
                // The state is locked only when the country uses states and the result carries a
                // state code; otherwise the user picks it.
                if (macPage.SelectedCountry.HasStates == true && geoname.StateCode.Length > 0)
                {
                    macPage.StateLocked = true;
                    macPage.SelectedState = SpaceTimeManager.GetState(geoname.CountryCode, geoname.StateCode);
                }
                macPage.MainInstruction = "Select time zone";
                macPage.Description = "The selected location from the search results has more than one possible time zone, which could not be automatically determined. Please select the correct time zone from the list below.";
                NavigationService.Navigate(macPage);
            }
            else if (geoname.ZoneCount == 0)
            {
                // With no zone the country code may also be empty, so the country, and through it
                // the state, is locked only when a code is present.
                ManuallyAddCity macPage = new ManuallyAddCity();
                macPage.CoordinatesLocked = true;
                macPage.Latitude = geoname.Latitude;
                macPage.Longitude = geoname.Longitude;
                macPage.SiteNameLocked = true;
                macPage.SiteName = geoname.Name;
                if (geoname.CountryCode.Length > 0)
                {
                    macPage.CountryLocked = true;
                    macPage.SelectedCountry = SpaceTimeManager.GetCountry(geoname.CountryCode);
                    if (macPage.SelectedCountry.HasStates == true && geoname.StateCode.Length > 0)
                    {
                        macPage.StateLocked = true;
                        macPage.SelectedState = SpaceTimeManager.GetState(geoname.CountryCode, geoname.StateCode);
                    }
                }
                macPage.MainInstruction = "Complete new site information";
                macPage.Description = "The selected location from the search results has missing information that could not be automatically determined. Please select the correct values from the lists below.";
                NavigationService.Navigate(macPage);
            }
            else
            {
                // A single zone is enough to build the city here. It gets a fresh identifier, its
                // zone is resolved from the result's zone name, and it is flagged as a user city
                // with status "OK" before SpaceTimeManager stores it.
                City city = new City();
                city.CityID = Guid.NewGuid();
                city.CityName = geoname.Name;
                city.TimeZoneObject = SpaceTimeManager.GetTimeZone(geoname.TimeZoneName);
                city.Latitude = geoname.Latitude;
                city.Longitude = geoname.Longitude;
                city.CountryCode = geoname.CountryCode;
                city.StateCode = geoname.StateCode;
                city.UserCity = true;
                city.Status = "OK";
                SpaceTimeManager.AddUserCity(city);

                // The list page is given the new city's name so it can preselect that city after
                // navigation.
                CityListPage cityPage = new CityListPage();
                cityPage.PreSelectedCityName = city.CityName;
                NavigationService.Navigate(cityPage);
            }
        }

        private void OnNotFound(object sender, RoutedEventArgs args)
        {
            // Steps back through the navigation journal to the page that led here.
            NavigationService.GoBack();
        }

        private void OnGeonameNavigate(object sender, RoutedEventArgs args)
        {
            try
            {
                // The link is opened through the shell rather than inside the page's frame, and
                // any failure to start it is swallowed. The event is marked handled either way, so
                // it goes no further.
                string url = linkGeoname.NavigateUri.ToString();
                Process.Start(new ProcessStartInfo(url));
            }
            catch { }
            args.Handled = true;
        }

        private void OnClickPerformSearch(object sender, RoutedEventArgs args)
        {
            // The search runs synchronously on the UI thread, so the wait cursor stays up for its
            // duration and is cleared once the grid is built.
            Mouse.OverrideCursor = Cursors.Wait;
            GeoNamesOrg gno = new GeoNamesOrg();
            gno.ReverseLookup = false;
            gno.Latitude = this.Latitude;
            gno.Longitude = this.Longitude;
            ComboBoxItem cmbItem = (ComboBoxItem) cmbSearchType.SelectedItem;
            // The search feature is the selected combo box item's content, read as a string, so
            // the item contents must be strings.
            gno.SearchFeature = (string) cmbItem.Content;
            gno.SearchTerm = txtSearchFor.Text;
            gno.PerformSearch();
            BuildGrid(gno);
            Mouse.OverrideCursor = null;
        }

        private void BuildGrid(GeoNamesOrg gno)
        {
            // Columns are rebuilt on every search because the set shown depends on the flags of
            // the current result set. A null query or result set instead shows a message box
            // titled as a time-out.
            if (gno != null && gno.Geonames != null)
            {
                gridViewResults.Columns.Clear();
                listViewResults.ItemsSource = gno.Geonames;
                // Column order is fixed: optional postal code, place name, then country name if
                // present or country code otherwise, optional state, latitude, longitude, optional
                // distance, time zone and an optional already-in-list marker.
                if (gno.Geonames.HasPostalCode)
                {
                    GridViewColumn gcol = new GridViewColumn();
                    gcol.Header = "Postal code";
                    gcol.DisplayMemberBinding = new System.Windows.Data.Binding("PostalCode");
                    gridViewResults.Columns.Add(gcol);
                }
                GridViewColumn gcol1 = new GridViewColumn();
                gcol1.Header = "Place name";
                gcol1.DisplayMemberBinding = new System.Windows.Data.Binding("Name");
                gridViewResults.Columns.Add(gcol1);

                if (gno.Geonames.HasCountryName)
                {
                    GridViewColumn gcol = new GridViewColumn();
                    gcol.Header = "Country name";
                    gcol.DisplayMemberBinding = new System.Windows.Data.Binding("CountryName");
                    gridViewResults.Columns.Add(gcol);
                }
                else
                {
                    GridViewColumn gcolTemp = new GridViewColumn();
                    gcolTemp.Header = "Country code";
                    gcolTemp.DisplayMemberBinding = new System.Windows.Data.Binding("CountryCode");
                    gridViewResults.Columns.Add(gcolTemp);

                }
                if (gno.Geonames.HasStateCode)
                {
                    GridViewColumn gcol = new GridViewColumn();
                    gcol.Header = "State";
                    gcol.DisplayMemberBinding = new System.Windows.Data.Binding("StateCode");
                    gridViewResults.Columns.Add(gcol);
                }
                GridViewColumn gcol3 = new GridViewColumn();
                gcol3.Header = "Latitude";
                // These columns bind to the items' Lat and Lon members, not to the Latitude and
                // Longitude properties that OnAddCity reads.
                gcol3.DisplayMemberBinding = new System.Windows.Data.Binding("Lat");
                gridViewResults.Columns.Add(gcol3);

                GridViewColumn gcol4 = new GridViewColumn();
                gcol4.Header = "Longitude";
                gcol4.DisplayMemberBinding = new System.Windows.Data.Binding("Lon");
                gridViewResults.Columns.Add(gcol4);

                if (gno.Geonames.HasDistance)
                {
                    GridViewColumn gcolDistance = new GridViewColumn();
                    gcolDistance.Header = "Distance from point (KM)";
                    gcolDistance.DisplayMemberBinding = new System.Windows.Data.Binding("Distance");
                    gridViewResults.Columns.Add(gcolDistance);
                }

                GridViewColumn gcol5 = new GridViewColumn();
                gcol5.Header = "Time zone";
                gcol5.DisplayMemberBinding = new System.Windows.Data.Binding("TimeZoneName");
                gridViewResults.Columns.Add(gcol5);

                if (gno.Geonames.HasInAEList)
                {
                    GridViewColumn gcol2 = new GridViewColumn();
                    gcol2.Header = "Already in AE list";
                    gcol2.DisplayMemberBinding = new System.Windows.Data.Binding("IsInAEListString");
                    gridViewResults.Columns.Add(gcol2);
                }

                // The count text adds an "s" only above one: 1 gives "1 result found", and 3 gives
                // "3 results found".
                txtResultsCount.Text = gno.Geonames.Count.ToString() + " result";
                if (gno.Geonames.Count > 1)
                {
                    txtResultsCount.Text += "s";
                }
                txtResultsCount.Text += " found";
            }
            else
            {
                MessageBox.Show("The GeoNames.org service did not return any results.\nPlease try your search again.",
                    "GeoNames.org timeout", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
