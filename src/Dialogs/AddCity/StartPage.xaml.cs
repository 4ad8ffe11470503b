/*
 * First page of the add-city wizard, offering three routes: choose from the city list, search the
 * internet, or enter a city by hand. The constructor checks the network once and disables the
 * internet route when offline. Page_Loaded copies the wizard's latitude and longitude, which are
 * passed on to the search and manual pages but not to the list page.
 */
namespace BraveRel.Dialogs.AddCity
{
    #region Using Statements
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using BraveRel.Tools;
    #endregion	// Using Statements

    public partial class StartPage : Page
    {
        #region Private Member Variables
        private Double m_fLat;
        private Double m_fLon;
        #endregion	// Private Member Variables

        #region Construction
        public StartPage()
        {
            InitializeComponent();

            // Opacity rather than Visibility is used, so the offline notice keeps its layout space
            // in both states.
            if(!NetworkUtil.IsNetworkConnected())
            {
                lblNoInternet.Opacity = 1.0;
                linkSearchInternet.IsEnabled = false;
            }
            else
            {
                lblNoInternet.Opacity = 0.0;
                linkSearchInternet.IsEnabled = true;
            }
        }
        #endregion	// Construction

        #region Public Properties
        public Double Latitude
        {
            get { return m_fLat; }
            set { m_fLat = value; }
        }

        public Double Longitude
        {
            get { return m_fLon; }
            set { m_fLon = value; }
        }
        #endregion	// Public Properties

        #region Event Handlers
        /// <summary>
        /// Parent is cast to AddCityWizard, so this throws if the page is hosted elsewhere.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Latitude = ((AddCityWizard)Parent).Latitude;
            Longitude = ((AddCityWizard)Parent).Longitude;
        }
        #endregion	// Event Handlers

        #region Command Handlers
        private void OnClickSelectFromList(object sender, RoutedEventArgs args)
        {
            CityListPage page = new CityListPage();
            this.NavigationService.Navigate(page);
        }

        private void OnClickSearchInternet(object sender, RoutedEventArgs args)
        {
            LocationSearchPage page = new LocationSearchPage();
            page.Latitude = Latitude;
            page.Longitude = Longitude;
            this.NavigationService.Navigate(page);
        }

        private void OnClickSpecifyManually(object sender, RoutedEventArgs args)
        {
            ManuallyAddCity page = new ManuallyAddCity();
            page.Latitude = Latitude;
            page.Longitude = Longitude;
            this.NavigationService.Navigate(page);
        }
        #endregion	// Command Handlers
    }
}
