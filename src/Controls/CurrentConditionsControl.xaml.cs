/*
 * Shows a clock's current weather and swaps it with a "Loading weather..." cover by animating
 * opacities. Setting ClockSettings, or a DateTime assignment that finds the conditions missing or
 * stale, fades the weather out and arms a one-second timer. Its tick either assigns the cached
 * document for the clock's ID to WeatherConditions, whose change handler fills the panels and
 * fades them back in, or starts a WeatherFetcher. ClockSettings.WeatherRequested is shared state
 * that keeps a second fetch from starting while one is pending. The control is its own
 * DataContext, so the XAML binds to these dependency properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;


namespace BraveRel.Controls
{
    /// <summary>
    /// Interaction logic for CurrentConditionsControl.xaml
    /// </summary>
    public partial class CurrentConditionsControl : System.Windows.Controls.UserControl
    {

        #region Dependendy Properties

        /// <summary>
        /// Plain string property with an empty default; no logic in this class reacts to its
        /// changes.
        /// </summary>
        public static readonly DependencyProperty StateStringProperty =
            DependencyProperty.Register("StateString", typeof(string), typeof(CurrentConditionsControl),
            new UIPropertyMetadata(""));
        public string StateString
        {
            get { return (string)GetValue(StateStringProperty); }
            set { SetValue(StateStringProperty, value); }
        }


        /// <summary>
        /// Changing the clock, including to null, runs a fade-out through OnClockSettingsChanged;
        /// FadeOutCurrentConditions does nothing while the value is null.
        /// </summary>
        public static readonly DependencyProperty ClockSettingsProperty =
            DependencyProperty.Register("ClockSettings", typeof(ClockSettings), typeof(CurrentConditionsControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure, CurrentConditionsControl.OnClockSettingsChanged));
        public ClockSettings ClockSettings
        {
            get { return (ClockSettings)GetValue(ClockSettingsProperty); }
            set { SetValue(ClockSettingsProperty, value); }
        }
        /// <summary>
        /// Switching to another clock hides the previous clock's weather until the timer tick loads
        /// the new one.
        /// </summary>
        private static void OnClockSettingsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            CurrentConditionsControl ccc = obj as CurrentConditionsControl;
            ccc.FadeOutCurrentConditions();
        }

        public static readonly DependencyProperty DateTimeStringProperty =
            DependencyProperty.Register("DateTimeString", typeof(string), typeof(CurrentConditionsControl),
            new UIPropertyMetadata(""));
        public string DateTimeString
        {
            get { return (string)GetValue(DateTimeStringProperty); }
            set { SetValue(DateTimeStringProperty, value); }
        }


        /// <summary>
        /// The default DateTime.UtcNow is read once, when the property registers, not per instance.
        /// </summary>
        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof(DateTime), typeof(CurrentConditionsControl),
            new UIPropertyMetadata(DateTime.UtcNow));
        public DateTime DateTime
        {
            get { return (DateTime)GetValue(DateTimeProperty); }
            set 
            { 
                // The staleness check below runs only when code assigns through this wrapper; a
                // binding or a direct SetValue call updates the value without it.
                SetValue(DateTimeProperty, value); 

                // If the weather is missing or stale, then fade it out!
                if (BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked)
                {
                    // Stale means the current UTC time is past the last update plus
                    // g_nWeatherUpdateSeconds: with an update at 10:00:00 and 900 seconds, the
                    // test first holds one tick after 10:15:00, and each later assignment re-arms
                    // the reload timer until fresher data arrives.
                    if (
                        WeatherConditions == null ||
                        DateTime.UtcNow.Ticks >
                        (WeatherConditions.LastWeatherUpdate + TimeSpan.FromSeconds(BraveRel.SpaceTime.SpaceTimeManager.g_nWeatherUpdateSeconds)).Ticks
                        )
                        FadeOutCurrentConditions();
                }
            }
        }


        /// <summary>
        /// The default is a single WeatherDocumentDesigner, created at registration and shared as
        /// the default by every instance of this control.
        /// </summary>
        public static readonly DependencyProperty WeatherConditionsProperty =
            DependencyProperty.Register("WeatherConditions", typeof(WeatherDocument), typeof(CurrentConditionsControl),
            new FrameworkPropertyMetadata(new WeatherDocumentDesigner(), FrameworkPropertyMetadataOptions.AffectsArrange, CurrentConditionsControl.OnWeatherDocumentChanged));
        public WeatherDocument WeatherConditions
        {
            get { return (WeatherDocument)GetValue(WeatherConditionsProperty); }
            set { SetValue(WeatherConditionsProperty, value); }
        }
        private static void OnWeatherDocumentChanged(
            DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // If the document is ready, then show it!
            
            CurrentConditionsControl ccc = obj as CurrentConditionsControl;
            // A null document changes nothing on screen, so whatever was showing, weather or
            // cover, stays.
            if (ccc.WeatherConditions != null)
            {
                // Any status other than "OK" leaves the panels alone and replaces the cover text
                // with the timeout message below.
                if (ccc.WeatherConditions.Status == "OK")
                {
                    DateTime date = DateTime.Now;
                    try {
                        // If Time does not parse, the exception is swallowed and the local current
                        // time is shown instead.
                        date = DateTime.Parse(ccc.WeatherConditions.Time);
                    }
                    catch(Exception) { };
                    // Show the observation day, date and time
                    ccc.DateTimeString =
                        ccc.WeatherConditions.GetDayName(1) + " " +
                        ccc.WeatherConditions.GetObservationDate(1) + " " +
                        date.ToShortTimeString();

                    WeatherDocument wc = (WeatherDocument)args.NewValue;


                    // Empty pressure or visibility strings collapse their panels, so no blank row
                    // is shown.
                    if (wc.CCPressure.Length == 0)
                        ccc.pnlPressure.Visibility = Visibility.Collapsed;
                    else
                        ccc.pnlPressure.Visibility = Visibility.Visible;

                    if (wc.CCVisibility.Length == 0)
                        ccc.pnlVisibility.Visibility = Visibility.Collapsed;
                    else
                        ccc.pnlVisibility.Visibility = Visibility.Visible;

                    // The thermometer and wind gauge take numbers; 999 marks a temperature the
                    // feed did not give, and an unknown direction hides the pointer.
                    int nValue;
                    // For example "72" sets 72, while "" or "N/A" sets 999; wind speed falls back
                    // to 0 in the same way.
                    ccc.m_ThermometerControl.Temperature = int.TryParse(wc.CCTemperature, out nValue) ? nValue : 999;
                    ccc.m_WindGuageControl.WindSpeed = int.TryParse(wc.CCWindSpeed, out nValue) ? nValue : 0;
                    ccc.m_WindGuageControl.WindDirection = wc.CCWindDirection;

                    // A fade begins only when an element sits fully at its starting opacity; the
                    // default HoldEnd fill keeps each finished value, so a repeated document
                    // starts no new fade.
                    if (ccc.bdrCover.Opacity == 1.0)
                    {
                        DoubleAnimation da = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(0.75));
                        ccc.bdrCover.BeginAnimation(UIElement.OpacityProperty, da);
                    }
                    if (ccc.bdrCurrentConditions.Opacity == 0.0)
                    {
                        DoubleAnimation da2 = new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(0.75));
                        ccc.bdrCurrentConditions.BeginAnimation(UIElement.OpacityProperty, da2);
                    }
                    if (ccc.bdrMiniForecast.Opacity == 0.0)
                    {
                        DoubleAnimation da3 = new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(0.75));
                        ccc.bdrMiniForecast.BeginAnimation(UIElement.OpacityProperty, da3);
                    }

                }
                else
                {
                    // Because of re-using the cached conditions, the error may be stale...
                    ccc.lblLoadingWeather.Inlines.Clear();
                    // Only the cover's text changes and no opacity is animated, so the message is
                    // seen only while the cover is already visible.
                    ccc.lblLoadingWeather.Inlines.Add(new Run("Weather loading operation timed out. Click "));
                    ccc.lblLoadingWeather.Inlines.Add(new Italic(new Run("Reload weather")));
                    ccc.lblLoadingWeather.Inlines.Add(new Run(" to try again later."));
                }
            }
        }

        #endregion

        #region "Routed Events"

        // SevenDayForecastClicked
        public static readonly RoutedEvent SevenDayForecastClickedEvent =
            EventManager.RegisterRoutedEvent("SevenDayForecastClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CurrentConditionsControl));

        #endregion


       
        /// <summary>
        /// Created on the first fade-out and reused after that; each arming yields one tick,
        /// because the tick disables the timer.
        /// </summary>
        DispatcherTimer m_timerLoadWeatherAfterFadeOut=null;
		public CurrentConditionsControl()
		{
			this.InitializeComponent();
            // Making the control its own DataContext lets the XAML bindings reach its dependency
            // properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Hides the conditions and the mini forecast, raises the cover with fresh "Loading
        /// weather..." text, then arms the timer. The one-second interval outlasts the 0.75-second
        /// fades, so the tick comes after they settle.
        /// </summary>
        private void FadeOutCurrentConditions()
        {
            if (ClockSettings != null)
            {
                if (bdrCurrentConditions.Opacity == 1.0)
                {
                    DoubleAnimation da = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(0.75));
                    bdrCurrentConditions.BeginAnimation(UIElement.OpacityProperty, da);
                }
                if (bdrMiniForecast.Opacity == 1.0)
                {
                    DoubleAnimation da = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(0.75));
                    bdrMiniForecast.BeginAnimation(UIElement.OpacityProperty, da);
                }
                // The text is reset only when the cover was fully hidden, so a timeout message on
                // a cover that is already visible stays.
                if (bdrCover.Opacity == 0.0)
                {
                    lblLoadingWeather.Inlines.Clear();
                    lblLoadingWeather.Inlines.Add(new Run("Loading weather..."));
                    DoubleAnimation da = new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(0.75));
                    bdrCover.BeginAnimation(UIElement.OpacityProperty, da);
                }
                if (m_timerLoadWeatherAfterFadeOut == null)
                {
                    m_timerLoadWeatherAfterFadeOut = new DispatcherTimer();
                    m_timerLoadWeatherAfterFadeOut.Interval = TimeSpan.FromSeconds(1.0);
                    m_timerLoadWeatherAfterFadeOut.Tick += new EventHandler(m_timerLoadWeatherAfterFadeOut_Tick);
                }
                m_timerLoadWeatherAfterFadeOut.IsEnabled = true;
            }

        }
        private void m_timerLoadWeatherAfterFadeOut_Tick(object sender, EventArgs e)
        {
            m_timerLoadWeatherAfterFadeOut.IsEnabled = false;
            // The tab's clock may have been removed since the fade-out armed the timer.
            if (ClockSettings == null)
                return;
            // Reads the cached document for this clock's ID; assigning it below goes through
            // OnWeatherDocumentChanged, which fades the weather back in.
            WeatherDocument wd = BraveRel.App.g_AESpaceTimeData.GetWeatherConditionsByID(ClockSettings.ID);
            // Only fresh data is assigned, and it ends the pending request; stale or missing data
            // leaves the "Loading weather..." cover up and starts a fetch unless one is pending,
            // and the next fade-out takes its result from the cache.
            if (wd != null && DateTime.UtcNow.Ticks <= (wd.LastWeatherUpdate + TimeSpan.FromSeconds(BraveRel.SpaceTime.SpaceTimeManager.g_nWeatherUpdateSeconds)).Ticks)
            {
                ClockSettings.WeatherRequested = false;
                WeatherConditions = wd;
            }
            else if (BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked && !ClockSettings.WeatherRequested)
            {
                ClockSettings.WeatherRequested = true;
                new WeatherFetcher(this, ClockSettings);
            }
        }

        /// <summary>
        /// Raises the bubbling SevenDayForecastClicked event, so an ancestor element can handle it.
        /// </summary>
        private void linkWeeklyForecast_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs args = new RoutedEventArgs();
            args.RoutedEvent = CurrentConditionsControl.SevenDayForecastClickedEvent;
            this.RaiseEvent(args);
        }

        private void btnPoweredByAccuWeather(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens CCURL through the shell; any failure, including a null document or URL, is
                // swallowed and nothing opens.
                System.Diagnostics.Process.Start(WeatherConditions.CCURL);
            }
            catch (Exception) { }
        }
        
        /// <summary>
        /// Resets the cover text and asks the shared data object to refresh, without changing any
        /// opacity. Neither the sender nor the arguments are read, which is why the link handler
        /// can pass nulls.
        /// </summary>
        private void OnReloadWeather(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            lblLoadingWeather.Inlines.Clear();
            lblLoadingWeather.Inlines.Add(new Run("Loading weather..."));
            BraveRel.App.g_AESpaceTimeData.RefreshWeather();
        }


        private void lnkReloadWeather_Click(object sender, RoutedEventArgs e)
        {
            this.OnReloadWeather(null,null);
        }


        private void Image_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application until MouseLeave sets it back to
            // null.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Image_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
    }
}
