namespace BraveRel.Dialogs.AddCity {
    public partial class ManuallyAddCity : System.Windows.Controls.Page {
        
        private double m_fLat;
        
        private double m_fLon;
        
        private bool m_bCoordinatesLocked;
        
        private bool m_bSiteNameLocked;
        
        private BraveRel.SpaceTime.Country m_country;
        
        private BraveRel.SpaceTime.State m_state;
        
        private bool m_bCountryLocked;
        
        private bool m_bStateLocked;
        
        private BraveRel.SpaceTime.WeatherLocation m_weatherLocation;

        public string MainInstruction {
            set {
                this.lblMainInstruction.Text = value;
            }
        }

        public string Description {
            set {
                this.lblDescription.Text = value;
            }
        }

        public double Latitude {
            get {
                return m_fLat;
            }
            set {
                m_fLat = value;
                // Latitude is shown with an N/S letter. Longitude below uses E/W.
                this.lblLatitude.Text = BraveRel.ProjectionEngine.ProjUtil.DegreesToString(m_fLat, BraveRel.ProjectionEngine.ProjUtil.DTS_ENOUGH | BraveRel.ProjectionEngine.ProjUtil.DTS_LETTERNS);
            }
        }

        public double Longitude {
            get {
                return this.m_fLon;
            }
            set {
                this.m_fLon = value;
                this.lblLongitude.Text = BraveRel.ProjectionEngine.ProjUtil.DegreesToString(m_fLon, BraveRel.ProjectionEngine.ProjUtil.DTS_ENOUGH | BraveRel.ProjectionEngine.ProjUtil.DTS_LETTEREW);
            }
        }

