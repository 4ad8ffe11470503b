/*
 * Shows a wind speed value with a unit label and a compass pointer that rotates to match a wind
 * direction string. Setting WindSpeed writes the number into txtSpeed and picks "kph" or "mph"
 * from the saved TemperatureUnits setting. Setting WindDirection maps a compass point to degrees
 * and hands the result to SetWindGuage. SetWindGuage fades the pointer out for an unknown
 * direction, or fades it in and animates rotPointer to the new angle. The last angle is kept in
 * m_nWindDirection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using BraveRel.Properties;
using System.Windows.Media.Animation;

namespace BraveRel.Controls
{
	/// <summary>
	/// Interaction logic for WindGuageControl.xaml
	/// </summary>
	public partial class WindGuageControl
	{
        #region Dependancy Properties

        /// <summary>
        /// AffectsArrange asks for a new layout pass on each change, and the callback refreshes the
        /// text.
        /// </summary>
        public static readonly DependencyProperty WindSpeedProperty
            = DependencyProperty.Register("WindSpeed", typeof(Int32),
                    typeof(WindGuageControl),
                    new FrameworkPropertyMetadata(0,
                        FrameworkPropertyMetadataOptions.AffectsArrange,
                        OnWindSpeedChanged));

        public int WindSpeed
        {
            get { return (int)GetValue(WindSpeedProperty); }
            set { SetValue(WindSpeedProperty, value); }
        }

        static void OnWindSpeedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctlWindGuageControl = obj as WindGuageControl;
            ctlWindGuageControl.txtSpeed.Text = ((int)args.NewValue).ToString();
            // The unit label is checked again only when the speed value actually changes, so a new
            // unit setting shows up on the next different speed.
            if (Settings.Default.TemperatureUnits.StartsWith("C"))
            {
                ctlWindGuageControl.lblSpeed.Text = "kph";
            }
            else
            {
                ctlWindGuageControl.lblSpeed.Text = "mph";
            }
        }

        /// <summary>
        /// The default "NONE" matches no compass case below.
        /// </summary>
        public static readonly DependencyProperty WindDirectionProperty
            = DependencyProperty.Register("WindDirection", typeof(String),
                    typeof(WindGuageControl),
                    new FrameworkPropertyMetadata("NONE",
                        FrameworkPropertyMetadataOptions.AffectsArrange,
                        OnWindDirectionChanged));

        public string WindDirection
        {
            get { return (string)GetValue(WindDirectionProperty); }
            set { SetValue(WindDirectionProperty, value); }
        }

        static void OnWindDirectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctlWindGuageControl = obj as WindGuageControl;
            // 999 is the marker for a direction that has no known angle, and SetWindGuage checks
            // for it.
            int nDegrees = 999;
            // Matching is exact and case-sensitive, so a lowercase or padded value, or null, falls
            // to the default case.
            switch ((string)args.NewValue)
            {
                case "N":
                    nDegrees = 000;
                    break;
                case "S":
                    nDegrees = 180;
                    break;
                case "E":
                    nDegrees = 090;
                    break;
                case "W":
                    nDegrees = 270;
                    break;
                case "NE":
                    nDegrees = 045;
                    break;
                case "SE":
                    nDegrees = 135;
                    break;
                case "SW":
                    nDegrees = 225;
                    break;
                case "NW":
                    nDegrees = 315;
                    break;
                case "NNE":
                    nDegrees = 030;
                    break;
                case "ENE":
                    nDegrees = 060;
                    break;
                case "ESE":
                    nDegrees = 120;
                    break;
                case "SSE":
                    nDegrees = 165;
                    break;
                case "NNW":
                    nDegrees = 330;
                    break;
                case "WNW":
                    nDegrees = 290;
                    break;
                case "WSW":
                    nDegrees = 240;
                    break;
                case "SSW":
                    nDegrees = 210;
                    break;
                default:
                    nDegrees = 999;
                    break;
            }
            ctlWindGuageControl.SetWindGuage(nDegrees);
        }

        #endregion Dependancy Properties

        // Constructor
        public WindGuageControl()
        {
            InitializeComponent();
        }

        //Private Members
        private void SetWindGuage(int nDegrees)
        {
            // The pointer fades out, but its rotation and m_nWindDirection are left as they are,
            // so the next known direction animates from the last shown angle.
            if (nDegrees == 999)
            {
                DoubleAnimation animFadeOut = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(0.5));
                polyPointer.BeginAnimation(Polygon.OpacityProperty, animFadeOut);
            }
            else
            {
                DoubleAnimation animFadeIn = new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(0.5));
                polyPointer.BeginAnimation(Polygon.OpacityProperty, animFadeIn);

                // The start value is the stored angle, so a change that arrives mid-animation
                // jumps back to that angle first. The angle moves in a straight line, so going
                // from 270 to "NE" (45) turns back through 225 degrees instead of forward through
                // 135.
                DoubleAnimation animFromCurrentToRequiredPosition = new DoubleAnimation(m_nWindDirection, nDegrees, TimeSpan.FromSeconds(1.0));
                rotPointer.BeginAnimation(RotateTransform.AngleProperty, animFromCurrentToRequiredPosition);

                // Saved here so the next animation can start from it.
                m_nWindDirection = nDegrees;
            }
        }

        /// <summary>
        /// Begins at 0, so the first animated direction swings from north.
        /// </summary>
        private Int32 m_nWindDirection = new Int32();
	}
}
