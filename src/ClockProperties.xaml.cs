#pragma warning disable 1591

namespace BraveRel {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    
    
    /// <summary>
    /// ClockProperties
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class ClockProperties : System.Windows.Window, System.Windows.Markup.IComponentConnector {

        /// <summary>
        /// Advances the preview once a second. It is stopped when the window closes.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_timerClockTick;

        /// <summary>
        /// The clock being edited. Its settings are written only in ApplyChanges.
        /// </summary>
        private BraveRel.Controls.AEClockControl m_clockInitial;

        /// <summary>
        /// Media settings given to photo faces. They start as a copy of the edited clock's settings
        /// and are replaced after the photo options dialog.
        /// </summary>
        private BraveRel.Controls.MediaSettings m_mediaSettingsInitial;

        /// <summary>
        /// True while the preview holds changes not yet applied.
        /// </summary>
        private bool m_bDataModified;

        /// <summary>
        /// All clocks that Apply-to-all may update. Non-countdown clocks are also filtered by the
        /// selected group.
        /// </summary>
        private System.Collections.Generic.List<BraveRel.Controls.AEClockControl> m_alClocks;

        private bool m_bCountdown;

        /// <summary>
        /// Set by SetPreviewClock. It starts the two layout-pass refresh of the swatches and
        /// sliders.
        /// </summary>
        private bool m_bUpdateNeeded;

        /// <summary>
        /// Set on the first refresh pass and cleared on the second.
        /// </summary>
        private bool m_bSecondUpdateNeeded;

        /// <summary>
        /// True only inside SetColorAndSliderValues. Value-changed handlers check it to skip
        /// write-back.
        /// </summary>
        private bool m_bUpdateOnly;

        /// <summary>
        /// Gets or sets the ClockSettings of the clock being edited
        /// </summary>
        public BraveRel.Controls.ClockSettings ClockSettings {
            get {
                return ((BraveRel.Controls.ClockSettings)(this.GetValue(ClockSettingsProperty)));
            }
            set {
                this.SetValue(ClockSettingsProperty, value);
            }
        }
        
        /// <summary>
        /// Selects the style and face combo entries whose names match the new settings. A null
        /// value, as set in the constructor just before the real one, does nothing.
        /// </summary>
        private static void OnClockSettingsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ClockProperties clockProp = obj as ClockProperties;
            BraveRel.Controls.ClockSettings cs = (BraveRel.Controls.ClockSettings)args.NewValue;
            
            if (cs != null)
            {
              // set the combox boxes
                if (cs.ClockType == BraveRel.Controls.ClockType.Analog)
                {
                    clockProp.rbAnalog.IsChecked = true;
                    if ((clockProp.cmbClockStyle.Items.Count > 0))
                    {
                        for (int i = 0; (i < clockProp.cmbClockStyle.Items.Count); i = (i + 1))
                        {
                            // The style combo also holds Separator group headers, which are
                            // skipped here. The face combo holds only Grids, so no type check is
                            // needed there.
                            if ((clockProp.cmbClockStyle.Items[i].GetType() == typeof(Grid)))
                            {
                                Grid g = ((Grid)(clockProp.cmbClockStyle.Items[i]));
                                BraveRel.Controls.AEClockControl c = ((BraveRel.Controls.AEClockControl)(g.Children[0]));
                                // The casts assume every listed clock has the same type as cs.
                                // This holds while the list was loaded for that type.
                                if (((BraveRel.Controls.AnalogClockStyle)c.ClockSettings.ClockStyle).ClockStyleName == ((BraveRel.Controls.AnalogClockStyle)cs.ClockStyle).ClockStyleName)
                                {
                                    // The first match wins. If no entry matches, the current
                                    // selection is left as it was.
                                    clockProp.cmbClockStyle.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                    // The face combo is searched after the style is chosen, so by then it must
                    // already hold the faces for that style.
                    if ((clockProp.cmbClockFaceStyle.Items.Count > 0))
                    {
                        for (int i = 0; (i < clockProp.cmbClockFaceStyle.Items.Count); i = (i + 1))
                        {
                            Grid g = ((Grid)(clockProp.cmbClockFaceStyle.Items[i]));
                            BraveRel.Controls.AEClockControl c = ((BraveRel.Controls.AEClockControl)(g.Children[0]));
                            if (((BraveRel.Controls.AnalogClockStyle)c.ClockSettings.ClockStyle).ClockFaceDecoratorName == ((BraveRel.Controls.AnalogClockStyle)cs.ClockStyle).ClockFaceDecoratorName)
                            {
                                clockProp.cmbClockFaceStyle.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    clockProp.rbDigital.IsChecked = true;
                    if ((clockProp.cmbClockStyle.Items.Count > 0))
                    {
                        for (int i = 0; (i < clockProp.cmbClockStyle.Items.Count); i = (i + 1))
                        {
                            if ((clockProp.cmbClockStyle.Items[i].GetType() == typeof(Grid)))
                            {
                                Grid g = ((Grid)(clockProp.cmbClockStyle.Items[i]));
                                BraveRel.Controls.AEClockControl c = ((BraveRel.Controls.AEClockControl)(g.Children[0]));
                                if (((BraveRel.Controls.DigitalClockStyle)c.ClockSettings.ClockStyle).ClockStyleName == ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).ClockStyleName)
                                {
                                    clockProp.cmbClockStyle.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                    if ((clockProp.cmbClockFaceStyle.Items.Count > 0))
                    {
                        for (int i = 0; (i < clockProp.cmbClockFaceStyle.Items.Count); i = (i + 1))
                        {
                            Grid g = ((Grid)(clockProp.cmbClockFaceStyle.Items[i]));
                            BraveRel.Controls.AEClockControl c = ((BraveRel.Controls.AEClockControl)(g.Children[0]));
                            if (((BraveRel.Controls.DigitalClockStyle)c.ClockSettings.ClockStyle).ClockFaceDecoratorName == ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).ClockFaceDecoratorName)
                            {
                                clockProp.cmbClockFaceStyle.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Get/Set the information about the current weather conditions
        /// </summary>
        public BraveRel.Controls.WeatherDocument CurrentConditions {
            get {
                return ((BraveRel.Controls.WeatherDocument)(this.GetValue(CurrentConditionsProperty)));
            }
            set {
                this.SetValue(CurrentConditionsProperty, value);
            }
        }
        
        /// <summary>ClockProperties constructor</summary>
        /// <param name="clockInitial">The initial clock control</param>
        /// <param name="ccInitial">The weather conditions document to be used in the preview clock,
        /// may be null if not unlocked</param>
        /// <param name="alClocks">The collection of clocks to which the properties may be applied</param>
        public ClockProperties(
                    BraveRel.Controls.AEClockControl clockInitial,
                    BraveRel.Controls.WeatherDocument ccInitial,
                    System.Collections.Generic.List<BraveRel.Controls.AEClockControl> alClocks,
                    bool bCountdown)
        {
            // m_bCountdown and CurrentConditions are set before InitializeComponent and the setup
            // below, which read them when building combo entries.
            m_bCountdown = bCountdown;
            CurrentConditions = ccInitial;
            InitializeComponent();
            this.DataContext = this;
            clockPreview.LayoutUpdated += clockPreview_LayoutUpdated;
            this.Closing += ClockProperties_Closing;
            if (!BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked)
            {
                grpWeatherAppearance.Visibility = Visibility.Collapsed;
            }
            // Ticks once a second on the UI thread to advance the preview. It is stopped in
            // ClockProperties_Closing.
            m_timerClockTick = new System.Windows.Threading.DispatcherTimer();
            m_timerClockTick.Interval = TimeSpan.FromSeconds(1);
            m_timerClockTick.Tick += new EventHandler(m_timerClockTick_Tick);
            m_timerClockTick.Start();
            m_clockInitial = clockInitial;
            m_alClocks = alClocks;
            // Kept as a separate copy so a photo face chosen later starts from the clock's own
            // media settings.
            m_mediaSettingsInitial = new BraveRel.Controls.MediaSettings(clockInitial.ClockSettings.MediaSettings);
            // The dialog edits a copy. The clock itself changes only in ApplyChanges or by
            // Apply-to-all.
            BraveRel.Controls.ClockSettings cs = new BraveRel.Controls.ClockSettings();
            cs.CopySettings(m_clockInitial.ClockSettings);
            clockPreview.ClockSettings = cs;
            this.ClockSettings = cs;
            // The image-option buttons and glow groups start hidden. They are shown only when the
            // clock's Flags contain "_Photo_" or "_GlowColor_".
            btnAnalogImageOptions.Visibility = Visibility.Collapsed;
            btnDigitalImageOptions.Visibility = Visibility.Collapsed;
            grpGlowColor.Visibility = Visibility.Collapsed;
            grpDigitalGlowColor.Visibility = Visibility.Collapsed;

            if (m_clockInitial.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog)
            {
                rbAnalog.IsChecked = true;
                if (clockInitial.Flags.Contains("_Photo_"))
                {
                    btnAnalogImageOptions.Visibility = Visibility.Visible;
                }
                if (clockInitial.Flags.Contains("_GlowColor_"))
                {
                    grpGlowColor.Visibility = Visibility.Visible;
                }
            }
            else
            {
                rbDigital.IsChecked = true;
                chk24HourTime.IsChecked = ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).Display24HourTime;
                chkSeconds.IsChecked = ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).DisplaySeconds;
                if (clockInitial.Flags.Contains("_Photo_"))
                {
                    btnDigitalImageOptions.Visibility = Visibility.Visible;
                }
                if (clockInitial.Flags.Contains("_GlowColor_"))
                {
                    grpDigitalGlowColor.Visibility = Visibility.Visible;
                }
            }
            // Setting null and then the same object makes OnClockSettingsChanged run again with
            // cs. Assigning the instance the property already holds would not count as a change,
            // so the callback would be skipped. This second run matches the combo entries against
            // cs after the type radio button above has been set.
            this.ClockSettings = null;
            this.ClockSettings = cs;
            if (m_bCountdown)
            {
                this.Title = "Countdown Clock Properties";
                txtMainHeading.Text = "Countdown clock properties";
                txtDesc.Text = "";
                txtDesc.Inlines.Add(new Run("Use this dialog to specify the look and features of the selected countdown clock, or " +
                                      "of all countdown clocks if you check "));
                txtDesc.Inlines.Add(new Italic(new Run("Apply changes to all.")));
                txtDesc.Inlines.Add(new Run(" You can also specify the default " +
                                      "settings that will be used for each new countdown clock."));
                this.chkApplyToAll.Content = "Apply changes to all";
                chk24HourTime.Visibility = System.Windows.Visibility.Collapsed;
                chkSeconds.Visibility = System.Windows.Visibility.Collapsed;

                grpDigitalCityTextAppearance.Header = "Event text appearance";
                lnkDigitalCityFont.Inlines.Clear();
                lnkDigitalCityFont.Inlines.Add(new Run("Change event font..."));
                lblDigitalCityFont.Text = "Event font size:";

                grpCityTextAppearance.Header = "Event text appearance";
                lnkChangeCityFont.Inlines.Clear();
                lnkChangeCityFont.Inlines.Add(new Run("Change event font..."));
                lblCityFontSize.Text = "Event font size:";
            }
            // The setup above can run handlers that mark the data as changed, so the flag is reset
            // here and OK and Apply start disabled.
            DataModified(false);
        }
        
        private void ClockProperties_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stop the timer and detach LayoutUpdated so the closed window is no longer driven. An
            // enabled DispatcherTimer stays referenced by its dispatcher and would keep ticking.
            m_timerClockTick.Stop();
            clockPreview.LayoutUpdated -= clockPreview_LayoutUpdated;
        }
        
        /// <summary>
        /// Fills the style combo with one sample clock per digital style resource (key containing
        /// "DC_"), taken in the enumeration order of the application's merged dictionaries.
        /// </summary>
        private void LoadDigitalClock(BraveRel.Controls.ClockSettings csNew, BraveRel.Controls.WeatherDocument ccInitial)
        {
            cmbClockStyle.Items.Clear();
            string startingFlag = "AE";

            foreach (ResourceDictionary myResourceDictionary in
                    Application.Current.Resources.MergedDictionaries)
            {
                foreach (System.Collections.DictionaryEntry
                            entry in myResourceDictionary)
                {
                    System.Collections.Generic.KeyValuePair<String, Object> res = new System.Collections.Generic.KeyValuePair<String, Object>(entry.Key.ToString(), entry.Value);
                    // Only values whose type is exactly Style are taken. Types derived from Style
                    // do not pass this GetType comparison.
                    if (res.Value.GetType() == typeof(Style))
                    {
                        Style clockStyle = (Style) res.Value;
                        if ((clockStyle.TargetType == typeof (BraveRel.Controls.AEClockControl) &&
                              clockStyle.TargetType == typeof (BraveRel.Controls.AEClockControl) &&
                              res.Key.Contains("DC_")))
                        {
                            Grid g = new Grid();
                            g.Width = 120;
                            g.Height = 110;
                            BraveRel.Controls.AEClockControl c = new BraveRel.Controls.AEClockControl();
                            BraveRel.Controls.ClockSettings cs = new BraveRel.Controls.ClockSettings(csNew.City);
                            cs.ClockType = BraveRel.Controls.ClockType.Digital;
                            ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).ClockStyleName = res.Key;
                            c.ClockSettings = cs;
                            c.Width = 100;
                            c.Height = 100;
                            c.Margin = new Thickness(0, 0, 5, 0);
                            c.VerticalAlignment = VerticalAlignment.Center;
                            c.HorizontalAlignment = HorizontalAlignment.Center;
                            c.CurrentConditions = ccInitial;
                            g.Children.Add(c);
                            // The second '_'-separated part of Flags names the group. For example,
                            // "_Photo_GlowColor_" splits into "", "Photo", "GlowColor", "", so the
                            // group is "Photo". A separator is added whenever the group differs
                            // from the previous clock's group. A group therefore forms one block
                            // only if its styles are adjacent in the dictionaries. Because
                            // startingFlag begins as "AE", leading clocks of group "AE" get no
                            // separator.
                            string[] flags = c.Flags.Split('_');
                            if (flags != null && flags.Length > 1 && flags[1] != startingFlag)
                            {
                                startingFlag = flags[1];
                                Separator sep = new Separator();
                                sep.Width = 374;
                                sep.Height = 50;
                                sep.Tag = startingFlag;
                                sep.Style = (Style) this.FindResource("ClockListSeparator");
                                cmbClockStyle.Items.Add(sep);
                            }
                            // Each Grid holds its clock as Children[0]. OnClockSettingsChanged and
                            // OnClockStyleComboChanged cast on that position.
                            cmbClockStyle.Items.Add(g);
                        } // if collection is set of Clocks
                    } // If resource value is type Style
                } // foreach Resource in dictionary
            } // foreach resource dictionary
        }
        
        /// <summary>
        /// Analog styles are the Style resources targeting AEClockControl whose key lacks "DC_".
        /// Enumeration order and grouping follow the same rules as LoadDigitalClock.
        /// </summary>
        private void LoadAnalogClocks(BraveRel.Controls.ClockSettings csNew, BraveRel.Controls.WeatherDocument ccInitial)
        {
            cmbClockStyle.Items.Clear();
            string startingFlag = "AE";
            foreach (ResourceDictionary myResourceDictionary in 
                    Application.Current.Resources.MergedDictionaries)
            {
                foreach (System.Collections.DictionaryEntry
                            entry in myResourceDictionary)
                {
                    System.Collections.Generic.KeyValuePair<String, Object> res = new System.Collections.Generic.KeyValuePair<String, Object>(entry.Key.ToString(), entry.Value);
                    if (res.Value.GetType() == typeof(Style))
                    {
                        Style clockStyle = (Style) res.Value;
                        if ((clockStyle.TargetType == typeof (BraveRel.Controls.AEClockControl) &&
                            !res.Key.Contains("DC_")))
                        {
                            // Countdown clocks skip keys containing "_NC_". Other clocks take
                            // every key.
                            if ((!csNew.IsCountdownClock || (csNew.IsCountdownClock && !res.Key.Contains("_NC_"))))
                            {
                                // Styles with "_Weather_" in the key are listed only when weather
                                // is unlocked.
                                if (BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked || !res.Key.Contains("_Weather_"))
                                {
                                    Grid g = new Grid();
                                    g.Width = 120;
                                    g.Height = 110;
                                    BraveRel.Controls.AEClockControl c = new BraveRel.Controls.AEClockControl();
                                    BraveRel.Controls.ClockSettings cs = new BraveRel.Controls.ClockSettings(csNew.City);
                                    ((BraveRel.Controls.AnalogClockStyle)cs.ClockStyle).ClockStyleName = res.Key;
                                    // Sample entries carry this dialog's countdown mode.
                                    cs.IsCountdownClock = m_bCountdown;
                                    c.ClockSettings = cs;
                                    c.Width = 100;
                                    c.Height = 100;
                                    c.Margin = new Thickness(0, 0, 5, 0);
                                    c.VerticalAlignment = VerticalAlignment.Center;
                                    c.HorizontalAlignment = HorizontalAlignment.Center;
                                    c.CurrentConditions = ccInitial;
                                    g.Children.Add(c);
                                    string[] flags = c.Flags.Split('_');
                                    if (flags != null && flags.Length > 1 && flags[1] != startingFlag)
                                    {
                                        startingFlag = flags[1];
                                        Separator sep = new Separator();
                                        sep.Width = 374;
                                        sep.Height = 50;
                                        sep.Tag = startingFlag;
                                        sep.Style = (Style) this.FindResource("ClockListSeparator");
                                        cmbClockStyle.Items.Add(sep);
                                    }
                                    cmbClockStyle.Items.Add(g);
                                    System.Diagnostics.Trace.WriteLine("Flags: " + c.Flags);
                                }
                            }
                        } // if collection is set of Clocks
                        
                    } // If resource value is type Style
                } // foreach Resource in dictionary
            } // foreach resource dictionary
        }
        
        private void m_timerClockTick_Tick(object sender, EventArgs e)
        {
            // The preview is given universal time, not local time.
            clockPreview.DateTime = DateTime.UtcNow;
        }

        /// <summary>
        /// OK and Apply are enabled only while there are unapplied changes.
        /// </summary>
        private void DataModified(bool bModified)
        {
            m_bDataModified = bModified;
            btnApply.IsEnabled = bModified;
            btnOK.IsEnabled = bModified;
        }
        
        private void OnClickOK(object sender, RoutedEventArgs args)
        {
            ApplyChanges();
            // Setting DialogResult closes the dialog after the changes are applied.
            this.DialogResult = true;
        }
        
        private void ApplyChanges()
        {
            // Does nothing unless there are changes and both the edited clock and the preview
            // settings exist.
            if (m_bDataModified && m_clockInitial != null && clockPreview.ClockSettings != null)
            {
                if (chkApplyToAll.IsChecked.Value)
                {
                    foreach (BraveRel.Controls.AEClockControl clockControl in m_alClocks)
                    {
                        // With Apply-to-all, every countdown clock is updated. Other clocks are
                        // updated only when they belong to the clock group currently selected in
                        // the user settings.
                        if (m_bCountdown || clockControl.ClockSettings.GroupName == BraveRel.Properties.Settings.Default.SelectedClockGroupName)
                        {
                            BraveRel.SpaceTime.City city = BraveRel.SpaceTime.SpaceTimeManager.GetCity(clockControl.ClockSettings.CityKey);
                            System.Guid guid = clockControl.ClockSettings.ID;
                            BraveRel.Controls.CountdownClockSettings countdownSettings = null;
                            if (clockPreview.ClockSettings.IsCountdownClock)
                            {
                                countdownSettings = clockControl.ClockSettings.CountdownClockSettings;
                            }
                            // CopySettings overwrites the whole settings object. So each clock's
                            // city and ID, and for countdown clocks its own countdown settings,
                            // are read beforehand and written back afterwards. Without this, every
                            // clock would take the preview's city and ID.
                            clockControl.ClockSettings.CopySettings(clockPreview.ClockSettings);
                            clockControl.ClockSettings.City = city;
                            clockControl.ClockSettings.ID = guid;
                            if (clockPreview.ClockSettings.IsCountdownClock)
                            {
                                clockControl.ClockSettings.CountdownClockSettings = countdownSettings;
                            }
                            BraveRel.Controls.ClockSettings cs = clockControl.ClockSettings;
                            // Clearing and re-assigning the same settings object makes the clock
                            // pick up the values CopySettings changed in place. Assigning the
                            // reference it already holds would not count as a change. Every
                            // handler below that edits the preview's settings uses the same
                            // null-then-reassign step for the same reason.
                            clockControl.ClockSettings = null;
                            clockControl.ClockSettings = cs;
                        }
                    }
                }
                else
                {
                    // Only the ID is restored here. The preview started as a copy of this clock
                    // and keeps its city when the type changes, so the city already matches.
                    System.Guid guid = m_clockInitial.ClockSettings.ID;
                    m_clockInitial.ClockSettings.CopySettings(clockPreview.ClockSettings);
                    m_clockInitial.ClockSettings.ID = guid;
                    BraveRel.Controls.ClockSettings cs = m_clockInitial.ClockSettings;
                    m_clockInitial.ClockSettings = null;
                    m_clockInitial.ClockSettings = cs;
                }
                // After applying, Apply and OK stay disabled until the next edit.
                this.DataModified(false);
            }
        }
        
        private void OnClickApply(object sender, RoutedEventArgs args)
        {
            ApplyChanges();
        }
        
        /// <summary>
        /// Choosing a style rebuilds the face list and the preview but leaves OK/Apply disabled.
        /// Only picking a face or making another edit enables them.
        /// </summary>
        private void OnClockStyleComboChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((cmbClockStyle.Items.Count > 0) && cmbClockStyle.SelectedIndex != -1)
            {
                Grid g = ((Grid)(cmbClockStyle.SelectedItem));
                BraveRel.Controls.AEClockControl cc = ((BraveRel.Controls.AEClockControl)(g.Children[0]));
                this.UpdateFaceCombo(cc);
                SetPreviewClock();
                DataModified(false);
            }
        }
        
        /// <summary>
        /// Rebuilds the face combo for the style of c. The first pass keeps faces whose resource
        /// key contains the style name. If none match, a second pass adds the default face for the
        /// clock's type and mode. Keys are matched with case-sensitive Contains, so a style name
        /// that is part of a longer style name also picks up that style's faces.
        /// </summary>
        private void UpdateFaceCombo(BraveRel.Controls.AEClockControl c)
        {
            if (cmbClockStyle.SelectedIndex != -1 && cmbClockStyle.Items.Count > 0)
            {
                string clockStyleName = "DC_DigitalClock";
                if (c.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog)
                {
                    clockStyleName = ((BraveRel.Controls.AnalogClockStyle)c.ClockSettings.ClockStyle).ClockStyleName;
                } 
                else
                {
                    clockStyleName = ((BraveRel.Controls.DigitalClockStyle)c.ClockSettings.ClockStyle).ClockStyleName;
                }
                cmbClockFaceStyle.Items.Clear();
                bool bFoundOne = false;
                foreach (ResourceDictionary myResourceDictionary in 
                        Application.Current.Resources.MergedDictionaries)
                {
                    foreach (System.Collections.DictionaryEntry entry in myResourceDictionary)
                    {
                        System.Collections.Generic.KeyValuePair<String, Object> res = new System.Collections.Generic.KeyValuePair<String, Object>(entry.Key.ToString(), entry.Value);
                        if (res.Value.GetType() == typeof(Style))
                        {
                            Style faceDecoratorStyle = (Style) res.Value;
                            if (faceDecoratorStyle.TargetType == typeof (BraveRel.Controls.ClockFaceDecorator))
                            {
                                // Weather faces are listed only when weather is unlocked and this
                                // is not a countdown clock. Keys without "Weather" always pass
                                // this test.
                                if ((BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked && !m_bCountdown) ||
                                    !res.Key.Contains("Weather"))
                                {
                                    // Analog clocks never get keys containing "Digital". Digital
                                    // clocks may take any face that passes the name test below.
                                    if (c.ClockSettings.ClockType != BraveRel.Controls.ClockType.Analog ||
                                        !res.Key.Contains("Digital"))
                                    {
                                        // Example for a style named "X": a normal clock takes any
                                        // key containing "X" but not "countdown". A countdown
                                        // clock takes only keys containing "countdownFaceX" or
                                        // "countdownDigitalFaceX".
                                        if ((!m_bCountdown && res.Key.Contains(clockStyleName) && !res.Key.Contains("countdown")) ||
                                            (m_bCountdown && (res.Key.Contains("countdownFace" + clockStyleName) ||
                                                                res.Key.Contains("countdownDigitalFace" + clockStyleName))))
                                        {
                                            Grid g = new Grid();
                                            g.Width = 120;
                                            g.Height = 110;
                                            BraveRel.Controls.AEClockControl aec = new BraveRel.Controls.AEClockControl();
                                            // Entries take the city from this window's
                                            // ClockSettings and the dialog's current weather
                                            // conditions, not from the preview.
                                            BraveRel.Controls.ClockSettings cs = new BraveRel.Controls.ClockSettings(this.ClockSettings.City);
                                            if (c.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog)
                                            {
                                                ((BraveRel.Controls.AnalogClockStyle)cs.ClockStyle).ClockStyleName = clockStyleName;
                                                ((BraveRel.Controls.AnalogClockStyle)cs.ClockStyle).ClockFaceDecoratorName = res.Key;
                                            }
                                            else
                                            {
                                                cs.ClockType = BraveRel.Controls.ClockType.Digital;
                                                ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).ClockStyleName = clockStyleName;
                                                ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).ClockFaceDecoratorName = res.Key;
                                            }
                                            cs.IsCountdownClock = m_bCountdown;
                                            aec.ClockSettings = cs;
                                            aec.Width = 100;
                                            aec.Height = 100;
                                            aec.Margin = new Thickness(0, 0, 5, 0);
                                            aec.VerticalAlignment = VerticalAlignment.Center;
                                            aec.HorizontalAlignment = HorizontalAlignment.Center;
                                            aec.CurrentConditions = CurrentConditions;
                                            g.Children.Add(aec);
                                            cmbClockFaceStyle.Items.Add(g);
                                            bFoundOne = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Stop after the first pass whenever any face matched. The fallback below runs
                // only for styles that have no face of their own.
                if (bFoundOne)
                {
                    return;
                }
                foreach (ResourceDictionary myResourceDictionary in 
                        Application.Current.Resources.MergedDictionaries)
                {
                    foreach (System.Collections.DictionaryEntry entry in myResourceDictionary)
                    {
                        System.Collections.Generic.KeyValuePair<String, Object> res = new System.Collections.Generic.KeyValuePair<String, Object>(entry.Key.ToString(), entry.Value);
                        if (res.Value.GetType() == typeof(Style))
                        {
                            Style faceDecoratorStyle = (Style) res.Value;
                            if (faceDecoratorStyle.TargetType == typeof (BraveRel.Controls.ClockFaceDecorator))
                            {
                                if ((BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked && !m_bCountdown) ||
                                    !res.Key.Contains("Weather"))
                                {
                                    if (c.ClockSettings.ClockType != BraveRel.Controls.ClockType.Analog ||
                                        !res.Key.Contains("Digital"))
                                    {
                                        // Contains is case-sensitive, so "faceDefault" does not
                                        // match "countdownFaceDefault", and "digitalFaceDefault"
                                        // does not match "countdownDigitalFaceDefault". Each
                                        // combination of mode and type therefore finds only its
                                        // own default face.
                                        if ((!m_bCountdown && c.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog && res.Key.Contains("faceDefault")) ||
                                            (!m_bCountdown && c.ClockSettings.ClockType == BraveRel.Controls.ClockType.Digital && res.Key.Contains("digitalFaceDefault")) ||
                                            (m_bCountdown && c.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog && res.Key.Contains("countdownFaceDefault")) ||
                                            (m_bCountdown && c.ClockSettings.ClockType == BraveRel.Controls.ClockType.Digital && res.Key.Contains("countdownDigitalFaceDefault")))
                                        {
                                            Grid g = new Grid();
                                            g.Width = 120;
                                            g.Height = 110;
                                            BraveRel.Controls.AEClockControl aec = new BraveRel.Controls.AEClockControl();
                                            BraveRel.Controls.ClockSettings cs = new BraveRel.Controls.ClockSettings(this.ClockSettings.City);
                                            if (c.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog)
                                            {
                                                ((BraveRel.Controls.AnalogClockStyle)cs.ClockStyle).ClockStyleName = clockStyleName;
                                                ((BraveRel.Controls.AnalogClockStyle)cs.ClockStyle).ClockFaceDecoratorName = res.Key;
                                            }
                                            else
                                            {
                                                cs.ClockType = BraveRel.Controls.ClockType.Digital;
                                                ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).ClockStyleName = clockStyleName;
                                                ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).ClockFaceDecoratorName = res.Key;
                                            }
                                            cs.IsCountdownClock = m_bCountdown;
                                            aec.ClockSettings = cs;
                                            aec.Width = 100;
                                            aec.Height = 100;
                                            aec.Margin = new Thickness(0, 0, 5, 0);
                                            aec.VerticalAlignment = VerticalAlignment.Center;
                                            aec.HorizontalAlignment = HorizontalAlignment.Center;
                                            aec.CurrentConditions = CurrentConditions;
                                            g.Children.Add(aec);
                                            cmbClockFaceStyle.Items.Add(g);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        private void SetPreviewClock()
        {
            if (cmbClockFaceStyle.SelectedIndex != -1)
            {
                Grid g = ((Grid)(cmbClockFaceStyle.SelectedItem));
                BraveRel.Controls.AEClockControl cc = ((BraveRel.Controls.AEClockControl)(g.Children[0]));
                BraveRel.Controls.ClockSettings cs = new BraveRel.Controls.ClockSettings();
                cs.CopySettings(cc.ClockSettings);
                string clockStyle1 = "";
                if (m_clockInitial.ClockSettings.ClockType == BraveRel.Controls.ClockType.Digital)
                {
                    clockStyle1 = ((BraveRel.Controls.DigitalClockStyle)m_clockInitial.ClockSettings.ClockStyle).ClockStyleName;
                }
                else
                {
                    clockStyle1 = ((BraveRel.Controls.AnalogClockStyle)m_clockInitial.ClockSettings.ClockStyle).ClockStyleName;
                }
                string clockStyle2 = "";
                if (m_clockInitial.ClockSettings.ClockType == cs.ClockType)
                {
                    if (cs.ClockType == BraveRel.Controls.ClockType.Digital)
                    {
                        clockStyle2 = ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).ClockStyleName;
                    }
                    else
                    {
                        clockStyle2 = ((BraveRel.Controls.AnalogClockStyle)cs.ClockStyle).ClockStyleName;
                    }
                }
                // clockStyle2 stays empty when the types differ. So this holds only when the
                // selected face has the same type and style as the clock being edited.
                if ((m_clockInitial.ClockSettings.ClockType == cs.ClockType) &&
                    (clockStyle1 == clockStyle2))
                {
                    string faceDecoratorName1 = "";
                    if (cs.ClockType == BraveRel.Controls.ClockType.Digital)
                    {
                        faceDecoratorName1 = ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).ClockFaceDecoratorName;
                    }
                    else
                    {
                        faceDecoratorName1 = ((BraveRel.Controls.AnalogClockStyle)cs.ClockStyle).ClockFaceDecoratorName;
                    }
                    // CopyClockStyle also overwrites the face decorator name, so the name just
                    // chosen in the face combo is saved above and put back below. Only the
                    // original clock's customisations are carried over. Edits made in this dialog
                    // before another face was picked are not kept, because cs starts from the
                    // freshly built combo entry.
                    cs.ClockStyle.CopyClockStyle(m_clockInitial.ClockSettings.ClockStyle);
                    cs.GlowColor = m_clockInitial.ClockSettings.GlowColor;
                    cs.VaryGlowColor = m_clockInitial.ClockSettings.VaryGlowColor;
                    if (cs.ClockType == BraveRel.Controls.ClockType.Digital)
                    {
                        ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).ClockFaceDecoratorName = faceDecoratorName1;
                    }
                    else
                    {
                        ((BraveRel.Controls.AnalogClockStyle)cs.ClockStyle).ClockFaceDecoratorName = faceDecoratorName1;
                    }
                }
                if (cc.Flags.Contains("_Photo_"))
                {
                    // A photo face gets a fresh copy of the kept media settings. This way the
                    // user's picture choices survive switching faces, and the preview never shares
                    // one object with m_mediaSettingsInitial.
                    cs.MediaSettings = new BraveRel.Controls.MediaSettings(m_mediaSettingsInitial);
                    if (cc.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog)
                    {
                        btnAnalogImageOptions.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnDigitalImageOptions.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (cc.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog)
                    {
                        btnAnalogImageOptions.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        btnDigitalImageOptions.Visibility = Visibility.Collapsed;
                    }
                }
                if (cc.Flags.Contains("_GlowColor_"))
                {
                    if (cc.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog)
                    {
                        grpGlowColor.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        grpDigitalGlowColor.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (cc.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog)
                    {
                        grpGlowColor.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        grpDigitalGlowColor.Visibility = Visibility.Collapsed;
                    }
                }
                if (m_bCountdown)
                {
                    // Countdown settings always come from the clock being edited, because the
                    // combo entries are built without them.
                    cs.CountdownClockSettings = new BraveRel.Controls.CountdownClockSettings(m_clockInitial.ClockSettings.CountdownClockSettings);
                }
                clockPreview.ClockSettings = cs;
                clockPreview.Opacity = 1.0;
                txtMsg.Opacity = 0.0;
                txtMsg1.Opacity = 0.0;
                // The swatches and sliders are filled from this preview later, in
                // clockPreview_LayoutUpdated.
                m_bUpdateNeeded = true;
            }
            else
            {
                // With no face selected, the preview is hidden and the prompt in txtMsg is shown
                // instead.
                clockPreview.Opacity = 0.0;
                txtMsg.Opacity = 1.0;
                txtMsg1.Opacity = 0.0;
            }
        }
        
        /// <summary>
        /// LayoutUpdated fires after every layout pass of the window, so the two flags limit the
        /// work to two calls of SetColorAndSliderValues per preview change. For example,
        /// SetPreviewClock sets m_bUpdateNeeded; the next pass reads the values and sets
        /// m_bSecondUpdateNeeded; the pass after reads them again and clears both. The second read
        /// matters because the "clockFaceDecorator" template part may not yet be available from
        /// Template.FindName on the first pass.
        /// </summary>
        private void clockPreview_LayoutUpdated(object sender, EventArgs e)
        {
            if (m_bUpdateNeeded || m_bSecondUpdateNeeded)
            {
                this.SetColorAndSliderValues();
                if (m_bSecondUpdateNeeded)
                {
                    m_bSecondUpdateNeeded = false;
                }
                if (m_bUpdateNeeded)
                {
                    m_bSecondUpdateNeeded = true;
                }
                m_bUpdateNeeded = false;
            }
        }
        
        private void SetColorAndSliderValues()
        {
            // While this is set, the size-slider and glow-radio handlers skip their write-back.
            // Pushing values into the controls here therefore neither rewrites the settings nor
            // enables OK/Apply. It is cleared at the end of the method.
            m_bUpdateOnly = true;
            if (clockPreview.ClockSettings.ClockType == BraveRel.Controls.ClockType.Analog)
            {
                grpCityTextAppearance.Visibility = Visibility.Collapsed;
                grpDateTimeTextAppearance.Visibility = Visibility.Collapsed;
                grpWeatherAppearance.Visibility = Visibility.Collapsed;
                BraveRel.Controls.ClockFaceDecorator decorator = (BraveRel.Controls.ClockFaceDecorator)(this.clockPreview.Template.FindName("clockFaceDecorator", this.clockPreview));
                if (((BraveRel.Controls.AnalogClockStyle)this.clockPreview.ClockSettings.ClockStyle).CityTextStyleOverride != null && decorator != null && decorator.HasCityName)
                {
                    this.rectCityTextColor.Fill = new SolidColorBrush(((BraveRel.Controls.AnalogClockStyle)this.clockPreview.ClockSettings.ClockStyle).CityTextStyleOverride.ForegroundColor);
                    this.sliderCityFontSize.Value = ((BraveRel.Controls.AnalogClockStyle)this.clockPreview.ClockSettings.ClockStyle).CityTextStyleOverride.FontSize;
                    this.grpCityTextAppearance.Visibility = Visibility.Visible;
                }
                if (((BraveRel.Controls.AnalogClockStyle)this.clockPreview.ClockSettings.ClockStyle).ClockTextStyleOverride != null && decorator != null && decorator.HasClockText)
                {
                    this.rectClockTextColor.Fill = new SolidColorBrush(((BraveRel.Controls.AnalogClockStyle)this.clockPreview.ClockSettings.ClockStyle).ClockTextStyleOverride.ForegroundColor);
                    this.sliderClockFontSize.Value = ((BraveRel.Controls.AnalogClockStyle)this.clockPreview.ClockSettings.ClockStyle).ClockTextStyleOverride.FontSize;
                    this.grpDateTimeTextAppearance.Visibility = Visibility.Visible;
                }
                if (((BraveRel.Controls.AnalogClockStyle)this.clockPreview.ClockSettings.ClockStyle).WeatherTextStyleOverride != null && decorator != null && decorator.HasWeatherText)
                {
                    this.rectWeatherTextColor.Fill = new SolidColorBrush(((BraveRel.Controls.AnalogClockStyle)this.clockPreview.ClockSettings.ClockStyle).WeatherTextStyleOverride.ForegroundColor);
                    this.sliderWeatherFontSize.Value = ((BraveRel.Controls.AnalogClockStyle)this.clockPreview.ClockSettings.ClockStyle).WeatherTextStyleOverride.FontSize;
                    this.grpWeatherAppearance.Visibility = Visibility.Visible;
                }
                if (this.clockPreview.Flags.Contains("_GlowColor"))
                {
                    this.rectGlowColor.Fill = new SolidColorBrush(this.clockPreview.ClockSettings.GlowColor);
                    if (this.clockPreview.ClockSettings.VaryGlowColor == BraveRel.Controls.VaryGlowColor.None)
                    {
                        this.rbNone.IsChecked = true;
                    } else if (this.clockPreview.ClockSettings.VaryGlowColor == BraveRel.Controls.VaryGlowColor.ByMinute)
                    {
                        this.rbVaryByMinute.IsChecked = true;
                    } else if (this.clockPreview.ClockSettings.VaryGlowColor == BraveRel.Controls.VaryGlowColor.ByHour)
                    {
                        this.rbVaryByHour.IsChecked = true;
                    }
                }
            }
            else
            {
                grpDigitalCityTextAppearance.Visibility = Visibility.Collapsed;
                grpDigitalDateTextAppearance.Visibility = Visibility.Collapsed;
                grpDigitalWeatherTextAppearance.Visibility = Visibility.Collapsed;
                BraveRel.Controls.ClockFaceDecorator decorator = (BraveRel.Controls.ClockFaceDecorator)(this.clockPreview.Template.FindName("clockFaceDecorator", this.clockPreview));
                if (((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalTimeText != null && decorator != null)
                {
                    this.rectDigitalTimeColor.Fill = new SolidColorBrush(((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalTimeText.ForegroundColor);
                    this.sliderDigitalTimeFontSize.Value = ((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalTimeText.FontSize;
                    // The padding slider writes a uniform Thickness, so Bottom stands for all four
                    // sides.
                    this.sliderDigitalTimePadding.Value = ((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).Padding.Bottom;
                    this.grpDigitalTimeTextAppearance.Visibility = Visibility.Visible;
                }
                this.rectDigitalTimeBGColor.Fill = new SolidColorBrush(((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).BackgroundColor);
                if (((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalCityTextStyle != null && decorator != null && decorator.HasCityName)
                {
                    this.rectDigitalCityTextColor.Fill = new SolidColorBrush(((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalCityTextStyle.ForegroundColor);
                    this.sliderDigitalCityFontSize.Value = ((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalCityTextStyle.FontSize;
                    this.grpDigitalCityTextAppearance.Visibility = Visibility.Visible;
                }
                if (((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalDateText != null && decorator != null && decorator.HasClockText)
                {
                    this.rectDigitalDateTextColor.Fill = new SolidColorBrush(((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalDateText.ForegroundColor);
                    this.sliderDigitalDateFontSize.Value = ((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalDateText.FontSize;
                    this.grpDigitalDateTextAppearance.Visibility = Visibility.Visible;
                }
                if (((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalWeatherTextStyle != null && decorator != null && decorator.HasWeatherText)
                {
                    this.rectDigitalWeatherTextColor.Fill = new SolidColorBrush(((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalWeatherTextStyle.ForegroundColor);
                    this.sliderDigitalWeatherFontSize.Value = ((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DigitalWeatherTextStyle.FontSize;
                    this.grpDigitalWeatherTextAppearance.Visibility = Visibility.Visible;
                }
                if (this.clockPreview.Flags.Contains("_GlowColor"))
                {
                    this.rectDigitalGlowColor.Fill = new SolidColorBrush(this.clockPreview.ClockSettings.GlowColor);
                    if (this.clockPreview.ClockSettings.VaryGlowColor == BraveRel.Controls.VaryGlowColor.None)
                    {
                        this.rbDigitalGlowNone.IsChecked = true;
                    } else if (this.clockPreview.ClockSettings.VaryGlowColor == BraveRel.Controls.VaryGlowColor.ByMinute)
                    {
                        this.rbDigitalGlowVaryByMinute.IsChecked = true;
                    } else if (this.clockPreview.ClockSettings.VaryGlowColor == BraveRel.Controls.VaryGlowColor.ByHour)
                    {
                        this.rbDigitalGlowVaryByHour.IsChecked = true;
                    }
                }
            }
            this.m_bUpdateOnly = false;
        }
        
        private void OnClockFaceStyleComboChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPreviewClock();
            DataModified(true);
        }
        
        /// <summary>
        /// The font is changed on ts in place, and ts belongs to the preview's settings. Nothing
        /// changes unless the chooser returns true. The family is stored by its display name.
        /// </summary>
        private void ChangeFont(BraveRel.Controls.TextStyle ts, string strSampleText)
        {
            BraveRel.CommonDialogs.Font.FontChooser fontChooser = new BraveRel.CommonDialogs.Font.FontChooser();
            fontChooser.Owner = this;
            fontChooser.PreviewSampleText = strSampleText;
            fontChooser.SelectedFontFamily = new FontFamily(ts.FontFamily);
            fontChooser.SelectedFontSize = ts.FontSize;
            fontChooser.SelectedFontStretch = ts.FontStretch;
            fontChooser.SelectedFontStyle = ts.FontStyle;
            fontChooser.SelectedFontWeight = ts.FontWeight;
            fontChooser.SelectedTextDecorations = ts.TextDecorations;
            if (fontChooser.ShowDialog().Value)
            {
                ts.FontFamily = BraveRel.CommonDialogs.Font.FontFamilyListItem.GetDisplayName(
                                    fontChooser.SelectedFontFamily);
                ts.FontSize = fontChooser.SelectedFontSize;
                ts.FontStretch = fontChooser.SelectedFontStretch;
                ts.FontStyle = fontChooser.SelectedFontStyle;
                ts.FontWeight = fontChooser.SelectedFontWeight;
                ts.TextDecorations = fontChooser.SelectedTextDecorations;
                BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                this.clockPreview.ClockSettings = null;
                this.clockPreview.ClockSettings = cs;
                DataModified(true);
            }
        }
        
        private void OnClickChangeCityFont(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && clockPreview.ClockSettings != null)
            {
                // The cast requires the preview to hold an analog clock. The analog font and color
                // handlers below share this precondition.
                if (((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).CityTextStyleOverride != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).CityTextStyleOverride;
                    ChangeFont(ts, this.clockPreview.ClockSettings.City.CityName);
                }
            }
        }
        
        /// <summary>
        /// bBackground selects whether the foreground or background color is edited. rect is the
        /// swatch repainted with the chosen color.
        /// </summary>
        private void ChangeFontColor(
                    BraveRel.Controls.TextStyle ts,
                    ref Rectangle rect,
                    bool bBackground)
        {
            BraveRel.CommonDialogs.ColorDialog.ColorPickerDialog cpd = new BraveRel.CommonDialogs.ColorDialog.ColorPickerDialog();
            if (!bBackground)
            {
                cpd.StartingColor = ts.ForegroundColor;
            }
            else
            {
                cpd.StartingColor = ts.BackgroundColor;
            }
            cpd.Owner = this;
            bool? bRes = cpd.ShowDialog();
            if (bRes.HasValue && bRes.Value)
            {
                if (!bBackground)
                {
                    ts.ForegroundColor = cpd.SelectedColor;
                }
                else
                {
                    ts.BackgroundColor = cpd.SelectedColor;
                }
                BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                this.clockPreview.ClockSettings = null;
                this.clockPreview.ClockSettings = cs;
                rect.Fill = new SolidColorBrush(cpd.SelectedColor);
                DataModified(true);
            }
        }
        
        private void OnClickChangeCityTextColor(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).CityTextStyleOverride != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).CityTextStyleOverride;
                    ChangeFontColor(ts, ref this.rectCityTextColor, false);
                }
            }
        }
        
        private void OnCityFontSizeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).CityTextStyleOverride != null &&
                    !this.m_bUpdateOnly)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).CityTextStyleOverride;
                    ts.FontSize = sliderCityFontSize.Value;
                    BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                    this.clockPreview.ClockSettings = null;
                    this.clockPreview.ClockSettings = cs;
                    DataModified(true);
                }
            }
        }
        
        private void OnClickChangeClockFont(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).ClockTextStyleOverride != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).ClockTextStyleOverride;
                    ChangeFont(ts, "Time and/or date");
                }
            }
        }
        
        private void OnClickChangeClockTextColor(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).ClockTextStyleOverride != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).ClockTextStyleOverride;
                    ChangeFontColor(ts, ref this.rectClockTextColor, false);
                }
            }
        }
        
        private void OnClockFontSizeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).ClockTextStyleOverride != null &&
                    !this.m_bUpdateOnly)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).ClockTextStyleOverride;
                    ts.FontSize = sliderClockFontSize.Value;
                    BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                    this.clockPreview.ClockSettings = null;
                    this.clockPreview.ClockSettings = cs;
                    DataModified(true);
                }
            }
        }
        
        private void OnClickChangeWeatherFont(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                // The sample text comes from the current weather conditions, so this does nothing
                // when there are none.
                if (((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).WeatherTextStyleOverride != null &&
                    this.clockPreview.CurrentConditions != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).WeatherTextStyleOverride;
                    ChangeFont(ts, clockPreview.CurrentConditions.CCWeatherText);
                }
            }
        }
        
        private void OnClickChangeWeatherTextColor(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).WeatherTextStyleOverride != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).WeatherTextStyleOverride;
                    ChangeFontColor(ts, ref this.rectWeatherTextColor, false);
                }
            }
        }
        
        private void OnWeatherFontSizeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).WeatherTextStyleOverride != null &&
                    !this.m_bUpdateOnly)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.AnalogClockStyle)(clockPreview.ClockSettings.ClockStyle)).WeatherTextStyleOverride;
                    ts.FontSize = sliderWeatherFontSize.Value;
                    BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                    this.clockPreview.ClockSettings = null;
                    this.clockPreview.ClockSettings = cs;
                    DataModified(true);
                }
            }
        }
        
        /// <summary>
        /// Toggling Apply-to-all enables OK and Apply even with no other edit, so the current
        /// preview can be applied to all clocks.
        /// </summary>
        private void chkApplyToAll_Checked(object sender, RoutedEventArgs e)
        {
            DataModified(true);
        }
        
        /// <summary>
        /// Copies the preview into the stored defaults but keeps the defaults' own ID. It takes
        /// effect at once, independent of OK or Apply. Countdown clocks have their own defaults.
        /// </summary>
        private void btnSaveAsDefault_Click(object sender, RoutedEventArgs e)
        {
            if (!m_bCountdown)
            {
                System.Guid guid = BraveRel.App.g_AESpaceTimeData.DefaultClockSettings.ID;
                BraveRel.App.g_AESpaceTimeData.DefaultClockSettings.CopySettings(this.clockPreview.ClockSettings);
                BraveRel.App.g_AESpaceTimeData.DefaultClockSettings.ID = guid;
                MessageBox.Show("The current clock settings have been saved as the defaults.\n" + 
                                "Any newly added clocks will use these settings.",
                                "Default clock settings",
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);
            }
            else
            {
                System.Guid guid = BraveRel.App.g_AESpaceTimeData.DefaultCountdownClockSettings.ID;
                BraveRel.App.g_AESpaceTimeData.DefaultCountdownClockSettings.CopySettings(this.clockPreview.ClockSettings);
                BraveRel.App.g_AESpaceTimeData.DefaultCountdownClockSettings.ID = guid;
                MessageBox.Show("The current clock settings have been saved as the defaults.\n" + 
                                "Any newly added countdown clocks will use these settings.",
                                "Default countdown clock settings",
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);
            }
        }
        
        private void OnClickChangeDigitalTimeFont(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                // The digital font and color handlers require the preview to hold a digital clock
                // for this cast.
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalTimeText != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalTimeText;
                    ChangeFont(ts, System.DateTime.Now.ToShortTimeString());
                }
            }
        }
        
        private void OnClickChangeDigitalTimeColor(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalTimeText != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalTimeText;
                    ChangeFontColor(ts, ref this.rectDigitalTimeColor, false);
                }
            }
        }
        
        private void OnDigitalTimeFontSizeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalTimeText != null &&
                    !this.m_bUpdateOnly)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalTimeText;
                    ts.FontSize = sliderDigitalTimeFontSize.Value;
                    BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                    this.clockPreview.ClockSettings = null;
                    this.clockPreview.ClockSettings = cs;
                    DataModified(true);
                }
            }
        }
        
        private void OnClickChangeDigitalCityFont(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalCityTextStyle != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalCityTextStyle;
                    ChangeFont(ts, this.clockPreview.ClockSettings.City.CityName);
                }
            }
        }
        
        private void OnClickChangeDigitalCityTextColor(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalCityTextStyle != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalCityTextStyle;
                    ChangeFontColor(ts, ref this.rectDigitalCityTextColor, false);
                }
            }
        }
        
        private void OnDigitalCityFontSizeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalCityTextStyle != null &&
                    !this.m_bUpdateOnly)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalCityTextStyle;
                    ts.FontSize = sliderDigitalCityFontSize.Value;
                    BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                    this.clockPreview.ClockSettings = null;
                    this.clockPreview.ClockSettings = cs;
                    DataModified(true);
                }
            }
        }
        
        private void OnClickChangeDigitalDateFont(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalDateText != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalDateText;
                    ChangeFont(ts, System.DateTime.Now.ToShortDateString());
                }
            }
        }
        
        private void OnClickChangeDigitalDateTextColor(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalDateText != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalDateText;
                    ChangeFontColor(ts, ref this.rectDigitalDateTextColor, false);
                }
            }
        }
        
        private void OnDigitalDateFontSizeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null &&
                !this.m_bUpdateOnly)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalDateText != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalDateText;
                    ts.FontSize = sliderDigitalDateFontSize.Value;
                    BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                    this.clockPreview.ClockSettings = null;
                    this.clockPreview.ClockSettings = cs;
                    DataModified(true);
                }
            }
        }
        
        private void OnClickChangeDigitalWeatherFont(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalWeatherTextStyle != null &&
                    this.CurrentConditions != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalWeatherTextStyle;
                    ChangeFont(ts, this.CurrentConditions.CCWeatherText);
                }
            }
        }
        
        private void OnClickChangeDigitalWeatherTextColor(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalWeatherTextStyle != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalWeatherTextStyle;
                    ChangeFontColor(ts, ref this.rectDigitalWeatherTextColor, false);
                }
            }
        }
        
        private void OnDigitalWeatherFontSizeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalWeatherTextStyle != null)
                {
                    BraveRel.Controls.TextStyle ts = ((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalWeatherTextStyle;
                    ts.FontSize = sliderDigitalWeatherFontSize.Value;
                    BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                    this.clockPreview.ClockSettings = null;
                    this.clockPreview.ClockSettings = cs;
                    DataModified(true);
                }
            }
        }
        
        /// <summary>
        /// Reloads the analog style list and clears both selections, so the preview stays hidden
        /// until a style and face are picked. When coming from digital, the preview is replaced by
        /// the default clock settings, keeping its city.
        /// </summary>
        private void rbAnalog_Checked(object sender, RoutedEventArgs e)
        {
            if (rbAnalog.IsChecked.GetValueOrDefault() && rbAnalog.IsChecked.HasValue)
            {
                this.LoadAnalogClocks(this.ClockSettings, this.CurrentConditions);
                grpAnalogOptions.Visibility = Visibility.Visible;
                grpDigitalOptions.Visibility = Visibility.Collapsed;
                cmbClockStyle.SelectedIndex = -1;
                cmbClockFaceStyle.SelectedIndex = -1;
                if (clockPreview.ClockSettings.ClockType != BraveRel.Controls.ClockType.Analog)
                {
                    this.clockPreview.ClockSettings = new BraveRel.Controls.ClockSettings(BraveRel.App.g_AESpaceTimeData.DefaultClockSettings,
                                            clockPreview.ClockSettings.City);                    
                }
                clockPreview.Opacity = 0.0;
                txtMsg.Opacity = 0.0;
                txtMsg1.Opacity = 1.0;
            }
        }
         
        private void rbDigital_Checked(object sender, RoutedEventArgs e)
        {
            if (rbDigital.IsChecked.GetValueOrDefault() && rbDigital.IsChecked.HasValue)
            {
                this.LoadDigitalClock(ClockSettings, CurrentConditions);
                grpAnalogOptions.Visibility = Visibility.Collapsed;
                grpDigitalOptions.Visibility = Visibility.Visible;
                cmbClockStyle.SelectedIndex = -1;
                cmbClockFaceStyle.SelectedIndex = -1;
                if (clockPreview.ClockSettings.ClockType != BraveRel.Controls.ClockType.Digital)
                {
                    BraveRel.Controls.ClockSettings cs = new BraveRel.Controls.ClockSettings(BraveRel.App.g_AESpaceTimeData.DefaultClockSettings,
                                              clockPreview.ClockSettings.City);
                    // The type is set after copying the defaults. The casts below rely on
                    // ClockStyle being a DigitalClockStyle once the type is Digital.
                    cs.ClockType = BraveRel.Controls.ClockType.Digital;
                    this.clockPreview.ClockSettings = cs;                    
                    chk24HourTime.IsChecked = ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).Display24HourTime;
                    chkSeconds.IsChecked = ((BraveRel.Controls.DigitalClockStyle)cs.ClockStyle).DisplaySeconds;
                }
                this.clockPreview.Opacity = 0.0;
                txtMsg1.Opacity = 1.0;
                txtMsg.Opacity = 0.0;
            }
        }
        
        private void OnClickChangeDigitalTimeBGColor(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                // The background color is offered only when the style has time text.
                if (((BraveRel.Controls.DigitalClockStyle)(clockPreview.ClockSettings.ClockStyle)).DigitalTimeText != null)
                {
                    BraveRel.CommonDialogs.ColorDialog.ColorPickerDialog cpd = new BraveRel.CommonDialogs.ColorDialog.ColorPickerDialog();
                    cpd.StartingColor = ((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).BackgroundColor;
                    cpd.Owner = this;
                    bool? bRes = cpd.ShowDialog();
                    if (bRes.HasValue && bRes.Value)
                    {
                        ((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).BackgroundColor = cpd.SelectedColor;
                        BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                        this.clockPreview.ClockSettings = null;
                        this.clockPreview.ClockSettings = cs;
                        rectDigitalTimeBGColor.Fill = new SolidColorBrush(cpd.SelectedColor);
                        DataModified(true);
                    }
                }
            }
        }
        
        private void OnDigitalTimePaddingChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null && !this.m_bUpdateOnly)
            {
                ((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).Padding = new Thickness(sliderDigitalTimePadding.Value);
                BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                this.clockPreview.ClockSettings = null;
                this.clockPreview.ClockSettings = cs;
                DataModified(true);
            }
        }
        
        private void chk24HourTime_Checked(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                ((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).Display24HourTime = chk24HourTime.IsChecked.Value;
                BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                this.clockPreview.ClockSettings = null;
                this.clockPreview.ClockSettings = cs;
                DataModified(true);
            }
        }
        
        private void chkSeconds_Checked(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                ((BraveRel.Controls.DigitalClockStyle)this.clockPreview.ClockSettings.ClockStyle).DisplaySeconds = chkSeconds.IsChecked.Value;
                BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                this.clockPreview.ClockSettings = null;
                this.clockPreview.ClockSettings = cs;
                DataModified(true);
            }
        }

        private void OnImageOptionsClick(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                BraveRel.Dialogs.PhotoOptions po = new BraveRel.Dialogs.PhotoOptions(clockPreview.Flags);
                po.MediaSettings = this.clockPreview.ClockSettings.MediaSettings;
                po.Owner = this;
                bool? bRes = po.ShowDialog();
                if (bRes.GetValueOrDefault() && bRes.HasValue)
                {
                    // The result is copied into the preview. m_mediaSettingsInitial is updated as
                    // well, so later face changes in SetPreviewClock reuse these choices.
                    this.clockPreview.ClockSettings.MediaSettings = new BraveRel.Controls.MediaSettings(po.MediaSettings);
                    m_mediaSettingsInitial = new BraveRel.Controls.MediaSettings(clockPreview.ClockSettings.MediaSettings);
                    BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                    this.clockPreview.ClockSettings = null;
                    this.clockPreview.ClockSettings = cs;
                    DataModified(true);
                }
            }
        }

        private void OnClickChangeGlowColor(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                BraveRel.CommonDialogs.ColorDialog.ColorPickerDialog cpd = new BraveRel.CommonDialogs.ColorDialog.ColorPickerDialog();
                cpd.StartingColor = this.clockPreview.ClockSettings.GlowColor;
                cpd.Owner = this;
                bool? bRes = cpd.ShowDialog();
                if (bRes.HasValue && bRes.Value)
                {
                    this.clockPreview.ClockSettings.GlowColor = cpd.SelectedColor;
                    BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                    this.clockPreview.ClockSettings = null;
                    this.clockPreview.ClockSettings = cs;
                    rectGlowColor.Fill = new SolidColorBrush(cpd.SelectedColor);
                    DataModified(true);
                }
            }
        }
        
        /// <summary>
        /// Shared by the three glow radio buttons. The checked one decides the value. Programmatic
        /// checks made while m_bUpdateOnly is set are ignored.
        /// </summary>
        private void rbVaryColor_Checked(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null &&
                !m_bUpdateOnly)
            {
                if (rbNone.IsChecked.GetValueOrDefault() && rbNone.IsChecked.HasValue)
                {
                    this.clockPreview.ClockSettings.VaryGlowColor = BraveRel.Controls.VaryGlowColor.None;
                } else if (rbVaryByMinute.IsChecked.GetValueOrDefault() && rbVaryByMinute.IsChecked.HasValue)
                {
                    this.clockPreview.ClockSettings.VaryGlowColor = BraveRel.Controls.VaryGlowColor.ByMinute;
                } else if (rbVaryByHour.IsChecked.GetValueOrDefault() && rbVaryByHour.IsChecked.HasValue)
                {
                    this.clockPreview.ClockSettings.VaryGlowColor = BraveRel.Controls.VaryGlowColor.ByHour;
                }
                BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                this.clockPreview.ClockSettings = null;
                this.clockPreview.ClockSettings = cs;
                DataModified(true);
            }
        }
        
        private void OnClickChangeDigitalGlowColor(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null)
            {
                BraveRel.CommonDialogs.ColorDialog.ColorPickerDialog cpd = new BraveRel.CommonDialogs.ColorDialog.ColorPickerDialog();
                cpd.StartingColor = this.clockPreview.ClockSettings.GlowColor;
                cpd.Owner = this;
                bool? bRes = cpd.ShowDialog();
                if (bRes.HasValue && bRes.Value)
                {
                    this.clockPreview.ClockSettings.GlowColor = cpd.SelectedColor;
                    BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                    this.clockPreview.ClockSettings = null;
                    this.clockPreview.ClockSettings = cs;
                    rectDigitalGlowColor.Fill = new SolidColorBrush(cpd.SelectedColor);
                    DataModified(true);
                }
            }
        }
        
        private void rbDigitalGlowVaryColor_Checked(object sender, RoutedEventArgs e)
        {
            if (clockPreview != null && this.clockPreview.ClockSettings != null &&
                !m_bUpdateOnly)
            {
                if (rbDigitalGlowNone.IsChecked.GetValueOrDefault() && rbDigitalGlowNone.IsChecked.HasValue)
                {
                    this.clockPreview.ClockSettings.VaryGlowColor = BraveRel.Controls.VaryGlowColor.None;
                } else if (rbDigitalGlowVaryByMinute.IsChecked.GetValueOrDefault() && rbDigitalGlowVaryByMinute.IsChecked.HasValue)
                {
                    this.clockPreview.ClockSettings.VaryGlowColor = BraveRel.Controls.VaryGlowColor.ByMinute;
                } else if (rbDigitalGlowVaryByHour.IsChecked.GetValueOrDefault() && rbDigitalGlowVaryByHour.IsChecked.HasValue)
                {
                    this.clockPreview.ClockSettings.VaryGlowColor = BraveRel.Controls.VaryGlowColor.ByHour;
                }
                BraveRel.Controls.ClockSettings cs = this.clockPreview.ClockSettings;
                this.clockPreview.ClockSettings = null;
                this.clockPreview.ClockSettings = cs;
                DataModified(true);
            }
        }

        /// <summary>
        /// OnClockSettingsChanged runs only when the value actually changes, which is why callers
        /// set null before re-assigning the same object.
        /// </summary>
        public static readonly DependencyProperty ClockSettingsProperty =
            DependencyProperty.Register("ClockSettings",
                                        typeof(BraveRel.Controls.ClockSettings),
                                        typeof(ClockProperties),
                                        new FrameworkPropertyMetadata(null,
                                            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                                            new PropertyChangedCallback(OnClockSettingsChanged)));

        /// <summary>
        /// Registered with no metadata, so it defaults to null and has no callback. Combo entries
        /// copy it when they are built, so a later change does not reach entries already listed.
        /// </summary>
        public static readonly DependencyProperty CurrentConditionsProperty =
            DependencyProperty.Register("CurrentConditions",
                                        typeof(BraveRel.Controls.WeatherDocument),
                                        typeof(ClockProperties));
    }
}

#pragma warning restore 1591
