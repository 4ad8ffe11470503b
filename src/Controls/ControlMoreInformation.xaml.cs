/*
 * Shows details for one clock and keeps derived astronomy values in step with its time. Setting
 * MoreInformationClock resets CurrentTime to UTC now and hides or shows the state fields. That
 * CurrentTime change recomputes MIAstroTime and MIRiseSet from the clock's city and passes the
 * time to m_TimeBar. Because the DataContext is the control itself, its own properties feed the
 * XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BraveRel.SpaceTime;

namespace BraveRel.Controls
{
    public partial class MoreInformationControl : UserControl
    {
        /// <summary>
        /// The default DateTime.Now is read once, when the type is initialized, not per instance.
        /// </summary>
        public static readonly DependencyProperty CurrentTimeProperty =
            DependencyProperty.Register("CurrentTime",
            typeof(DateTime), typeof(MoreInformationControl),
            new PropertyMetadata(DateTime.Now, new PropertyChangedCallback(OnDateTimeInvalidated)));

        public DateTime CurrentTime
        {
            get
            {
                return (DateTime)GetValue(CurrentTimeProperty);
            }
            set
            {
                SetValue(CurrentTimeProperty, value);
            }
        }

        private static void OnDateTimeInvalidated(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            MoreInformationControl ctrl = (MoreInformationControl)d;
            // Nothing is recomputed until a clock is set, because the clock's city is needed to
            // build the AstroTime.
            if (ctrl.MoreInformationClock != null)
            {
                ctrl.MIAstroTime = 
                    new AstroTime(ctrl.MoreInformationClock.City, ctrl.CurrentTime);
                ctrl.MIRiseSet = new RiseSet(ctrl.MIAstroTime);
                ctrl.m_TimeBar.CurrentTime = ctrl.CurrentTime;
            }
        }

        public static readonly DependencyProperty MoreInformationClockProperty =
            DependencyProperty.Register("MoreInformationClock",
            typeof(ClockSettings), typeof(MoreInformationControl),
            new PropertyMetadata(null, new PropertyChangedCallback(OnMoreInformationClockInvalidated)));

        public ClockSettings MoreInformationClock
        {
            get
            {
                return (ClockSettings)GetValue(MoreInformationClockProperty);
            }
            set
            {
                SetValue(MoreInformationClockProperty, value);
            }
        }

        private static void OnMoreInformationClockInvalidated(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            MoreInformationControl ctrl = (MoreInformationControl)d;
            // Assigning null leaves the previous data, the visibility settings and the time bar
            // clock as they were.
            if (ctrl.MoreInformationClock != null)
            {
                // The new clock is already in place when this runs OnDateTimeInvalidated, so the
                // astronomy values follow the new city. If the time equals the old value, no
                // callback runs.
                ctrl.CurrentTime = DateTime.UtcNow;
                if (ctrl.MoreInformationClock.City.StateCode.Length == 0)
                {
                    // Hidden rather than Collapsed, so the state row keeps its layout space when
                    // there is no state code.
                    ctrl.lblState.Visibility = Visibility.Hidden;
                    ctrl.txtState.Visibility = Visibility.Hidden;
                }
                else
                {
                    ctrl.lblState.Visibility = Visibility.Visible;
                    ctrl.txtState.Visibility = Visibility.Visible;
                }
                ctrl.m_TimeBar.TimeBarClock = ctrl.MoreInformationClock;
            }
        }

        /// <summary>
        /// MIAstroTime and MIRiseSet have no callbacks; only OnDateTimeInvalidated fills them.
        /// </summary>
        public static readonly DependencyProperty MIAstroTimeProperty =
            DependencyProperty.Register("MIAstroTime",
            typeof(AstroTime), typeof(MoreInformationControl),
            new UIPropertyMetadata(null));

        public AstroTime MIAstroTime
        {
            get
            {
                return (AstroTime)GetValue(MIAstroTimeProperty);
            }
            set
            {
                SetValue(MIAstroTimeProperty, value);
            }
        }

        public static readonly DependencyProperty MIRiseSetProperty =
            DependencyProperty.Register("MIRiseSet",
            typeof(RiseSet), typeof(MoreInformationControl),
            new UIPropertyMetadata(null));

        public RiseSet MIRiseSet
        {
            get
            {
                return (RiseSet)GetValue(MIRiseSetProperty);
            }
            set
            {
                SetValue(MIRiseSetProperty, value);
            }
        }

        public MoreInformationControl()
        {
            this.InitializeComponent();
            // Bindings with no explicit source then resolve against this control's own properties.
            this.DataContext = this;
        }
    }
}
