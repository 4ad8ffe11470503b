/*
 * Builds and drives the tray. LayoutTrays lays out clocks and countdowns from the global data,
 * restores the four info clocks from IDs kept in the user settings, and reopens floated clocks.
 * Each clock control gets a context menu whose items carry their target in Tag: a ClockSettings,
 * the clock control, or a MenuTagInfo. Clicks set the info-clock properties, whose setters or
 * change callbacks update a tab's view, save the ID and bring that tab forward. The DateTime
 * setter is the per-second tick that pushes time into every view. Results leave the tray as
 * bubbling routed events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using BraveRel.SpaceTime;
using BraveRel.Tools;

namespace BraveRel.Controls
{
    /// <summary>
    /// The clock tray under the map: one clock per clock of the selected group, one per
    /// countdown, and the more-information, weather, time-difference and charts tabs. Each clock's
    /// menu raises the routed events the main window listens to.
    /// </summary>
    public partial class TrayControl : UserControl
    {
        #region Routed events

        /// <summary>
        /// Has no CLR event wrapper; listeners attach with AddHandler. The change callback raises
        /// it with the tray as source, also when the clock is cleared to null.
        /// </summary>
        public static readonly RoutedEvent MoreInformationClockChangedEvent =
            EventManager.RegisterRoutedEvent("MoreInformationClockChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TrayControl));

        public static readonly RoutedEvent WeatherClockChangedEvent =
            EventManager.RegisterRoutedEvent("WeatherClockChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TrayControl));

        /// <summary>
        /// OriginalSource is the Guid of the removed clock's map label.
        /// </summary>
        public static readonly RoutedEvent RemoveClockEvent =
            EventManager.RegisterRoutedEvent("RemoveClock", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TrayControl));

        public event RoutedEventHandler RemoveClock
        {
            add { AddHandler(RemoveClockEvent, value); }
            remove { RemoveHandler(RemoveClockEvent, value); }
        }

        /// <summary>
        /// Raised after the properties dialog closes, with the edited ClockSettings as the source.
        /// </summary>
        public static readonly RoutedEvent ClockPropertiesChangedEvent =
            EventManager.RegisterRoutedEvent("ClockPropertiesChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TrayControl));

        public event RoutedEventHandler ClockPropertiesChanged
        {
            add { AddHandler(ClockPropertiesChangedEvent, value); }
            remove { RemoveHandler(ClockPropertiesChangedEvent, value); }
        }

        /// <summary>
        /// Raised when a desktop clock is opened or closed.
        /// </summary>
        public static readonly RoutedEvent ClockFloatedEvent =
            EventManager.RegisterRoutedEvent("ClockFloated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TrayControl));

        public event RoutedEventHandler ClockFloated
        {
            add { AddHandler(ClockFloatedEvent, value); }
            remove { RemoveHandler(ClockFloatedEvent, value); }
        }

        #endregion

        private MapControl m_mapControl = null;
        /// <summary>
        /// Read by SortClocks at each layout, so a new value takes effect on the next LayoutClocks
        /// or LayoutCountdownClocks call.
        /// </summary>
        private ClockSort m_clockSort = ClockSort.User;
        /// <summary>
        /// The controls currently in gridClocks and gridCountdowns. They are rebuilt together with
        /// the grid children, so the tick and the properties dialog reach only live controls.
        /// </summary>
        private List<AEClockControl> m_alClocks = new List<AEClockControl>();
        private List<AEClockControl> m_alCountdowns = new List<AEClockControl>();
        /// <summary>
        /// One player shared by all countdowns; a completion opens its sound in place of whatever
        /// was playing.
        /// </summary>
        private MediaPlayer m_mediaPlayer = new MediaPlayer();

        public TrayControl()
        {
            InitializeComponent();

            // Handlers on the tray catch events bubbling up from the controls inside it; both
            // forecast links share one handler, which tells them apart by RoutedEvent.
            AddHandler(AEClockControl.CountdownCompleteEvent, new RoutedEventHandler(OnCountdownComplete));
            AddHandler(CurrentConditionsControl.SevenDayForecastClickedEvent, new RoutedEventHandler(OnForecastLinkClicked));
            AddHandler(SevenDayForecast.MiniForecastClickedEvent, new RoutedEventHandler(OnForecastLinkClicked));
        }

        public MapControl MapControlObject
        {
            get { return m_mapControl; }
            set { m_mapControl = value; }
        }

        /// <summary>
        /// User, AZ..SN order the clocks; the CNT values order the countdowns.
        /// </summary>
        public ClockSort ClockSort
        {
            get { return m_clockSort; }
            set { m_clockSort = value; }
        }

        public int SelectedTab
        {
            get { return tabTray.SelectedIndex; }
            set { tabTray.SelectedIndex = value; }
        }

        #region Info clocks

        public static readonly DependencyProperty MoreInformationClockProperty =
            DependencyProperty.Register("MoreInformationClock", typeof(ClockSettings), typeof(TrayControl),
            new PropertyMetadata(null, OnMoreInformationClockChanged));

        public ClockSettings MoreInformationClock
        {
            get { return (ClockSettings)GetValue(MoreInformationClockProperty); }
            set { SetValue(MoreInformationClockProperty, value); }
        }

        private static void OnMoreInformationClockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TrayControl tray = (TrayControl)d;
            // A dependency property callback runs only on a real change, which is why the menu
            // handlers first set null. The saved ID is written only for a non-null clock, so
            // clearing leaves the saved ID as it was.
            tray.m_MoreInformation.MoreInformationClock = tray.MoreInformationClock;
            if (tray.MoreInformationClock != null)
            {
                Properties.Settings.Default.MoreInformationClockSettingsID = tray.MoreInformationClock.ID;
                // Sets the time at once because the tick refreshes this view only at second zero.
                tray.m_MoreInformation.CurrentTime = DateTime.UtcNow;
                tray.tabTray.SelectedItem = tray.tabMoreInformation;
            }
            tray.RaiseEvent(new RoutedEventArgs(MoreInformationClockChangedEvent, tray));
        }

        public static readonly DependencyProperty WeatherClockProperty =
            DependencyProperty.Register("WeatherClock", typeof(ClockSettings), typeof(TrayControl),
            new PropertyMetadata(null, OnWeatherClockChanged));

        public ClockSettings WeatherClock
        {
            get { return (ClockSettings)GetValue(WeatherClockProperty); }
            set { SetValue(WeatherClockProperty, value); }
        }

        private static void OnWeatherClockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TrayControl tray = (TrayControl)d;
            // The conditions control takes the city's weather from the shared cache (the seven
            // day forecast follows it) and fetches it when it is missing or stale.
            tray.m_CurrentConditions.WeatherConditions = null;
            tray.m_CurrentConditions.ClockSettings = tray.WeatherClock;
            if (tray.WeatherClock != null)
            {
                Properties.Settings.Default.WeatherClockSettingsID = tray.WeatherClock.ID;
                // Switches to the Weather tab only when that tab is shown; otherwise the current
                // tab stays selected.
                if (tray.tabWeather.Visibility == Visibility.Visible)
                {
                    tray.tabTray.SelectedItem = tray.tabWeather;
                }
            }
            tray.RaiseEvent(new RoutedEventArgs(WeatherClockChangedEvent, tray));
        }

        /// <summary>
        /// A plain property with no change callback. It forwards to m_TimeDifference; a non-null
        /// value also shows the single-pair view, selects the tab and saves the ID. Null changes
        /// nothing else.
        /// </summary>
        public ClockSettings LeftClock
        {
            get { return m_TimeDifference.LeftClock; }
            set
            {
                m_TimeDifference.LeftClock = value;
                ShowTimeDifference(value);
                if (value != null)
                {
                    Properties.Settings.Default.LeftClockSettingsID = value.ID;
                }
            }
        }

        public ClockSettings RightClock
        {
            get { return m_TimeDifference.RightClock; }
            set
            {
                m_TimeDifference.RightClock = value;
                ShowTimeDifference(value);
                if (value != null)
                {
                    Properties.Settings.Default.RightClockSettingsID = value.ID;
                }
            }
        }

        private void ShowTimeDifference(ClockSettings cs)
        {
            // Null does nothing, so clearing one side keeps the current view and tab.
            if (cs != null)
            {
                scrollTimeDifferenceGroup.Visibility = Visibility.Collapsed;
                m_TimeDifference.Visibility = Visibility.Visible;
                tabTray.SelectedItem = tabTimeDifference;
            }
        }

        /// <summary>
        /// Shows the time difference of the given clock with each other clock of the group.
        /// </summary>
        public void ShowTimeDifferenceGroup(ClockSettings cs, string strGroupName)
        {
            // Rows are rebuilt each time, one per other clock of the named group, with cs on the
            // left; cs must not be null. A group holding only cs leaves the panel empty.
            pnlTimeDifferenceGroup.Children.Clear();
            foreach (ClockSettings csGroup in App.g_AESpaceTimeData.ClockSettings)
            {
                if (csGroup.GroupName == strGroupName && csGroup.ID != cs.ID)
                {
                    TimeDifferenceControl timeDiff = new TimeDifferenceControl();
                    timeDiff.LeftClock = cs;
                    timeDiff.RightClock = csGroup;
                    pnlTimeDifferenceGroup.Children.Add(timeDiff);
                }
            }
            m_TimeDifference.Visibility = Visibility.Collapsed;
            scrollTimeDifferenceGroup.Visibility = Visibility.Visible;
            tabTray.SelectedItem = tabTimeDifference;
        }

        /// <summary>
        /// Clears every info view that shows the clock with this ID or label ID.
        /// </summary>
        public void ResetInfoClocks(Guid id)
        {
            // Clears through the properties so the change callbacks run and the changed events
            // fire. The time difference is cleared on m_TimeDifference directly: both sides go,
            // saved IDs stay and no tab is switched.
            if (IsClock(MoreInformationClock, id)) { MoreInformationClock = null; }
            if (IsClock(WeatherClock, id)) { WeatherClock = null; }
            if (IsClock(LeftClock, id) || IsClock(RightClock, id))
            {
                m_TimeDifference.LeftClock = null;
                m_TimeDifference.RightClock = null;
            }
        }

        private static bool IsClock(ClockSettings cs, Guid id)
        {
            // Matching the map label's ID as well lets the same call serve removal by label, since
            // RemoveClock reports the label ID.
            return cs != null && (cs.ID == id || (cs.LabelSettings != null && cs.LabelSettings.LabelID == id));
        }

        /// <summary>
        /// The Weather tab shows the current conditions or the seven day forecast; each one's
        /// link switches to the other.
        /// </summary>
        private void OnForecastLinkClicked(object sender, RoutedEventArgs e)
        {
            // The current conditions' link shows the weekly forecast; the mini forecast's link
            // returns to the current conditions.
            bool bWeekly = e.RoutedEvent == CurrentConditionsControl.SevenDayForecastClickedEvent;
            m_CurrentConditions.Visibility = bWeekly ? Visibility.Collapsed : Visibility.Visible;
            m_SevenDayForecast.Visibility = bWeekly ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        /// <summary>
        /// Called once a second with the UTC time (or the frozen time).
        /// </summary>
        public DateTime DateTime
        {
            set
            {
                foreach (AEClockControl clock in m_alClocks) { clock.DateTime = value; }
                foreach (AEClockControl clock in m_alCountdowns) { clock.DateTime = value; }
                foreach (DesktopClockSettings dcs in App.g_AESpaceTimeData.DesktopClockSettings)
                {
                    if (dcs.DesktopClock != null) { dcs.DesktopClock.DateTime = value; }
                }

                m_CurrentConditions.DateTime = value;

                // The time bars and sun data move once a minute.
                if (value.Second == 0)
                {
                    // The more-information view is updated only while a clock is set; the other
                    // time-difference views always are.
                    if (MoreInformationClock != null) { m_MoreInformation.CurrentTime = value; }
                    m_TimeDifference.CurrentTime = value;
                    foreach (TimeDifferenceControl timeDiff in pnlTimeDifferenceGroup.Children) { timeDiff.CurrentTime = value; }
                }
            }
        }

        #region Layout

        /// <summary>
        /// Lays out clocks and countdowns, restores the info clocks and reopens the saved desktop
        /// clocks.
        /// </summary>
        public void LayoutTrays()
        {
            // Controls are built before the info clocks are restored from their saved IDs, and
            // before floated clocks reopen.
            LayoutClocks(false);
            LayoutCountdownClocks(false);

            MoreInformationClock = App.g_AESpaceTimeData.GetClockSettingsByID(Properties.Settings.Default.MoreInformationClockSettingsID);
            WeatherClock = App.g_AESpaceTimeData.GetClockSettingsByID(Properties.Settings.Default.WeatherClockSettingsID);
            LeftClock = App.g_AESpaceTimeData.GetClockSettingsByID(Properties.Settings.Default.LeftClockSettingsID);
            RightClock = App.g_AESpaceTimeData.GetClockSettingsByID(Properties.Settings.Default.RightClockSettingsID);

            foreach (DesktopClockSettings dcs in App.g_AESpaceTimeData.DesktopClockSettings)
            {
                // Entries with no clock settings, or with a window already open, are skipped, so
                // calling this again does not open duplicate windows.
                if (dcs.ClockSettings != null && dcs.DesktopClock == null)
                {
                    OpenDesktopClock(dcs);
                }
            }
        }

        /// <summary>
        /// Rebuilds one clock per clock of the selected group; bShowTab also brings the clocks tab
        /// forward.
        /// </summary>
        public void LayoutClocks(bool bShowTab)
        {
            List<ClockSettings> alSorted = new List<ClockSettings>();
            foreach (ClockSettings cs in App.g_AESpaceTimeData.ClockSettings)
            {
                // Only clocks of the group named in the user settings are shown.
                if (cs.GroupName == Properties.Settings.Default.SelectedClockGroupName)
                {
                    alSorted.Add(cs);
                }
            }
            SortClocks(alSorted);

            // Grid and list are cleared together so the tick stops reaching the removed controls.
            gridClocks.Children.Clear();
            m_alClocks.Clear();
            foreach (ClockSettings cs in alSorted)
            {
                AEClockControl clock = NewClock(cs);
                // The menu is built at layout time, so its group and clock lists reflect the data
                // as it was then, until the next layout.
                clock.ContextMenu = BuildClockMenu(clock);
                m_alClocks.Add(clock);
                gridClocks.Children.Add(clock);
            }

            if (bShowTab) { tabTray.SelectedItem = tabClocks; }
        }

        /// <summary>
        /// Rebuilds one clock per countdown; an annual event already past moves on to its next
        /// year before the countdowns are sorted.
        /// </summary>
        public void LayoutCountdownClocks(bool bShowTab)
        {
            // A copy of the list, so sorting leaves the stored order alone; the items are the same
            // objects, so advancing a date changes the stored countdown.
            List<ClockSettings> alSorted = new List<ClockSettings>(App.g_AESpaceTimeData.CountdownSettings);
            foreach (ClockSettings cs in alSorted)
            {
                CountdownClockSettings ccs = cs.CountdownClockSettings;
                // Compares against the current local time in the countdown's city and adds a year
                // per pass. An annual event two years overdue takes two passes; events that are
                // not annual keep their date.
                while (ccs.AnnualEvent && ccs.EventDateTime < new AstroTime(cs.City, DateTime.UtcNow).LocalTime)
                {
                    ccs.EventDateTime = ccs.EventDateTime.AddYears(1);
                }
            }
            SortClocks(alSorted);

            gridCountdowns.Children.Clear();
            m_alCountdowns.Clear();
            foreach (ClockSettings cs in alSorted)
            {
                AEClockControl clock = NewClock(cs);
                clock.ContextMenu = BuildCountdownMenu(clock);
                m_alCountdowns.Add(clock);
                gridCountdowns.Children.Add(clock);
            }

            if (bShowTab) { tabTray.SelectedItem = tabCountdown; }
        }

        private AEClockControl NewClock(ClockSettings cs)
        {
            AEClockControl clock = new AEClockControl();
            clock.ClockSettings = cs;
            clock.Margin = new Thickness(4);
            return clock;
        }

        private void SortClocks(List<ClockSettings> alClocks)
        {
            // Indexed by the numeric value of ClockSort, so the order here follows the enum's
            // declared order. Each key after the first appears twice, one slot ascending and one
            // descending, and the reversal below serves the descending slots.
            string[] astrKeys = { "UserSortOrder", "CityKey", "CityKey", "Longitude", "Longitude", "Latitude", "Latitude",
                                  "CountdownEventDesc", "CountdownEventDesc", "CountdownTime", "CountdownTime" };
            // The list's kind is judged by its first item; an empty list counts as clocks, which
            // does not matter since nothing is sorted.
            bool bCountdown = alClocks.Count > 0 && alClocks[0].IsCountdownClock;
            ClockSort sort = m_clockSort;
            // Clock orders don't apply to countdowns and countdown orders don't apply to clocks.
            if (bCountdown != (sort >= ClockSort.CNTAZ))
            {
                sort = ClockSort.User;
            }

            foreach (ClockSettings cs in alClocks)
            {
                // Cities are resolved from CityKey first so the city-based keys have a city to
                // compare.
                if (cs.City == null) { cs.City = SpaceTimeManager.GetCity(cs.CityKey); }
            }
            // The chosen key is left in the static City.gstrCitySortKey for the sort that follows.
            City.gstrCitySortKey = astrKeys[(int)sort];
            alClocks.Sort();
            // ZA, EW (west to east is ascending longitude), NS (north first) and CNTZA, CNTLE run
            // backwards.
            if (sort == ClockSort.ZA || sort == ClockSort.EW || sort == ClockSort.NS || sort == ClockSort.CNTZA || sort == ClockSort.CNTLE)
            {
                alClocks.Reverse();
            }
        }

        #endregion

        #region Clock menus

        /// <summary>
        /// Parent items of submenus get no handler; Tag carries what the click handler needs.
        /// </summary>
        private MenuItem NewMenuItem(object header, RoutedEventHandler handler, object tag)
        {
            MenuItem mi = new MenuItem();
            mi.Header = header;
            mi.Tag = tag;
            if (handler != null) { mi.Click += handler; }
            return mi;
        }

        private TextBlock CityHeader(string strBefore, string strCity, string strAfter)
        {
            TextBlock tb = new TextBlock();
            tb.Inlines.Add(new Run(strBefore));
            // Only the city name is set in italics.
            tb.Inlines.Add(new Italic(new Run(strCity)));
            tb.Inlines.Add(new Run(strAfter));
            return tb;
        }

        private ContextMenu BuildClockMenu(AEClockControl clock)
        {
            ClockSettings cs = clock.ClockSettings;
            ContextMenu cm = new ContextMenu();

            cm.Items.Add(NewMenuItem(CityHeader("More information on ", cs.City.CityName, ""), miMoreInformation_Click, cs));
            // The weather item appears only while weather is unlocked.
            if (TimeZoneVersion.g_bWeatherUnlocked)
            {
                cm.Items.Add(NewMenuItem(CityHeader("Local weather in ", cs.City.CityName, ""), miWeather_Click, cs));
            }

            // Two submenus: one lists the clocks of each group to pair with this clock, the other
            // picks a whole group. Each group gets an entry even when it holds only this clock.
            MenuItem miTimeDiff = NewMenuItem(CityHeader("Time difference between ", cs.City.CityName, " and..."), null, null);
            MenuItem miTimeDiffGroup = NewMenuItem(CityHeader("Time difference between ", cs.City.CityName, " and this group..."), null, null);
            foreach (string strGroupName in App.g_AESpaceTimeData.ClockGroupNames)
            {
                MenuItem miGroup = NewMenuItem(strGroupName, null, null);
                foreach (ClockSettings csOther in App.g_AESpaceTimeData.ClockSettings)
                {
                    if (csOther.GroupName == strGroupName && csOther.ID != cs.ID)
                    {
                        // A clock whose City is not resolved shows its CityKey. The tag holds this
                        // clock's ID as text, which the click handler turns back into a Guid, and
                        // the other clock's settings.
                        miGroup.Items.Add(NewMenuItem(csOther.City == null ? csOther.CityKey : csOther.City.CityName,
                                                      miTimeDifference_Click, new MenuTagInfo(cs.ID.ToString(), csOther)));
                    }
                }
                miTimeDiff.Items.Add(miGroup);
                miTimeDiffGroup.Items.Add(NewMenuItem(strGroupName, miTimeDifferenceGroup_Click, new MenuTagInfo(strGroupName, cs)));
            }
            cm.Items.Add(miTimeDiff);
            cm.Items.Add(miTimeDiffGroup);

            cm.Items.Add(new Separator());
            // Float and properties items are tagged with the control; removal is tagged with the
            // settings.
            cm.Items.Add(NewMenuItem("Float on the desktop", miFloat_Click, clock));
            cm.Items.Add(NewMenuItem("Clock Properties...", miProperties_Click, clock));
            cm.Items.Add(new Separator());
            cm.Items.Add(NewMenuItem("Remove clock", miRemoveClock_Click, cs));
            return cm;
        }

        private ContextMenu BuildCountdownMenu(AEClockControl clock)
        {
            ContextMenu cm = new ContextMenu();
            cm.Items.Add(NewMenuItem("Edit countdown...", miEditCountdown_Click, clock.ClockSettings));
            cm.Items.Add(NewMenuItem("Countdown Clock Properties...", miProperties_Click, clock));
            cm.Items.Add(NewMenuItem("Float on the desktop", miFloat_Click, clock));
            cm.Items.Add(new Separator());
            cm.Items.Add(NewMenuItem("Remove countdown", miRemoveCountdown_Click, clock.ClockSettings));
            return cm;
        }

        private void miMoreInformation_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first makes the change callback run even when the same clock is picked
            // again, so the view refreshes and its tab comes forward.
            MoreInformationClock = null;
            MoreInformationClock = (ClockSettings)((MenuItem)sender).Tag;
        }

        private void miWeather_Click(object sender, RoutedEventArgs e)
        {
            WeatherClock = null;
            WeatherClock = (ClockSettings)((MenuItem)sender).Tag;
        }

        private void miTimeDifference_Click(object sender, RoutedEventArgs e)
        {
            MenuTagInfo mti = (MenuTagInfo)((MenuItem)sender).Tag;
            // Each side is cleared and then set, so the time-difference control receives a new
            // value even when the same pair is picked again. The left clock is looked up by the ID
            // stored in the tag.
            LeftClock = null;
            LeftClock = App.g_AESpaceTimeData.GetClockSettingsByID(new Guid(mti.Name));
            RightClock = null;
            RightClock = (ClockSettings)mti.ObjectReference;
        }

        private void miTimeDifferenceGroup_Click(object sender, RoutedEventArgs e)
        {
            MenuTagInfo mti = (MenuTagInfo)((MenuItem)sender).Tag;
            ShowTimeDifferenceGroup((ClockSettings)mti.ObjectReference, mti.Name);
        }

        private void miFloat_Click(object sender, RoutedEventArgs e)
        {
            AEClockControl clock = (AEClockControl)((MenuItem)sender).Tag;
            // Each click adds a new entry and window, so floating the same clock twice gives two
            // desktop clocks. The entry joins the list the tick and LayoutTrays walk.
            DesktopClockSettings dcs = new DesktopClockSettings();
            dcs.ClockSettingsID = clock.ClockSettings.ID;
            App.g_AESpaceTimeData.DesktopClockSettings.Add(dcs);
            OpenDesktopClock(dcs);
        }

        private void OpenDesktopClock(DesktopClockSettings dcs)
        {
            DesktopClock dc = new DesktopClock();
            dc.TrayControl = this;
            dc.DesktopClockSettings = dcs;
            dc.Left = dcs.WindowLeft;
            dc.Top = dcs.WindowTop;
            dc.Width = dcs.WindowWidth;
            dc.Height = dcs.WindowHeight;
            // The link is set before Show so the tick reaches the window from its first second.
            // Closing clears the link but keeps the entry in the list. ClockFloated fires on open
            // and on close, with the entry as source.
            dcs.DesktopClock = dc;
            dc.Closed += delegate
            {
                dcs.DesktopClock = null;
                RaiseEvent(new RoutedEventArgs(ClockFloatedEvent, dcs));
            };
            dc.Show();
            RaiseEvent(new RoutedEventArgs(ClockFloatedEvent, dcs));
        }

        private void miProperties_Click(object sender, RoutedEventArgs e)
        {
            ClockProperties((AEClockControl)((MenuItem)sender).Tag);
        }

        /// <summary>
        /// Opens the clock properties dialog; "apply to all" reaches the other clocks (or
        /// countdowns) of the tray.
        /// </summary>
        public void ClockProperties(AEClockControl clock)
        {
            bool bCountdown = clock.ClockSettings.IsCountdownClock;
            // The dialog receives the tray's controls of the same kind, clocks or countdowns, for
            // applying a change to all of them.
            BraveRel.ClockProperties dlg = new BraveRel.ClockProperties(clock, clock.CurrentConditions,
                                                    bCountdown ? m_alCountdowns : m_alClocks, bCountdown);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();

            // Every view of the changed settings takes up the new look.
            if (bCountdown) { LayoutCountdownClocks(false); } else { LayoutClocks(false); }
            foreach (DesktopClockSettings dcs in App.g_AESpaceTimeData.DesktopClockSettings)
            {
                if (dcs.DesktopClock != null) { dcs.DesktopClock.RefreshClock(); }
            }
            RaiseEvent(new RoutedEventArgs(ClockPropertiesChangedEvent, clock.ClockSettings));
        }

        private void miRemoveClock_Click(object sender, RoutedEventArgs e)
        {
            ClockSettings cs = (ClockSettings)((MenuItem)sender).Tag;
            // Only a clock with map label settings raises the event, and the removal itself is
            // left to the listener; for a clock without a label the item does nothing.
            if (cs.LabelSettings != null)
            {
                RaiseEvent(new RoutedEventArgs(RemoveClockEvent, cs.LabelSettings.LabelID));
            }
        }

        #endregion

        #region Countdowns

        public void AddNewCountdown()
        {
            BraveRel.CountdownSettings dlg = new BraveRel.CountdownSettings();
            dlg.Owner = Window.GetWindow(this);
            // The dialog receives this tray; no relayout follows here after it closes.
            dlg.TrayControlObject = this;
            dlg.ShowDialog();
        }

        private void miEditCountdown_Click(object sender, RoutedEventArgs e)
        {
            BraveRel.CountdownSettings dlg = new BraveRel.CountdownSettings((ClockSettings)((MenuItem)sender).Tag);
            dlg.Owner = Window.GetWindow(this);
            dlg.TrayControlObject = this;
            dlg.ShowDialog();
        }

        private void miRemoveCountdown_Click(object sender, RoutedEventArgs e)
        {
            App.g_AESpaceTimeData.RemoveCountdownClock((ClockSettings)((MenuItem)sender).Tag);
            // Removes the countdown from the global data, then rebuilds at once so its control
            // disappears.
            LayoutCountdownClocks(false);
        }

        public void miNextSpring_Click(object sender, RoutedEventArgs e) { AddPresetCountdown("Spring", SeasonsTable.GetNextSpring()); }
        public void miNextSummer_Click(object sender, RoutedEventArgs e) { AddPresetCountdown("Summer", SeasonsTable.GetNextSummer()); }
        public void miNextAutumn_Click(object sender, RoutedEventArgs e) { AddPresetCountdown("Autumn", SeasonsTable.GetNextAutumn()); }
        public void miNextWinter_Click(object sender, RoutedEventArgs e) { AddPresetCountdown("Winter", SeasonsTable.GetNextWinter()); }
        public void miNextNewMoon_Click(object sender, RoutedEventArgs e) { AddPresetCountdown("New moon", SeasonsTable.GetNextNewMoon()); }
        public void miNextFullMoon_Click(object sender, RoutedEventArgs e) { AddPresetCountdown("Full moon", SeasonsTable.GetNextFullMoon()); }

        /// <summary>
        /// A preset countdown runs on UTC, like the default season countdowns.
        /// </summary>
        private void AddPresetCountdown(string strDescription, DateTime dtEvent)
        {
            // Starts from a copy of the default countdown settings, set on the UTC city.
            ClockSettings cs = new ClockSettings(App.g_AESpaceTimeData.DefaultCountdownClockSettings, SpaceTimeManager.GetCity("UTC, EARTH"));
            cs.IsCountdownClock = true;
            cs.CountdownClockSettings.PresetEvent = true;
            cs.CountdownClockSettings.EventDescription = strDescription;
            cs.CountdownClockSettings.EventDateTime = dtEvent;
            App.g_AESpaceTimeData.CountdownSettings.Add(cs);
            // Rebuilds the countdowns and brings their tab forward so the new one is visible.
            LayoutCountdownClocks(true);
        }

        /// <summary>
        /// Plays the countdown's media when it reaches zero.
        /// </summary>
        private void OnCountdownComplete(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the clock control whose countdown finished; a countdown with no
            // sound path is silent.
            CountdownClockSettings ccs = ((AEClockControl)e.OriginalSource).ClockSettings.CountdownClockSettings;
            if (ccs != null && ccs.PlaySound && ccs.SoundPath.Length > 0)
            {
                m_mediaPlayer.Open(new Uri(ccs.SoundPath));
                m_mediaPlayer.Play();
            }
        }

        #endregion

        #region Charts and tools

        private void OnClickSunChart(object sender, RoutedEventArgs e)
        {
            // Charts open as modeless windows owned by the main window, a new one per click; the
            // time calculator is modal.
            new SunChart() { Owner = Window.GetWindow(this) }.Show();
        }

        private void OnClickMoonChart(object sender, RoutedEventArgs e)
        {
            new MoonChart() { Owner = Window.GetWindow(this) }.Show();
        }

        private void OnClickTimeCalculator(object sender, RoutedEventArgs e)
        {
            new Dialogs.TimeCalculator() { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        #endregion
    }
}
