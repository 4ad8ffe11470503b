/*
 * Draws one seven-segment digit by filling seven named segment shapes with either an "on" or an
 * "off" brush. Setting DigitValue triggers SetDigitValue, which picks the on/off pattern for
 * values 0 to 9 and turns all segments off for -1. The two colour properties only replace the
 * cached brushes used by that method. Segments already drawn keep their old brush until DigitValue
 * changes again. A caller that changes colours and wants them shown must therefore set a new
 * DigitValue afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BraveRel.Controls {
	/// <summary>
	/// Interaction logic for SevenSegmentDigit.xaml
	/// </summary>
	public partial class SevenSegmentDigit : UserControl {
		#region Dependency Properties
		
		/// <summary>
		/// The default matches the initial value of m_brOnColor, because change callbacks never run
		/// for a default and the brush field must already hold that colour.
		/// </summary>
		public static readonly DependencyProperty DigitOnColorProperty =
		 DependencyProperty.Register("DigitOnColor", typeof(Color), typeof(SevenSegmentDigit),
		 new UIPropertyMetadata(Color.FromRgb(116, 248, 255),
		 new PropertyChangedCallback(OnDigitOnColorChanged)));

		public Color DigitOnColor {
			get { return (Color)GetValue(DigitOnColorProperty); }
			set { SetValue(DigitOnColorProperty, value); }
		}

		/// <summary>
		/// Only swaps the cached brush. Segments already filled keep the old brush until
		/// SetDigitValue runs again.
		/// </summary>
		private static void OnDigitOnColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			SevenSegmentDigit ctl = obj as SevenSegmentDigit;
            ctl.m_brOnColor = new SolidColorBrush((Color)args.NewValue);
		}

        public static readonly DependencyProperty DigitOffColorProperty =
         DependencyProperty.Register("DigitOffColor", typeof(Color), typeof(SevenSegmentDigit),
         new UIPropertyMetadata(Color.FromArgb(64, 192, 192, 192),
         new PropertyChangedCallback(OnDigitOffColorChanged)));

        public Color DigitOffColor {
            get { return (Color)GetValue(DigitOffColorProperty); }
            set { SetValue(DigitOffColorProperty, value); }
        }

        private static void OnDigitOffColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            SevenSegmentDigit ctl = obj as SevenSegmentDigit;
            ctl.m_brOffColor = new SolidColorBrush((Color)args.NewValue);
        }

        /// <summary>
        /// Expected range is -1 to 9. The callback runs only on an actual change, so setting the
        /// current value again does not repaint. The default 0 is never pushed through
        /// SetDigitValue.
        /// </summary>
        public static readonly DependencyProperty DigitValueProperty =
         DependencyProperty.Register("DigitValue", typeof(int), typeof(SevenSegmentDigit),
         new UIPropertyMetadata(0,
         new PropertyChangedCallback(OnDigitValueChanged)));

        public int DigitValue {
            get { return (int)GetValue(DigitValueProperty); }
            set { SetValue(DigitValueProperty, value); }
        }

        private static void OnDigitValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            SevenSegmentDigit ctl = obj as SevenSegmentDigit;
            ctl.SetDigitValue((int)args.NewValue);
        }

		#endregion

        /// <summary>
        /// Brushes shared by all seven segments. They start with the same colours as the two
        /// properties' defaults, so drawing is consistent before any colour is set.
        /// </summary>
        private SolidColorBrush m_brOnColor = new SolidColorBrush(Color.FromRgb(116, 248, 255));
        private SolidColorBrush m_brOffColor = new SolidColorBrush(Color.FromArgb(64, 192, 192, 192));

		public SevenSegmentDigit() {
			this.InitializeComponent();
		}
        /// <summary>
        /// Applies one fixed on/off pattern per value. The patterns follow the usual segment
        /// lettering: A top, B upper right, C lower right, D bottom, E lower left, F upper left, G
        /// middle.
        /// </summary>
        private void SetDigitValue(int nValue) {
            switch (nValue) {
                // -1 is the blank state used by the clock control before it writes new digits.
                case -1:
                    SegmentA.Fill = m_brOffColor;
                    SegmentB.Fill = m_brOffColor;
                    SegmentC.Fill = m_brOffColor;
                    SegmentD.Fill = m_brOffColor;
                    SegmentE.Fill = m_brOffColor;
                    SegmentF.Fill = m_brOffColor;
                    SegmentG.Fill = m_brOffColor;
                    break;
                // Zero lights every segment except the middle bar G.
                case 0:
                    SegmentA.Fill = m_brOnColor;
                    SegmentB.Fill = m_brOnColor;
                    SegmentC.Fill = m_brOnColor;
                    SegmentD.Fill = m_brOnColor;
                    SegmentE.Fill = m_brOnColor;
                    SegmentF.Fill = m_brOnColor;
                    SegmentG.Fill = m_brOffColor;
                    break;
                case 1:
                    SegmentA.Fill = m_brOffColor;
                    SegmentB.Fill = m_brOnColor;
                    SegmentC.Fill = m_brOnColor;
                    SegmentD.Fill = m_brOffColor;
                    SegmentE.Fill = m_brOffColor;
                    SegmentF.Fill = m_brOffColor;
                    SegmentG.Fill = m_brOffColor;
                    break;
                case 2:
                    SegmentA.Fill = m_brOnColor;
                    SegmentB.Fill = m_brOnColor;
                    SegmentC.Fill = m_brOffColor;
                    SegmentD.Fill = m_brOnColor;
                    SegmentE.Fill = m_brOnColor;
                    SegmentF.Fill = m_brOffColor;
                    SegmentG.Fill = m_brOnColor;
                    break;
                case 3:
                    SegmentA.Fill = m_brOnColor;
                    SegmentB.Fill = m_brOnColor;
                    SegmentC.Fill = m_brOnColor;
                    SegmentD.Fill = m_brOnColor;
                    SegmentE.Fill = m_brOffColor;
                    SegmentF.Fill = m_brOffColor;
                    SegmentG.Fill = m_brOnColor;
                    break;
                case 4:
                    SegmentA.Fill = m_brOffColor;
                    SegmentB.Fill = m_brOnColor;
                    SegmentC.Fill = m_brOnColor;
                    SegmentD.Fill = m_brOffColor;
                    SegmentE.Fill = m_brOffColor;
                    SegmentF.Fill = m_brOnColor;
                    SegmentG.Fill = m_brOnColor;
                    break;
                case 5:
                    SegmentA.Fill = m_brOnColor;
                    SegmentB.Fill = m_brOffColor;
                    SegmentC.Fill = m_brOnColor;
                    SegmentD.Fill = m_brOnColor;
                    SegmentE.Fill = m_brOffColor;
                    SegmentF.Fill = m_brOnColor;
                    SegmentG.Fill = m_brOnColor;
                    break;
                case 6:
                    SegmentA.Fill = m_brOnColor;
                    SegmentB.Fill = m_brOffColor;
                    SegmentC.Fill = m_brOnColor;
                    SegmentD.Fill = m_brOnColor;
                    SegmentE.Fill = m_brOnColor;
                    SegmentF.Fill = m_brOnColor;
                    SegmentG.Fill = m_brOnColor;
                    break;
                case 7:
                    SegmentA.Fill = m_brOnColor;
                    SegmentB.Fill = m_brOnColor;
                    SegmentC.Fill = m_brOnColor;
                    SegmentD.Fill = m_brOffColor;
                    SegmentE.Fill = m_brOffColor;
                    SegmentF.Fill = m_brOffColor;
                    SegmentG.Fill = m_brOffColor;
                    break;
                case 8:
                    SegmentA.Fill = m_brOnColor;
                    SegmentB.Fill = m_brOnColor;
                    SegmentC.Fill = m_brOnColor;
                    SegmentD.Fill = m_brOnColor;
                    SegmentE.Fill = m_brOnColor;
                    SegmentF.Fill = m_brOnColor;
                    SegmentG.Fill = m_brOnColor;
                    break;
                case 9:
                    SegmentA.Fill = m_brOnColor;
                    SegmentB.Fill = m_brOnColor;
                    SegmentC.Fill = m_brOnColor;
                    SegmentD.Fill = m_brOffColor;
                    SegmentE.Fill = m_brOffColor;
                    SegmentF.Fill = m_brOnColor;
                    SegmentG.Fill = m_brOnColor;
                    break;
                // Any value outside -1 to 9 leaves every segment's fill as it was.
                default:
                    break;
            }
            return;
        }
	}
}