        public bool CoordinatesLocked {
            get {
                return m_bCoordinatesLocked;
            }
            set {
                this.m_bCoordinatesLocked = value;
                // With locked coordinates, the change button is disabled and its label hidden.
                if (m_bCoordinatesLocked) {
                    this.btnChangeCoordinates.IsEnabled = false;
                    this.lblChangeCoordinates.Visibility = System.Windows.Visibility.Hidden;
                } else {
                    this.btnChangeCoordinates.IsEnabled = true;
                    this.lblChangeCoordinates.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        public string SiteName {
            get {
                return this.txtSiteName.Text;
            }
            set {
                this.txtSiteName.Text = value;
            }
        }
        
        public bool SiteNameLocked {
            get {
                return m_bSiteNameLocked;
            }
            set {
                this.m_bSiteNameLocked = value;
                if (m_bSiteNameLocked) {
                    this.txtSiteName.IsEnabled = false;
                } else {
                    this.txtSiteName.IsEnabled = true;
                }
            }
        }

        public BraveRel.SpaceTime.Country SelectedCountry {
            get {
                return m_country;
            }
            set {
                m_country = value;
                // Picks the combo item whose CountryCode matches. If no item matches, the current
                // selection stays as it was. The field above is still overwritten either way.
                if ((this.cmbCountries.Items != null) 
                            && (this.cmbCountries.Items.Count > 0)) {
                    for (int i = 0; (i < this.cmbCountries.Items.Count); i++) {
                        BraveRel.SpaceTime.Country country = this.cmbCountries.Items[i] as BraveRel.SpaceTime.Country;
                        if (country.CountryCode == this.m_country.CountryCode) {
                            this.cmbCountries.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
        }

        public BraveRel.SpaceTime.State SelectedState {
            get {
                return this.m_state;
            }
            set {
                this.m_state = value;
                // The state list is rebuilt from m_country, so SelectedCountry must be set before
                // SelectedState. Without a country, the state combo is left untouched.
                if (this.m_country != null) {
                    this.cmbStates.ItemsSource = new BraveRel.SpaceTime.States(this.m_country);
                    this.cmbStates.DisplayMemberPath = "StateName";
                    for (int i = 0; (i < this.cmbStates.Items.Count); i++) {
                        BraveRel.SpaceTime.State state = this.cmbStates.Items[i] as BraveRel.SpaceTime.State;
                        if (state.StateCode == this.m_state.StateCode) {
                            this.cmbStates.SelectedIndex = i;
                            break;
                        }
                    }
                }
                // The time zone list is built from the state even when no country is set.
                this.cmbTimezones.ItemsSource = new BraveRel.SpaceTime.TimeZones(this.m_state);
                this.cmbTimezones.DisplayMemberPath = "ZoneName";
                // A single zone needs no choice: it is selected, the combo is disabled and the
                // prompt is hidden.
                if (this.cmbTimezones.Items.Count == 1) {
                    this.cmbTimezones.SelectedIndex = 0;
                    this.cmbTimezones.IsEnabled = false;
                    this.lblSelectTZ.Opacity = 0d;
                } else {
                    this.cmbTimezones.IsEnabled = true;
                    this.lblSelectTZ.Opacity = 1d;
                }
            }
        }

        public bool CountryLocked {
            get {
                return this.m_bCountryLocked;
            }
            set {
                this.m_bCountryLocked = value;
                if (this.m_bCountryLocked) {
                    this.cmbCountries.IsEnabled = false;
                } else {
                    this.cmbCountries.IsEnabled = true;
                }
            }
        }

        public bool StateLocked {
            get {
                return this.m_bStateLocked;
            }
            set {
                this.m_bStateLocked = value;
                if (this.m_bStateLocked) {
                    this.cmbStates.IsEnabled = false;
                } else {
                    this.cmbStates.IsEnabled = true;
                }
            }
        }

        public ManuallyAddCity() {
            // Shows the wait cursor while the page is built and the country list is loaded. It is
            // cleared again at the end of the constructor.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            this.InitializeComponent();
            this.cmbCountries.ItemsSource = new BraveRel.SpaceTime.Countries();
            this.cmbCountries.DisplayMemberPath = "CountryName";
            // The reverse lookup waits for Loaded because callers set Latitude and Longitude after
            // the constructor has run.
            this.Loaded += new System.Windows.RoutedEventHandler(this.ManuallyAddCity_Loaded);
            // When weather is not unlocked, the weather row is collapsed to zero height.
            if ((BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked != true)) {
                this.rowWeatherLocation.Height = new System.Windows.GridLength(0);
            }
            // Stays disabled until a country is chosen, because the weather dialog needs a country
            // code.
            this.lnkSelectWeatherLocation.IsEnabled = false;
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        private void ManuallyAddCity_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            this.DoReverseLookup();
        }

        private void DoReverseLookup() {
            // With locked coordinates no lookup runs, so any country and state the caller set are
            // kept.
            if ((this.m_bCoordinatesLocked != true)) {
				BraveRel.SpaceTime.GeoNamesOrg geoNames = new BraveRel.SpaceTime.GeoNamesOrg();
				geoNames.ReverseLookup = true;
				geoNames.Latitude = this.Latitude;
				geoNames.Longitude = this.Longitude;
				geoNames.PerformSearch();
				// Only the first search result is used.
				if ((geoNames.Geonames != null)
							&& (geoNames.Geonames.Count > 0)) {
					BraveRel.SpaceTime.Country country = BraveRel.SpaceTime.SpaceTimeManager.GetCountry(geoNames.Geonames[0].CountryCode);
					// A country is applied only when it is found with status "OK". Otherwise the
					// combos are left for the user to fill.
					if ((country != null)
								&& (country.Status == "OK")) {
						this.SelectedCountry = country;
						// The state lookup is skipped for countries without states. A state
						// without status "OK" is ignored.
						if (country.HasStates) {
							BraveRel.SpaceTime.State state = BraveRel.SpaceTime.SpaceTimeManager.GetState(country.CountryCode, geoNames.Geonames[0].StateCode);
							if ((state != null)
										&& (state.Status == "OK")) {
								this.SelectedState = state;
							}
						}
						// The reverse-lookup label is shown only when a country was filled in from
						// the coordinates.
						this.lblReverseLookup.Opacity = 1;
					}
				}
			}
        }

        private void OnClickChangeTheCoordinates(object sender, System.Windows.RoutedEventArgs e) {
            BraveRel.Geocoordinates geocoordinates = new BraveRel.Geocoordinates();
            geocoordinates.Latitude = this.m_fLat;
            geocoordinates.Longitude = this.m_fLon;
            // Assumes the page is hosted directly in a NavigationWindow.
            geocoordinates.Owner = ((System.Windows.Navigation.NavigationWindow)(this.Parent));
            System.Nullable<bool> dialogResult = geocoordinates.ShowDialog();
            // Only an accepted dialog (true) applies the new coordinates.
            if (((dialogResult.GetValueOrDefault() == true) 
                        && dialogResult.HasValue)) {
                this.Latitude = geocoordinates.Latitude;
                this.Longitude = geocoordinates.Longitude;
                // New coordinates can lie in another country, so country and state are looked up
                // again.
                this.DoReverseLookup();
            }
        }

        private void OnGeonameNavigate(object sender, System.Windows.RoutedEventArgs args) {
            // Any failure to start the external browser is swallowed.
            try {
                string geonameUrl = this.linkGeoname.NavigateUri.ToString();
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(geonameUrl));
            }
			catch {
            }
            // Marked handled so the event is not routed any further up.
            args.Handled = true;
        }

        private void OnCountrySelectionChanged(object sender, System.Windows.RoutedEventArgs args) {
            if ((this.cmbCountries.SelectedIndex > -1)) {
                this.lblSelectCountry.Opacity = 0;
                {
                    this.m_country = (this.cmbCountries.SelectedItem as BraveRel.SpaceTime.Country);
                    // For countries with states, the zone list waits until a state is picked.
                    // Until then the zone combo is cleared and disabled.
                    if (this.m_country.HasStates) {
                        this.cmbStates.ItemsSource = new BraveRel.SpaceTime.States(this.m_country);
                        this.cmbStates.DisplayMemberPath = "StateName";
                        this.cmbStates.SelectedIndex = -1;
                        this.cmbStates.IsEnabled = true;
                        this.lblSelectState.Opacity = 1;
                        this.cmbTimezones.SelectedIndex = -1;
                        this.cmbTimezones.IsEnabled = false;
                        this.lblSelectTZ.Opacity = 0;
                    }
                    else {
                        // For countries without states, zones come straight from the country.
                        this.cmbStates.SelectedIndex = -1;
                        this.cmbStates.IsEnabled = false;
                        this.lblSelectState.Opacity = 0;
                        this.cmbTimezones.ItemsSource = new BraveRel.SpaceTime.TimeZones(this.m_country);
                        this.cmbTimezones.DisplayMemberPath = "ZoneName";
                        if ((this.cmbTimezones.Items.Count == 1)) {
                            this.lblSelectTZ.Opacity = 0;
                            this.cmbTimezones.SelectedIndex = 0;
                            this.cmbTimezones.IsEnabled = false;
                        }
                        else {
                            this.lblSelectTZ.Opacity = 1;
                            this.cmbTimezones.SelectedIndex = -1;
                            this.cmbTimezones.IsEnabled = true;
                        }
                    }
                }
                // Changing the country drops any chosen weather location. The red prompt asks for
                // a new one.
                this.lnkSelectWeatherLocation.IsEnabled = true;
                this.m_weatherLocation = null;
                this.lblWeatherLocation.Text = "Please select a weather location";
                this.lblWeatherLocation.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(221, 0, 0));
            }
            else {
                this.lblSelectCountry.Opacity = 1;
            }
            this.VerifyAddCity();
        }

        private void OnStateSelectionChanged(object sender, System.Windows.RoutedEventArgs args) {
            if ((this.cmbStates.SelectedIndex > -1)) {
                this.lblSelectState.Opacity = 0;
                // With the state locked, m_state and the zone list come from the SelectedState
                // setter and are not rebuilt here.
                if ((this.m_bStateLocked != true)) {
                    this.m_state = (this.cmbStates.SelectedItem as BraveRel.SpaceTime.State);
                    this.cmbTimezones.ItemsSource = new BraveRel.SpaceTime.TimeZones(m_state);
                    this.cmbTimezones.DisplayMemberPath = "ZoneName";
                    if ((this.cmbTimezones.Items.Count == 1)) {
                        this.lblSelectTZ.Opacity = 0;
                        this.cmbTimezones.SelectedIndex = 0;
                        this.cmbTimezones.IsEnabled = false;
                    }
                    else {
                        this.lblSelectTZ.Opacity = 1;
                        this.cmbTimezones.SelectedIndex = -1;
                        this.cmbTimezones.IsEnabled = true;
                    }
                }
            }
            else {
                this.lblSelectState.Opacity = 1;
            }
            this.VerifyAddCity();
        }

        private void OnTimeZoneSelectionChanged(object sender, System.Windows.RoutedEventArgs args) {
            if ((this.cmbTimezones.SelectedIndex > -1)) {
                this.lblSelectTZ.Opacity = 0;
            }
            else {
                this.lblSelectTZ.Opacity = 1;
            }
            this.VerifyAddCity();
        }

        private void OnSiteNameTextChanged(object sender, System.Windows.RoutedEventArgs args) {
            if ((this.txtSiteName.Text.Length > 0)) {
                this.lblEnterSiteName.Opacity = 0;
            }
            else {
                this.lblEnterSiteName.Opacity = 1;
            }
            this.VerifyAddCity();
        }

        private void VerifyAddCity() {
            if ((this.m_country != null)) {
                // Add is enabled only when every needed field is filled: country, a state when the
                // country has states, a time zone and a non-empty name. A weather location is not
                // required.
                if (((this.m_country.HasStates == true) 
                            && (((this.cmbCountries.SelectedIndex > -1) 
                            && (this.cmbStates.SelectedIndex > -1)) 
                            && ((this.cmbTimezones.SelectedIndex > -1) 
                            && (this.txtSiteName.Text.Length > 0))))) {
                    this.lnkAddCity.IsEnabled = true;
                }
                else {
                    if (((this.m_country.HasStates != true) 
                                && ((this.cmbCountries.SelectedIndex > -1) 
                                && ((this.cmbTimezones.SelectedIndex > -1) 
                                && (this.txtSiteName.Text.Length > 0))))) {
                        this.lnkAddCity.IsEnabled = true;
                    }
                    else {
                        this.lnkAddCity.IsEnabled = false;
                    }
                }
            }
            else {
                this.lnkAddCity.IsEnabled = false;
            }
        }

        private void OnAddCity(object sender, System.Windows.RoutedEventArgs args) {
            BraveRel.SpaceTime.City city = new BraveRel.SpaceTime.City();
            // Every added city gets a fresh id, so adding the same name twice yields two cities.
            city.CityID = System.Guid.NewGuid();
            city.CityName = this.txtSiteName.Text;
            city.TimeZoneObject = (this.cmbTimezones.SelectedItem as BraveRel.SpaceTime.TimeZone);
            city.Latitude = this.Latitude;
            city.Longitude = this.Longitude;
            city.CountryCode = this.m_country.CountryCode;
            // m_state is not cleared when the country changes. Checking HasStates keeps a leftover
            // state off a country without states.
            if (((this.m_state != null) 
                        && (this.m_country.HasStates == true))) {
                city.StateCode = this.m_state.StateCode;
            }
            city.UserCity = true;
            city.WeatherLocation = this.m_weatherLocation;
            city.Status = "OK";
            BraveRel.SpaceTime.SpaceTimeManager.AddUserCity(city);
            BraveRel.Dialogs.AddCity.CityListPage cityList = new BraveRel.Dialogs.AddCity.CityListPage();
            // The city list finds the new entry by name, not by id.
            cityList.PreSelectedCityName = city.CityName;
            this.NavigationService.Navigate(cityList);
        }

        private void OnNotFound(object sender, System.Windows.RoutedEventArgs args) {
            this.NavigationService.GoBack();
        }

        private void lnkSelectWeatherLocation_Click(object sender, System.Windows.RoutedEventArgs e) {
            // SelectedCountry is non-null here, because this link is enabled only after a country
            // is selected.
            BraveRel.SelectWeatherLocation selectWeatherLocation = new BraveRel.SelectWeatherLocation(this.SelectedCountry.CountryCode);
            selectWeatherLocation.ManuallySelect = true;
            // Casts to Window, which also covers a NavigationWindow host.
            selectWeatherLocation.Owner = ((System.Windows.Window)(this.Parent));
            System.Nullable<bool> dialogResult = selectWeatherLocation.ShowDialog();
            if (((dialogResult.GetValueOrDefault() == true) 
                        && dialogResult.HasValue)) {
                this.m_weatherLocation = selectWeatherLocation.WeatherLocation;
                // Marks the location as picked by hand rather than found automatically.
                this.m_weatherLocation.ManuallySelected = true;
                this.lblWeatherLocation.Text = (this.m_weatherLocation.City + (", " + this.m_weatherLocation.CountryCode));
                this.lblWeatherLocation.Foreground = System.Windows.Media.Brushes.Black;
            }
        }
    }
}
