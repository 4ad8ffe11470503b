/*
 * A WPF dialog that edits one countdown clock's settings on a private copy, either of the global
 * defaults (with a fresh ID) or of a clock passed in. Control handlers write into that copy and
 * then assign the ClockSettings property null and back again, which runs OnClockSettingsChanged to
 * refresh the preview and controls. Apply and OK copy the edits into the original instance, or add
 * a new entry to the global countdown list on the first apply, and ask the tray to lay its clocks
 * out again. m_bInitializing keeps construction from marking the data modified.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using BraveRel.Controls;

namespace BraveRel {
	public partial class CountdownSettings : Window
	{

		/// <summary>
		/// The default is null, and each change runs OnClockSettingsChanged, which ignores a null
		/// value.
		/// </summary>
		public static readonly DependencyProperty ClockSettingsProperty = DependencyProperty.Register("ClockSettings",
			typeof(BraveRel.Controls.ClockSettings),
			typeof(CountdownSettings),
			new FrameworkPropertyMetadata((ClockSettings)null, FrameworkPropertyMetadataOptions.AffectsMeasure
				| FrameworkPropertyMetadataOptions.AffectsArrange, new PropertyChangedCallback(OnClockSettingsChanged)));

		public ClockSettings ClockSettings
		{
			get { return (ClockSettings)GetValue(ClockSettingsProperty); }
			set { SetValue(ClockSettingsProperty, value); }
		}

		/// <summary>
		/// Pushes every field of the new settings into the form. The handlers below reach this by
		/// assigning null and then the same instance, because WPF skips the callback when a
		/// dependency property is set to the value it already holds.
		/// </summary>
		private static void OnClockSettingsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			try {
				CountdownSettings pCS = obj as CountdownSettings;
				ClockSettings pNewSettings = (ClockSettings)args.NewValue;
				if (pNewSettings != null) {
					// The preview is cleared first, then given the new settings, the same
					// null-then-assign pattern the handlers use.
					pCS.clockPreview.ClockSettings = null;
					pCS.clockPreview.ClockSettings = pNewSettings;
					// The preview counts down once a second while the dialog is open.
					if (pCS.m_timerPreview == null) {
						// This DispatcherTimer constructor starts the timer at once. It is created
						// only on the first non-null settings and is stopped when the window
						// closes.
						pCS.m_timerPreview = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(1),
							System.Windows.Threading.DispatcherPriority.Normal, delegate { pCS.clockPreview.DateTime = DateTime.UtcNow; }, pCS.Dispatcher);
						pCS.Closed += delegate { pCS.m_timerPreview.Stop(); };
					}
					// Sets the preview time now, so it doesn't wait a full second for the first
					// tick.
					pCS.clockPreview.DateTime = DateTime.UtcNow;
					pCS.txtEventTitle.Text = pCS.ClockSettings.CountdownClockSettings.EventDescription;
					// During a time edit the date picker is left alone, so the time handler's
					// refresh doesn't write the date back into it.
					if (!pCS.m_bTimeChanging) {
						pCS.dateControl.Value = pCS.ClockSettings.CountdownClockSettings.EventDateTime;
					}
					pCS.timeControl.Value = pCS.ClockSettings.CountdownClockSettings.EventDateTime;
					pCS.chkAnnualEvent.IsChecked = pCS.ClockSettings.CountdownClockSettings.AnnualEvent;
					pCS.chkPlayMedia.IsChecked = pCS.ClockSettings.CountdownClockSettings.PlaySound;
					pCS.txtMediaPath.Text = pCS.ClockSettings.CountdownClockSettings.SoundPath;
				}
			}
			catch {
			}
		}
		/// <summary>
		/// True only while timeControl_ValueChanged runs.
		/// </summary>
		bool m_bTimeChanging = false;
		System.Windows.Threading.DispatcherTimer m_timerPreview;

        /// <summary>
        /// True inside the constructors, so control events raised while the form is being filled
        /// don't count as user edits.
        /// </summary>
        bool m_bInitializing = false;

        /// <summary>
        /// Keeps track of whether the data has been modified
        /// </summary>
        bool m_bDataModified = false;

        /// <summary>
        /// Gets a value describing whether the user has modified any of the data
        /// </summary>
        public bool DataIsModified {
            get { return m_bDataModified; }
        }

		/// <summary>
		/// The clock being edited. It is null for a new clock until the first ApplyChanges adds a
		/// copy of it to the global list.
		/// </summary>
		ClockSettings m_clockSettingsInitial = null;

		/// <summary>
		/// Optional. When set, OK and Apply ask it to lay out the countdown clocks again.
		/// </summary>
		TrayControl m_tray = null;
		public TrayControl TrayControlObject {
			get { return m_tray; }
			set { m_tray = value; }
		}

		/// <summary>
		/// InitializeComponent has to run before the settings are assigned, because the change
		/// callback writes to the named controls.
		/// </summary>
		public CountdownSettings() {
            m_bInitializing = true;
			InitializeComponent();

            // Preselects the default city for a new clock.
            LoadCitiesCombo("UTC, EARTH");

			media.MediaOpened += media_MediaOpened;
			media.MediaEnded += media_MediaEnded;
			media.MediaFailed += media_MediaFailed;

			dateControl.ValueChanged += dateControl_ValueChanged;
			timeControl.ValueChanged += timeControl_ValueChanged;

			// The dialog edits a copy of the defaults, so cancelling leaves the defaults
			// unchanged; the copy gets its own ID.
			ClockSettings t = new ClockSettings();

			t.CopySettings(App.g_AESpaceTimeData.DefaultCountdownClockSettings);
			t.ID = Guid.NewGuid();

			ClockSettings = t;
            m_bInitializing = false;
		}

		/// <summary>
		/// The passed-in instance is kept only for ApplyChanges to copy into, and all editing
		/// happens on t.
		/// </summary>
		public CountdownSettings(ClockSettings cs) {
            m_bInitializing = true;
			InitializeComponent();

            LoadCitiesCombo(cs.CityKey);
			
			media.MediaOpened += media_MediaOpened;
			media.MediaEnded += media_MediaEnded;
			media.MediaFailed += media_MediaFailed;

			dateControl.ValueChanged += dateControl_ValueChanged;
			timeControl.ValueChanged += timeControl_ValueChanged;

			m_clockSettingsInitial = cs;
			ClockSettings t = new ClockSettings();
			t.CopySettings(cs);
			ClockSettings = t;

			// This is set while m_bInitializing is still true, so anything it triggers leaves the
			// modified flag unset.
			if (t.CityKey != "UTC, EARTH") {
				rbSelectedCity.IsChecked = true;
			}

            m_bInitializing = false;
		}
        
        /// <summary>
        /// Lists the city key of every clock in the global list and selects the one that matches
        /// strCityKey. If several match, the last one is selected. If none match, nothing is
        /// selected, and ApplyChanges then falls back to "UTC, EARTH".
        /// </summary>
        void LoadCitiesCombo(string strCityKey) {
            cmbCities.Items.Clear();

            int n = -1;
            foreach (ClockSettings cs in App.g_AESpaceTimeData.ClockSettings) {
                if (cs.CityKey == strCityKey) {
                    n = cmbCities.Items.Add(cs.CityKey);
                }
                else {
                    cmbCities.Items.Add(cs.CityKey);
                }
            }
            
            if (n != -1) {
                cmbCities.SelectedIndex = n;
            }
        }

        /// <summary>
        /// Has no effect during construction. Otherwise the Apply button is enabled exactly when
        /// there are unapplied edits.
        /// </summary>
        private void DataModified(bool bModified) {
            if (m_bInitializing == false) {
                m_bDataModified = bModified;
                btnApply.IsEnabled = bModified;
            }
        }

        private void btnBrowseForMedia_Click(object sender, RoutedEventArgs e) {
			Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
			string strVideoFilter = @"*.avi;*.mpg;*.wmv";
			string strSoundFilter = @"*.mp3;*.wma;*.wav";
			// Sound files come first in the filter, so they are the type shown by default.
			openFileDialog1.Filter = "Sound files (" + strSoundFilter + ")|" + strSoundFilter + "|Video files (" + strVideoFilter + ")|" + strVideoFilter + "|All files (*.*)|*.*";
			openFileDialog1.Multiselect = false;

			bool? bResult = openFileDialog1.ShowDialog();
			if (bResult.HasValue && bResult.Value) {
				txtMediaPath.Text = openFileDialog1.FileName;
				ClockSettings.CountdownClockSettings.SoundPath = txtMediaPath.Text;

				// Hides the label and restores its text, which a failed load may have changed,
				// before the next test.
				lblLoading.Opacity = 0;
				lblLoading.Text = "Loading...";

                DataModified(true);
			}
		}

		bool m_bIsPlaying = false;
		/// <summary>
		/// Works as a toggle. With an empty path the button still switches to "Stop" and nothing
		/// plays until it is clicked again.
		/// </summary>
		private void btnTestMedia_Click(object sender, RoutedEventArgs e) {
			if (m_bIsPlaying == false) {
				btnTestMedia.Content = "Stop";
				m_bIsPlaying = true;
				
				if (txtMediaPath.Text.Length > 0) {
					DoubleAnimation inAnimation = new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(0.75));
					lblLoading.BeginAnimation(TextBlock.OpacityProperty, inAnimation);

					media.Source = new Uri(txtMediaPath.Text);
					media.Play();
				}
			}
			else {
				btnTestMedia.Content = "Test media";
				m_bIsPlaying = false;
				media.Stop();
				media.Source = null;
			}
		}

		/// <summary>
		/// Only the text changes, so the faded-in label stays visible and shows the error.
		/// </summary>
		void media_MediaFailed(object sender, ExceptionRoutedEventArgs e) {
			lblLoading.Text = "Failed to load specified media";
		}

		/// <summary>
		/// Fades out the "Loading..." label that the test click faded in over the same 0.75
		/// seconds.
		/// </summary>
		void media_MediaOpened(object sender, RoutedEventArgs e) {
			DoubleAnimation inAnimation = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(0.75));
			lblLoading.BeginAnimation(TextBlock.OpacityProperty, inAnimation);
		}

		/// <summary>
		/// Resets the toggle state so that the next click plays the media again.
		/// </summary>
		void media_MediaEnded(object sender, RoutedEventArgs e) {
			btnTestMedia.Content = "Test media";
			m_bIsPlaying = false;
			media.Source = null;
		}

		/// <summary>
		/// Reads IsChecked instead of assuming checked, so the same code sets the media controls
		/// for either state.
		/// </summary>
		private void chkPlayMedia_Checked(object sender, RoutedEventArgs e) {
			txtMediaPath.IsEnabled = chkPlayMedia.IsChecked.Value;
			btnBrowseForMedia.IsEnabled = chkPlayMedia.IsChecked.Value;
			btnTestMedia.IsEnabled = chkPlayMedia.IsChecked.Value;
			ClockSettings.CountdownClockSettings.PlaySound = chkPlayMedia.IsChecked.Value;

            DataModified(true);
		}

		private void txtEventTitle_TextChanged(object sender, TextChangedEventArgs e) {
			ClockSettings.CountdownClockSettings.EventDescription = txtEventTitle.Text;
			ClockSettings cs = ClockSettings;
			ClockSettings = null;
			ClockSettings = cs;

            DataModified(true);
		}

		/// <summary>
		/// A cleared date is ignored. Otherwise the picked day is joined with the stored time of
		/// day, so picking a new day keeps a stored 14:30:00. Milliseconds are dropped.
		/// </summary>
		void dateControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Nullable<DateTime>> e) {

				if (dateControl.Value.HasValue) {
					DateTime dt = dateControl.Value.Value;
					DateTime dtTime = ClockSettings.CountdownClockSettings.EventDateTime;
					ClockSettings.CountdownClockSettings.EventDateTime = new DateTime(dt.Year, dt.Month, dt.Day, dtTime.Hour, dtTime.Minute, dtTime.Second);
					ClockSettings cs = ClockSettings;
					ClockSettings = null;
					ClockSettings = cs;

                    DataModified(true);
				}
		}

		void timeControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<DateTime> e) {
			// Tells the callback triggered below not to rewrite the date picker.
			m_bTimeChanging = true;
			DateTime dtTime = timeControl.Value;
			DateTime dt = ClockSettings.CountdownClockSettings.EventDateTime;
			// Keeps the stored day and takes the new time of day, so 09:15:00 on the stored day
			// becomes 17:45:00 on that same day.
			ClockSettings.CountdownClockSettings.EventDateTime = new DateTime(dt.Year, dt.Month, dt.Day, dtTime.Hour, dtTime.Minute, dtTime.Second);
			ClockSettings cs = ClockSettings;
			ClockSettings = null;
			ClockSettings = cs;

            DataModified(true);
			m_bTimeChanging = false;
		}

		private void rbSelectedCity_Checked(object sender, RoutedEventArgs e) {
			// cmbCities is null if this runs before that control has been created.
			if (cmbCities != null) {
				if (rbSelectedCity.IsChecked.HasValue && rbSelectedCity.IsChecked.Value) {
					cmbCities.IsEnabled = true;
				}
				else {
					// Turning off the city choice disables the combo and moves its selection back
					// to "UTC, EARTH" if that entry is listed.
					cmbCities.IsEnabled = false;

					int n = -1;
					for (int i = 0; i < cmbCities.Items.Count; i++) {
						if ((string)cmbCities.Items[i] == "UTC, EARTH") { n = i; break; }
					}
					if (n != -1) {
						cmbCities.SelectedIndex = n;
					}
				}

                DataModified(true);
			}
		}
		
		void ApplyChanges() {
            // set city key
			string strCity = "UTC, EARTH";
			if (cmbCities.SelectedIndex != -1) {
				strCity = (string)cmbCities.SelectedItem;
			}

			// The annual flag is read from its checkbox only here, while the other fields are
			// written into the copy as they are edited.
			ClockSettings.City = BraveRel.SpaceTime.SpaceTimeManager.GetCity( strCity );
			ClockSettings.CountdownClockSettings.AnnualEvent = chkAnnualEvent.IsChecked.Value;
			
			// A new clock is added to the list once, as a copy that later Applies update in place
			// like an existing one, so anything holding that instance sees the changes.
			if (m_clockSettingsInitial == null) {
				m_clockSettingsInitial = new ClockSettings();
				m_clockSettingsInitial.CopySettings(ClockSettings);
				App.g_AESpaceTimeData.CountdownSettings.Add(m_clockSettingsInitial);
			}
			else {
				m_clockSettingsInitial.CopySettings(ClockSettings);
			}

            // Clears the flag and disables Apply until the next edit.
            DataModified(false);
		}

		private void btnOK_Click(object sender, RoutedEventArgs e) {
			ApplyChanges();

			if (m_tray != null) {
				m_tray.LayoutCountdownClocks(false);
			}

			// Setting DialogResult closes a window that was shown with ShowDialog.
			this.DialogResult = true;
		}

        /// <summary>
        /// Does the same as OK but leaves the dialog open.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e) {
            ApplyChanges();
			if (m_tray != null) {
				m_tray.LayoutCountdownClocks(false);
			}
        }

        private void cmbCities_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (m_bInitializing == false) {
                DataModified(true);
            }
        }
	}
}
