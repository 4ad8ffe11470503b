/*
 * Shows the temperature part of a weather report and hides the real-feel and dew-point panels when
 * the assigned document has no text for them. Setting WeatherConditions fires
 * OnWeatherDocumentChanged, which reads the new document and sets each panel's visibility
 * independently.
 */
using System.Windows;
using System.Windows.Controls;

namespace BraveRel.Controls
{
    /// <summary>
    /// Interaction logic for TemperatureInfoControl.xaml
    /// </summary>
    public partial class TemperatureInfoControl : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Defaults to null; WPF runs the callback only when the value actually changes, and
        /// AffectsArrange re-runs arrangement so collapsed panels give up their space.
        /// </summary>
        public static readonly DependencyProperty WeatherConditionsProperty = DependencyProperty.Register("WeatherConditions", typeof(WeatherDocument), typeof(TemperatureInfoControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange, OnWeatherDocumentChanged));
        public WeatherDocument WeatherConditions{ get { return (WeatherDocument)GetValue( WeatherConditionsProperty); } set { SetValue( WeatherConditionsProperty, value ); } }
        static void OnWeatherDocumentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            TemperatureInfoControl oSelf = obj as TemperatureInfoControl;
            WeatherDocument doc = (WeatherDocument)args.NewValue;
            // A null document skips both checks, so the panels keep whatever visibility the
            // previous document left.
            if (doc != null)
            {
                // For example, an empty CCRealFeel with a non-empty CCDewPoint collapses only the
                // real-feel panel.
                if (doc.CCRealFeel.Length == 0)
                {
                    oSelf.pnlRealFeel.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    oSelf.pnlRealFeel.Visibility = System.Windows.Visibility.Visible;
                }
                if (doc.CCDewPoint.Length == 0)
                {
                    oSelf.pnlDewPoint.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    oSelf.pnlDewPoint.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        public TemperatureInfoControl()
        {
            InitializeComponent();
        }


    }
}
