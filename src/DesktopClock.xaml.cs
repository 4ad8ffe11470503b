/*
 * A window that shows a single clock and binds to its own dependency properties through
 * DataContext. It passes user actions on to a shared TrayControl and to the global
 * App.g_AESpaceTimeData store. The owner pushes time in through the write-only DateTime property.
 * That property updates the inner clockControl and rewrites the window title as either the city's
 * local time or a countdown. Each right click rebuilds the context menu headers and submenus from
 * the global clock groups, and the menu handlers then set clock settings on the TrayControl and
 * bring the application's first window forward.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using BraveRel.Controls;
using BraveRel.Tools;
using System.Windows.Documents;

namespace BraveRel
{
    /// <summary>
    /// Interaction logic for DesktopClock.xaml
    /// </summary>
    public partial class DesktopClock : Window
    {
        /// <summary>
        /// Must be assigned by whoever creates the window before any menu handler or the properties
        /// command runs, because those handlers call into it directly.
        /// </summary>
        public BraveRel.Controls.TrayControl TrayControl
        {
            get { return m_trayControl; }
            set { m_trayControl = value; }
        }
        
        private BraveRel.Controls.TrayControl m_trayControl;
        
        /// <summary>
        /// Registered with a null default and no change callback; RefreshClock depends on the
        /// property system seeing each assignment of a different value as a change.
        /// </summary>
        public static readonly DependencyProperty DesktopClockSettingsProperty =
        DependencyProperty.Register("DesktopClockSettings", typeof(BraveRel.Controls.DesktopClockSettings),
        typeof(DesktopClock), new UIPropertyMetadata(null, null));
        public BraveRel.Controls.DesktopClockSettings DesktopClockSettings
        {
            get { return (BraveRel.Controls.DesktopClockSettings)GetValue(DesktopClockSettingsProperty); }
            set { SetValue(DesktopClockSettingsProperty, value); }
        }
        
        /// <summary>
        /// Write-only. Each set forwards the time to clockControl first, because the title below
        /// reads clockControl.AstroTime.LocalTime. The title changes only when both
        /// DesktopClockSettings and its ClockSettings are present.
        /// </summary>
        public DateTime DateTime
        {
            set
            {
                this.clockControl.DateTime = value;
                
                if (this.DesktopClockSettings != null && 
                    this.DesktopClockSettings.ClockSettings != null)
                {
                    if (! this.DesktopClockSettings.ClockSettings.IsCountdownClock)
                        this.Title = this.DesktopClockSettings.ClockSettings.City.CityName + ": " +
                            this.clockControl.AstroTime.LocalTime.ToLongTimeString();
                    else
                    {
                        // Example: an event at 18:00 with local time 16:30:15 gives a title ending
                        // "01:29:45 remaining"; once the event has passed the span is negative and
                        // TimeSpan.ToString prints a leading minus sign.
                        TimeSpan ts = this.DesktopClockSettings.ClockSettings.CountdownClockSettings.EventDateTime - this.clockControl.AstroTime.LocalTime;
                        this.Title =
                            this.DesktopClockSettings.ClockSettings.CountdownClockSettings.EventDescription +
                            ": " + ts.ToString() + " remaining";
                    }

                }
            }
        }
        

        // Desktop clock weather conditions
        public static readonly DependencyProperty DCCurrentConditionsProperty =
        DependencyProperty.Register(
        "DCCurrentConditions", typeof(Controls.WeatherDocument), typeof(DesktopClock)
        );
      
        public BraveRel.Controls.WeatherDocument DCCurrentConditions
        {
            get { return (WeatherDocument)GetValue(DCCurrentConditionsProperty); }
            set { SetValue(DCCurrentConditionsProperty, value); }
        }

        public DesktopClock()
        {
            this.InitializeComponent();
            // Binding the window to itself lets binding paths in the markup resolve against
            // DesktopClockSettings and DCCurrentConditions on this instance.
            this.DataContext = this;
        }

        /// <summary>
        /// Setting null and then the same object back produces two value changes, so everything
        /// bound to DesktopClockSettings re-evaluates; assigning the same reference once would
        /// raise no change at all.
        /// </summary>
        public void RefreshClock()
        {
            BraveRel.Controls.DesktopClockSettings dwc = this.DesktopClockSettings;
            this.DesktopClockSettings = null;
            this.DesktopClockSettings = dwc;
        }

        private void CloseClock(object sender, RoutedEventArgs args)
        {
            // Removes the clock from the global store before closing; OnClosing then still writes
            // the window bounds into the same settings object.
            App.g_AESpaceTimeData.RemoveDesktopClock(this.DesktopClockSettings);
            this.Close();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove lets the user move the window by pressing the left button anywhere that
            // does not handle the click itself.
            this.DragMove();
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Menu items are located by their string Tag, and the headers are rebuilt on every
            // right click so they always show the current city name.
            MenuItem mi = this.GetMenuItemByTag(this.clockControl.ContextMenu.Items, "miWeather");
            // With weather locked the item is hidden; otherwise it is made visible again and given
            // a header with the city name in italics.
            if (mi != null && 
                !TimeZoneVersion.g_bWeatherUnlocked)

                mi.Visibility = Visibility.Collapsed;

            else if (mi != null)
            {
                TextBlock tb;
                mi.Visibility = Visibility.Visible;
                tb = new TextBlock();
                tb.Inlines.Add(new Run("Local weather in "));
                tb.Inlines.Add(new Italic(new Run(this.clockControl.ClockSettings.City.CityName)));
                mi.Header = tb;
            }

            mi = this.GetMenuItemByTag(this.clockControl.ContextMenu.Items, "miMoreInfo");
            if (mi != null)
            {
                TextBlock tb;
                tb = new TextBlock();
                tb.Inlines.Add(new Run("More information on "));
                tb.Inlines.Add(new Italic(new Run(this.clockControl.ClockSettings.City.CityName)));
                mi.Header = tb;
            }
            
            mi = this.GetMenuItemByTag(this.clockControl.ContextMenu.Items, "miTimeDiff");
            if (mi != null)
            {
                TextBlock tb;
                tb = new TextBlock();
                tb.Inlines.Add(new Run("Time difference between "));
                tb.Inlines.Add(new Italic(new Run(this.clockControl.ClockSettings.City.CityName)));
                tb.Inlines.Add(new Run(" and..."));
                mi.Header = tb;

                // Get the group names

                mi.Items.Clear();
                MenuItem mi2 = new MenuItem();
                mi2.Header = "Select clock from group";
                mi.Items.Add(mi2);

                // Builds three levels: one "Select clock from group" entry, one item per group,
                // and under each group every clock in that group whose city name differs from this
                // clock's. Because matching is by city name, any other clock with the same city
                // name is also left out.
                foreach (string strGroupName in App.g_AESpaceTimeData.ClockGroupNames)
                {
                    MenuItem mi3 = new MenuItem();
                    mi3.Header = strGroupName;
                    mi2.Items.Add(mi3);

                    for (int i = 0; i < App.g_AESpaceTimeData.ClockSettings.Count; i++)
                        {
                            ClockSettings cs = App.g_AESpaceTimeData.ClockSettings[i];
                            if (cs.GroupName == strGroupName &&
                                cs.City.CityName != this.clockControl.ClockSettings.City.CityName)
                            {
                                MenuItem mi4 = new MenuItem();
                                mi4.Header = cs.City.CityName;
                                // The tag carries the chosen ClockSettings through to
                                // miCity_Click.
                                mi4.Tag = new MenuTagInfo("TimeDifferenceClock", cs);
                                mi4.Click += new RoutedEventHandler(miCity_Click);
                                // An entry is checked when its ID equals the saved
                                // MoreInformationClockSettingsID setting.
                                if (cs.ID == Properties.Settings.Default.MoreInformationClockSettingsID)
                                    mi4.IsChecked = true;
                                mi3.Items.Add(mi4);

                            }
                        }
                }
            }

            
            mi = this.GetMenuItemByTag(this.clockControl.ContextMenu.Items, "miTimeDiffGroup");
            if (mi != null)
            {
                TextBlock tb;
                tb = new TextBlock();
                tb.Inlines.Add(new Run("Time difference between "));
                tb.Inlines.Add(new Italic(new Run(this.clockControl.ClockSettings.City.CityName)));
                tb.Inlines.Add(new Run(" and this group..."));
                mi.Header = tb;

                // Get the group names

                mi.Items.Clear();
                MenuItem mi2 = new MenuItem();
                mi2.Header = "Select clock group";
                mi.Items.Add(mi2);

                foreach (string strGroupName in App.g_AESpaceTimeData.ClockGroupNames)
                {
                    MenuItem mi3 = new MenuItem();
                    mi3.Header = strGroupName;
                    mi3.Tag = new MenuTagInfo("TimeDifferenceGroup", strGroupName);
                    mi3.Click += new RoutedEventHandler(miClockGroup_Click);
                    mi2.Items.Add(mi3);
                }
            }
            
            // The base handler runs only after the menu contents have been rebuilt.
            base.OnMouseRightButtonDown(e);
        }

        private void miClockGroup_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;

            MenuTagInfo mtInfo = (MenuTagInfo)mi.Tag;

            // Passes this clock's settings and the group name taken from the tag, so TrayControl
            // can compare the clock against the whole group.
            this.m_trayControl.ShowTimeDifferenceGroup(this.clockControl.ClockSettings, (string)mtInfo.ObjectReference);
        }

        /// <summary>
        /// Copies the window position and size into the settings object so they can be restored
        /// later; after CloseClock this runs on settings already removed from the store.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            DesktopClockSettings.WindowLeft = Left;
            DesktopClockSettings.WindowTop = Top;
            DesktopClockSettings.WindowWidth = this.Width;
            DesktopClockSettings.WindowHeight = this.Height;

            base.OnClosing(e);
        }

        /// <summary>
        /// Searches only direct children, skipping any entry whose type is not exactly MenuItem,
        /// and returns null when nothing matches. Because matching uses Contains, a search for
        /// "miTimeDiff" also matches a tag "miTimeDiffGroup", so whichever comes first in the
        /// collection wins.
        /// </summary>
        public MenuItem GetMenuItemByTag(ItemCollection items, string strTag)
        {
            foreach (object o in items)
            {
                if (o.GetType() == typeof(MenuItem))
                {
                    MenuItem mi = o as MenuItem;
                    if (mi.Tag != null &&
                        ((string)mi.Tag).Contains(strTag))
                        return mi;
                }
            }
            return null;
        }

        private void ActivateAE()
        {
            // Takes the first window in Application.Current.Windows. A minimized one is shown and
            // restored to Normal before Activate brings it to the front.
            Window w = Application.Current.Windows[0];
            if (w.WindowState == WindowState.Minimized)
            {
                w.Show();
                w.WindowState = WindowState.Normal;
            }

            w.Activate();
        }

        private void miCity_Click(object sender, RoutedEventArgs e)
        {
            // We need to do this on order
            // to make sure the AEClockControl is
            // updated property
            this.m_trayControl.LeftClock = null;
            // The left side of the comparison is always this window's clock.
            this.m_trayControl.LeftClock = this.clockControl.ClockSettings;

            MenuItem mi = sender as MenuItem;

            MenuTagInfo mtInfo = (MenuTagInfo)mi.Tag;

            // Reset the timezone difference before we
            // start the change
            this.m_trayControl.RightClock = null;
            // The right side becomes the clock picked from the submenu; resetting it to null first
            // means picking the same clock twice still counts as a change.
            this.m_trayControl.RightClock = (ClockSettings)mtInfo.ObjectReference;

            ActivateAE();
        }

        private void OnClickMoreInformation(object sender, System.Windows.RoutedEventArgs e)
        {
            // We need to do this on order
            // to make sure the AEClockControl is
            // updated property
            this.m_trayControl.MoreInformationClock = null;
            // Null first, so choosing the same clock again still raises a change on TrayControl.
            this.m_trayControl.MoreInformationClock = this.clockControl.ClockSettings;

            ActivateAE();
        }

        private void OnClickViewWeather(object sender, System.Windows.RoutedEventArgs e)
        {
            // We need to do this on order
            // to make sure the AEClockControl is
            // updated property
            this.m_trayControl.WeatherClock = null;
            this.m_trayControl.WeatherClock = this.clockControl.ClockSettings;

            ActivateAE();
        }

        private void miProperties_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Hands the inner clock control itself, not just its settings, to TrayControl.
            m_trayControl.ClockProperties(this.clockControl);
        }

    }

    /// <summary>
    /// Sets the grip to one sixth of the bound window size: a size of 300 gives 50. ConvertBack
    /// returns null, so the binding is meant to flow one way only.
    /// </summary>
    [ValueConversion(typeof(Double), typeof(Double))]
    public class ResizeGripSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Double windowSize = (Double)value;
            return windowSize / 6.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Gives a uniform margin of 42 units per 1000 of window size on every side: a size of 250
    /// gives 10.5.
    /// </summary>
    [ValueConversion(typeof(Double), typeof(Thickness))]
    public class CloseButtonMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
        
            Double windowSize = (Double)value;
            return new Thickness(windowSize / 1000.0 * 42.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
