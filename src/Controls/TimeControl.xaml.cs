/*
 * Edits a time of day through four fields (hour, minute, second and AM/PM), each held in a
 * dependency property that the XAML binds to through the DataContext. Assigning Value splits a
 * DateTime into those fields while m_bSettingValue suppresses change events. Reading Value
 * rebuilds a DateTime from the fields on today's date. A field change made any other way raises
 * the bubbling ValueChanged event with the previous and rebuilt times. Fields step with Add,
 * Subtract, PageUp and PageDown on the focused grid, or with the up and down buttons on the grid
 * last clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BraveRel.Controls
{
    public partial class TimeControl : UserControl
    {
        public bool Time24Hour
        {
            get { return (bool)GetValue(Time24HourProperty); }
            set { SetValue(Time24HourProperty, value); }
        }

        /// <summary>
        /// Background for unselected field grids; time_GotFocus resets all four to this before
        /// highlighting one.
        /// </summary>
        private SolidColorBrush m_brBG = new SolidColorBrush(Colors.Transparent);
        /// <summary>
        /// Half-transparent highlight for the field grid that currently has focus.
        /// </summary>
        private SolidColorBrush m_brBGSelected = new SolidColorBrush(Color.FromArgb(128, 128, 128, 200));
        /// <summary>
        /// Name of the grid last clicked, which tells the up and down buttons which field to step.
        /// While it is empty, the buttons do nothing.
        /// </summary>
        private string m_strSelectedGrid = "";

        public TimeControl()
        {
            InitializeComponent();
            // Binding to the control itself lets the XAML read Hours, Minutes, Seconds, AMPM and
            // Time24Hour directly.
            this.DataContext = this;
        }

        /// <summary>
        /// True while the Value setter writes the fields, so OnTimeChanged raises no event for each
        /// intermediate field write.
        /// </summary>
        private bool m_bSettingValue = false;
        /// <summary>
        /// The last time recorded. The Value getter overwrites it, and OnTimeChanged reads it as
        /// the old value.
        /// </summary>
        private DateTime m_dtValue = DateTime.Now;

        public DateTime Value
        {
            get
            {
                // Since only the Hours, AMPM, Minutes, and Seconds properties are updated when setting this (because of the update order specified below)
                //  we can't just get the m_dtValue and return it
                //  we need to "recalculate" it based on the current hours, AMPM, minutes, and seconds 
                int nHour = Hours;
                // In 12-hour mode, PM adds 12 except at 12 (3 PM becomes 15, 12 PM stays 12), and
                // 12 AM becomes 0. In 24-hour mode Hours is used as is.
                if( !Time24Hour && AMPM == "PM" && nHour < 12 )
                {
                    nHour += 12;
                    if( nHour == 24 )
                    {
                        nHour = 0;
                    }
                }
                else if( !Time24Hour && AMPM == "AM" && nHour == 12 )
                {
                    nHour = 0;
                }
                // The date part always comes from the current day. Hours outside 0–23 or minutes
                // and seconds outside 0–59 make the DateTime constructor throw.
                m_dtValue = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, nHour, Minutes, Seconds);

                return m_dtValue;
            }
            set
            {
                // Suppresses ValueChanged for every field write below, so assigning Value raises
                // no event. The flag is cleared only after the last field is written.
                m_bSettingValue = true;
                m_dtValue = value;
                int nHour = m_dtValue.Hour;
                // Converts to 12-hour form, for example 00:30 becomes 12 AM, 12:00 stays 12 PM,
                // and 13:05 becomes 1 PM.
                if( !Time24Hour )
                {
                    // Set the AMPM property first
                    if( nHour >= 12 )
                    {
                        AMPM = "PM";
                    }
                    else
                    {
                        AMPM = "AM";
                    }

                    if( nHour > 12 )
                    {
                        nHour -= 12;
                    }
                    if( nHour == 0 )
                    {
                        nHour = 12;
                    }
                }
                // Now set the Hours property
                Hours = nHour;
                Minutes = m_dtValue.Minute;
                Seconds = m_dtValue.Second;

                m_bSettingValue = false;
            }
        }

        public string AMPM
        {
            get { return (string)GetValue(AMPMProperty); }
            set { SetValue(AMPMProperty, value); }
        }
        public int Hours
        {
            get { return (int)GetValue(HoursProperty); }
            set { SetValue(HoursProperty, value); }
        }
        public int Minutes
        {
            get { return (int)GetValue(MinutesProperty); }
            set { SetValue(MinutesProperty, value); }
        }
        public int Seconds
        {
            get { return (int)GetValue(SecondsProperty); }
            set { SetValue(SecondsProperty, value); }
        }

        /// <summary>
        /// Plain metadata with no callback, so switching formats neither converts Hours nor raises
        /// ValueChanged.
        /// </summary>
        public static readonly DependencyProperty Time24HourProperty =
            DependencyProperty.Register("Time24Hour", typeof(bool), typeof(TimeControl),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Every time field shares OnTimeChanged, so each individual change, from keys, buttons or
        /// bindings, raises its own ValueChanged.
        /// </summary>
        public static readonly DependencyProperty AMPMProperty =
            DependencyProperty.Register("AMPM", typeof(string), typeof(TimeControl),
            new UIPropertyMetadata("AM", OnTimeChanged));

        public static readonly DependencyProperty HoursProperty =
            DependencyProperty.Register("Hours", typeof(int), typeof(TimeControl),
            new UIPropertyMetadata(0, OnTimeChanged));

        public static readonly DependencyProperty MinutesProperty =
            DependencyProperty.Register("Minutes", typeof(int), typeof(TimeControl),
            new UIPropertyMetadata(0, OnTimeChanged));

        public static readonly DependencyProperty SecondsProperty =
            DependencyProperty.Register("Seconds", typeof(int), typeof(TimeControl),
            new UIPropertyMetadata(0, OnTimeChanged));

        private static void OnTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TimeControl tp = obj as TimeControl;

            // Skipped while Value is being assigned, so the only events come from single-field
            // edits.
            if( !tp.m_bSettingValue )
            {
                // The old value is the last time the control recorded; the new value is rebuilt
                // from the current fields, which also records it for the next change.
                DateTime dtOld = tp.m_dtValue;
                // Reading Value rebuilds the time and stores it in m_dtValue, which becomes the
                // old value for the next change.
                DateTime dtNew = tp.Value;
                RoutedPropertyChangedEventArgs<DateTime> args = new RoutedPropertyChangedEventArgs<DateTime>(dtOld, dtNew);
                args.RoutedEvent = TimeControl.ValueChangedEvent;
                tp.RaiseEvent(args);
            }
        }

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<System.DateTime>), typeof(TimeControl));

        public event RoutedPropertyChangedEventHandler<System.DateTime> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Wired to each field grid; the grid's name decides which field the key changes. Add and
        /// PageDown increase the field, while Subtract and PageUp decrease it.
        /// </summary>
        private void Down(object sender, KeyEventArgs args)
        {
            // Only respond to the keydown if the user is currently using the hours, minutes, seconds, or AMPM fields
            // (makes a much nicer user experience IMO when doing A LOT of these control usages in one dialog)
            string sGridName = ((Grid)sender).Name;
            switch( sGridName )
            {
                case "sec":
                    if( args.Key == Key.Add ||
                        args.Key == Key.Next )
                    {
                        int nVal = Seconds;
                        nVal++;
                        // Seconds and minutes wrap, so 59 goes to 0 and 0 goes to 59. Wrapping
                        // never carries into the next larger field.
                        if( nVal >= 60 )
                        {
                            nVal = 0;
                        }
                        Seconds = nVal;
                    }
                    if( args.Key == Key.Subtract ||
                        args.Key == Key.Prior )
                    {
                        int nVal = Seconds;
                        nVal--;
                        if( nVal < 0 )
                        {
                            nVal = 59;
                        }
                        Seconds = nVal;
                    }
                    break;
                case "min":
                    if( args.Key == Key.Add ||
                        args.Key == Key.Next )
                    {
                        int nVal = Minutes;
                        nVal++;
                        if( nVal >= 60 )
                        {
                            nVal = 0;
                        }
                        Minutes = nVal;
                    }
                    if( args.Key == Key.Subtract ||
                        args.Key == Key.Prior )
                    {
                        int nVal = Minutes;
                        nVal--;
                        if( nVal < 0 )
                        {
                            nVal = 59;
                        }
                        Minutes = nVal;
                    }
                    break;
                case "hour":
                    if( args.Key == Key.Add ||
                        args.Key == Key.Next )
                    {
                        int nVal = Hours;
                        nVal++;
                        // Hours cycle through 1–12 in 12-hour mode and 0–23 in 24-hour mode.
                        // Wrapping from 12 to 1 does not toggle AM/PM.
                        if( !Time24Hour && nVal > 12 )
                        {
                            nVal = 1;
                        }
                        else if( Time24Hour && nVal > 23 )
                        {
                            nVal = 0;
                        }
                        Hours = nVal;
                    }
                    if( args.Key == Key.Subtract ||
                        args.Key == Key.Prior )
                    {
                        int nVal = Hours;
                        nVal--;
                        if( !Time24Hour && nVal < 1 )
                        {
                            nVal = 12;
                        }
                        else if( Time24Hour && nVal < 0 )
                        {
                            nVal = 23;
                        }
                        Hours = nVal;
                    }
                    break;
                case "ampm":
                    // Any of the four keys toggles AM/PM, but only in 12-hour mode.
                    if( (args.Key == Key.Add ||
                        args.Key == Key.Next ||
                        args.Key == Key.Subtract ||
                        args.Key == Key.Prior) &&
                        !Time24Hour )
                    {
                        if( AMPM == "AM" )
                        {
                            AMPM = "PM";
                        }
                        else
                        {
                            AMPM = "AM";
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Only a mouse click records the selection for the buttons. Moving focus by keyboard
        /// highlights a grid but does not change m_strSelectedGrid.
        /// </summary>
        private void time_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Grid)sender).Focus();
            m_strSelectedGrid = ((Grid)sender).Name;
        }

        /// <summary>
        /// Clears every field's highlight, then highlights the grid that gained focus, so only one
        /// field appears selected.
        /// </summary>
        private void time_GotFocus(object sender, RoutedEventArgs e)
        {
            ampm.Background = m_brBG;
            hour.Background = m_brBG;
            min.Background = m_brBG;
            sec.Background = m_brBG;
            ((Grid)sender).Background = m_brBGSelected;
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same wrap rules as the key handler, applied to the field last clicked.
            switch( m_strSelectedGrid )
            {
                case "sec":
                {
                    int nVal = Seconds;
                    nVal++;
                    if( nVal >= 60 )
                    {
                        nVal = 0;
                    }
                    Seconds = nVal;
                }
                break;
                case "min":
                {
                    int nVal = Minutes;
                    nVal++;
                    if( nVal >= 60 )
                    {
                        nVal = 0;
                    }
                    Minutes = nVal;
                }
                break;
                case "hour":
                {
                    int nVal = Hours;
                    nVal++;
                    if( !Time24Hour && nVal > 12 )
                    {
                        nVal = 1;
                    }
                    else if( Time24Hour && nVal > 23 )
                    {
                        nVal = 0;
                    }
                    Hours = nVal;
                }
                break;
                case "ampm":
                {
                    // Sets PM outright rather than toggling. If AMPM is already PM, the value does
                    // not change and no event is raised.
                    AMPM = "PM";
                }
                break;
            }
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            switch( m_strSelectedGrid )
            {
                case "sec":
                {
                    int nVal = Seconds;
                    nVal--;
                    if( nVal < 0 )
                    {
                        nVal = 59;
                    }
                    Seconds = nVal;
                }
                break;
                case "min":
                {
                    int nVal = Minutes;
                    nVal--;
                    if( nVal < 0 )
                    {
                        nVal = 59;
                    }
                    Minutes = nVal;
                }
                break;
                case "hour":
                {
                    int nVal = Hours;
                    nVal--;
                    if( !Time24Hour && nVal < 1 )
                    {
                        nVal = 12;
                    }
                    else if( Time24Hour && nVal < 0 )
                    {
                        nVal = 23;
                    }
                    Hours = nVal;
                }
                break;
                case "ampm":
                {
                    // Sets AM outright. Pressing it again while AM is already set changes nothing
                    // and raises no event.
                    AMPM = "AM";
                }
                break;
            }
        }
    }
}
