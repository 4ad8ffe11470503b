/*
 * Animates a thermometer graphic whenever its Temperature dependency property changes. The
 * property's change callback passes the new value to SetThermometer, which clamps it to 0–100 and
 * animates the marker's offset, the pole's height and the pole's top edge from the last recorded
 * reading to the new one. The field m_nTempDegrees carries that last reading between calls, so
 * each animation starts where the previous one ended.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Diagnostics;

namespace BraveRel.Controls
{
    public partial class ThermometerControl : UserControl
    {
        /// <summary>
        /// A change also invalidates arrangement. WPF runs the callback only when the value
        /// actually differs, so the default of 0 on its own never starts an animation.
        /// </summary>
        public static readonly DependencyProperty TemperatureProperty =
            DependencyProperty.Register("Temperature", typeof(int), typeof(ThermometerControl),
                 new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsArrange, OnTemperatureChanged));

        public int Temperature
        {
            get { return (int)GetValue(TemperatureProperty); }
            set { SetValue(TemperatureProperty, value); }
        }

        private static void OnTemperatureChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The Temperature DependencyProperty has changed, so
            // reset the temperature on the thermometer (clamped to [0,100])
            ThermometerControl tc = obj as ThermometerControl;

            tc.SetThermometer((int)args.NewValue);
        }

        public ThermometerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starting point for the next set of animations, in the same units as Temperature. A 999
        /// reading leaves it unchanged.
        /// </summary>
        private int m_nTempDegrees = 50;

        private void SetThermometer(int nTemp)
        {
            // The value 999 skips clamping: it fades the marker out over half a second and returns
            // before any position animation starts or m_nTempDegrees changes.
            if( nTemp == 999)
            {
                DoubleAnimation da = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(.5));
                polyTemperature.BeginAnimation(UIElement.OpacityProperty, da);
                return;
            }

            // A valid reading fades the marker back in from wherever a 999 left it.
            polyTemperature.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1.0, TimeSpan.FromSeconds(.5)));

            Trace.WriteLine("Old temp: " + m_nTempDegrees.ToString());

            int nNewTemp = nTemp;
            if( nNewTemp > 100 )
            {
                nNewTemp = 100;
            }
            else if( nNewTemp < 0 )
            {
                nNewTemp = 0;
            }

            Trace.WriteLine("New temp: " + nNewTemp.ToString());

            // Make the Y Translation equal to the new temperature,
            //  make the Height of the rectPole equal to the same thing,
            //  and make the Canvas Top ( "107 - pole height" )
            DoubleAnimation daPolyTemp = new DoubleAnimation(-m_nTempDegrees, -nNewTemp, TimeSpan.FromSeconds(1));
            polyTempTranslate.BeginAnimation(TranslateTransform.YProperty, daPolyTemp);

            DoubleAnimation daPole = new DoubleAnimation(m_nTempDegrees, nNewTemp, TimeSpan.FromSeconds(1));
            rectPole.BeginAnimation(Rectangle.HeightProperty, daPole);

            // Top moves opposite to Height, so the pole's bottom edge stays at 107. For example,
            // with an old reading of 50 and a request of 120 (clamped to 100), the height goes
            // from 50 to 100 and Top goes from 57 to 7.
            DoubleAnimation daPoleCanvas = new DoubleAnimation(107 - m_nTempDegrees, 107 - nNewTemp, TimeSpan.FromSeconds(1));
            rectPole.BeginAnimation(Canvas.TopProperty, daPoleCanvas);

            m_nTempDegrees = nNewTemp;
        }
    }
}
