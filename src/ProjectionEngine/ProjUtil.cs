using System;
using System.Globalization;

namespace BraveRel.ProjectionEngine
{
    /// <summary>
    /// Angle constants and conversions shared by the projections and the astronomy code.
    /// </summary>
    public static class ProjUtil
    {
        public const double PI = Math.PI;
        public const double TWOPI = 2.0 * Math.PI;
        public const double HALFPI = Math.PI / 2.0;
        public const double DEG_TO_RAD = Math.PI / 180.0;
        public const double RAD_TO_DEG = 180.0 / Math.PI;
        /// <summary>
        /// Arcseconds to radians.
        /// </summary>
        public const double SToR = Math.PI / (180.0 * 3600.0);
        /// <summary>
        /// An angle of a day in radians (2π = 24 h) to hours.
        /// </summary>
        public const double RToH = 12.0 / Math.PI;
        /// <summary>
        /// Seconds to Julian centuries.
        /// </summary>
        public const double secToT = 1.0 / (86400.0 * 36525.0);
        /// <summary>
        /// Equatorial radius of the Earth in km.
        /// </summary>
        public const double EarthRad = 6378.14;
        /// <summary>
        /// Standard altitude of a planet's centre at rising and setting (-34' of refraction), in
        /// radians.
        /// </summary>
        public const double h0Planet = -34.0 / 60.0 * DEG_TO_RAD;

        /// <summary>
        /// DegreesToString flags: DTS_ENOUGH leaves out zero seconds (and then zero minutes),
        /// DTS_LETTERNS / DTS_LETTEREW write N/S or E/W in place of the sign.
        /// </summary>
        public const int DTS_ENOUGH = 1;
        public const int DTS_LETTERNS = 2;
        public const int DTS_LETTEREW = 4;

        public static double dsin(double deg)
        {
            return Math.Sin(deg * DEG_TO_RAD);
        }

        public static double dcos(double deg)
        {
            return Math.Cos(deg * DEG_TO_RAD);
        }

        /// <summary>
        /// Reads degrees, optionally followed by minutes and seconds ("10d30'15\"W", "-71.5") and
        /// returns radians. A trailing S or W makes the angle negative.
        /// </summary>
        public static double DMSToR(string strDMS)
        {
            string[] parts = strDMS.Trim().Split(new char[] { 'd', 'D', '\'', '"' }, StringSplitOptions.RemoveEmptyEntries);
            double fValue = 0.0;
            double fScale = 1.0;
            bool bNegative = false;
            foreach (string part in parts)
            {
                string str = part.Trim();
                char c = Char.ToUpperInvariant(str[str.Length - 1]);
                if (c == 'N' || c == 'S' || c == 'E' || c == 'W')
                {
                    bNegative |= (c == 'S' || c == 'W');
                    str = str.Substring(0, str.Length - 1);
                }
                if (str.Length == 0)
                    continue;
                double f = Double.Parse(str, CultureInfo.InvariantCulture);
                if (f < 0 || str.StartsWith("-"))
                {
                    bNegative = !bNegative;
                    f = Math.Abs(f);
                }
                fValue += f / fScale;
                fScale *= 60.0;
            }
            return (bNegative ? -fValue : fValue) * DEG_TO_RAD;
        }

        /// <summary>
        /// Writes decimal degrees as degrees, minutes and seconds, e.g. 47°36'22"N.
        /// </summary>
        public static string DegreesToString(double fDegrees, int nFlags)
        {
            long nSeconds = (long)Math.Round(Math.Abs(fDegrees) * 3600.0);
            long nDeg = nSeconds / 3600;
            long nMin = (nSeconds / 60) % 60;
            long nSec = nSeconds % 60;

            string str = nDeg.ToString() + "°";
            if ((nFlags & DTS_ENOUGH) == 0 || nMin != 0 || nSec != 0)
                str += nMin.ToString("00") + "'";
            if ((nFlags & DTS_ENOUGH) == 0 || nSec != 0)
                str += nSec.ToString("00") + "\"";

            if ((nFlags & DTS_LETTERNS) != 0)
                str += (fDegrees < 0) ? "S" : "N";
            else if ((nFlags & DTS_LETTEREW) != 0)
                str += (fDegrees < 0) ? "W" : "E";
            else if (fDegrees < 0 && nSeconds != 0)
                str = "-" + str;
            return str;
        }
    }
}
