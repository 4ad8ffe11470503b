/*
 * Displays a time as three pairs of seven-segment digits (hours, minutes, seconds), driven either
 * by a DateTime or by a countdown TimeSpan. Setting either property runs a static change callback
 * that blanks all six digit children and then writes each pair's tens and ones value from the
 * decimal string of that field. The two sources share the same six digits, so whichever was set
 * last is what shows. The seconds pair can be hidden, which also resizes the control.
 * Show24HourTime is only read inside the DateTime callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BraveRel.Controls {
	/// <summary>
	/// Interaction logic for SevenSegmentClockDisplay.xaml
	/// </summary>
	public partial class SevenSegmentClockDisplay : UserControl {
		#region Dependency Properties

		/// <summary>
		/// Has no change callback, so a new colour reaches the digits only through bindings; the
		/// constructor's DataContext = this lets bindings resolve against this control's own
		/// properties.
		/// </summary>
		public static readonly DependencyProperty DigitOnColorProperty =
			DependencyProperty.Register("DigitOnColor", typeof(Color), typeof(SevenSegmentClockDisplay),
			new UIPropertyMetadata(Color.FromRgb(116, 248, 255)));

		public Color DigitOnColor {
			get { return (Color)GetValue(DigitOnColorProperty); }
			set { SetValue(DigitOnColorProperty, value); }
		}


		public static readonly DependencyProperty DigitOffColorProperty =
			DependencyProperty.Register("DigitOffColor", typeof(Color), typeof(SevenSegmentClockDisplay),
			new UIPropertyMetadata(Color.FromArgb(64, 192, 192, 192)));

		public Color DigitOffColor {
			get { return (Color)GetValue(DigitOffColorProperty); }
			set { SetValue(DigitOffColorProperty, value); }
		}

		/// <summary>
		/// No callback is attached, so changing this does not redraw; the new mode takes effect on
		/// the next DateTime change.
		/// </summary>
		public static readonly DependencyProperty Show24HourTimeProperty =
			DependencyProperty.Register("Show24HourTime", typeof(bool), typeof(SevenSegmentClockDisplay),
			new UIPropertyMetadata(false));

		public bool Show24HourTime {
			get { return (bool)GetValue(Show24HourTimeProperty); }
			set { SetValue(Show24HourTimeProperty, value); }
		}

		public static readonly DependencyProperty SecondsVisibilityProperty =
			DependencyProperty.Register("SecondsVisibility", typeof(Visibility), typeof(SevenSegmentClockDisplay),
			new UIPropertyMetadata(Visibility.Visible,
			new PropertyChangedCallback(OnSecondsVisibilityChanged)));

		public Visibility SecondsVisibility {
			get { return (Visibility)GetValue(SecondsVisibilityProperty); }
			set { SetValue(SecondsVisibilityProperty, value); }
		}

		/// <summary>
		/// Switches the control's Width between two fixed values: 500 when the seconds are
		/// Collapsed, 770 for Visible or Hidden.
		/// </summary>
		private static void OnSecondsVisibilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			SevenSegmentClockDisplay ctrl = obj as SevenSegmentClockDisplay;
			Visibility secondsVis = (Visibility)args.NewValue;
			if (secondsVis == Visibility.Collapsed) {
				ctrl.Width = 500;
			}
			else {
				ctrl.Width = 770;
			}
		}

		/// <summary>
		/// The default is the UTC time at the moment the property is registered, not when a control
		/// is created, and change callbacks do not run for a default value.
		/// </summary>
		public static readonly DependencyProperty DateTimeProperty =
			DependencyProperty.Register("DateTime", typeof(DateTime), typeof(SevenSegmentClockDisplay),
			new UIPropertyMetadata(DateTime.UtcNow,
			new PropertyChangedCallback(OnDateTimeChanged)));

		public DateTime DateTime {
			get { return (DateTime)GetValue(DateTimeProperty); }
			set { SetValue(DateTimeProperty, value); }
		}

		/// <summary>
		/// Splits hour, minute and second into single digits for the six child digits, converting
		/// to 12-hour form first unless Show24HourTime is set.
		/// </summary>
		private static void OnDateTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			SevenSegmentClockDisplay ctrl = obj as SevenSegmentClockDisplay;
			DateTime thedatetime = (DateTime)args.NewValue;
			// Each digit repaints only when its DigitValue changes, so setting -1 first makes
			// every digit redraw even when its value is the same, and leaves it blank if no branch
			// below assigns it.
			ctrl.hourTensDigit.DigitValue = -1;
			ctrl.hourOnesDigit.DigitValue = -1;
			ctrl.minuteTensDigit.DigitValue = -1;
			ctrl.minuteOnesDigit.DigitValue = -1;
			ctrl.secondTensDigit.DigitValue = -1;
			ctrl.secondOnesDigit.DigitValue = -1;
			
			String strHour = thedatetime.Hour.ToString();
			// 12-hour conversion: hour 15 becomes "3", shown as 0 and 3. Hour 12 is not changed
			// and shows as 1 and 2.
			if (ctrl.Show24HourTime == false && thedatetime.Hour > 12) {
				strHour = (thedatetime.Hour - 12).ToString();
			}
			// Midnight (hour 0) is shown as 12 in 12-hour mode.
			if (ctrl.Show24HourTime == false && thedatetime.Hour == 0) {
				strHour = "12";
			}
			// A one-character value is zero-padded: "7" gives tens 0 and ones 7. "23" splits into
			// 2 and 3.
			if (strHour.Length == 1) {
				ctrl.hourTensDigit.DigitValue = 0;
				ctrl.hourOnesDigit.DigitValue = int.Parse(strHour);
			}
			else if (strHour.Length == 2) {
				ctrl.hourTensDigit.DigitValue = int.Parse(strHour.Substring(0, 1));
				ctrl.hourOnesDigit.DigitValue = int.Parse(strHour.Substring(1, 1));
			}
			String strMin = thedatetime.Minute.ToString();
			if (strMin.Length == 1) {
				ctrl.minuteTensDigit.DigitValue = 0;
				ctrl.minuteOnesDigit.DigitValue = int.Parse(strMin);
			}
			else if (strMin.Length == 2) {
				ctrl.minuteTensDigit.DigitValue = int.Parse(strMin.Substring(0, 1));
				ctrl.minuteOnesDigit.DigitValue = int.Parse(strMin.Substring(1, 1));
			}
			String strSec = thedatetime.Second.ToString();
			if (strSec.Length == 1) {
				ctrl.secondTensDigit.DigitValue = 0;
				ctrl.secondOnesDigit.DigitValue = int.Parse(strSec);
			}
			else if (strSec.Length == 2) {
				ctrl.secondTensDigit.DigitValue = int.Parse(strSec.Substring(0, 1));
				ctrl.secondOnesDigit.DigitValue = int.Parse(strSec.Substring(1, 1));
			}
		}


		public static readonly DependencyProperty CountdownTimeSpanProperty =
			DependencyProperty.Register("CountdownTimeSpan", typeof(TimeSpan), typeof(SevenSegmentClockDisplay),
			new UIPropertyMetadata(TimeSpan.Zero,
			new PropertyChangedCallback(OnCountdownTimespanChanged)));

		public TimeSpan CountdownTimeSpan {
			get { return (TimeSpan)GetValue(CountdownTimeSpanProperty); }
			set { SetValue(CountdownTimeSpanProperty, value); }
		}

		/// <summary>
		/// Uses the same digit split as the DateTime callback, with no 12-hour conversion.
		/// </summary>
		private static void OnCountdownTimespanChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			SevenSegmentClockDisplay ctrl = obj as SevenSegmentClockDisplay;
			TimeSpan timespan = (TimeSpan)args.NewValue;
			ctrl.hourTensDigit.DigitValue = -1;
			ctrl.hourOnesDigit.DigitValue = -1;
			ctrl.minuteTensDigit.DigitValue = -1;
			ctrl.minuteOnesDigit.DigitValue = -1;
			ctrl.secondTensDigit.DigitValue = -1;
			ctrl.secondOnesDigit.DigitValue = -1;
			
			// TimeSpan.Hours excludes whole days, so a span of 1 day 2 hours shows as 02.
			String strHour = timespan.Hours.ToString();
			
			if (strHour.Length == 1) {
				ctrl.hourTensDigit.DigitValue = 0;
				ctrl.hourOnesDigit.DigitValue = int.Parse(strHour);
			}
			else if (strHour.Length == 2) {
				ctrl.hourTensDigit.DigitValue = int.Parse(strHour.Substring(0, 1));
				ctrl.hourOnesDigit.DigitValue = int.Parse(strHour.Substring(1, 1));
			}
			String strMin = timespan.Minutes.ToString();
			if (strMin.Length == 1) {
				ctrl.minuteTensDigit.DigitValue = 0;
				ctrl.minuteOnesDigit.DigitValue = int.Parse(strMin);
			}
			else if (strMin.Length == 2) {
				ctrl.minuteTensDigit.DigitValue = int.Parse(strMin.Substring(0, 1));
				ctrl.minuteOnesDigit.DigitValue = int.Parse(strMin.Substring(1, 1));
			}
			String strSec = timespan.Seconds.ToString();
			if (strSec.Length == 1) {
				ctrl.secondTensDigit.DigitValue = 0;
				ctrl.secondOnesDigit.DigitValue = int.Parse(strSec);
			}
			else if (strSec.Length == 2) {
				ctrl.secondTensDigit.DigitValue = int.Parse(strSec.Substring(0, 1));
				ctrl.secondOnesDigit.DigitValue = int.Parse(strSec.Substring(1, 1));
			}
		}


		#endregion

		public SevenSegmentClockDisplay() {
			this.InitializeComponent();
			// Pointing DataContext at the control itself lets bindings inside its own markup
			// resolve against its dependency properties.
			this.DataContext = this;
		}
	}
}
