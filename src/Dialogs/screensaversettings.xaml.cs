/*
 * Edits the screen saver settings in a dialog window. The field initializer builds m_sss from
 * App.g_AESpaceTimeData.ScreenSaverSettings before the constructor body runs, and LoadCombos and
 * InitializeSelections take their starting values from m_sss. SaveSelections, run from the OK
 * handler, writes the chosen values straight into App.g_AESpaceTimeData.ScreenSaverSettings and
 * never back into m_sss. InitializeSelections disables every dependent control and re-enables the
 * ones that fit the loaded choices. UpdateSelections redoes that enabling from the controls'
 * current checked state, with m_bSetting guarding against re-entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using BraveRel.Controls;

namespace BraveRel.Dialogs
{
    /// <summary>
    /// Interaction logic for ScreenSaverSettings.xaml
    /// </summary>
    public partial class ScreenSaverSettings : Window
    {
        /// <summary>
        /// Set while UpdateSelections runs, so any call made while it is already running returns at
        /// once.
        /// </summary>
        private bool m_bSetting;
        /// <summary>
        /// Fully qualified because inside this class the simple name ScreenSaverSettings would mean
        /// this dialog type. It only supplies initial values, since SaveSelections writes to the
        /// global object instead.
        /// </summary>
        private BraveRel.Controls.ScreenSaverSettings m_sss = new BraveRel.Controls.ScreenSaverSettings(App.g_AESpaceTimeData.ScreenSaverSettings);

        public ScreenSaverSettings()
        {
            InitializeComponent();
            // LoadCombos must follow InitializeComponent, which creates the named controls.
            // InitializeSelections then sets radio buttons, check boxes and enabled states, and
            // overwrites some of the text that LoadCombos put in the boxes.
            LoadCombos();
            InitializeSelections();
        }
        /// <summary>
        /// Fills the city and countdown lists, each item showing a name and carrying the settings
        /// ID in its Tag, and selects the item whose ID matches m_sss. If none matches, the first
        /// item is chosen; an empty list stays at index -1. Also writes the three numeric settings
        /// into their text boxes.
        /// </summary>
        private void LoadCombos()
        {
            cmbCities.Items.Clear();
            foreach (ClockSettings cs in App.g_AESpaceTimeData.ClockSettings)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = cs.City.CityName;
                // SaveSelections casts the Tag back to Guid, so the ID must be a Guid for that
                // unboxing cast to succeed.
                cbi.Tag = cs.ID;
                int iIndex = cmbCities.Items.Add(cbi);
                if (cs.ID == m_sss.ClockID)
                {
                    cmbCities.SelectedIndex = iIndex;
                }
            }
            // Reached when the stored ClockID matches no clock. With an empty list SelectedIndex
            // stays -1, and SaveSelections then leaves ClockID as it was.
            if (cmbCities.SelectedIndex == -1 && cmbCities.Items.Count > 0)
            {
                cmbCities.SelectedIndex = 0;
            }


            cmbCountdowns.Items.Clear();
            foreach (ClockSettings cs in App.g_AESpaceTimeData.CountdownSettings)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = cs.CountdownClockSettings.EventDescription;
                cbi.Tag = cs.ID;
                int iIndex = cmbCountdowns.Items.Add(cbi);
                if (cs.ID == m_sss.CountdownID)
                {
                    cmbCountdowns.SelectedIndex = iIndex;
                }
            }
            // Same fallback as for cities: the first countdown is chosen when none matches
            // CountdownID, and -1 remains for an empty list.
            if (cmbCountdowns.SelectedIndex == -1 && cmbCountdowns.Items.Count > 0)
            {
                cmbCountdowns.SelectedIndex = 0;
            }

            // InitializeSelections sets the width percent and move interval again only when their
            // matching option is stored, and always sets the change interval again.
            txtPctWidth.Text = m_sss.ContentWidthPct.ToString();
            txtChangeCityInterval.Text = m_sss.ChangeClockInterval.ToString();
            txtMoveInterval.Text = m_sss.MoveInterval.ToString();
        }

        /// <summary>
        /// Saving must come before DialogResult is set, because setting DialogResult closes the
        /// dialog.
        /// </summary>
        private void OnClickOK(object sender, RoutedEventArgs e)
        {
            SaveSelections();
            this.DialogResult = true;
        }
        /// <summary>
        /// Copies the control state into App.g_AESpaceTimeData.ScreenSaverSettings. Each radio
        /// group is tested with == true because IsChecked is bool?. When no button of a group is
        /// checked, that setting keeps its earlier value.
        /// </summary>
        private void SaveSelections()
        {
            //Screen Saver Content Type
            if (rbDisplayMap.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent = ScreenSaverContent.Map;
            }
            else if (rbDisplayClock.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent = ScreenSaverContent.Clock;
            }
            else if (rbDisplayCountdownClock.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent = ScreenSaverContent.Countdown;
            }
            //Screen Saver Map Options
            if (rbUseAESetting.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.MapContentProjection = MapContentProjection.AESetting;
            }
            else if (rbUseLatLon.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.MapContentProjection = MapContentProjection.Latlon;
            }
            else if (rbRobinson.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.MapContentProjection = MapContentProjection.Robinson;
            }
            else if (rbGlobe.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.MapContentProjection = MapContentProjection.Globe;
            }

            if (rbUseAECitySetting.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.GlobeDisplayOption = GlobeDisplayOption.UseMoreInfo;
            }
            else if (rbRotateThroughCities.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.GlobeDisplayOption = GlobeDisplayOption.RotateThroughCities;
            }
            // These use .Value, so each check box must hold true or false; a null IsChecked would
            // make Nullable<bool>.Value throw.
            App.g_AESpaceTimeData.ScreenSaverSettings.ShowCitiesOnMap = chkShowCitiesOnMap.IsChecked.Value;
            App.g_AESpaceTimeData.ScreenSaverSettings.ShowMapCornerObjects = chkShowMapCorners.IsChecked.Value;
            App.g_AESpaceTimeData.ScreenSaverSettings.RotatingCornerClock = chkShowRotatingClock.IsChecked.Value;

            //Display Options
            if (rbFillPrimaryScreen.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.DisplayOption = DisplayOption.FillPrimaryScreen;
            }
            else if (rbRandomLocations.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.DisplayOption = DisplayOption.RandomLocations;
                // TryParse sets iPct to 0 on failure, which is why 60 is assigned again. "abc"
                // gives 60, "75" gives 75, and any parsed number, such as -5, is stored as it is.
                // ContentWidthPct is saved only when random locations are chosen.
                int iPct = 60;
                if (!int.TryParse(txtPctWidth.Text, out iPct))
                    iPct = 60;
                App.g_AESpaceTimeData.ScreenSaverSettings.ContentWidthPct = iPct;
            }

            // Saved whatever display or movement option is chosen, with 10 as the fallback when
            // the text does not parse.
            int iChangeClockDelta = 10;
            if (!int.TryParse(txtChangeCityInterval.Text,out iChangeClockDelta))
                iChangeClockDelta = 10;
            App.g_AESpaceTimeData.ScreenSaverSettings.ChangeClockInterval=iChangeClockDelta;

            //MovmentOptions
            if (rbAnimateMovment.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.MovementOption = MovementOption.Animate;
            }
            else if (rbMoveAtIntervals.IsChecked == true)
            {
                App.g_AESpaceTimeData.ScreenSaverSettings.MovementOption = MovementOption.MoveOnInterval;
                // MoveInterval is saved only with the move-at-intervals option, and falls back to
                // 10 when the text does not parse.
                int iMoveDelta = 10;
                if (!int.TryParse(txtMoveInterval.Text, out iMoveDelta))
                    iMoveDelta = 10;
                App.g_AESpaceTimeData.ScreenSaverSettings.MoveInterval = iMoveDelta;
            }

            // LoadCombos leaves -1 only for an empty list, so the casts of SelectedItem and its
            // Tag apply to an item LoadCombos built.
            if (cmbCities.SelectedIndex != -1)
            {
                ComboBoxItem cbi = (ComboBoxItem)cmbCities.SelectedItem;
                App.g_AESpaceTimeData.ScreenSaverSettings.ClockID = (Guid)cbi.Tag;
            }
            if (cmbCountdowns.SelectedIndex != -1)
            {
                ComboBoxItem cbi = (ComboBoxItem)cmbCountdowns.SelectedItem;
                App.g_AESpaceTimeData.ScreenSaverSettings.CountdownID = (Guid)cbi.Tag;
            }
        }
        /// <summary>
        /// Turns m_sss into checked and enabled state. Every dependent control starts disabled;
        /// then each stored choice checks its control and enables what belongs to it. For example,
        /// Map content enables the projection buttons and map check boxes, Clock enables the city
        /// list, and Countdown enables the countdown list.
        /// </summary>
        private void InitializeSelections()
        {
            //Disable everything
            cmbCities.IsEnabled = false;
            cmbCountdowns.IsEnabled = false;
            rbUseAESetting.IsEnabled = false;
            rbUseLatLon.IsEnabled = false;
            rbRobinson.IsEnabled = false;
            rbGlobe.IsEnabled = false;
            rbUseAECitySetting.IsEnabled = false;
            rbRotateThroughCities.IsEnabled = false;
            chkShowCitiesOnMap.IsEnabled = false;
            chkShowMapCorners.IsEnabled = false;
            chkShowRotatingClock.IsEnabled = false;
            txtPctWidth.IsEnabled = false;
            txtMoveInterval.IsEnabled = false;


            //Gather Current Settings
            if (m_sss.ScreenSaverContent == ScreenSaverContent.Map)
            {
                rbDisplayMap.IsChecked = true;

                rbUseAESetting.IsEnabled = true;
                rbUseLatLon.IsEnabled = true;
                rbRobinson.IsEnabled = true;
                rbGlobe.IsEnabled = true;
                chkShowCitiesOnMap.IsEnabled = true;
                chkShowMapCorners.IsEnabled = true;
                chkShowRotatingClock.IsEnabled = true;


            }
            else if (m_sss.ScreenSaverContent == ScreenSaverContent.Clock)
            {
                rbDisplayClock.IsChecked = true;
                cmbCities.IsEnabled = true;
            }
            else if (m_sss.ScreenSaverContent == ScreenSaverContent.Countdown)
            {
                rbDisplayCountdownClock.IsChecked = true;
                cmbCountdowns.IsEnabled = true;
            }
            // The check boxes are filled whatever the content type; only their enabled state
            // depends on it.
            chkShowRotatingClock.IsChecked = m_sss.RotatingCornerClock;
            chkShowMapCorners.IsChecked = m_sss.ShowMapCornerObjects;
            chkShowCitiesOnMap.IsChecked = m_sss.ShowCitiesOnMap;

            // A stored Globe projection enables the globe sub-options here whatever the content
            // type. UpdateSelections additionally requires the globe button to be enabled.
            if (m_sss.MapContentProjection == MapContentProjection.AESetting)
            {
                rbUseAESetting.IsChecked = true;
            }
            else if (m_sss.MapContentProjection == MapContentProjection.Latlon)
            {
                rbUseLatLon.IsChecked = true;
            }
            else if (m_sss.MapContentProjection == MapContentProjection.Robinson)
            {
                rbRobinson.IsChecked = true;
            }
            else if (m_sss.MapContentProjection == MapContentProjection.Globe)
            {
                rbGlobe.IsChecked = true;
                rbUseAECitySetting.IsEnabled = true;
                rbRotateThroughCities.IsEnabled = true;
            }

            if (m_sss.GlobeDisplayOption == GlobeDisplayOption.UseMoreInfo)
            {
                rbUseAECitySetting.IsChecked = true;
            }
            else if (m_sss.GlobeDisplayOption == GlobeDisplayOption.RotateThroughCities)
            {
                rbRotateThroughCities.IsChecked = true;
            }

            // The movement group is enabled only with random locations; UpdateSelections keeps the
            // same rule.
            if (m_sss.DisplayOption == DisplayOption.FillPrimaryScreen)
            {
                rbFillPrimaryScreen.IsChecked = true;
                grpMovementOptions.IsEnabled = false;
            }
            else if (m_sss.DisplayOption == DisplayOption.RandomLocations)
            {
                rbRandomLocations.IsChecked = true;
                txtPctWidth.IsEnabled = true;
                txtPctWidth.Text = m_sss.ContentWidthPct.ToString();
                grpMovementOptions.IsEnabled = true;
            }

            txtChangeCityInterval.Text = m_sss.ChangeClockInterval.ToString();

            // Only the move-at-intervals option enables and fills its text box; with Animate the
            // box stays disabled and keeps the text LoadCombos wrote.
            if (m_sss.MovementOption == MovementOption.Animate)
            {
                rbAnimateMovment.IsChecked = true;
            }
            else if (m_sss.MovementOption == MovementOption.MoveOnInterval)
            {
                rbMoveAtIntervals.IsChecked = true;
                txtMoveInterval.IsEnabled = true;
                txtMoveInterval.Text = m_sss.MoveInterval.ToString();
            }
            // Runs last and overrides the enabled state set above: the rotating-clock box is
            // enabled exactly when the map-corners box is checked.
            chkShowRotatingClock.IsEnabled = chkShowMapCorners.IsChecked.Value;
        }

        /// <summary>
        /// Re-derives enabled state from the controls as they are now, unlike InitializeSelections,
        /// which reads m_sss. It changes only IsEnabled values, never IsChecked.
        /// </summary>
        private void UpdateSelections(object sender, RoutedEventArgs e)
        {
            if (m_bSetting) return; //avoid recursion

            m_bSetting = true;
            //select all then setup entries
            txtPctWidth.IsEnabled = false;
            txtMoveInterval.IsEnabled = false;

            if (rbDisplayMap.IsChecked == true)
            {
                rbUseAESetting.IsEnabled = true;
                rbUseLatLon.IsEnabled = true;
                rbRobinson.IsEnabled = true;
                rbGlobe.IsEnabled = true;
                chkShowCitiesOnMap.IsEnabled = true;
                chkShowMapCorners.IsEnabled = true;
                chkShowRotatingClock.IsEnabled = true;
                // The map branch turns off both lists. It leaves the globe sub-options to the
                // globe check further down.
                cmbCities.IsEnabled = false;
                cmbCountdowns.IsEnabled = false;
            }
            else if (rbDisplayClock.IsChecked == true)
            {
                cmbCities.IsEnabled = true;
                cmbCountdowns.IsEnabled = false;

                rbUseAESetting.IsEnabled = false;
                rbUseLatLon.IsEnabled = false;
                rbRobinson.IsEnabled = false;
                rbGlobe.IsEnabled = false;
                chkShowCitiesOnMap.IsEnabled = false;
                chkShowMapCorners.IsEnabled = false;
                chkShowRotatingClock.IsEnabled = false;
                rbUseAECitySetting.IsEnabled = false;
                rbRotateThroughCities.IsEnabled = false;
            }
            else if (rbDisplayCountdownClock.IsChecked == true)
            {
                cmbCountdowns.IsEnabled = true;
                cmbCities.IsEnabled = false;

                rbUseAESetting.IsEnabled = false;
                rbUseLatLon.IsEnabled = false;
                rbRobinson.IsEnabled = false;
                rbGlobe.IsEnabled = false;
                chkShowCitiesOnMap.IsEnabled = false;
                chkShowMapCorners.IsEnabled = false;
                chkShowRotatingClock.IsEnabled = false;
                rbUseAECitySetting.IsEnabled = false;
                rbRotateThroughCities.IsEnabled = false;
            }
            
            // The clock and countdown branches disable rbGlobe, so the globe sub-options open only
            // for Map content with the Globe projection checked; any other state disables them.
            if (rbGlobe.IsChecked == true && rbGlobe.IsEnabled)
            {
                rbUseAECitySetting.IsEnabled = true;
                rbRotateThroughCities.IsEnabled = true;
            }
            else
            {
                rbUseAECitySetting.IsEnabled = false;
                rbRotateThroughCities.IsEnabled = false;
            }
            // Random locations enables the width box and the movement group. Otherwise the whole
            // movement group is disabled, whatever movement option is checked.
            if (rbRandomLocations.IsChecked == true)
            {
                txtPctWidth.IsEnabled = true;
                grpMovementOptions.IsEnabled = true;
            }
            else
            {
                grpMovementOptions.IsEnabled = false;
            }
            // Only enabling happens here; the box was already disabled at the top.
            if (rbMoveAtIntervals.IsChecked == true)
            {
                txtMoveInterval.IsEnabled = true;
            }
            // Applied only while the map-corners box is enabled, that is for Map content, where it
            // narrows the map branch's enabling: with corners unchecked, the rotating clock ends
            // up disabled.
            if (chkShowMapCorners.IsEnabled)
            {
                chkShowRotatingClock.IsEnabled = chkShowMapCorners.IsChecked.Value;
            }
            // Cleared at the end so that the next call is handled again.
            m_bSetting = false;
        }
    }
}
