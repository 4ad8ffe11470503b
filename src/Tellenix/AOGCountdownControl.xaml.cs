/*
 * A WPF countdown control that binds its XAML to its own dependency properties and recolours its
 * text as the event time nears. Each new DateTime value is pushed into the clock settings'
 * AstroTime, and the gap between the event and that local time picks one of three red brushes. The
 * converters below turn the ClockSettings object into display strings and a label visibility.
 * CompareTo lets a collection of these controls be sorted by event time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using BraveRel.Controls;
using System.Windows.Media.Effects;

namespace BraveRel.Tellenix
{
    /// <summary>
    /// Interaction logic for AOGCountdownControl.xaml
    /// </summary>
    public partial class AOGCountdownControl : System.Windows.Controls.UserControl,
                                                                                  System.IComparable
    {
        public AOGCountdownControl()
        {
            InitializeComponent();

            // Setting the data context to the control itself lets the XAML bindings name
            // ClockSettings and DateTime directly, without giving a source.
            this.DataContext = this;
        }
                
        /// <summary>
        /// Orders controls by EventDateTime, so sorting a list of them puts the earliest event
        /// first.
        /// </summary>
        public int CompareTo(object obj)
        {
            AOGCountdownControl other = obj as AOGCountdownControl;
            return this.ClockSettings.CountdownClockSettings.EventDateTime.CompareTo(
                         other.ClockSettings.CountdownClockSettings.EventDateTime);
        }

        public ClockSettings ClockSettings
        {
            get { return (ClockSettings)GetValue(ClockSettingsProperty); }
            set { SetValue(ClockSettingsProperty, value); }
        }

        public static readonly DependencyProperty ClockSettingsProperty =
          DependencyProperty.Register("ClockSettings", typeof(ClockSettings),
          typeof(AOGCountdownControl), new UIPropertyMetadata(null));

        public DateTime DateTime
        {
            get { return (DateTime)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        /// <summary>
        /// The UtcNow default is read once, when the static field is initialised, and is shared by
        /// every instance. The change callback runs only when the effective value actually changes.
        /// </summary>
        public static readonly DependencyProperty DateTimeProperty =
                DependencyProperty.Register("DateTime", typeof(DateTime),
                typeof(AOGCountdownControl),
                new UIPropertyMetadata(DateTime.UtcNow, OnDateTimeChanged));

        private static void OnDateTimeChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            AOGCountdownControl clock = obj as AOGCountdownControl;
            clock.ClockSettings.CountdownClockSettings.AstroTime.DT = (DateTime) args.NewValue;

            // Remaining time is measured against AstroTime.LocalTime after DT has been set, so the
            // assignment above must come first.
            TimeSpan ts = clock.ClockSettings.CountdownClockSettings.EventDateTime -
                                clock.ClockSettings.CountdownClockSettings.AstroTime.LocalTime;

            // Example: with 20 minutes left the 30-minute brush is used, with 10 minutes the
            // 15-minute brush, and at zero or less the overdue brush. Above 30 minutes the
            // foreground is left as it was.
            if (ts.TotalMinutes <= 30.0 && ts.TotalMinutes > 15.0)
            {
                clock.pnlMain.SetValue(TextBlock.ForegroundProperty, clock.m_br30MinTill);
            }

            else if (ts.TotalMinutes <= 15.0 && ts.TotalMinutes > 0.0)
            {
                clock.pnlMain.SetValue(TextBlock.ForegroundProperty, clock.m_br15MinTill);
            }

            else if (ts.TotalSeconds <= 0.0)
            {
                clock.pnlMain.SetValue(TextBlock.ForegroundProperty, clock.m_brOverdue);
            }
        }

            /// <summary>
            /// The brushes brighten from dark red to full red as the event approaches.
            /// </summary>
            SolidColorBrush m_brOverdue   = new SolidColorBrush(Color.FromRgb(255, 0, 0));
        SolidColorBrush m_br30MinTill = new SolidColorBrush(Color.FromRgb(128, 0, 0));
        SolidColorBrush m_br15MinTill = new SolidColorBrush(Color.FromRgb(192, 0, 0));

    }
         
    [ValueConversion(typeof(ClockSettings), typeof(string))]
    public class TimeRemainingConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ClockSettings clocksettings = (ClockSettings)value;
            // Shows the event time in the "R" pattern, which always ends in "GMT" whatever the
            // DateTime's kind.
            return clocksettings.CountdownClockSettings.EventDateTime.ToString("R");
        }
        //
        //this method is required by the interface, 
        //but we don't have to provide any implementation of it
        //
        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            // Returning null means these bindings work in one direction only.
            return null;
        }//method
    }//class

    [ValueConversion(typeof(ClockSettings), typeof(string))]
    public class UTCTimeStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ClockSettings clocksettings = (ClockSettings)value;
            // The offset is taken for the current moment, not for the event's date, and is then
            // added to the event time. For example, an offset of minus five hours turns 18:00 into
            // 13:00, and the " GMT" suffix of the "R" pattern is then removed.
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            return (clocksettings.CountdownClockSettings.EventDateTime + offset).ToString("R").Replace(@" GMT", "");
        }
        //
        //this method is required by the interface, 
        //but we don't have to provide any implementation of it
        //
        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            return null;
        }//method
    }//class

    [ValueConversion(typeof(ClockSettings), typeof(Visibility))]
    public class SecondLabelVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ClockSettings clocksettings = (ClockSettings)value;
            // An empty subtext collapses the second label, so it takes no layout space.
            if (clocksettings.LabelSettings.SubTextLabel.Length > 0)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }
        //
        //this method is required by the interface, 
        //but we don't have to provide any implementation of it
        //
        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            return null;
        }//method
    }//class


}
