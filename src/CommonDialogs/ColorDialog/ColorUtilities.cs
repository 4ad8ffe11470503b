using System;
using System.Windows.Media;

namespace BraveRel.CommonDialogs.ColorDialog
{
    /// <summary>
    /// Colours for the clock glow that vary with the time: the hue goes once round the colour
    /// wheel per hour (by minute) or per half day / day (by hour), at full saturation and value.
    /// </summary>
    public static class ColorUtilities
    {
        /// <summary>
        /// Minute 0 is red (hue 0), each minute turns the hue 6 degrees.
        /// </summary>
        public static Color ColorFromMinute(int nMinute)
        {
            return ConvertHsvToRgb(new HsvColor((nMinute % 60) * 6.0, 1, 1));
        }

        /// <summary>
        /// A 24-hour face turns the hue 15 degrees an hour; a 12-hour face 30 degrees, so 1 and 13
        /// o'clock share a colour as they share a place on the dial.
        /// </summary>
        public static Color ColorFromHour(int nHour, bool b24Hour)
        {
            if (b24Hour)
            {
                return ConvertHsvToRgb(new HsvColor((nHour % 24) * 15.0, 1, 1));
            }
            return ConvertHsvToRgb(new HsvColor((nHour % 12) * 30.0, 1, 1));
        }

        /// <summary>
        /// H in degrees [0, 360), S and V in [0, 1].
        /// </summary>
        public static Color ConvertHsvToRgb(HsvColor hsv)
        {
            double h = hsv.H % 360.0;
            double c = hsv.V * hsv.S;
            double x = c * (1 - Math.Abs((h / 60.0) % 2 - 1));
            double m = hsv.V - c;
            double r = 0, g = 0, b = 0;
            switch ((int)(h / 60.0))
            {
                case 0: r = c; g = x; break;
                case 1: r = x; g = c; break;
                case 2: g = c; b = x; break;
                case 3: g = x; b = c; break;
                case 4: r = x; b = c; break;
                default: r = c; b = x; break;
            }
            return Color.FromRgb((byte)Math.Round((r + m) * 255), (byte)Math.Round((g + m) * 255), (byte)Math.Round((b + m) * 255));
        }
    }
}
