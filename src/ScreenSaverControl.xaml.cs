/*
 * Runs a full-screen window across every monitor that shows either a clock (or countdown) or a
 * map, as chosen in App.g_AESpaceTimeData.ScreenSaverSettings. OnInitialized spans the desktop
 * first, then sizes the chosen content, builds the map if needed, and may start self-renewing
 * position animations. A one-second DispatcherTimer started in the constructor refreshes the
 * displayed time, can jump the content to a random spot, and after each ChangeClockInterval
 * fetches weather once and can move the globe to the next clock in the selected group. A mouse
 * click, a key press, or a mouse move of more than 50 pixels restores the cursor and sets
 * DialogResult to end the screen saver.
 */
using BraveRel.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;

namespace BraveRel
{
	/// <summary>
	/// Interaction logic for ScreenSaverWindow.xaml
	/// </summary>
	public partial class ScreenSaverWindow : Window
	{
		#region Private Data
		private Random m_rndTime = new Random();
		/// <summary>
		/// Supplies the 0 to 1 fractions that are scaled into the free space for both interval
		/// jumps and animation targets.
		/// </summary>
		private Random m_rndPosition = new Random();
		private DispatcherTimer m_timerClockTick = null;
		/// <summary>
		/// Starts at creation time, so the first interval jump waits a full MoveInterval.
		/// </summary>
		private DateTime m_dtLastMove = DateTime.UtcNow;
		/// <summary>
		/// Starts at creation time, so the first weather fetch and clock change wait a full
		/// ChangeClockInterval.
		/// </summary>
		private DateTime m_dtLastCityChange = DateTime.UtcNow;
		/// <summary>
		/// (-1, -1) means no mouse position has been recorded yet; the first MouseMove only stores
		/// a baseline.
		/// </summary>
		private Point m_ptPrev = new Point(-1, -1);
		/// <summary>
		/// Keeps FetchWeather to a single call for the life of this window.
		/// </summary>
		private bool m_bWeatherFetched = false;
		/// <summary>
		/// GetNextClockFromGroup increments before reading, so the first clock picked is at index
		/// 1, or index 0 when the list has one entry.
		/// </summary>
		private int m_nCurrentClockIndex = 0;
		#endregion Private Data

		#region Constructor
		public ScreenSaverWindow()
		{
			InitializeComponent();

			// Lets the XAML bind directly to this window's own properties.
			this.DataContext = this;

            // Check to see if DesiredFrameRate needs to be overridden.
            if (Properties.Settings.Default.AnimationFrameRate != -1)
            {
                // Changes the default frame rate for every Timeline in the process, not only this
                // window's animations; a setting of -1 leaves the WPF default alone.
                Timeline.DesiredFrameRateProperty.OverrideMetadata(
                          typeof(Timeline),
                          new System.Windows.FrameworkPropertyMetadata()
                          {
                              DefaultValue = Properties.Settings.Default.AnimationFrameRate
                          }
                );
            }

            System.Diagnostics.Trace.WriteLine("ScreenSaverWindow created");

			m_timerClockTick = new DispatcherTimer();
			m_timerClockTick.Interval = TimeSpan.FromSeconds(1);
			m_timerClockTick.Tick += new EventHandler(m_timerClockTick_Tick);
			m_timerClockTick.Start();
		}
		#endregion Constructor

