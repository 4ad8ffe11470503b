/*
 * Hosts a map control and a clock tray control in one window and keeps the two in step. The
 * constructor subscribes to routed events that bubble up from both controls.
 * AEWindow_SourceInitialized restores saved layout, visibility, sort, zoom and projection from
 * application settings before the map first renders. It then starts a one-second DispatcherTimer
 * that pushes the current or frozen UTC time into both controls through SetTheTime, and builds the
 * notify-icon menu. The right-click handler stores the click point and adjusts both context menus,
 * which later add-city and add-label commands read, and OnClosing writes the state back to
 * settings. When the wallpaper setting is on, SetTheTime periodically renders an off-screen copy
 * of the map to a bitmap and installs it as the desktop background.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BraveRel {
    
    
    /// <summary>
    /// AEWindow
    /// </summary>
    public partial class AEWindow : System.Windows.Window {
        /// <summary>
        /// Win32 call used by DoSetWallpaper, which passes the wallpaper bitmap path as the string
        /// parameter.
        /// </summary>
        [global::System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="SystemParametersInfo")]
        private static extern int SystemParametersInfo (int uAction, int uParam, string lpvParam, 
                                                        int fuWinIni);
        
        /// <summary>
        /// Win32 action code that tells SystemParametersInfo to change the desktop wallpaper.
        /// </summary>
        private const int SPI_SETDESKWALLPAPER = 20;
        
        /// <summary>
        /// OR'd with SPIF_SENDWININICHANGE in DoSetWallpaper so the new wallpaper is written to the
        /// user profile and also announced to running programs.
        /// </summary>
        private const int SPIF_UPDATEINIFILE = 0x01;

        private const int SPIF_SENDWININICHANGE = 0x02;

        /// <summary>
        /// Created and started near the end of AEWindow_SourceInitialized; every tick calls
        /// SetTheTime.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_timerClockTick = null;
        /// <summary>
        /// Gates the one-time work in OnContentRendered: the autosize reset and the update check
        /// happen only on the first render.
        /// </summary>
        private bool m_bNeverRendered = true;                   // will be flagged to false after first Render
        /// <summary>
        /// Set by the constructor when the saved state is Minimized, so that minimizing waits until
        /// the end of AEWindow_SourceInitialized.
        /// </summary>
        private bool m_bMinimizeOnInitialize = false;		// Control initial visibility state in OnContentRendered
        /// <summary>
        /// Stored in the map's site canvas coordinates by AEWindow_MouseRightButtonDown and later
        /// turned into latitude and longitude by AddCity and AddMapLabel through ScreenToGeo.
        /// </summary>
        private System.Windows.Point m_ptRightClick = new System.Windows.Point(0.0, 0.0);

        /// <summary>
        /// Constructor
        /// </summary>
        public AEWindow() {
            // Creates the named XAML elements, such as m_MapControl and m_TrayControl, that the
            // handlers registered below and AEWindow_SourceInitialized use.
            InitializeComponent();

            // Insert code required on object creation below this point.
            SourceInitialized += new System.EventHandler (this.AEWindow_SourceInitialized);
            // Runs on each right-click so both context menus are refreshed before they open.
            this.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler (this.AEWindow_MouseRightButtonDown);
            // Registering on the window catches these routed events wherever in the element tree
            // the tray raises them.
            this.AddHandler(Controls.TrayControl.MoreInformationClockChangedEvent, new System.Windows.RoutedEventHandler(MoreInfoChanged));
            this.AddHandler(Controls.TrayControl.WeatherClockChangedEvent, new System.Windows.RoutedEventHandler(WeatherChanged));
            // These events come from label buttons on the map; each handler reads what it needs
            // from e.OriginalSource.
            this.AddHandler(Controls.SiteCanvas.MoreInfoEvent, new System.Windows.RoutedEventHandler(MoreInfoClicked));
            this.AddHandler(Controls.SiteCanvas.WeatherEvent, new System.Windows.RoutedEventHandler(WeatherClicked));
            this.AddHandler(Controls.SiteCanvas.TimeDiffEvent, new System.Windows.RoutedEventHandler(m_MapControl_TimeDiff));
            this.AddHandler(Controls.SiteCanvas.TimeDiffGroupEvent, new System.Windows.RoutedEventHandler(m_MapControl_TimeDiffGroup));
            this.AddHandler(Controls.SiteCanvas.EditLabelEvent, new System.Windows.RoutedEventHandler(OnEditLabel));
            this.AddHandler(Controls.SiteCanvas.DeleteLabelEvent, new System.Windows.RoutedEventHandler(OnDeleteLabel));

            // Only the Minimized state waits; Normal and Maximized are applied at once, and the
            // deferred minimize is applied at the end of AEWindow_SourceInitialized.
            if (Properties.Settings.Default.WindowState == System.Windows.WindowState.Minimized) {
                m_bMinimizeOnInitialize = true;
            } else {
                WindowState = Properties.Settings.Default.WindowState;
            }

            // set the data context for our window for data binding
            DataContext = this;
        }

        /// <summary>
        /// Finds the clock whose map label has the same LabelID as the clicked label button and
        /// makes it the tray's "more information" clock; when no clock matches, nothing changes.
        /// </summary>
        private void MoreInfoClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            BraveRel.Controls.SiteLabelButton slb;
            foreach (Controls.ClockSettings cs in App.g_AESpaceTimeData.ClockSettings)
            {
                // OriginalSource must be a SiteLabelButton, otherwise this cast throws
                // InvalidCastException.
                slb = (Controls.SiteLabelButton)e.OriginalSource;
                // Clocks without LabelSettings are skipped, and the first match ends the search.
                if ((cs.LabelSettings != null) && ((cs.LabelSettings.LabelID == slb.SiteLabelSettings.LabelID)))
                {
                    // Assigning null first makes the property change even when the same clock is
                    // clicked again.
                    m_TrayControl.MoreInformationClock = null;
                    m_TrayControl.MoreInformationClock = cs;
                    break;
                }
            }
        }

        /// <summary>
        /// Same lookup as MoreInfoClicked, but sets the tray's weather clock instead.
        /// </summary>
        private void WeatherClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            BraveRel.Controls.SiteLabelButton slb;
            foreach (Controls.ClockSettings cs in App.g_AESpaceTimeData.ClockSettings)
            {
                slb = (Controls.SiteLabelButton)e.OriginalSource;
                if ((cs.LabelSettings != null) && ((cs.LabelSettings.LabelID == slb.SiteLabelSettings.LabelID)))
                {
                    // Cleared first for the same reason as in MoreInfoClicked: re-selecting the
                    // current clock still causes a change.
                    m_TrayControl.WeatherClock = null;
                    m_TrayControl.WeatherClock = cs;
                    break;
                }
            }
        }

        /// <summary>
        /// The tray raised its change event, so the map copies the tray's choice; the tray is where
        /// the selection is held.
        /// </summary>
        private void MoreInfoChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            m_MapControl.MoreInformationClock = m_TrayControl.MoreInformationClock;
        }

        /// <summary>
        /// Mirrors the tray's weather clock into the map in the same way.
        /// </summary>
        private void WeatherChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            m_MapControl.WeatherClock = m_TrayControl.WeatherClock;
        }

        /// <summary>
        /// Initialize the order of the data objects - the order in which we initialize the Clock Tray affects rendering
        /// 
        /// Called when the source is initialized ... prior to Loaded in the object tree.
        /// </summary>
        private void AEWindow_SourceInitialized (object sender, System.EventArgs e) {
                        // ok, this is the order we need to do this in
            if (Properties.Settings.Default.AnimationFrameRate != -1)
            {
				// ok, this is the order we need to do this in
				Timeline.DesiredFrameRateProperty.OverrideMetadata (
					typeof (Timeline),
					new FrameworkPropertyMetadata { DefaultValue = Properties.Settings.Default.AnimationFrameRate }
				);
			}

			// Spatial properties
			Left = Properties.Settings.Default.AppLeft;
            // Together with Left above, restores the saved bounds; OnClosing saves these four
            // values only when the window is in the Normal state, so a session that ends maximized
            // or minimized keeps the earlier normal bounds.
            Top = Properties.Settings.Default.AppTop;
            Width = Properties.Settings.Default.AppWidth;
            Height = Properties.Settings.Default.AppHeight;

            // Setup margin for main window glass used at runtime for UnDockedClocks on Vista and later.
			//
			// If operating system is >= Vista
			if (Environment.OSVersion.Version.Major >= 6) {
				//
				// then get the DesktopDWM to extend glass across the entire window
				//
				// Fail gracefully if glass cannot be extended
				if (!Tools.GlassHelper.ExtendGlassFrame (this, new Thickness (-1))) {
                    //
                    // Set a margin on dockPanelMain to place it amongst an opaque region
                    //
                    dockPanelMain.Margin = new Thickness(6.0);
                }
			} else {
                //
                // Set a margin on dockPanelMain to place it amongst an opaque region
                //
                dockPanelMain.Margin = new Thickness(6.0);
            }

            // Set the desired state from saved settings
            m_TrayControl.MapControlObject = m_MapControl;

            // Visible stays the fallback when the saved string does not parse: the empty catch
            // swallows the exception Enum.Parse throws for a null, empty or unknown name. For
            // example, "Collapsed" gives Collapsed, but "" leaves Visible.
            Visibility myMapVisibility = Visibility.Visible;

            // This way we load the settings before the map has been initialized ... otherwise we have to rerender it :-)
            try {
                myMapVisibility = (Visibility) Enum.Parse (typeof (Visibility), Properties.Settings.Default.MapVisibility);
            } catch {}

            // Applied before SetMapProjection calls InitializeMapControl further down.
            m_MapControl.Visibility = myMapVisibility;

            Visibility myTrayVisbility = Visibility.Visible;

            // This way we load the settings before the map has been initialized ... otherwise we have to rerender it :-)
            try {
                // Parsed the same way as the map visibility, with Visible as the fallback.
                myTrayVisbility = (Visibility) Enum.Parse (typeof(Visibility), Properties.Settings.Default.ClockTrayVisibility);
            } catch {}

            m_TrayControl.Visibility = myTrayVisbility;

            // User order is the fallback when the saved sort name does not parse.
            Controls.ClockSort mySort = Controls.ClockSort.User;

            // This way we load the settings before the map has been initialized ... otherwise we have to rerender it :-)
            try {
                mySort = (Controls.ClockSort) Enum.Parse (typeof (Controls.ClockSort), Properties.Settings.Default.ClockTraySort);
            } catch {}

            m_TrayControl.ClockSort = mySort;

            // Copied as a number, so no parsing or fallback is needed.
            m_MapControl.MapAspectRatio = Properties.Settings.Default.MapAspectRatio;

            // ZoomGlobe is the fallback for an unreadable zoom setting.
            Controls.MapControl.MapZoom myZoom = Controls.MapControl.MapZoom.ZoomGlobe;

            // This way we load the settings before the map has been initialized ... otherwise we have to rerender it :-)
            try {
                myZoom = (Controls.MapControl.MapZoom) Enum.Parse (typeof (Controls.MapControl.MapZoom), Properties.Settings.Default.ZoomRegion);
            } catch {}
            
            // Set before SetMapProjection so the InitializeMapControl call inside it already uses
            // the restored zoom.
            m_MapControl.MapZoomProperty = myZoom;

            // LatLong is the fallback for an unreadable projection setting.
            Controls.MapControl.MapProjection myProjection = Controls.MapControl.MapProjection.LatLong;

            // This way we load the settings before the map has been initialized ... otherwise we have to rerender it :-)
            try {
                myProjection = (Controls.MapControl.MapProjection) Enum.Parse (
                                    typeof (Controls.MapControl.MapProjection), 
                                    Properties.Settings.Default.MapProjection
                                );
            } catch {}

            // Checks the matching projection item in the map menu and initializes the map with the
            // restored settings; NotSet skips initialization.
            SetMapProjection (myProjection);

            // A DispatcherTimer ticks on the UI thread, so SetTheTime can update the controls and
            // title directly.
            m_timerClockTick = new System.Windows.Threading.DispatcherTimer();
            m_timerClockTick.Interval = TimeSpan.FromSeconds(1);
            m_timerClockTick.Tick += new EventHandler(m_timerClockTick_Tick);
            m_timerClockTick.Start();

            // Done before SelectedTab is restored, as the following comment requires.
            m_TrayControl.LayoutTrays();
            // reset the selected tab only after the UnDockedClocks have been initialized
            m_TrayControl.SelectedTab = Properties.Settings.Default.SelectedTab;

            // Collapses the map menu items and separators whose tags follow the numbered "NonAEMI"
            // and "NonAESep" patterns.
            RemoveTellenixItems ();

            // if we are using an expired eval timeZoneVersion, damn the weather features.
            if (!Tools.TimeZoneVersion.g_bWeatherUnlocked) {
                // Hides the weather tab and sets the time-only title.
                SetTimezoneDataVersion ();
            }

            // build a clock selection menu for the tray icon
            BuildTrayIconMenu();

            // update our caption 
            if (Tools.TimeZoneVersion.g_bWeatherUnlocked) {
                // The caption depends only on the weather unlock flag; UpdateEvalStatus repeats
                // the same choice later.
                Title = "BraveRel World Time and Weather Clock";
            } else {
                Title = "BraveRel World Time Clock";
            }
        	
            // Show startup
            if (Properties.Settings.Default.ShowStartup) {
                // Shown without blocking; owning it keeps it above this window.
                new Dialogs.StartUp() { Owner = this }.Show ();
            }

            // Applies the deferred Minimized state now that the controls are set up.
            if (m_bMinimizeOnInitialize) {
                WindowState = Properties.Settings.Default.WindowState;
            }
        }

        /// <summary>
        /// Brings the window up to date with the current unlock state: it sets the title, shows the
        /// weather tab when unlocked, clears the map's Eval flag, and makes sure a "Weather" label
        /// style exists.
        /// </summary>
        public void UpdateEvalStatus () {
            // update our caption 
            if (Tools.TimeZoneVersion.g_bWeatherUnlocked) {
                Title = "BraveRel World Time and Weather Clock";
                // The weather tab is only made visible here; in the locked branch it is left as it
                // was.
                m_TrayControl.tabWeather.Visibility = Visibility.Visible;
            } else {
                Title = "BraveRel World Time Clock";
            }

            // Cleared in every case, then the corner objects are redrawn so they reflect the
            // change.
            m_MapControl.Eval = false;
            m_MapControl.UpdateCornerObjects ();

            if (Tools.TimeZoneVersion.g_bWeatherUnlocked) {
                // Add the default weather style if it doesn't already exist?
                bool bFound = false;

                // Matches on the exact display name "Weather", so calling this method repeatedly
                // never adds a second copy.
                foreach (Controls.SiteLabelStyle sls in App.g_AESpaceTimeData.SiteLabelStyles) {
                    if (sls.StyleDisplayName == "Weather") {
                        bFound = true;
                        break;
                    }
                }

                if (!bFound) {
                    // Built-in style (UserStyle false) that shows the weather condition with an
                    // italic sub-label and a 40-wide weather dot centered at 20.
                    BraveRel.Controls.SiteLabelStyle weatherStyle = new Controls.SiteLabelStyle ();

                    weatherStyle.StyleDisplayName		= "Weather";
                    weatherStyle.ShowWeatherCondition	= true;
                    weatherStyle.UserStyle				= false;

                    weatherStyle.SubLabelStyle.FontStyle		= FontStyles.Italic;
                    weatherStyle.SubLabelStyle.FontSize		= 20;

                    weatherStyle.SymbolTemplateName	= "dotWeather";
                    weatherStyle.ButtonTemplateName	= "btnDefault";
                    weatherStyle.SymbolWidth			= 40;
                    weatherStyle.SymbolCenter			= 20;
                    weatherStyle.TextOffset			= 20;

                    App.g_AESpaceTimeData.SiteLabelStyles.Add (weatherStyle);
                }
            }
        }

        /// <summary>
        /// Rebuilds the notify-icon menu from scratch on each call: one item per desktop clock, a
        /// separator if there were any, then Show, a separator, and Exit.
        /// </summary>
        public void BuildTrayIconMenu () {
            try {
			    ContextMenu cm = new ContextMenu ();
			    cm.StaysOpen = false;

                foreach (Controls.DesktopClockSettings dcs in App.g_AESpaceTimeData.DesktopClockSettings) {
                    // Only entries with both an open desktop clock and clock settings get a menu
                    // item.
                    if ((dcs.DesktopClock != null) && (dcs.ClockSettings != null)) {
                        MenuItem mi = new MenuItem ();

                        mi.Header = "Show the " + dcs.ClockSettings.City.CityName + " desktop clock";
                        // The settings object is carried in the tag so miDTC_Click can reach the
                        // desktop clock later.
                        mi.Tag = new Controls.MenuTagInfo ("DTC_" + dcs.ClockSettings.City.CityName, dcs);
			            mi.Click += new RoutedEventHandler (miDTC_Click);
			            cm.Items.Add (mi);
                    }
                }

                // The separator is added only when at least one clock item exists, so the menu
                // never starts with a separator.
                if (cm.Items.Count > 0) {
                    cm.Items.Add (new Separator ());
                }

                MenuItem miShow = new MenuItem ();

                miShow.Header = new Bold(new Run("Show BraveRel"));
                miShow.Click += new RoutedEventHandler (this.miShowAE_Click);
                cm.Items.Add (miShow);

                cm.Items.Add (new Separator ());

                MenuItem miExit = new MenuItem ();

                miExit.Header = "Exit BraveRel";
                miExit.Click += new RoutedEventHandler (this.miExitAE_Click);
                cm.Items.Add (miExit);

                // Assigned last, so if anything above throws, the empty catch leaves the previous
                // menu in place.
                notifyIcon.ContextMenu = cm;
            } catch { }
        }

        /// <summary>
        /// When the window is minimized it is hidden, so only the tray icon remains; a help balloon
        /// appears until the user clicks it once.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Minimized) {
                this.Hide ();

                if (!Properties.Settings.Default.MinimizeAcknowledged) {
                    notifyIcon.BalloonTipTitle = "BraveRel Minimized";
                    notifyIcon.BalloonTipText = "BraveRel has been minimized to this tray icon. Click the tray icon to restore the application." +
                                                "\n\nClick on this help box to prevent it from showing again.";
                    // Clicking the balloon runs BalloonClicked, which sets MinimizeAcknowledged
                    // and stops later balloons.
                    notifyIcon.AddHandler(Controls.NotifyIcon.BalloonClickEvent, new RoutedEventHandler(this.BalloonClicked));

                    // The balloon timeout is given in milliseconds: 2000, or two seconds.
                    notifyIcon.ShowBalloonTip(2000);
                }
            }
        }

        /// <summary>
        /// The flag is persisted when OnClosing calls Settings.Save, unless g_bDontSaveSettings
        /// makes it return early.
        /// </summary>
        private void BalloonClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            Properties.Settings.Default.MinimizeAcknowledged = true;
        }

        /// <summary>
        /// Restores from the tray: Show comes first because Window_StateChanged hid the window,
        /// then the state goes back to Normal.
        /// </summary>
        private void notifyIcon_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
		    if (WindowState == System.Windows.WindowState.Minimized) {
                this.Show ();
                WindowState = WindowState.Normal;
            }

            // Runs in every case, so a window that is already open is also brought to the front.
            this.Activate ();
        }

        /// <summary>
        /// Ends the application from the tray menu.
        /// </summary>
        private void miExitAE_Click (object sender, RoutedEventArgs e) {
            Application.Current.Shutdown ();
        }

        /// <summary>
        /// Same restore steps as a double-click on the tray icon.
        /// </summary>
        private void miShowAE_Click (object sender, RoutedEventArgs e) {
		    if (WindowState == System.Windows.WindowState.Minimized) {
                this.Show ();
                WindowState = WindowState.Normal;
            }

            this.Activate ();
        }

        /// <summary>
        /// The tag was built in BuildTrayIconMenu, so ObjectReference holds the
        /// DesktopClockSettings for this item; its desktop clock is brought to the front.
        /// </summary>
        private void miDTC_Click (object sender, RoutedEventArgs e) {
            MenuItem mi = sender as MenuItem;

            Controls.MenuTagInfo mti = (Controls.MenuTagInfo) mi.Tag;

            ((Controls.DesktopClockSettings) mti.ObjectReference).DesktopClock.Activate ();
        }

        /// <summary>
        /// Puts the window into time-only mode: it hides the weather tab when the tray and tab
        /// exist and sets the time-only caption.
        /// </summary>
        private void SetTimezoneDataVersion () {
            if (m_TrayControl != null) {
                if (m_TrayControl.tabWeather != null) {
                    m_TrayControl.tabWeather.Visibility = Visibility.Collapsed;
                }
            }

            Title = "BraveRel World Time Clock";
        }

        // Remove anything not made by Tellenix from the user interface
        private void RemoveNonTellenixItems() {
            // Remove the "More Information" tab from the tray
			if (m_TrayControl != null) {
				// Each tab is collapsed only when both the tray and that tab exist, so missing
				// elements are skipped without error.
				if (m_TrayControl.tabMoreInformation != null) {
					m_TrayControl.tabMoreInformation.Visibility = Visibility.Collapsed;
				}
			}

            // Remove the "Time Difference" tab from the tray
			if (m_TrayControl != null) {
				if (m_TrayControl.tabTimeDifference != null) {
					m_TrayControl.tabTimeDifference.Visibility = Visibility.Collapsed;
				}
			}

            // Remove the Charts and Tools tab from the tray
			if (m_TrayControl != null) {
				if (m_TrayControl.tabChartsAndTools != null) {
					m_TrayControl.tabChartsAndTools.Visibility = Visibility.Collapsed;
				}
			}

            // Remove the CountDown tab from the tray
			if (m_TrayControl != null) {
				if (m_TrayControl.tabCountdown != null) {
					m_TrayControl.tabCountdown.Visibility = Visibility.Collapsed;
				}
			}

            // Remove Clock Groups from the tray menus
            MenuItem mi = GetMenuItemByTag (m_MapControl.ContextMenu.Items, "miClockGroups");

			// GetMenuItemByTag returns null when no top-level item's tag contains the text, so
			// every hide step is guarded.
			if (mi != null) {
				mi.Visibility = Visibility.Collapsed;
			}

            mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miClockGroups");

			if (mi != null) {
				mi.Visibility = Visibility.Collapsed;
			}

            // Remove the Add City And Clock from the map menus
            mi = GetMenuItemByTag (m_MapControl.ContextMenu.Items, "miAddNewCityAndClock");

			if (mi != null) {
				mi.Visibility = Visibility.Collapsed;
			}

            // Remove the selectability of the Clocks tab
			if (m_TrayControl != null) {
				if (m_TrayControl.tabClocks != null) {
					// TryFindResource returns null when the resource is missing, which resets the
					// tab to its default style.
					m_TrayControl.tabClocks.Style = (Style) TryFindResource ("BlankInvisibleTabItem");
				}
			}
        }

        // Remove Tellenix items from the user interface
        private void RemoveTellenixItems() {
            // Collapses numbered items: it looks up "NonAEMI1", "NonAEMI2" and so on, stopping at
            // the first number with no match. For example, if tags 1 and 2 exist but 3 does not,
            // two items are hidden. Separators are handled the same way with "NonAESep".
            if (m_MapControl != null) {
                if (m_MapControl.ContextMenu != null) {
                    int iCount = 1;
                    MenuItem mi = GetMenuItemByTag(m_MapControl.ContextMenu.Items, "NonAEMI" + iCount.ToString());

                    while (mi != null) {
                        // The number is raised before the next lookup; a gap in the numbering ends
                        // the loop early.
                        iCount++;

                        mi.Visibility = Visibility.Collapsed;

                        mi = GetMenuItemByTag (m_MapControl.ContextMenu.Items, "NonAEMI" + iCount.ToString());
                    }

                    // The counter restarts at 1 for the separator sequence.
                    iCount = 1;
                    Separator sep = GetSeparatorByTag (m_MapControl.ContextMenu.Items, "NonAESep" + iCount.ToString());

                    while (sep != null) {
                        iCount++;
                        sep.Visibility = Visibility.Collapsed;

                        sep = GetSeparatorByTag (m_MapControl.ContextMenu.Items, "NonAESep" + iCount.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Function for syncing everthing the current time
        /// </summary>
        public void SetTheTime () {
            // A frozen time, when present, replaces the clock, so both controls and the countdown
            // window receive the same instant.
            DateTime dt = !App.g_ndtFreezeTime.HasValue ? 
                            DateTime.UtcNow : App.g_ndtFreezeTime.Value;

            // The tray and the map get the same value, so they never show different times for a
            // tick.
            m_TrayControl.DateTime = dt;
            m_MapControl.DateTime = dt;

            // The field is non-null only while the countdown window is open; see
            // ShowCountdownWindow_Click.
            if (m_countdownWindow != null) {
                m_countdownWindow.SetTheTime (dt);
            }

            // for evaluation versions, update the days remaining in the caption once a day
            if ((SpaceTime.SpaceTimeManager.g_strTimeZoneVersion [3] == 'E') && (SpaceTime.SpaceTimeManager.g_strTimeZoneVersion [20] == 'A')) {
                // Year 1900 means no update yet.
                if ((Tools.TimeZoneVersion.g_dtLastEvalUpdate.Year == 1900) || 
                    (DateTime.Now.Date > Tools.TimeZoneVersion.g_dtLastEvalUpdate.Date)) {
                    // TimeSpan.Days drops the fractional part, so 2.9 days left shows as "2 days
                    // remaining". The check above limits this to the first tick of each local
                    // calendar day, and the year 1900 marks "never updated".
                    TimeSpan ts = Tools.TimeZoneVersion.g_dtEvalExpires - DateTime.Now;
                    Title = "BraveRel World Time Clock - Evaluation version - " + ts.Days.ToString () + " days remaining";

                    // Stamped so that the caption is recomputed only after the local date moves
                    // on.
                    Tools.TimeZoneVersion.g_dtLastEvalUpdate = DateTime.Now;
                }
            }

            // if we're updating the desktop wallpaper, then update it if it's time AND update the regular clocks
            if (!App.g_ndtFreezeTime.HasValue &&
                Properties.Settings.Default.DesktopWallpaper &&
                DateTime.UtcNow > SpaceTime.SpaceTimeManager.g_dtLastDesktopBackgroundUpdate + 
                           TimeSpan.FromSeconds (SpaceTime.SpaceTimeManager.g_nTimeShadeUpdateSeconds + 7)) {
                // Reached only when time is not frozen, the wallpaper setting is on, and more than
                // g_nTimeShadeUpdateSeconds + 7 seconds have passed since the last update; for
                // example, with 60 the wallpaper is redrawn at most once every 67 seconds.
                Trace.WriteLine("Updating wallpaper");
                SetWallpaper ();
                // dt equals the UtcNow read at the start of this method, because this branch
                // excludes frozen time.
                SpaceTime.SpaceTimeManager.g_dtLastDesktopBackgroundUpdate = dt;
            }
        }

        /// <summary>
        /// Runs once a second on the UI thread.
        /// </summary>
        private void m_timerClockTick_Tick (object sender, EventArgs e) {
            SetTheTime ();
        }

        /// <summary>
        /// Set the map projection.
        /// </summary>
        /// <param name="proj">
        /// </param>
        private void SetMapProjection (Controls.MapControl.MapProjection proj) {
			// Deselect all options
			((MenuItem) m_MapControl.ContextMenu.Items [0]).IsChecked = false;
			((MenuItem) m_MapControl.ContextMenu.Items [1]).IsChecked = false;
			((MenuItem) m_MapControl.ContextMenu.Items [2]).IsChecked = false;

			// Enable the Zoom option by default
			((MenuItem) m_MapControl.ContextMenu.Items [4]).IsEnabled = true;

			// Relies on fixed menu positions: items 0, 1 and 2 are LatLong, Robinson and Globe,
			// and item 4 is the zoom option. Globe unchecks the others and disables zoom; NotSet
			// leaves all three unchecked with zoom enabled.
			switch (proj) {
                case Controls.MapControl.MapProjection.Globe :
					// Select Globe, disable zoom region option
                    ((MenuItem) m_MapControl.ContextMenu.Items [2]).IsChecked = true;
					((MenuItem) m_MapControl.ContextMenu.Items [4]).IsEnabled = false;
				    break;

                case Controls.MapControl.MapProjection.LatLong :
					// Select Latlon
                    ((MenuItem) m_MapControl.ContextMenu.Items [0]).IsChecked = true;
				    break;

                case Controls.MapControl.MapProjection.Robinson :
					// Select Robinson
                    ((MenuItem) m_MapControl.ContextMenu.Items [1]).IsChecked = true;
				    break;
			}

			// If a projection is defined, set the MapControl
			if (proj != Controls.MapControl.MapProjection.NotSet) {
				// Only a real projection reaches the map; it marks the time shading as needing
				// redraw before reinitializing, so the shading matches the new projection.
				m_MapControl.MapProjectionProperty = proj;
				m_MapControl.TimeShadeUpdate = true;			// Gotta update the map shading under us
				m_MapControl.InitializeMapControl ();
			}
        }

        /// <summary>
        /// On the first render only, it lets the content size follow the window and checks whether
        /// an update check is due; later renders go straight to the base class.
        /// </summary>
        protected override void OnContentRendered (System.EventArgs e) {
            if (m_bNeverRendered) {
				FrameworkElement fe = Content as FrameworkElement;

				// Reset the width and height to autosize
				if (fe != null) {
					// NaN means automatic size in WPF, so the content stops keeping its designer
					// size and follows the window.
					fe.Width = double.NaN;
					fe.Height = double.NaN;
				}

				// Set the never painted flag to false
                
				m_bNeverRendered = false;

				// A due update check opens once the window is first drawn.
				if (Dialogs.CheckForUpdates.IsItTimeForUpdateCheck ()) {
					// Queued through the dispatcher, so the modal dialog opens after this override
					// has returned rather than blocking inside it.
					Dispatcher.BeginInvoke (new Action (() => new Dialogs.CheckForUpdates () { Owner = this }.ShowDialog ()));
				}
            }

			// Call base to continue paint
            base.OnContentRendered (e);
        }

        /// <summary>
        /// Persists window, map and tray state plus the application data. When g_bDontSaveSettings
        /// is set nothing is saved, and in screen saver mode desktop clocks stay open and the
        /// layout is not written, but the data is still saved.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            // don't save the settings if Properties.Settings.Default.DontSaveSettings is true as it would only need to be 'unsaved' the next time
            if (App.g_bDontSaveSettings) {
                // The base class is still called on this early return, so closing proceeds
                // normally.
                base.OnClosing (e);
                return;
            }

            if (!App.g_bScreenSaverMode) {
                foreach (Controls.DesktopClockSettings dcs in App.g_AESpaceTimeData.DesktopClockSettings) {
                    if (dcs.DesktopClock != null) {
                        // Desktop clocks are closed together with the main window.
                        dcs.DesktopClock.Close();
                    }
                }
                    // The state is always stored, including Minimized, which the constructor
                    // defers when it is restored.
                    Properties.Settings.Default.WindowState = WindowState;

                    // Bounds are stored only for the Normal state; maximized or minimized bounds
                    // would not describe the normal window.
                    if (WindowState != System.Windows.WindowState.Maximized && WindowState != System.Windows.WindowState.Minimized) {
                        Properties.Settings.Default.AppLeft = Left;
                        Properties.Settings.Default.AppTop = Top;
                        Properties.Settings.Default.AppWidth = Width;
                        Properties.Settings.Default.AppHeight = Height;
                    }

					// Persist the selected tab
					Properties.Settings.Default.SelectedTab = m_TrayControl.SelectedTab;
					// Each enum is saved by its name, which is the same string Enum.Parse reads
					// back in AEWindow_SourceInitialized.
					Properties.Settings.Default.MapAspectRatio = m_MapControl.MapAspectRatio;
					Properties.Settings.Default.MapProjection = m_MapControl.MapProjectionProperty.ToString();
					Properties.Settings.Default.MapVisibility = m_MapControl.Visibility.ToString();
					Properties.Settings.Default.ZoomRegion = m_MapControl.MapZoomProperty.ToString();
					Properties.Settings.Default.ClockTrayVisibility = m_TrayControl.Visibility.ToString();
					Properties.Settings.Default.ClockTraySort = m_TrayControl.ClockSort.ToString();
            }

            // Runs before Properties.Settings.Default.Save in the same close, so both are stored
            // at once.
            App.g_AESpaceTimeData.SaveToApplicationSettings ();
            Properties.Settings.Default.Save();

            base.OnClosing(e);
        }

        #region Menu commands

		// Select the map projection from the shell, set the state of the map (suspend update),
		// set the projection, then resume update
		private void SelectProjection (object sender, System.Windows.RoutedEventArgs args) {
			// Parses the projection from the menu item's string tag; a bad or null tag, or a
			// sender that is not a MenuItem (mi.Tag then throws inside the try), falls back to
			// LatLong.
			MenuItem mi = sender as MenuItem;

            Controls.MapControl.MapProjection proj = Controls.MapControl.MapProjection.LatLong;

            try {
                proj = (Controls.MapControl.MapProjection) Enum.Parse (typeof (Controls.MapControl.MapProjection), (string) mi.Tag);
            } catch { }

            // Robinson and Globe force the global zoom before SetMapProjection initializes the
            // map; together with SelectZoom switching to LatLong, a regional zoom is only ever
            // combined with LatLong.
            if ((proj == Controls.MapControl.MapProjection.Robinson) || (proj == Controls.MapControl.MapProjection.Globe)) {
                m_MapControl.MapZoomProperty = Controls.MapControl.MapZoom.ZoomGlobe;
            }

            SetMapProjection (proj);
		}

        // Select the zoom region from the menu item's header tag and switch to the lat/long projection
        private void SelectZoom (object sender, System.Windows.RoutedEventArgs e) {
            // OriginalSource is the clicked menu item, and its Header must be a FrameworkElement;
            // headers without a Tag, such as a submenu parent, do nothing.
            FrameworkElement feHeader = (FrameworkElement) ((HeaderedItemsControl) e.OriginalSource).Header;

            if (feHeader.Tag != null) {
                Controls.MapControl.MapZoom zoom = Controls.MapControl.MapZoom.ZoomGlobe;

                try {
                    zoom = (Controls.MapControl.MapZoom) Enum.Parse (typeof (Controls.MapControl.MapZoom), (string) feHeader.Tag);
                } catch { }

                // An unreadable tag gives ZoomGlobe; the projection is then set to LatLong and the
                // map reinitialized.
                m_MapControl.MapZoomProperty = zoom;
                SetMapProjection (Controls.MapControl.MapProjection.LatLong);
            }
        }

        // Show the aspect ratio dialog and change if OK was pressed
        private void SelectMapAspectRatio (object sender, System.Windows.RoutedEventArgs args) {
            // The dialog starts from the current ratio and also receives the map control.
            Dialogs.MapAspectRatio dlg = new Dialogs.MapAspectRatio ();

            dlg.Owner = this;
            dlg.AspectRatio = m_MapControl.MapAspectRatio;
            dlg.MapControl = m_MapControl;

            // Only OK (true) applies the new ratio; Cancel or closing the dialog (false or null)
            // leaves the map unchanged.
            if (dlg.ShowDialog () == true) { m_MapControl.MapAspectRatio = dlg.AspectRatio; }
        }

        /// <summary>
        /// Runs before the context menus open, so item states match the current layout.
        /// </summary>
        private void AEWindow_MouseRightButtonDown (object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Read on the site canvas, so the zoom on it is undone and ScreenToGeo gets map coordinates.
            m_ptRightClick = e.GetPosition (m_MapControl.m_siteCanvas);

            // "Hide map" is disabled while the tray is collapsed, and the tray's "Hide clock tray"
            // while the map is collapsed, so both panels can never be hidden at once.
            MenuItem mi = GetMenuItemByTag (m_MapControl.ContextMenu.Items, "miHideMap");

            if ((mi != null) && (m_TrayControl.Visibility == Visibility.Collapsed)) {
                mi.IsEnabled = false;
            } else if (mi != null) { mi.IsEnabled = true; }

            // The header switches between show and hide to match the tray's current visibility.
            mi = GetMenuItemByTag (m_MapControl.ContextMenu.Items, "miHideClockTray");

            if ((mi != null) && (m_TrayControl.Visibility == Visibility.Collapsed)) {
                mi.Header = "Show clock tray";
            } else if (mi != null) { mi.Header = "Hide clock tray"; }

            mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miHideClockTray");

            // Same rule, seen from the tray menu: the tray cannot be hidden while the map is
            // collapsed.
            if ((mi != null) && (m_MapControl.Visibility == Visibility.Collapsed)) {
                mi.IsEnabled = false;
            } else if (mi != null) { mi.IsEnabled = true; }

            mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miHideMap");

            if ((mi != null) && (m_MapControl.Visibility == Visibility.Collapsed)) {
                mi.Header = "Show map";
            } else if (mi != null) { mi.Header = "Hide map"; }

            // The items and separator from here on are not null-checked, so the tray menu must
            // contain these tags.
            mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miAddNewCountdown");
            mi.Visibility = Visibility.Visible;

            mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miAddNewPresetCountdown");
            mi.Visibility = Visibility.Visible;

            mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miAddNewClock");
            mi.Visibility = Visibility.Visible;

            mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miClockGroups");
            mi.Visibility = Visibility.Visible;

            Separator sep = GetSeparatorByTag (m_TrayControl.ContextMenu.Items, "sepTrayMenu");
            sep.Visibility = Visibility.Visible;

            // Tab 0 keeps the clock items and hides the countdown items; tab 4 does the reverse;
            // any other tab hides all four items and the separator. For example, on tab 2 the tray
            // menu shows no add commands.
            if (m_TrayControl.SelectedTab == 0) {
                mi = GetMenuItemByTag(m_TrayControl.ContextMenu.Items, "miAddNewCountdown");
                mi.Visibility = Visibility.Collapsed;

                mi = GetMenuItemByTag(m_TrayControl.ContextMenu.Items, "miAddNewPresetCountdown");
                mi.Visibility = Visibility.Collapsed;
            } else if (m_TrayControl.SelectedTab == 4) {
                mi = GetMenuItemByTag(m_TrayControl.ContextMenu.Items, "miAddNewClock");
                mi.Visibility = Visibility.Collapsed;

                mi = GetMenuItemByTag(m_TrayControl.ContextMenu.Items, "miClockGroups");
                mi.Visibility = Visibility.Collapsed;
            } else {
                mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miAddNewCountdown");
                mi.Visibility = Visibility.Collapsed;

                mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miAddNewPresetCountdown");
                mi.Visibility = Visibility.Collapsed;
                
                mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miAddNewClock");
                mi.Visibility = Visibility.Collapsed;

                mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miClockGroups");
                mi.Visibility = Visibility.Collapsed;
                
                sep = GetSeparatorByTag (m_TrayControl.ContextMenu.Items, "sepTrayMenu");
                sep.Visibility = Visibility.Collapsed;
            }

            // The sort orders of the tab shown (clocks on tab 0, countdowns on tab 4), the current
            // one checked.
            mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miSortClocks");
            // Each sort submenu is visible only on its own tab; each entry's string Tag must name
            // a ClockSort value, and every child must be a MenuItem for the foreach cast to
            // succeed.
            mi.Visibility = (m_TrayControl.SelectedTab == 0) ? Visibility.Visible : Visibility.Collapsed;
            // Exactly the entries whose tag equals the current sort name get a check mark.
            foreach (MenuItem miSort in mi.Items) { miSort.IsChecked = ((string) miSort.Tag == m_TrayControl.ClockSort.ToString ()); }

            mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miSortCountdowns");
            mi.Visibility = (m_TrayControl.SelectedTab == 4) ? Visibility.Visible : Visibility.Collapsed;
            foreach (MenuItem miSort in mi.Items) { miSort.IsChecked = ((string) miSort.Tag == m_TrayControl.ClockSort.ToString ()); }

            // build clock group listings
            mi = GetMenuItemByTag (m_MapControl.ContextMenu.Items, "miClockGroups");

            if (mi != null) {
                // Rebuilt on every right-click so that new or renamed groups appear; the group
                // saved as selected is checked.
                mi.Items.Clear ();

                MenuItem miGroup;

                foreach (string gName in App.g_AESpaceTimeData.ClockGroupNames) {
                    miGroup = new MenuItem ();
                    miGroup.Header = gName;
                    miGroup.Click += new RoutedEventHandler (miClockGroup_Click);

                    if (gName == Properties.Settings.Default.SelectedClockGroupName) {
                        miGroup.IsChecked = true;
                    }

                    mi.Items.Add (miGroup);
                }
            }

            // build clock group listings
            mi = GetMenuItemByTag (m_TrayControl.ContextMenu.Items, "miClockGroups");

            // The tray menu gets the same group list, built the same way.
            if (mi != null) {
                mi.Items.Clear ();

                foreach (string gName in App.g_AESpaceTimeData.ClockGroupNames) {
                    MenuItem miGroup = new MenuItem ();
                    miGroup.Header = gName;
                    miGroup.Click += new RoutedEventHandler (miClockGroup_Click);

                    if (gName == Properties.Settings.Default.SelectedClockGroupName) {
                        miGroup.IsChecked = true;
                    }

                    mi.Items.Add (miGroup);
                }
            }
        }

        /// <summary>
        /// Saves the chosen group, then re-lays out the tray and reinitializes the map so both show
        /// only that group's clocks.
        /// </summary>
        private void SelectClockGroup (string strGroupName) {
            Properties.Settings.Default.SelectedClockGroupName = strGroupName;

            // resize our UnDockedClocks and the map if they're open
            m_TrayControl.LayoutClocks (true);
            m_MapControl.InitializeMapControl ();
        }

        private void miClockGroup_Click (object sender, System.Windows.RoutedEventArgs e) {
            MenuItem mi = sender as MenuItem;

            // The header is the group name string set when the menu was built.
            SelectClockGroup ((string) mi.Header);
        }

        /// <summary>
        /// The tray keeps one order; the kind it does not apply to falls back to the user order.
        /// </summary>
        private void SelectTraySort (object sender, System.Windows.RoutedEventArgs e) {
            // No fallback here: a tag that is not a ClockSort name throws. Both layouts are redone
            // because one sort value covers both clocks and countdowns.
            m_TrayControl.ClockSort = (Controls.ClockSort) Enum.Parse (typeof (Controls.ClockSort), (string) ((MenuItem) sender).Tag);
            m_TrayControl.LayoutClocks (false);
            m_TrayControl.LayoutCountdownClocks (false);
        }

        /// <summary>
        /// Returns the first top-level MenuItem whose string tag contains strTag, or null. Matching
        /// is a substring test, the exact type check ignores subclasses, submenus are not searched,
        /// and a non-string tag throws InvalidCastException.
        /// </summary>
        public MenuItem GetMenuItemByTag (ItemCollection items, string strTag) {
            foreach (object item in items) {
                if (item.GetType () == typeof (MenuItem)) {
                    MenuItem mi = item as MenuItem;

                    if ((mi.Tag != null) && (((string) mi.Tag).Contains (strTag))) { return mi; }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as GetMenuItemByTag, for Separator items.
        /// </summary>
        public Separator GetSeparatorByTag (ItemCollection items, string strTag) {
            foreach (object item in items) {
                if (item.GetType () == typeof (Separator)) {
                    Separator sep = item as Separator;

                    if ((sep.Tag != null) && (((string) sep.Tag).Contains (strTag))) { return sep; }
                }
            }

            return null;
        }

        private void m_TrayControl_RemoveClock (object sender, System.Windows.RoutedEventArgs e) {
            // The routed event carries the clock's Guid as its OriginalSource.
            m_MapControl.RemoveCityAndClock ((Guid) e.OriginalSource, true);
        }

        // add a new clock, which will use the right-click location if it's over the map, or the clock settings
        // from the last-used clock if the right-click was over the tray
        private void m_TrayControl_AddNewClock (object sender, System.Windows.RoutedEventArgs e) {
            // Adding from the tray uses the same path as adding from the map.
            AddCity (sender, e);
        }

		/// <summary>
		/// Opens the add-city wizard, preset to the right-click location when the mouse is over the
		/// map and to (0, 0) otherwise. On OK it adds a clock with its city or a map label only,
		/// then may ask for a weather location.
		/// </summary>
		private void AddCity (object sender, System.Windows.RoutedEventArgs args) {
            Point ptGeo = new Point (0, 0);

            if (m_MapControl.IsMouseOver) {
                // m_ptRightClick is in site canvas coordinates, which is what ScreenToGeo expects;
                // X becomes longitude and Y latitude.
                m_MapControl.ScreenToGeo (m_ptRightClick, ref ptGeo);
            }

            // Show the Add City dialog
			Dialogs.AddCity.AddCityWizard dlgAdd = new Dialogs.AddCity.AddCityWizard();

			// Set the owner and data context
			dlgAdd.Owner = this;

			// Default to the Add City at Map Location option
			dlgAdd.Latitude = ptGeo.Y;
			dlgAdd.Longitude = ptGeo.X;

			// If dialog service request is valid
			if (dlgAdd.ShowDialog() == true) {
                SpaceTime.City cityData = null;
                Controls.ClockSettings newSettings = null;
                Controls.SiteLabelSettings newMapLabel = null; // For weather overlay, if we need one

                // A clock brings its city through the new settings; a map label only returns the
                // city and hands back the new label through the ref parameter.
                if (dlgAdd.AddClockWithCity) {
                    newSettings = App.g_AESpaceTimeData.AddClock (dlgAdd.CityKeyToAdd, dlgAdd.GroupName);
                    cityData = newSettings.City;
                } else {
                    cityData = App.g_AESpaceTimeData.AddSiteLabel (dlgAdd.CityKeyToAdd, ref newMapLabel);
                }

                // The map is rebuilt at once so the new city or label is drawn before any weather
                // prompt appears.
                m_MapControl.InitializeMapControl ();

                // Deal with setting up a weather location
                if (Tools.TimeZoneVersion.g_bWeatherUnlocked) {
                    // Weather setup runs only when unlocked. A city with no weather location
                    // triggers a prompt; a city whose location was chosen by hand has its code
                    // copied. Either way the code goes to the new clock if there is one, otherwise
                    // to the new label.
                    if ((cityData != null) && (cityData.WeatherLocation == null)) {
                        SelectWeatherLocation wxLocation = new SelectWeatherLocation (cityData.CountryCode);

                        // The owner is the application's first window, not necessarily this one.
                        wxLocation.Owner = System.Windows.Application.Current.Windows [0];

                        if (wxLocation.ShowDialog () == true) {
                            cityData.WeatherLocation = wxLocation.WeatherLocation;

                            if (newSettings != null) {
                                newSettings.AltWeatherLocKey = cityData.WeatherLocation.APILocationCode;
                            } else if (newMapLabel != null) {
                                newMapLabel.AltWeatherLocKey = cityData.WeatherLocation.APILocationCode;
                            }
                        }
                    } else if ((cityData != null) && (cityData.WeatherLocation != null) && (cityData.WeatherLocation.ManuallySelected)) {
                        if (newSettings != null) {
                            newSettings.AltWeatherLocKey = cityData.WeatherLocation.APILocationCode;
                        } else if (newMapLabel != null) {
                            newMapLabel.AltWeatherLocKey = cityData.WeatherLocation.APILocationCode;
                        }
                    }
                }

                // Only a new clock changes the tray; a label-only addition needs just the map
                // refresh above.
                if (dlgAdd.AddClockWithCity) {
                    m_TrayControl.LayoutClocks (false);
                }
			}
		}

		/// <summary>
		/// Opens the new-label dialog at the last right-click position, without the mouse-over
		/// check that AddCity uses, and on OK stores a new free-standing label and rebuilds the
		/// map.
		/// </summary>
		private void AddMapLabel (object sender, System.Windows.RoutedEventArgs args) {
            AddNewLabel dlgLabel = new AddNewLabel ();

            Point ptGeo = new Point (0, 0);

            m_MapControl.ScreenToGeo (m_ptRightClick, ref ptGeo);
			
			// Set the owner and mapwidth
			dlgLabel.Owner  = this;
            // The map width given to the dialog is the window's width minus two standard border
            // widths.
            dlgLabel.MapWidth = ActualWidth - 2 * SystemParameters.BorderWidth;
			dlgLabel.Latitude = ptGeo.Y;
			dlgLabel.Longitude = ptGeo.X;

			// If dialog service request is valid (OK pressed) then start up the map label creation
			if (dlgLabel.ShowDialog() == true) {
                // Each new label gets a fresh Guid and is marked as arbitrary, meaning it is not
                // tied to a city entry.
                Controls.SiteLabelSettings labelSettings = new BraveRel.Controls.SiteLabelSettings ();

				labelSettings.ArbitraryLabel = true;
                labelSettings.LabelID = Guid.NewGuid ();
				labelSettings.Latitude = dlgLabel.Latitude;
				labelSettings.Longitude = dlgLabel.Longitude;
				labelSettings.SiteLabel = dlgLabel.SiteLabel;
				labelSettings.SubTextLabel = dlgLabel.SubLabel;
				labelSettings.UseAutoLabelPlacement = dlgLabel.UseAutoLabelPlacement;
				labelSettings.DisplayPositionDot = dlgLabel.DisplayIcon;
				labelSettings.LabelPosition = dlgLabel.LabelPosition;
				labelSettings.SiteLabelStyleDisplayName = dlgLabel.SelectedStyle.StyleDisplayName;

				// Added before the apply-to-all loop, so the new label is included in it.
				App.g_AESpaceTimeData.SiteLabelSettings.Add (labelSettings);

				// If we are also updating all others then update other labels as well
				if (dlgLabel.ApplyStyleToAllLabels) {
                    // With apply-to-all, every stored label takes the chosen style.
                    foreach (Controls.SiteLabelSettings sls in App.g_AESpaceTimeData.SiteLabelSettings) {
						sls.SiteLabelStyleDisplayName = dlgLabel.SelectedStyle.StyleDisplayName;
					}

					// Update the clock group label settings
                    foreach (Controls.ClockSettings cs in App.g_AESpaceTimeData.ClockSettings) {
						// Only clocks in the selected group that have LabelSettings are
						// restyled.
						if ((cs.LabelSettings != null) && (cs.GroupName == Properties.Settings.Default.SelectedClockGroupName)) {
							// Clock labels are restyled only for clocks in the currently selected
							// group; other groups keep their style.
							cs.LabelSettings.SiteLabelStyleDisplayName = dlgLabel.SelectedStyle.StyleDisplayName;
						}
					}
				}

				// Rebuilds the map so the new label and any style changes appear.
				m_MapControl.InitializeMapControl ();
			}
		}

		/// <summary>
		/// Opens the label dialog preloaded from the clicked label button, and on OK writes the
		/// edits back into that button's SiteLabelSettings.
		/// </summary>
		private void OnEditLabel (object sender, System.Windows.RoutedEventArgs args) {
            Controls.SiteLabelButton slb = args.OriginalSource as Controls.SiteLabelButton;

            AddNewLabel dlgLabel = new AddNewLabel (slb);

			// Set the owner and mapwidth
			dlgLabel.MapControl = m_MapControl;
			dlgLabel.Owner  = this;
            dlgLabel.MapWidth = ActualWidth - 2 * SystemParameters.BorderWidth;

			// If dialog service request is valid (OK pressed) then start up the map label creation
			if (dlgLabel.ShowDialog() == true) {
				slb.SiteLabelSettings.SiteLabel = dlgLabel.SiteLabel;
				slb.SiteLabelSettings.SubTextLabel = dlgLabel.SubLabel;
				slb.SiteLabelSettings.UseAutoLabelPlacement = dlgLabel.UseAutoLabelPlacement;
				slb.SiteLabelSettings.DisplayPositionDot = dlgLabel.DisplayIcon;
				slb.SiteLabelSettings.LabelPosition = dlgLabel.LabelPosition;
				slb.SiteLabelSettings.Latitude = dlgLabel.Latitude;
				slb.SiteLabelSettings.Longitude = dlgLabel.Longitude;
				// The style follows the same apply-to-all rules as AddMapLabel below.
				slb.SiteLabelSettings.SiteLabelStyleDisplayName = dlgLabel.SelectedStyle.StyleDisplayName;

				// If we are also updating all others then update other labels as well
				if (dlgLabel.ApplyStyleToAllLabels) {
                    foreach (Controls.SiteLabelSettings sls in App.g_AESpaceTimeData.SiteLabelSettings) {
						sls.SiteLabelStyleDisplayName = dlgLabel.SelectedStyle.StyleDisplayName;
					}

					// Update the clock group label settings
                    foreach (Controls.ClockSettings cs in App.g_AESpaceTimeData.ClockSettings) {
						// Only labels of clocks in the selected group are restyled.
						if ((cs.LabelSettings != null) && (cs.GroupName == Properties.Settings.Default.SelectedClockGroupName)) {
							cs.LabelSettings.SiteLabelStyleDisplayName = dlgLabel.SelectedStyle.StyleDisplayName;
						}
					}
				}

				// Rebuilds the map so the edited label appears.
				m_MapControl.InitializeMapControl ();
			}
		}

		/// <summary>
		/// The event's OriginalSource is the Guid of the removed label; the map is rebuilt, the
		/// tray clears its info clocks tied to that label, and the clocks are re-laid out.
		/// </summary>
		private void OnDeleteLabel (object sender, System.Windows.RoutedEventArgs args) {
            m_MapControl.InitializeMapControl ();
            m_TrayControl.ResetInfoClocks ((Guid) (args.OriginalSource));
            m_TrayControl.LayoutClocks (false);
		}

		private void SelectTellenixSettings (object sender, System.Windows.RoutedEventArgs args) {
        }

        /// <summary>
        /// Queues DoSetWallpaper at ApplicationIdle priority, so rendering waits until pending
        /// dispatcher work is done; the catch covers only the queuing call, not the later work.
        /// </summary>
        public void SetWallpaper () {
            try {
			    this.Dispatcher.BeginInvoke (System.Windows.Threading.DispatcherPriority.ApplicationIdle, new DoTheWallpaperWork (DoSetWallpaper));
            } catch (Exception) { }
        }

        /// <summary>
        /// Delegate type for the queued call in SetWallpaper.
        /// </summary>
        public delegate void DoTheWallpaperWork ();

        /// <summary>
        /// Renders a label-free copy of the current map inside a Viewbox the size of the primary
        /// screen and writes it as Wallpaper.bmp in the application folder. Every exception in the
        /// try ends in the same permission message box.
        /// </summary>
        private void SaveImageOfMap () {
            try {
                // Highly granular control of DPI for the SIM window
                System.Windows.Controls.Viewbox renderVB = new System.Windows.Controls.Viewbox ();

                // Set the viewbox with to the same size as the oneUp display for rendering
                renderVB.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                renderVB.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            
                Controls.MapControl tempMapControl = new BraveRel.Controls.MapControl ();

                renderVB.Child = tempMapControl;
                // The default ratio is 2.0; with FitWallpaperToScreen the screen ratio is used
                // instead, for example 1920 / 1080 ≈ 1.78.
                double dbAspect = 2.0;

                // if the user has selected not to clip the desktop wallpaper, then 
                if (Properties.Settings.Default.FitWallpaperToScreen) {
                    dbAspect = renderVB.Width / renderVB.Height;
                }

                // Labels and corner objects are left out of the wallpaper image.
                tempMapControl.DisplayLabels = false;
                tempMapControl.DisplayCornerObjects = false;
                tempMapControl.RenderToBitmap = true;
                tempMapControl.HorizontalAlignment = HorizontalAlignment.Stretch;
			    tempMapControl.VerticalAlignment = VerticalAlignment.Stretch;
			    tempMapControl.MapProjectionProperty = m_MapControl.MapProjectionProperty;
			    tempMapControl.MapZoomProperty = m_MapControl.MapZoomProperty;
			    tempMapControl.ClearBackground ();
			    tempMapControl.Background = new SolidColorBrush(Color.FromRgb (0, 0, 0));

			    // The application properties MapImageWidth and MapImageHeight must hold doubles;
			    // otherwise the unboxing throws and the catch shows its message.
			    tempMapControl.Measure (new Size ((double) Application.Current.Properties ["MapImageWidth"], (double) Application.Current.Properties ["MapImageHeight"]));
			    tempMapControl.Arrange (new Rect (0, 0, (double) Application.Current.Properties ["MapImageWidth"], (double) Application.Current.Properties ["MapImageHeight"]));

                // The temporary map copies the live map's projection, zoom and "more information"
                // clock, so the wallpaper matches what the window shows.
                tempMapControl.MoreInformationClock = m_TrayControl.MoreInformationClock;
                tempMapControl.MapAspectRatio = dbAspect;
                tempMapControl.InitializeMapControl ();
                tempMapControl.SetGridE ();
			    tempMapControl.UpdateLayout();

                // The Viewbox is measured and arranged last, scaling the map to the screen size
                // before rendering.
                renderVB.Measure (new Size (renderVB.Width, renderVB.Height));
                renderVB.Arrange (new Rect (0, 0, renderVB.Width, renderVB.Height));
                renderVB.UpdateLayout ();

                // render the map to a bitmap            
                System.Windows.Media.Imaging.RenderTargetBitmap rtb = new System.Windows.Media.Imaging.RenderTargetBitmap ((int) renderVB.Width, (int) renderVB.Height, 96, 96, System.Windows.Media.PixelFormats.Default);
                rtb.Render (renderVB);
                System.Windows.Media.Imaging.BmpBitmapEncoder bbe = new System.Windows.Media.Imaging.BmpBitmapEncoder ();
                bbe.Frames.Add (System.Windows.Media.Imaging.BitmapFrame.Create (rtb));
                // Fixed path in the application base directory; DoSetWallpaper passes the same
                // path to Windows.
                System.IO.FileStream fs = System.IO.File.Open (AppDomain.CurrentDomain.BaseDirectory + "Wallpaper.bmp", System.IO.FileMode.OpenOrCreate);
                bbe.Save (fs);
                fs.Flush ();
                fs.Close ();
            } catch {
                MessageBox.Show ("Your user account does not have permission to write to the BraveRel application folder.",
                                 "Error creating/saving set desktop wallpaper bitmap", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes the bitmap first, then sets the desktop registry values and calls
        /// SystemParametersInfo, so Windows loads the freshly written file.
        /// </summary>
        private void DoSetWallpaper () {
            // render the map to a bitmap
            SaveImageOfMap ();

            // set the desktop background from the bitmap rendering above
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey ("Control Panel\\Desktop", true);

            // TileWallpaper 0 with WallpaperStyle 0 asks Windows to center the image without
            // tiling.
            key.SetValue ("TileWallpaper", 0.ToString ());
            key.SetValue ("WallpaperStyle", 0.ToString ());

            key.Close ();

            // The combined flags save the change to the user profile and broadcast it, so the
            // desktop redraws at once.
            SystemParametersInfo (SPI_SETDESKWALLPAPER, 0, AppDomain.CurrentDomain.BaseDirectory + "Wallpaper.bmp",
                                  SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
        }

        #endregion Menu Commands

        /// <summary>
        /// Anything other than Visible, including Hidden, toggles to Visible.
        /// </summary>
        private void HideMap (object sender, System.Windows.RoutedEventArgs args) {
            if (m_MapControl.Visibility == Visibility.Visible) {
                m_MapControl.Visibility = Visibility.Collapsed;
            } else {
                m_MapControl.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Toggles the tray the same way HideMap toggles the map.
        /// </summary>
        private void HideClockTray (object sender, System.Windows.RoutedEventArgs args) {
			if (m_TrayControl.Visibility == Visibility.Visible) {
                m_TrayControl.Visibility = Visibility.Collapsed;
            } else {
                m_TrayControl.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The tray's clock properties changed, so the map redraws its corner objects.
        /// </summary>
        private void m_TrayControl_ClockPropertiesChanged (object sender, System.Windows.RoutedEventArgs e) {
            m_MapControl.UpdateCornerObjects ();
        }

        /// <summary>
        /// Forwards to the tray control.
        /// </summary>
        private void AddNewCountdown(object sender, RoutedEventArgs e) {
            // simply call addnewcountdown from the tray control ...
            m_TrayControl.AddNewCountdown();
        }

        /// <summary>
        /// These forwarders call the tray's menu handlers with null sender and arguments, so those
        /// handlers must not use either.
        /// </summary>
        private void NextSpring_Click (object sender, RoutedEventArgs e) {
            m_TrayControl.miNextSpring_Click (null, null);
        }

        private void NextSummer_Click (object sender, RoutedEventArgs e) {
            m_TrayControl.miNextSummer_Click (null, null);
        }

        private void NextAutumn_Click (object sender, RoutedEventArgs e) {
            m_TrayControl.miNextAutumn_Click (null, null);
        }

        private void NextWinter_Click (object sender, RoutedEventArgs e) {
            m_TrayControl.miNextWinter_Click (null, null);
        }

        private void NextNewMoon_Click (object sender, RoutedEventArgs e) {
            m_TrayControl.miNextNewMoon_Click (null, null);
        }

        private void NextFullMoon_Click (object sender, RoutedEventArgs e) {
            m_TrayControl.miNextFullMoon_Click (null, null);
        }

        // show the time difference between the clicked label's clock and the selected clock
        private void m_MapControl_TimeDiff (object sender, RoutedEventArgs e) {
            // The menu tag's Name holds the other clock's Guid as text, and new Guid throws
            // FormatException for any other string; ObjectReference is the clicked label button.
            Controls.MenuTagInfo mti = (Controls.MenuTagInfo) e.OriginalSource;
            Guid clockID = new Guid (mti.Name);

            // Each side is cleared first so that picking the same clock again still registers as a
            // change.
            m_TrayControl.LeftClock = null;
            m_TrayControl.LeftClock = App.g_AESpaceTimeData.GetClockSettingsByLabelID (((Controls.SiteLabelButton) mti.ObjectReference).SiteLabelSettings.LabelID);
            m_TrayControl.RightClock = null;
            m_TrayControl.RightClock = App.g_AESpaceTimeData.GetClockSettingsByID (clockID);
        }

        // show the time differences between the clicked label's clock and a clock group
        private void m_MapControl_TimeDiffGroup (object sender, RoutedEventArgs e) {
            Controls.MenuTagInfo mti = (Controls.MenuTagInfo) e.OriginalSource;
            string strGroupName = mti.Name;

            // Nothing happens when the clicked label belongs to no clock.
            Controls.ClockSettings cs = App.g_AESpaceTimeData.GetClockSettingsByLabelID (((Controls.SiteLabelButton) mti.ObjectReference).SiteLabelSettings.LabelID);

            if (cs != null) {
                m_TrayControl.ShowTimeDifferenceGroup (cs, strGroupName);
            }
        }

        /// <summary>
        /// Floating a clock changes the set of desktop clocks, so the tray icon menu is rebuilt.
        /// </summary>
        private void m_TrayControl_ClockFloated (object sender, RoutedEventArgs e) {
            BuildTrayIconMenu ();
        }

        /// <summary>
        /// Non-null only while the countdown window is open; SetTheTime feeds it the time on each
        /// tick.
        /// </summary>
        private Tellenix.AOGCountdownWindow m_countdownWindow = null;

        /// <summary>
        /// Toggles the countdown window; the Closed handler clears the field and unchecks the menu
        /// item, so closing it by any means keeps the menu in step.
        /// </summary>
        private void ShowCountdownWindow_Click (object sender, RoutedEventArgs e) {
            if (m_countdownWindow == null) {
                m_countdownWindow = new Tellenix.AOGCountdownWindow () { Owner = this };
                m_countdownWindow.Closed += delegate { m_countdownWindow = null; ((MenuItem) sender).IsChecked = false; };
                m_countdownWindow.UpdateCountdownPanel ();
                m_countdownWindow.Show ();
                ((MenuItem) sender).IsChecked = true;
            } else {
                m_countdownWindow.Close ();
            }
        }

        /// <summary>
        /// Modal dialog that receives both controls.
        /// </summary>
        private void ShowClockGroups (object sender, RoutedEventArgs e) {
            new Dialogs.ClockGroups () { Owner = this, MapControl = m_MapControl, TrayControl = m_TrayControl }.ShowDialog ();
        }

        /// <summary>
        /// After OK the sort switches to the user order and the clocks are re-laid out with true.
        /// </summary>
        private void ShowSortClocks (object sender, RoutedEventArgs e) {
            if (new Dialogs.SortClocks () { Owner = this }.ShowDialog () == true) {
                m_TrayControl.ClockSort = Controls.ClockSort.User;
                m_TrayControl.LayoutClocks (true);
            }
        }

        /// <summary>
        /// Modal preferences dialog owned by this window.
        /// </summary>
        private void ShowPreferences (object sender, RoutedEventArgs e) {
            new Dialogs.Preferences () { Owner = this }.ShowDialog ();
        }

        /// <summary>
        /// Modal key entry dialog owned by this window.
        /// </summary>
        private void ShowEnterKey (object sender, RoutedEventArgs e) {
            new Dialogs.EnterKey () { Owner = this }.ShowDialog ();
        }

        private void ShowCheckForUpdates (object sender, RoutedEventArgs e) {
            // Passes true, unlike the automatic check in OnContentRendered, which uses the
            // parameterless constructor.
            new Dialogs.CheckForUpdates (true) { Owner = this }.ShowDialog ();
        }

        private void ShowAbout (object sender, RoutedEventArgs e) {
            // Modal about dialog owned by this window.
            new Dialogs.About () { Owner = this }.ShowDialog ();
        }
    }
}
