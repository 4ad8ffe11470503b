/*
 * Compares two clocks, each tied to a city, showing them on a pair of time bars and a sentence
 * giving their time difference and distance. Assigning LeftClock or RightClock resets CurrentTime
 * to the current UTC time, points the top bar at the left clock alone and the bottom bar at the
 * left clock with the right one beneath it, then rebuilds the sentence. A change of CurrentTime in
 * turn recomputes the AstroTime value for each assigned clock and passes the time to the matching
 * bar. The sentence needs both clocks; until then it is left untouched.
 */
using System;
using System.Windows;
using BraveRel.Tellenix;
using BraveRel.SpaceTime;

namespace BraveRel.Controls
{
    /// <summary>
    /// Interaction logic for TimeDifferenceControl.xaml
    /// </summary>
    public partial class TimeDifferenceControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The DateTime.Now default is evaluated once, when the property is registered, not per
        /// control instance.
        /// </summary>
        public static readonly DependencyProperty CurrentTimeProperty =
            DependencyProperty.Register(
                "CurrentTime",
                typeof(DateTime),typeof(TimeDifferenceControl),
                new PropertyMetadata( DateTime.Now, OnDateTimeInvalidated ) );
        public DateTime CurrentTime { get { return (DateTime)GetValue( CurrentTimeProperty ); } set { SetValue( CurrentTimeProperty, value ); } }
        static void OnDateTimeInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var td = (TimeDifferenceControl)d;
            // Each side is refreshed only if its clock is set, so with one clock assigned only
            // that side's AstroTime and bar get the new time.
            if (td.LeftClock != null)
            {
                td.AstroTimeLeft = new AstroTime(td.LeftClock.City, td.CurrentTime);
                td.m_TimeBarTop.CurrentTime = td.CurrentTime;
            }
            if (td.RightClock != null)
            {
                td.AstroTimeRight = new AstroTime(td.RightClock.City, td.CurrentTime);
                td.m_TimeBarBottom.CurrentTime = td.CurrentTime;
            }
        }


        public static readonly DependencyProperty LeftClockProperty =
            DependencyProperty.Register(
                "LeftClock",
                typeof(ClockSettings),typeof(TimeDifferenceControl),
                new PropertyMetadata( null, OnLeftClockInvalidated ) );
        public ClockSettings LeftClock { get { return (ClockSettings)GetValue( LeftClockProperty ); } set { SetValue( LeftClockProperty, value ); } }
        static void OnLeftClockInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var td = (TimeDifferenceControl)d;
            if( td.LeftClock != null)
            {
                // Setting CurrentTime here runs OnDateTimeInvalidated first when the value
                // differs, so AstroTime values and bar times update before the bars receive their
                // clocks.
                td.CurrentTime = System.DateTime.UtcNow;
                td.m_TimeBarTop.TimeBarClock = td.LeftClock;
                // The top bar shows a single clock, so its lower clock is cleared; the bottom bar
                // pairs left over right, and RightClock may still be null here.
                td.m_TimeBarTop.TimeBarBottomClock = null;

                td.m_TimeBarBottom.TimeBarClock = td.LeftClock;
                td.m_TimeBarBottom.TimeBarBottomClock = td.RightClock;
                td.ComputeAndSetInfoString();
            }
        }

        public static readonly DependencyProperty RightClockProperty =
            DependencyProperty.Register(
                "RightClock",
                typeof(ClockSettings),typeof(TimeDifferenceControl),
                new PropertyMetadata( null, OnRightClockInvalidated ) );
        public ClockSettings RightClock { get { return (ClockSettings)GetValue( RightClockProperty ); } set { SetValue( RightClockProperty, value ); } }
        static void OnRightClockInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var td = (TimeDifferenceControl)d;
            if( td.RightClock != null)
            {
                // Same wiring as OnLeftClockInvalidated, so the order in which the two clocks are
                // assigned does not change the final state.
                td.CurrentTime = System.DateTime.UtcNow;
                td.m_TimeBarTop.TimeBarClock = td.LeftClock;
                td.m_TimeBarTop.TimeBarBottomClock = null;


                td.m_TimeBarBottom.TimeBarClock = td.LeftClock;
                td.m_TimeBarBottom.TimeBarBottomClock = td.RightClock;
                td.ComputeAndSetInfoString();
            }
        }

        public static readonly DependencyProperty AstroTimeLeftProperty = 
            DependencyProperty.Register(
                "AstroTimeLeft", 
                typeof(AstroTime),
                typeof(TimeDifferenceControl),
                new UIPropertyMetadata( null ));
        public AstroTime AstroTimeLeft { get { return (AstroTime)GetValue( AstroTimeLeftProperty ); } set { SetValue( AstroTimeLeftProperty, value ); } }

        public static readonly DependencyProperty AstroTimeRightProperty =
            DependencyProperty.Register(
                "AstroTimeRight",
                typeof(AstroTime),
                typeof(TimeDifferenceControl),
                new UIPropertyMetadata( null ));
        public AstroTime AstroTimeRight{ get { return (AstroTime)GetValue( AstroTimeRightProperty ); } set { SetValue( AstroTimeRightProperty, value ); } }

        public TimeDifferenceControl()
        {
            InitializeComponent();
        }
        protected void ComputeAndSetInfoString()
        {
            if (this.LeftClock == null || this.RightClock == null)
            {
                return;
            }
            // Positive when the left city's GMT offset is larger; for example +5:30 against +0:00
            // gives 5:30, read as ahead.
            TimeSpan ts = this.LeftClock.City.CurrentGMTOffset - this.RightClock.City.CurrentGMTOffset;
            String aheadOrBehind = "ahead of ";
            if (ts.TotalMinutes < 0)
            {
                aheadOrBehind = "behind ";
            }

            String timeDifferenceString = "";
            // Leftover minutes print hours and minutes, e.g. 5:30 gives "5 hrs 30 mins "; exactly
            // one hour either way gives "1 hr ", other whole hours "N hrs ".
            if (ts.TotalMinutes % 60 != 0)
            {
                timeDifferenceString = String.Concat(ts.Hours.ToString(), " hrs ","", ts.Minutes, " mins ");
            }
            else if (System.Math.Abs(ts.TotalMinutes) == 60)
            {
                timeDifferenceString = ts.Hours.ToString() + " hr ";
            }
            else
            {
                timeDifferenceString = ts.Hours.ToString() + " hrs ";
            }

            // TimeSpan parts carry the sign, so -5:30 first prints "-5 hrs -30 mins "; removing
            // the minus signs leaves the magnitude, and aheadOrBehind carries the direction.
            timeDifferenceString = timeDifferenceString.Replace("-", "");



            // The result is treated as kilometers, since miles divide it by 1.609344; for example
            // 100 becomes "62.14 miles" after f2 rounding.
            double distance = PlanetaryUtil.CalculateDistance( 
                this.LeftClock.City.Latitude, this.LeftClock.City.Longitude, 
                this.RightClock.City.Latitude, this.RightClock.City.Longitude);
            String distanceFromUnit = "";
            // Any DistanceUnits value starting with an uppercase M selects miles; every other
            // value falls back to kilometers.
            if (Properties.Settings.Default.DistanceUnits.StartsWith("M"))
            {
                distanceFromUnit = (distance / 1.609344).ToString("f2");
                distanceFromUnit += " miles";
            }
            else
            {
                distanceFromUnit = distance.ToString("f2") + " kilometers";
            }
            String finalString = "";
            // A zero difference gets its own wording, because the whole-hours branch would
            // otherwise produce "0 hrs ahead of".
            if (ts.TotalMinutes == 0)
                finalString = "There is no time difference between " + this.LeftClock.City.CityName + " and " + this.RightClock.City.CityName + " and the cities are " + distanceFromUnit + " apart.";
            else
                finalString = this.LeftClock.City.CityName + " is " + timeDifferenceString + aheadOrBehind + this.RightClock.City.CityName + " and the cities are " + distanceFromUnit + " apart.";

            lblDistance.Text = finalString;
        }
    }
}