		#region Private Methods
		private void m_timerClockTick_Tick(object sender, EventArgs e)
		{
			// Only one of the two controls is visible, so only that one gets the new time.
			if (App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent != ScreenSaverContent.Map)
			{
				clockControl.DateTime = DateTime.UtcNow;
			}
			else
			{
				mapControl.DateTime = DateTime.UtcNow;
			}

			double fContentSize;

			// A jump happens only when moving on an interval with random locations and the
			// interval has elapsed; Animate mode moves the content through animations instead.
			if (App.g_AESpaceTimeData.ScreenSaverSettings.MovementOption == MovementOption.MoveOnInterval &&
				App.g_AESpaceTimeData.ScreenSaverSettings.DisplayOption == DisplayOption.RandomLocations &&
				DateTime.UtcNow > m_dtLastMove + TimeSpan.FromSeconds(App.g_AESpaceTimeData.ScreenSaverSettings.MoveInterval))
			{
				// Content width is a percentage of the primary screen width, e.g. 1920 at 25 gives
				// 480.
				fContentSize = Screen.PrimaryScreen.Bounds.Width * (App.g_AESpaceTimeData.ScreenSaverSettings.ContentWidthPct / 100.0);
				m_dtLastMove = DateTime.UtcNow;

				double fLeft = m_rndPosition.NextDouble();
				// Keeps the content inside the window: a 3840-wide window with 480-wide content
				// gives a left edge between 0 and 3360.
				fLeft *= (this.Width - fContentSize);
				canvasContainer.SetValue(Canvas.LeftProperty, fLeft);

				double fTop = m_rndPosition.NextDouble();

				if (App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent != ScreenSaverContent.Map)
				{
					// The clock is square, so its height equals its width; the map's height is its
					// width divided by the aspect ratio.
					fTop *= (this.Height - fContentSize);
				}
				else
				{
					fTop *= (this.Height - (fContentSize / Properties.Settings.Default.MapAspectRatio));
				}

				canvasContainer.SetValue(Canvas.TopProperty, fTop);
			}

			if (DateTime.UtcNow > m_dtLastCityChange + TimeSpan.FromSeconds(App.g_AESpaceTimeData.ScreenSaverSettings.ChangeClockInterval))
			{
				if (!m_bWeatherFetched)
				{
					// Weather is requested only the first time the interval elapses, not on every
					// later change.
					FetchWeather();
					m_bWeatherFetched = true;
				}

				if (App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent == ScreenSaverContent.Map && 
					App.g_AESpaceTimeData.ScreenSaverSettings.MapContentProjection == MapContentProjection.Globe && 
					App.g_AESpaceTimeData.ScreenSaverSettings.GlobeDisplayOption == GlobeDisplayOption.RotateThroughCities)
				{
					// Only a globe set to rotate through cities changes its highlighted clock.
					mapControl.MoreInformationClock = GetNextClockFromGroup();
				}

				m_dtLastCityChange = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Advances the shared index, wrapping to 0 at the end, and if that clock is outside the
		/// selected group scans the other Count - 1 entries in order; with 4 clocks and index 2 not
		/// in the group, it checks 3, 0 and 1.
		/// </summary>
		private ClockSettings GetNextClockFromGroup()
		{
			m_nCurrentClockIndex++;

			if (m_nCurrentClockIndex >= App.g_AESpaceTimeData.ClockSettings.Count)
			{
				// Wrap back around
				m_nCurrentClockIndex = 0;
			}

			ClockSettings clockSettings = App.g_AESpaceTimeData.ClockSettings[m_nCurrentClockIndex];

			// The scan wraps round the list once; if no clock is in the group, the clock at the
			// starting index is returned.
			if (clockSettings.GroupName != Properties.Settings.Default.SelectedClockGroupName)
			{
				// Find the next clock in the group

				for (int n = 1; n < App.g_AESpaceTimeData.ClockSettings.Count; n++)
				{
					int i = (m_nCurrentClockIndex + n) % App.g_AESpaceTimeData.ClockSettings.Count;
					if (App.g_AESpaceTimeData.ClockSettings[i].GroupName == Properties.Settings.Default.SelectedClockGroupName)
					{
						clockSettings = App.g_AESpaceTimeData.ClockSettings[i];
						// Storing the found index makes the next call continue after this clock
						// rather than rescanning from the old spot.
						m_nCurrentClockIndex = i;
						break;
					}
				}
			}

			return clockSettings;
		}

		private void FetchWeather()
		{
			// Nothing is fetched unless weather is unlocked.
			if (Tools.TimeZoneVersion.g_bWeatherUnlocked)
			{
				foreach (ClockSettings cs in App.g_AESpaceTimeData.ClockSettings)
				{
					// A clock whose conditions are already held is just marked as requested;
					// otherwise a WeatherFetcher is created only once per clock, because
					// WeatherRequested stays true afterwards.
					WeatherDocument weatherDoc = App.g_AESpaceTimeData.GetWeatherConditionsByID(cs.ID);
					if (weatherDoc != null)
					{
						cs.WeatherRequested = true;
					}
					else if (!cs.WeatherRequested)
					{
						cs.WeatherRequested = true;
						new WeatherFetcher(this, cs);
					}
				}
			}
		}
		#endregion Private Methods

		#region Protected Methods
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			// Must run first, because the window Width and Height set here are used for the map
			// offset and the animation ranges below.
			GoFullScreen();

			// A clock is drawn only if the clock (or, in countdown mode, the countdown) is set.
			if ((App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent == ScreenSaverContent.Clock ?
				 App.g_AESpaceTimeData.ScreenSaverSettings.ClockID : App.g_AESpaceTimeData.ScreenSaverSettings.CountdownID) != Guid.Empty && 
				App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent != ScreenSaverContent.Map)
			{
				// Must be either ScreenSaverContent.Clock or ScreenSaverContent.Countdown-the clock is drawn either way
				if (App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent == ScreenSaverContent.Clock)
				{
					clockControl.ClockSettings = App.g_AESpaceTimeData.GetClockSettingsByID(App.g_AESpaceTimeData.ScreenSaverSettings.ClockID);
				}
				else
				{
					clockControl.ClockSettings = App.g_AESpaceTimeData.GetCountdownClockSettingsByID(App.g_AESpaceTimeData.ScreenSaverSettings.CountdownID);
				}

				clockControl.DateTime = DateTime.UtcNow;
			}

			// Without random locations the content spans the full primary screen width.
			double fContentSize = Screen.PrimaryScreen.Bounds.Width;

			if (App.g_AESpaceTimeData.ScreenSaverSettings.DisplayOption == DisplayOption.RandomLocations)
			{
				fContentSize = Screen.PrimaryScreen.Bounds.Width * (App.g_AESpaceTimeData.ScreenSaverSettings.ContentWidthPct / 100.0);
			}

			if (App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent != ScreenSaverContent.Map)
			{
				viewboxMap.Visibility = System.Windows.Visibility.Collapsed;
				// The clock is kept square at the computed width.
				clockControl.Width = fContentSize;
				clockControl.Height = fContentSize;
			}
			else
			{
				clockControl.Visibility = System.Windows.Visibility.Collapsed;
				SetUpMap(fContentSize);
			}

			if (App.g_AESpaceTimeData.ScreenSaverSettings.MovementOption == MovementOption.Animate)
			{
				// The two axes animate independently, each with its own random target and restart.
				NewHorizontalAnimation();
				NewVerticalAnimation();
			}

			// Hides the cursor for the whole session; each exit handler sets it back to null.
			Mouse.OverrideCursor = Cursors.None;

            System.Diagnostics.Trace.WriteLine("ScreenSaverWindow initialized in OnInitialized");
		}

		private void SetUpMap(double fWidth)
		{
			viewboxMap.Width = fWidth;
			// The map uses a fixed 2:1 ratio here, which is what the width / 2 height terms in the
			// offset and vertical animation assume.
			mapControl.MapAspectRatio = 2.0;

			if (App.g_AESpaceTimeData.ScreenSaverSettings.MapContentProjection == MapContentProjection.AESetting)
			{
				// get last saved MapProjection
				mapControl.MapProjectionProperty = (MapControl.MapProjection)Enum.Parse(typeof(MapControl.MapProjection), Properties.Settings.Default.MapProjection);
			}
			else
			{
				switch (App.g_AESpaceTimeData.ScreenSaverSettings.MapContentProjection)
				{
					case MapContentProjection.Latlon:
						mapControl.MapProjectionProperty = MapControl.MapProjection.LatLong;
						break;
					case MapContentProjection.Robinson:
						mapControl.MapProjectionProperty = MapControl.MapProjection.Robinson;
						break;
					case MapContentProjection.Globe:
						mapControl.MapProjectionProperty = MapControl.MapProjection.Globe;
						mapControl.Clip = new RectangleGeometry(new Rect(10, 10, 2028, 1004));
						break;
				}
			}

			mapControl.DisplayLabels = App.g_AESpaceTimeData.ScreenSaverSettings.ShowCitiesOnMap;
			mapControl.DisplayCornerObjects = App.g_AESpaceTimeData.ScreenSaverSettings.ShowMapCornerObjects;
			mapControl.Background = new SolidColorBrush(Color.FromRgb(0, 0, 0));
			mapControl.ClearBackground();

            // Measure and Arrange run at the map image size before InitializeMapControl; both
            // Application properties must hold boxed doubles or the casts throw.
            mapControl.Measure(new Size((double)Application.Current.Properties["MapImageWidth"], (double)Application.Current.Properties["MapImageHeight"]));
            mapControl.Arrange(new Rect(0, 0, (double)Application.Current.Properties["MapImageWidth"], (double)Application.Current.Properties["MapImageHeight"]));
			mapControl.HideCornerObjectBorders();
			mapControl.InitializeMapControl();
			
			if(App.g_AESpaceTimeData.ScreenSaverSettings.MapContentProjection == MapContentProjection.Globe)
			{
				// Only the globe view shrinks the corner objects.
				mapControl.ShrinkCornerObjectsToGlobe();
			}

			if (App.g_AESpaceTimeData.ScreenSaverSettings.MapContentProjection == MapContentProjection.Globe && 
				App.g_AESpaceTimeData.ScreenSaverSettings.GlobeDisplayOption == GlobeDisplayOption.UseMoreInfo)
			{
				// A globe set to show more information displays the clock saved in settings
				// instead of rotating.
				mapControl.MoreInformationClock = App.g_AESpaceTimeData.GetClockSettingsByID(Properties.Settings.Default.MoreInformationClockSettingsID);
			}

			if (App.g_AESpaceTimeData.ScreenSaverSettings.DisplayOption != DisplayOption.RandomLocations)
			{
				// Centres the map vertically using its 2:1 height: a 1080-high window with a
				// 1920-wide screen gives (1080 - 960) / 2 = 60.
				canvasContainer.SetValue(Canvas.TopProperty, (Height - (Screen.PrimaryScreen.Bounds.Width / 2.0)) / 2);
			}
		}

		/// <summary>
		/// Picks a random left target, eases over 10 seconds with 15 percent acceleration and
		/// deceleration, and on Completed starts the next one, so the content wanders for as long
		/// as the window is open; HoldEnd keeps the value until the next animation takes over.
		/// </summary>
		private void NewHorizontalAnimation()
		{
			double fTo = m_rndPosition.NextDouble();

			if (App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent != ScreenSaverContent.Map)
			{
				fTo *= (this.Width - clockControl.Width);
			}
			else
			{
				fTo *= (this.Width - Screen.PrimaryScreen.Bounds.Width * (App.g_AESpaceTimeData.ScreenSaverSettings.ContentWidthPct / 100.0));
			}

			DoubleAnimation da = new DoubleAnimation(fTo, TimeSpan.FromSeconds(10), FillBehavior.HoldEnd);
			da.AccelerationRatio = 0.15;
			da.DecelerationRatio = 0.15;
			da.Completed += new EventHandler(daHorizontal_Completed);
			canvasContainer.BeginAnimation(Canvas.LeftProperty, da);
		}

		private void daHorizontal_Completed(object sender, EventArgs e)
		{
			NewHorizontalAnimation();
		}

		/// <summary>
		/// Mirrors the horizontal animation on Canvas.Top, using the clock height or the map's
		/// half-width height as the content size.
		/// </summary>
		private void NewVerticalAnimation()
		{
			double fTo = m_rndPosition.NextDouble();

			if (App.g_AESpaceTimeData.ScreenSaverSettings.ScreenSaverContent != ScreenSaverContent.Map)
			{
				fTo *= (this.Height - clockControl.Height);
			}
			else
			{
				fTo *= (this.Height - ((Screen.PrimaryScreen.Bounds.Width * (App.g_AESpaceTimeData.ScreenSaverSettings.ContentWidthPct / 100.0)) / 2));
			}

			DoubleAnimation da = new DoubleAnimation(fTo, TimeSpan.FromSeconds(10), FillBehavior.HoldEnd);
			da.AccelerationRatio = 0.15;
			da.DecelerationRatio = 0.15;
			da.Completed += new EventHandler(daVertical_Completed);
			canvasContainer.BeginAnimation(Canvas.TopProperty, da);
		}

		private void daVertical_Completed(object sender, EventArgs e)
		{
			NewVerticalAnimation();
		}

		/// <summary>
		/// Spans the union of all monitor bounds, so one borderless, topmost, fixed-size window
		/// covers a multi-monitor desktop.
		/// </summary>
		private void GoFullScreen()
		{
			Rectangle rcScreens = Rectangle.Empty;

			foreach (Screen screen in Screen.AllScreens)
			{
				rcScreens = Rectangle.Union(rcScreens, screen.Bounds);
			}

			this.Top = rcScreens.Top;
			this.Left = rcScreens.Left;
			this.Width = rcScreens.Width;
			this.Height = rcScreens.Height;

			this.ResizeMode = ResizeMode.NoResize;
			this.WindowStyle = WindowStyle.None;
			this.Topmost = true;
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
            System.Diagnostics.Trace.WriteLine("MouseDown detected, screen saver exiting");

			// Restores the cursor before setting DialogResult to end the screen saver.
			Mouse.OverrideCursor = null;
			this.DialogResult = true;
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
            System.Diagnostics.Trace.WriteLine("KeyDown detected, screen saver exiting");

			Mouse.OverrideCursor = null;
			this.DialogResult = true;
		}

		private void Window_MouseMove(object sender, MouseEventArgs e)
		{
			// The first move only records a baseline; since the baseline is never updated, the
			// exit test measures distance from that first position.
			if (m_ptPrev.X == -1 && m_ptPrev.Y == -1)
			{
				m_ptPrev = Mouse.GetPosition(this);
			}
			else
			{
				// Need to move at least 50 pixels in either vertical or horizontal direction to exit the screen saver
				if (Math.Abs(Mouse.GetPosition(this).X - m_ptPrev.X) > 50 ||
					Math.Abs(Mouse.GetPosition(this).Y - m_ptPrev.Y) > 50)
				{
                    System.Diagnostics.Trace.WriteLine("Enough movement detected in MouseMove, screen saver exiting");

					Mouse.OverrideCursor = null;
					this.DialogResult = true;
				}
			}
		}
		#endregion Protected Methods
	}
}
