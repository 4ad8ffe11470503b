/*
 * Displays the weekly forecast from a WeatherDocument through XAML bindings, with the control as
 * its own DataContext. The change callback is empty, so a new document reaches the screen only
 * through those bindings. The control raises a bubbling MiniForecastClicked event from its link,
 * opens the forecast URL, and asks the shared data object to refresh the weather.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BraveRel.Controls
{
	/// <summary>
	/// Interaction logic for SevenDayForecast.xaml
	/// </summary>
    public partial class SevenDayForecast : System.Windows.Controls.UserControl
	{
        #region Dependendy Properties

        /// <summary>
        /// The default is a single WeatherDocumentDesigner, created at registration and shared as
        /// the default by every SevenDayForecast.
        /// </summary>
        public static readonly DependencyProperty WeatherConditionsProperty =
            DependencyProperty.Register("WeatherConditions", typeof(WeatherDocument), typeof(SevenDayForecast),
            new FrameworkPropertyMetadata(new WeatherDocumentDesigner(), FrameworkPropertyMetadataOptions.AffectsArrange, SevenDayForecast.OnWeatherDocumentChanged));
        public WeatherDocument WeatherConditions
        {
            get { return (WeatherDocument)GetValue(WeatherConditionsProperty); }
            set { SetValue(WeatherConditionsProperty, value); }
        }
        private static void OnWeatherDocumentChanged(
            DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
           
        }


        #endregion

        #region "Routed Events"

        // MiniForecastClicked
        public static readonly RoutedEvent MiniForecastClickedEvent =
            EventManager.RegisterRoutedEvent("MiniForecastClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SevenDayForecast));

        #endregion


		 public SevenDayForecast()
		{
			this.InitializeComponent();
            this.DataContext = this;			
        }



            /// <summary>
            /// Bubbles MiniForecastClicked up the element tree, so an ancestor can handle it.
            /// </summary>
            private void linkMiniForecast_Click(object sender, RoutedEventArgs e)
            {
                RoutedEventArgs args = new RoutedEventArgs();
                args.RoutedEvent = SevenDayForecast.MiniForecastClickedEvent;
                this.RaiseEvent(args);
            }

            private void btnPoweredByAccuWeather(object sender, RoutedEventArgs e)
            {
                try
                {
                    // A null document or URL, or a failed launch, ends in the empty catch and
                    // nothing opens.
                    System.Diagnostics.Process.Start(WeatherConditions.ForecastURL);
                }
                catch (Exception) { }
            }

            private void OnReloadWeather(object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
               // Unlike the current-conditions control, this sets no loading text before the
               // refresh.
               BraveRel.App.g_AESpaceTimeData.RefreshWeather();
            }

            private void Image_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
            {
                // The hand cursor applies to the whole application until MouseLeave resets
                // OverrideCursor to null.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            }

            private void Image_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
	}
}
