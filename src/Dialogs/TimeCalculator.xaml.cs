/*
 * A WPF dialog that measures the span between a start and an end date/time. It shows the span as a
 * years/months/weeks/days breakdown and as fractional totals. Each side has its own context menu,
 * built by AddContextMenu. Each clickable item's tag carries the owning menu, so the shared click
 * handlers can route a chosen instant through SetTimeValue to the matching pair of controls.
 * Control edits and menu picks both end in UpdateTimeDifference, which reads the four controls and
 * recomputes in SetTimeDifference. The copy link reuses the text already displayed, so it reflects
 * the last computation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BraveRel.Controls;

namespace BraveRel.Dialogs
{
	/// <summary>
	/// Interaction logic for TimeCalculator.xaml
	/// </summary>
	public partial class TimeCalculator : System.Windows.Window
	{
		/// <summary>
		/// Start-side menu. SetTimeValue compares the tagged menu against this field by reference,
		/// so any other menu fills the end side.
		/// </summary>
		private ContextMenu m_cmLeft	= new ContextMenu();
		private ContextMenu m_cmRight	= new ContextMenu();
		
		public TimeCalculator()
		{
			InitializeComponent();
			AddContextMenu(m_cmLeft);
			AddContextMenu(m_cmRight);

			// Both sides start at the current local time, so the first difference is close to
			// zero.
			dateControlStart.Value	= DateTime.Now;
			timeControlStart.Value	= DateTime.Now;
			dateControlEnd.Value	= DateTime.Now;
			timeControlEnd.Value	= DateTime.Now;
		}

		/// <summary>
		/// Fills cm with now, UTC now, season and moon instants, and saved countdown events. Each
		/// clickable item's MenuTagInfo stores a name and cm itself, so one handler serves both
		/// menus.
		/// </summary>
		private void AddContextMenu(ContextMenu cm)
		{
			// Local
			MenuItem mi = new MenuItem();
			mi.Header		= "Local time";
			mi.Tag			= new MenuTagInfo("LocalTime", cm);
			mi.Click		+= new RoutedEventHandler(miLocalTime_Click);
			cm.Items.Add(mi);

			// UTC
			mi = new MenuItem();
			mi.Header		= "UTC time";
			mi.Tag			= new MenuTagInfo("UTCTime", cm);
			mi.Click		+= new RoutedEventHandler(miUTCTime_Click);
			cm.Items.Add(mi);

			// Predefined list
			MenuItem miPredef = new MenuItem();
			miPredef.Header	= "Predefined date/time";
			cm.Items.Add(miPredef);
			
			mi				= new MenuItem();
			// The underscore in a header marks the menu access key for that item.
			mi.Header		= "Next _spring (UTC)";
			mi.Tag			= new MenuTagInfo("NextSpring", cm);
			mi.Click		+= new RoutedEventHandler(miNextSpring_Click);
			miPredef.Items.Add(mi);

			mi				= new MenuItem();
			mi.Header		= "Next s_ummer (UTC)";
			mi.Tag			= new MenuTagInfo("NextSummer", cm);
			mi.Click		+= new RoutedEventHandler(miNextSummer_Click);
			miPredef.Items.Add(mi);

			mi				= new MenuItem();
			mi.Header		= "Next au_tumn (UTC)";
			mi.Tag			= new MenuTagInfo("NextAutumn", cm);
			mi.Click		+= new RoutedEventHandler(miNextAutumn_Click);
			miPredef.Items.Add(mi);

			mi				= new MenuItem();
			mi.Header		= "Next _winter (UTC)";
			mi.Tag			= new MenuTagInfo("NextWinter", cm);
			mi.Click		+= new RoutedEventHandler(miNextWinter_Click);
			miPredef.Items.Add(mi);

			mi				= new MenuItem();
			mi.Header		= "Next _full moon (UTC)";
			mi.Tag			= new MenuTagInfo("NextFullMoon", cm);
			mi.Click		+= new RoutedEventHandler(miNextFullMoon_Click);
			miPredef.Items.Add(mi);

			mi				= new MenuItem();
			mi.Header		= "Next _new moon (UTC)";
			mi.Tag			= new MenuTagInfo("NextNewMoon", cm);
			mi.Click		+= new RoutedEventHandler(miNextNewMoon_Click);
			miPredef.Items.Add(mi);

			cm.Items.Add(new Separator());

			// Countdown
			MenuItem miCountdown	= new MenuItem();
			miCountdown.Header		= "Countdown";
			cm.Items.Add(miCountdown);

			// Load the saved-off countdown settings (if they exist)...
			try
			{
				ClockSettings cs;
				// Each saved countdown becomes an item whose tag name is its ID string, which
				// miCountdownSelect_Click parses back into a Guid. Any exception is swallowed, so
				// the menu keeps its other items even if the countdown list is partial or missing.
				for(int i = 0;i < App.g_AESpaceTimeData.CountdownSettings.Count;i++)
				{
					cs = App.g_AESpaceTimeData.CountdownSettings[i];
					mi = new MenuItem();
					mi.Header		= cs.CountdownClockSettings.EventDescription;
					mi.Tag			= new MenuTagInfo(cs.ID.ToString(), cm);
					mi.Click		+= new RoutedEventHandler(miCountdownSelect_Click);
					miCountdown.Items.Add(mi);
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// The same instant goes to both the date and time controls. SetTimeDifference later takes
		/// only the calendar date from one and the hour, minute and second from the other.
		/// </summary>
		private void SetTimeValue(ContextMenu cm, DateTime dt)
		{
			if(cm == m_cmLeft)
			{
				dateControlStart.Value	= dt;
				timeControlStart.Value	= dt;
			}
			else
			{
				dateControlEnd.Value	= dt;
				timeControlEnd.Value	= dt;
			}

			UpdateTimeDifference();
		}
		
		private void miCountdownSelect_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi					= sender as MenuItem;
			MenuTagInfo mti				= (MenuTagInfo)mi.Tag;
			// The first saved setting with this ID supplies the event time. If none matches,
			// nothing changes.
			Guid id						= new Guid(mti.Name);

			foreach(ClockSettings cs in App.g_AESpaceTimeData.CountdownSettings)
			{
				if(cs.ID == id)
				{
					SetTimeValue((ContextMenu)mti.ObjectReference, cs.CountdownClockSettings.EventDateTime);
					break;
				}
			}
		}
		
		private void miNextNewMoon_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi					= sender as MenuItem;
			MenuTagInfo mti				= (MenuTagInfo)mi.Tag;
			// The moon and season handlers all pass the SeasonsTable value to the controls as it
			// comes, with no conversion to local time.
			DateTime dt					= SpaceTime.SeasonsTable.GetNextNewMoon();

			SetTimeValue((ContextMenu)mti.ObjectReference, dt);
		}
		
		private void miNextFullMoon_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi					= sender as MenuItem;
			MenuTagInfo mti				= (MenuTagInfo)mi.Tag;
			DateTime dt					= SpaceTime.SeasonsTable.GetNextFullMoon();

			SetTimeValue((ContextMenu)mti.ObjectReference, dt);
		}
		
		private void miNextWinter_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi					= sender as MenuItem;
			MenuTagInfo mti				= (MenuTagInfo)mi.Tag;
			DateTime dt					= SpaceTime.SeasonsTable.GetNextWinter();

			SetTimeValue((ContextMenu)mti.ObjectReference, dt);
		}
		
		private void miNextAutumn_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi					= sender as MenuItem;
			MenuTagInfo mti				= (MenuTagInfo)mi.Tag;
			DateTime dt					= SpaceTime.SeasonsTable.GetNextAutumn();

			SetTimeValue((ContextMenu)mti.ObjectReference, dt);
		}
		
		private void miNextSummer_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi					= sender as MenuItem;
			MenuTagInfo mti				= (MenuTagInfo)mi.Tag;
			DateTime dt					= SpaceTime.SeasonsTable.GetNextSummer();

			SetTimeValue((ContextMenu)mti.ObjectReference, dt);
		}
		
		private void miNextSpring_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi					= sender as MenuItem;
			MenuTagInfo mti				= (MenuTagInfo)mi.Tag;
			DateTime dt					= SpaceTime.SeasonsTable.GetNextSpring();

			SetTimeValue((ContextMenu)mti.ObjectReference, dt);
		}
		
		private void miUTCTime_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi					= sender as MenuItem;
			MenuTagInfo mti				= (MenuTagInfo)mi.Tag;

			// UtcNow is used without conversion. If the other side holds local time, the
			// difference includes the UTC offset, for example about one hour at UTC+1, because
			// SetTimeDifference compares wall-clock components only.
			SetTimeValue((ContextMenu)mti.ObjectReference, DateTime.UtcNow);
		}
		
		private void miLocalTime_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi					= sender as MenuItem;
			MenuTagInfo mti				= (MenuTagInfo)mi.Tag;

			SetTimeValue((ContextMenu)mti.ObjectReference, DateTime.Now);
		}

		private void lnkPredefinedStartEvent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if(m_cmLeft != null)
			{
				// The link becomes the placement target, so the popup opens anchored at it. The
				// Click handlers below do the same for the same menus.
				m_cmLeft.PlacementTarget = sender as UIElement;
				m_cmLeft.IsOpen = true;
			}
		}

		private void lnkPredefinedEndEvent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if(m_cmRight != null)
			{
				m_cmRight.PlacementTarget = sender as UIElement;
				m_cmRight.IsOpen = true;
			}
		}

		private void lnkPredefinedStartEvent_Click(object sender, RoutedEventArgs e)
		{
			if(m_cmLeft != null)
			{
				m_cmLeft.PlacementTarget = sender as UIElement;
				m_cmLeft.IsOpen = true;
			}
		}

		private void lnkPredefinedEndEvent_Click(object sender, RoutedEventArgs e)
		{
			if(m_cmRight != null)
			{
				m_cmRight.PlacementTarget = sender as UIElement;
				m_cmRight.IsOpen = true;
			}
		}

		private void SetTimeDifference(DateTime dtStart, DateTime dtEnd, DateTime timeStart, DateTime timeEnd)
		{
			// Rebuilding from components drops milliseconds and the DateTime kind, so the
			// subtraction is plain wall-clock arithmetic.
			DateTime dtStartEx					= new DateTime(dtStart.Year, dtStart.Month, dtStart.Day, timeStart.Hour, timeStart.Minute, timeStart.Second);
			DateTime dtEndEx					= new DateTime(dtEnd.Year, dtEnd.Month, dtEnd.Day, timeEnd.Hour, timeEnd.Minute, timeEnd.Second);

			// The span is negative when the end precedes the start; the int casts below then
			// truncate toward zero.
			TimeSpan ts							= dtEndEx - dtStartEx;
			double totalDays				    = ts.TotalDays;
			
			int leapDayCount					= 0;
			// Leap days are counted only when the end year is later. The scan walks every day from
			// start to end inclusive and counts each Feb 29.
			if(dtStartEx.Year < dtEndEx.Year)
			{
				// Add in the number of leap days between the dates...
				System.Globalization.Calendar calendar = System.Globalization.CultureInfo.InvariantCulture.Calendar;
				for(DateTime dt = dtStartEx;dt <= dtEndEx;dt = dt.AddDays(1))
				{
					if(calendar.IsLeapDay(dt.Year, dt.Month, dt.Day) == true)
						leapDayCount++;
				}
			}

			// Years
			int totalYears						= (int)((totalDays - leapDayCount) / 365);
			// Whole years are the leap-free day count divided by 365. For 2023-06-01 to
			// 2024-06-01, the span is 366 days with one leap day, giving (366-1)/365 = 1 year.
			txtYears.Text						= totalYears.ToString();

			// Calculate the total years (assuming normal years (below), plus leap years
			double numberOfDaysInAverageYear	= (((totalYears+1) * 365.0) + leapDayCount) / (totalYears+1);
			double averageNumberOfYears			= totalDays / numberOfDaysInAverageYear;
			// With 1 year and 1 leap day, the average year is (2*365+1)/2 = 365.5 days. The
			// fractional total is then 366/365.5 ≈ 1.0014.
			txtTotalYears.Text					= averageNumberOfYears.ToString("F4");

			// Months
			int totalMonths						= (int)((totalDays - (totalYears * 365 + leapDayCount)) / 30);
			// Months count the days left after whole years, in 30-day units. For 400 days with no
			// leap day: 1 year leaves 35 days, which is 1 month.
			txtMonths.Text						= totalMonths.ToString();
			
			// Calculate the total months from the average year length
			double numberOfDaysInAverageMonth	= (numberOfDaysInAverageYear / 12);
			double averageNumberOfMonths		= totalDays / numberOfDaysInAverageMonth;
			// Unlike the fixed 30-day units in the breakdown, the fractional months use one
			// twelfth of the average year.
			txtTotalMonths.Text					= averageNumberOfMonths.ToString("F4");

			// Weeks
			int totalWeeks						= (int)((totalDays - (totalYears * 365 + leapDayCount + totalMonths * 30)) / 7);
			// Weeks take the days left after years and months. In the 400-day example, 35-30 = 5
			// days gives 0 weeks.
			txtWeeks.Text						= totalWeeks.ToString();

			double averageNumberOfWeeks			= totalDays / 7;
			txtTotalWeeks.Text					= averageNumberOfWeeks.ToString("F4");

			// Days
			int totalDaysMinusAll				= (int)((totalDays - (totalYears * 365 + leapDayCount + totalMonths * 30 + totalWeeks * 7)));
			// Whatever whole days remain, 5 in the example, are shown; the fractional day is left
			// to the hour, minute and second fields.
			txtDays.Text						= totalDaysMinusAll.ToString();

			txtTotalDays.Text					= ts.TotalDays.ToString("F4");
			// Hours, Minutes and Seconds are the components within the last day, not totals, so
			// they complement the day count above.
			txtHours.Text						= ts.Hours.ToString();
			txtTotalHours.Text					= ts.TotalHours.ToString("F4");
			txtMinutes.Text						= ts.Minutes.ToString();
			txtTotalMinutes.Text				= ts.TotalMinutes.ToString("F4");
			txtSeconds.Text						= ts.Seconds.ToString();
			txtTotalSeconds.Text				= ts.TotalSeconds.ToString("F0");
			txtTotalMilliseconds.Text			= ts.TotalMilliseconds.ToString("F0");
		}

		private void UpdateTimeDifference()
		{
			// The guard skips the calculation while any control is still null. This can happen if
			// a change event fires while InitializeComponent is wiring the controls. An empty date
			// also leaves the previous results shown.
			if(dateControlStart != null && dateControlEnd != null && timeControlStart != null && timeControlEnd != null)
			{
				if(dateControlStart.Value.HasValue && dateControlEnd.Value.HasValue)
				{
					DateTime dtStart	= dateControlStart.Value.Value;
					DateTime dtEnd		= dateControlEnd.Value.Value;
					
					DateTime timeStart	= timeControlStart.Value;
					DateTime timeEnd	= timeControlEnd.Value;
					
					SetTimeDifference(dtStart, dtEnd, timeStart, timeEnd);
				}
			}
		}

		/// <summary>
		/// Time controls recalculate on every value change. Date controls recalculate only when
		/// their dropdown closes.
		/// </summary>
		private void timeControlStart_ValueChanged(object sender, RoutedPropertyChangedEventArgs<DateTime> e)
		{
			UpdateTimeDifference();
		}

		private void timeControlEnd_ValueChanged(object sender, RoutedPropertyChangedEventArgs<DateTime> e)
		{
			UpdateTimeDifference();
		}

		private void dateControlStart_DropDownClosed(object sender, RoutedEventArgs e)
		{
			UpdateTimeDifference();
		}

		private void dateControlEnd_DropDownClosed(object sender, RoutedEventArgs e)
		{
			UpdateTimeDifference();
		}

		private void lnkCopyToClipboard_Click(object sender, RoutedEventArgs e)
		{
			// Both dates must be set, because reading .Value on an empty nullable throws. Short
			// date and time strings follow the current culture and omit seconds.
			string strClipBoardText	= "Start date/time: " + dateControlStart.Value.Value.ToShortDateString() + " - " + timeControlStart.Value.ToShortTimeString() + "\r\n";
			strClipBoardText		+= "End date/time: " + dateControlEnd.Value.Value.ToShortDateString() + " - " + timeControlEnd.Value.ToShortTimeString() + "\r\n\r\n";

			// The breakdown and totals are copied from the text fields, not recomputed.
			strClipBoardText		+= "Time difference: " + txtYears.Text + " years, ";
			strClipBoardText		+= txtMonths.Text + " months, ";
			strClipBoardText		+= txtWeeks.Text + " weeks, ";
			strClipBoardText		+= txtDays.Text + " days, ";
			strClipBoardText		+= txtHours.Text + " hours, ";
			strClipBoardText		+= txtMinutes.Text + " minutes, ";
			strClipBoardText		+= txtSeconds.Text + " seconds\r\n\r\n";

			strClipBoardText		+= "Equivalent to:\r\n";
			strClipBoardText		+= txtTotalYears.Text + " years" + "\r\n";
			strClipBoardText		+= txtTotalMonths.Text + " months" + "\r\n";
			strClipBoardText		+= txtTotalWeeks.Text + " weeks" + "\r\n";
			strClipBoardText		+= txtTotalDays.Text + " days" + "\r\n";
			strClipBoardText		+= txtTotalHours.Text + " hours" + "\r\n";
			strClipBoardText		+= txtTotalMinutes.Text + " minutes" + "\r\n";
			strClipBoardText		+= txtTotalSeconds.Text + " seconds" + "\r\n";
			strClipBoardText		+= txtTotalMilliseconds.Text + " milliseconds" + "\r\n";

			// This replaces whatever text the clipboard held.
			Clipboard.SetText(strClipBoardText);
		}
	}
}
