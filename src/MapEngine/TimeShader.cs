/*
 * Builds a map image that blends a day picture into a night picture along the sun's terminator,
 * for the current or frozen time. CreateDayNightImage calls FindStartStopPoints once per shade
 * level to record, for every screen row, the columns where that level's terminator crosses the
 * row. It then blends the spans between neighbouring crossings with shadeportion. The sun's
 * position comes from sunpos, obliqeq and gmst, and points are placed through
 * MapBaseObject.GeoToScreen. The pixel buffers are fields so that shadeportion can reach them, and
 * they are cleared before the image is returned.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows;

using BraveRel.SpaceTime;
using BraveRel.ProjectionEngine;
 
namespace BraveRel.MapEngine
{
    public class TimeShader
    {
        /// <summary>
        /// Level 0 is pure night and level 19 is pure day; the levels in between step the
        /// terminator by c_ShadeDegrees / c_ShadeLevels, so 2.5 / 20 = 0.125 degrees per level.
        /// </summary>
        const int c_ShadeLevels = 20;
        const double c_ShadeDegrees = 2.5;
        public TimeShader()
        {
        }

        public MapBase MapBaseObject
        {
            get { return m_MapBase; }
            set { m_MapBase = value; }
        }
        public string DayFilePath
        {
            get { return m_strDayFilePath; }
            set { m_strDayFilePath = value; }
        }
        public string NightFilePath
        {
            get { return m_strNightFilePath; }
            set { m_strNightFilePath = value; }
        }
        /// <summary>
        /// CreateDayNightImage overwrites this from App.g_ndtFreezeTime on every call, so a value
        /// set here does not survive into the next image.
        /// </summary>
        public bool Frozen
        {
            get { return m_bFrozen; }
            set { m_bFrozen = value; }
        }
        /// <summary>
        /// Holds "OK" or the reason for the most recent null result from CreateDayNightImage.
        /// </summary>
        public string Status
        {
            get { return m_strStatus; }
        }

        MapBase m_MapBase;
        DateTime m_dtFreezeTime = DateTime.UtcNow;
        bool m_bFrozen = false;
        double m_fJulianOffset = -0.005;
        string m_strDayFilePath = "";
        string m_strNightFilePath = "";
        string m_strStatus = "OK";
        byte[] m_arByteDay = null;
        byte[] m_arByteNight = null;
        byte[] m_arByteFinal = null;

        public BitmapSource CreateDayNightImage()
        {
            if (m_strDayFilePath.Length == 0 || m_strNightFilePath.Length == 0)
            {
                m_strStatus = "Paths to day and night images must be set first";
                return null;
            }
            if (m_MapBase == null)
            {
                m_strStatus = "Map base object not set";
                return null;
            }
            // A global freeze time pins the sun to that moment; without one, FindStartStopPoints
            // uses DateTime.UtcNow.
            if (App.g_ndtFreezeTime.HasValue)
            {
                m_bFrozen = true;
                m_dtFreezeTime = (DateTime)App.g_ndtFreezeTime;
            }
            else
                m_bFrozen = false;
            BitmapImage bmpDay = new BitmapImage(new Uri(m_strDayFilePath));
            if (bmpDay != null)
            {
                int BytesPerPixel = bmpDay.Format.BitsPerPixel / 8;
                int nPixelWidth = bmpDay.PixelWidth;
                int nPixelHeight = bmpDay.PixelHeight;
                // The night image is copied with the day image's bytes per pixel, and shadeportion
                // reads both buffers at the same offsets, so the two images must match in size and
                // pixel format.
                m_arByteDay = new byte[bmpDay.PixelWidth * bmpDay.PixelHeight * BytesPerPixel];
                bmpDay.CopyPixels(m_arByteDay, bmpDay.PixelWidth * BytesPerPixel, 0);
                BitmapSource bmpNight = new BitmapImage(new Uri(m_strNightFilePath));
                if (bmpNight != null)
                {
                    m_arByteNight = new byte[bmpNight.PixelWidth * bmpNight.PixelHeight * BytesPerPixel];
                    bmpNight.CopyPixels(m_arByteNight, bmpNight.PixelWidth * BytesPerPixel, 0);
                    m_arByteFinal = new byte[bmpDay.PixelWidth * bmpDay.PixelHeight * BytesPerPixel];
                    // The final buffer starts as a copy of the day image, so any pixel that no
                    // span covers stays pure day.
                    bmpDay.CopyPixels(m_arByteFinal, bmpDay.PixelWidth * BytesPerPixel, 0);
                    {
                        // Each level uses two entries per screen row: even index = crossing from
                        // the first longitude, odd index = the mirrored crossing.
                        int[,] pStartStop = new int[c_ShadeLevels, bmpDay.PixelHeight * 2];
                        // Level ii uses the angle SunsetAngle − 2.5° × ii / 20 in radians; for
                        // example, ii = 10 gives SunsetAngle − 1.25°.
                        for (int ii = 0; ii < c_ShadeLevels; ++ii)
                            FindStartStopPoints(ii, pStartStop, nPixelHeight, RiseSetInfo.SunsetAngle - c_ShadeDegrees * ProjUtil.DEG_TO_RAD * ii / c_ShadeLevels);
                        bool bProjIsLatLon = false;
                        // Spans that wrap past the right edge are shaded only when the projection
                        // definition contains "latlon"; in other projections those spans are
                        // skipped.
                        if (m_MapBase.ProjectionDefinition.IndexOf("latlon") != -1)
                            bProjIsLatLon = true;
                        for (int jj = 0; jj < nPixelHeight; ++jj)
                        {
                            // Table rows are read bottom-up: for an image 512 pixels high, pixel
                            // row jj = 0 uses entries 1022/1023, which belong to screen Y 511.
                            int row = (nPixelHeight - jj - 1) * 2;
                            int nLineAddress = nPixelWidth * BytesPerPixel * jj;
                            int ii;
                            // Walks from the day side toward night, shading the band between level
                            // ii and level ii − 1 at level ii's blend weight.
                            for (ii = c_ShadeLevels - 1, ii = c_ShadeLevels - 1; ii > 0; --ii)
                            {
                                int x = pStartStop[ii, row];
                                int xstart = pStartStop[ii - 1, row];
                                int xstop1 = pStartStop[ii - 1, row + 1];
                                if (x == -1)
                                {
                                    // an anomaly - ends but no starts, so shade wavefront to the end until all shading gets to spread ahead to the left end
                                    if (xstop1 < xstart)
                                        shadeportion(xstop1, xstart, nLineAddress, ii, BytesPerPixel);
                                    else if (xstop1 > xstart)
                                    {
                                        if (bProjIsLatLon)
                                        {
                                            shadeportion(xstop1, nPixelWidth, nLineAddress, ii, BytesPerPixel);
                                            shadeportion(0, xstart, nLineAddress, ii, BytesPerPixel);
                                        }
                                    }
                                }
                                else if (xstart != xstop1)
                                {
                                    if (x == -1 && xstart != -1)
                                        x = 0;
                                    if (x < xstart)  // 0 . xstart . x . nPixelWidth
                                        shadeportion(x, xstart, nLineAddress, ii, BytesPerPixel);
                                    else if (x > xstart)
                                    {
                                        if (bProjIsLatLon)
                                        {
                                            shadeportion(x, nPixelWidth, nLineAddress, ii, BytesPerPixel);
                                            shadeportion(0, xstart, nLineAddress, ii, BytesPerPixel);
                                        }
                                    }
                                }
                                else
                                {
                                    int xstop = pStartStop[ii, row + 1];
                                    shadeportion(x, xstop, nLineAddress, ii, BytesPerPixel);
                                }
                            }
                            // The descending loop exits with ii = 0, so the night spans below
                            // blend at level 0, which gives pure night pixels.
                            int nNightStart = pStartStop[0, row];
                            int nNightStop = pStartStop[0, row + 1];
                            // A start of −1 marks a row with no crossing that FindStartStopPoints
                            // filled as night, so the whole row is shaded.
                            if (nNightStart == -1)
                                shadeportion(0, nPixelWidth, nLineAddress, ii, BytesPerPixel);
                            // When start is greater than stop, the night span wraps: it runs from
                            // start to the right edge and from the left edge to stop.
                            if (nNightStart > nNightStop)
                            {
                                shadeportion(nNightStart, nPixelWidth, nLineAddress, ii, BytesPerPixel);
                                shadeportion(0, nNightStop, nLineAddress, ii, BytesPerPixel);
                            }
                            if (nNightStart < nNightStop)
                                shadeportion(nNightStart, nNightStop, nLineAddress, ii, BytesPerPixel);

                            // A second pass shades the bands on the stop side of the night region,
                            // between level ii − 1's stop and level ii's stop.
                            for (ii = 1; ii < c_ShadeLevels; ++ii)
                            {
                                int xx2 = pStartStop[ii, row + 1];
                                if (xx2 != -1)
                                {
                                    int xstart = pStartStop[ii - 1, row];
                                    int xstop = pStartStop[ii - 1, row + 1];
                                    if (xstart != xstop)  // 0 . xstart . x . nPixelWidth
                                    {
                                        if (xstop < xx2)
                                            shadeportion(xstop, xx2, nLineAddress, ii, BytesPerPixel);
                                        else if (xstop > xx2)
                                        {
                                            // place wavefront to the other end of the screen
                                            if (bProjIsLatLon)
                                            {
                                                shadeportion(xstop, nPixelWidth, nLineAddress, ii, BytesPerPixel);
                                                shadeportion(0, xx2, nLineAddress, ii, BytesPerPixel);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        int xstart0 = pStartStop[ii, row];
                                        shadeportion(xstart0, xx2, nLineAddress, ii, BytesPerPixel);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The result is built at 96 dpi with the day image's format and stride.
            BitmapSource bmp = BitmapSource.Create(
                bmpDay.PixelWidth,
                bmpDay.PixelHeight,
                96,
                96,
                bmpDay.Format,
                null,
                m_arByteFinal,
                bmpDay.PixelWidth * (bmpDay.Format.BitsPerPixel / 8));
            // The buffers are dropped and collected, and Freeze makes the bitmap immutable so
            // other threads can use it.
            m_arByteDay = m_arByteNight = m_arByteFinal = null;
            GC.Collect();
            bmp.Freeze();
            return bmp;
        }

        /// <summary>
        /// Blends the columns from xstart up to, but not including, xstop, one byte at a time, with
        /// integer weights level/19 for day and (19 − level)/19 for night. For example, level 10,
        /// day 200 and night 50 give 10·200/19 = 105 and 9·50/19 = 23, so the byte is 128. When
        /// xstop ≤ xstart nothing is written.
        /// </summary>
        private void shadeportion(int xstart, int xstop, int nLineAddress, int shadelevel, int nBytes)
        {
            for (int ii = nLineAddress + xstart * nBytes; ii < nLineAddress + xstop * nBytes; ++ii)
                m_arByteFinal[ii] = (byte)(shadelevel * m_arByteDay[ii] / (c_ShadeLevels - 1) + ((c_ShadeLevels - shadelevel - 1) * m_arByteNight[ii] / (c_ShadeLevels - 1)));
        }

        /// <summary>
        /// Returns sidereal time in hours, folded into [0, 24); for example, 30 gives 6.
        /// FindStartStopPoints multiplies the result by 15 to get degrees.
        /// </summary>
        double gmst(double jd)
        {
            double tmp = (Math.Floor(jd + .5) - .5 - 2415020.0) / AstroTime.JulianCenturyConstant;
            double sidtim0 = 6.6460656 + (2400.051262 * tmp) + .00002581 * tmp * tmp;
            tmp = jd + .5 - Math.Floor(jd + .5);
            sidtim0 += tmp * 24.0 * 1.002737908;
            sidtim0 -= 24 * (Math.Floor(sidtim0 / 24.0));
            return sidtim0;
        }

        private void FindStartStopPoints(int nShade, int[,] pStartStop, int ypoints, double theta)
        {
            // The time is read again for every shade level, so levels in one image can differ
            // slightly unless the time is frozen.
            AstroTime astro = new AstroTime(DateTime.UtcNow);
            if (m_bFrozen)
                astro.DT = m_dtFreezeTime;
            double d = astro.GetJulian() + m_fJulianOffset;
            
            double RightAscension = 0, Declination = 0, RadiusVector = 0, Longitude = 0;
            sunpos(d, false, ref RightAscension, ref Declination, ref RadiusVector, ref Longitude);

            // Convert Right Ascension to Greenwich hour angle in degrees
            double fGHADegrees = RightAscension - gmst(d) * 15;
            // Folds the hour angle into (−180, 180]; for example, 200 becomes −160 and −190
            // becomes 170.
            if (fGHADegrees > 180.0)
                fGHADegrees = -(360 - fGHADegrees);
            else if (fGHADegrees < -180)
                fGHADegrees += 360;

            double DecRad = -Declination * ProjUtil.DEG_TO_RAD;
            double GHA = fGHADegrees * ProjUtil.DEG_TO_RAD;
            double costheta = Math.Cos(theta);
            double sintheta = -Math.Sin(theta);
            double cosdec = Math.Cos(DecRad);
            double cosGHA = Math.Cos(GHA);
            double sindec = Math.Sin(DecRad);
            double sinGHA = Math.Sin(GHA);

            // Samples the half circle from 0 to π in π / (2 · ypoints) steps; for example, 512
            // rows give 1024 samples, about two per row.
            double xstep = 180.0 * ProjUtil.DEG_TO_RAD / (2 /* pixels per portion*/ * ypoints);
            double x = 0;
            while (x < Math.PI)
            {
                double cosx = Math.Cos(x) * costheta;
                double sinx = Math.Sin(x) * costheta;
                double xx = cosdec * sintheta - sindec * cosx;
                double xy = sindec * sintheta + cosdec * cosx;
                double yy = cosGHA * xx - sinGHA * sinx;
                double yx = sinGHA * xx + cosGHA * sinx;
                // Negating the sine mirrors the point across the circle, which gives the second
                // crossing longitude at the same latitude.
                double newz = -sinx;
                double zy = cosGHA * xx - sinGHA * newz;
                double zx = sinGHA * xx + cosGHA * newz;

                double latdegrees = Math.Asin(xy) * ProjUtil.RAD_TO_DEG;
                double longdegrees = Math.Atan2(yx, yy) * ProjUtil.RAD_TO_DEG;
                double longdegrees2 = Math.Atan2(zx, zy) * ProjUtil.RAD_TO_DEG;

                Point pt = new Point(longdegrees, latdegrees);
                Point pt2 = new Point(longdegrees2, latdegrees);

                Point ptScreen = new Point(0, 0);
                Point ptScreen2 = new Point(0, 0);
                m_MapBase.GeoToScreen(pt, ref ptScreen);
                m_MapBase.GeoToScreen(pt2, ref ptScreen2);
                // GeoToScreen must return Y in 0..ypoints − 1, because Y·2 indexes the table
                // directly.
                pStartStop[nShade, (int)ptScreen.Y * 2] = (int)ptScreen.X;
                pStartStop[nShade, (int)ptScreen.Y * 2 + 1] = (int)ptScreen2.X;

                x += xstep;
            }
            // Fills top rows with equal entries, including rows never written (left at 0), with 0
            // or −1 depending on the sign of this cosine. 0 leaves the row as day because start
            // equals stop, and −1 makes level 0 shade it all as night.
            double atest = Math.Cos(Math.PI / 2 + theta + DecRad);
            int nTestValue = (atest < 0 ? 0 : -1);
            int k = 0;
            for (k = 0; pStartStop[nShade, k] == pStartStop[nShade, k + 1]; k += 2)
                pStartStop[nShade, k] = pStartStop[nShade, k + 1] = nTestValue;

            atest = Math.Cos(-Math.PI / 2 - theta + DecRad);
            nTestValue = (atest < 0 ? 0 : -1);
            // Applies the same fill upward from the bottom row, using the opposite-side test.
            k = (ypoints - 1) * 2;
            for (k = (ypoints - 1) * 2; pStartStop[nShade, k] == pStartStop[nShade, k + 1]; k -= 2)
                pStartStop[nShade, k] = pStartStop[nShade, k + 1] = nTestValue;
        }
        private double obliqeq(double jd)
        {
            double[] oterms = {   /* Obliquity terms */
                   -1.3002583333333335, /*   0 */
                   -0.00043055555555555555, /*   1 */
                   0.5553472222222222, /*   2 */
                   -0.014272222222222223, /*   3 */
              -0.06935277777777778, /*   4 */
              -0.010847222222222222, /*   5 */
              0.001977777777777778, /*   6 */
              0.007741666666666667, /*   7 */
              0.0016083333333333334, /*   8 */
              0.0006805555555555556	/*   9 */
            };

            double eps = 23.43929111111111;
            int i;
            // U is the time since AstroTime.J2000Constant divided by 100 ×
            // AstroTime.JulianCenturyConstant. The ten-term power series in U is added only when
            // |U| < 1; otherwise the base eps is returned unchanged.
            double U = (jd - AstroTime.J2000Constant) / (AstroTime.JulianCenturyConstant * 100.0);
            double Upow = U;
            if (Math.Abs(U) < 1)
            {
                for (i = 0; i < 10; i++) {
                    eps += (oterms[i]) * (Upow);
                    Upow *= U;
                }
            }
            return eps;
        }
        private void sunpos(double jd, bool apparent, 
            ref double ra, ref double dec, ref double rv, ref double slong)
        {
            /**********************************************************************
            *  COMPUTES THE POSITION OF THE SUN IN RIGHT ASCENSION AND DECLINATION *
            *     AT THE TIME (JD).  ALSO RETURNED ARE THE RADIUS VECTOR          *
            *     AND TRUE LONGITUDE (DEGREES).                                   *
            ***********************************************************************/
            double T = (jd - 2415020) / AstroTime.JulianCenturyConstant;
            double T2 = T * T;
            double T3 = T2 * T;
            double L = PlanetaryUtil.fixangle(279.69668 + 36000.76892 * T + 0.0003025 * T2);  /* Longitude */
            double M = PlanetaryUtil.fixangle(358.47583 + 35999.04975 * T - 0.00015 * T2 - 0.0000033 * T3); /* Mean Anomaly */
            double e = 0.01675104 - 0.0000418 * T - 0.000000126 * T2; /* Eccentricity of Orbit */
            // Passes the mean anomaly and eccentricity to PlanetaryUtil.kepler; its result is used
            // as the eccentric anomaly E, from which tan(v/2) = √((1+e)/(1−e)) · tan(E/2) gives
            // the true anomaly.
            double E = PlanetaryUtil.kepler(M, e); /* Eccentric Anomaly */
            double v = PlanetaryUtil.fixangle(2 * ProjUtil.RAD_TO_DEG * Math.Atan(Math.Sqrt((1 + e) / (1 - e)) * Math.Tan(E / 2))); /* True Anomaly */
            // Adding v − M turns the mean longitude into the true longitude.
            double lon = L + v - M; /* Longitude of Sun */
            double eps = obliqeq(jd);
            /* Apply corrections for higher accuracy */
            if (apparent)
            {
                // FindStartStopPoints passes apparent = false, so these corrections are skipped
                // for the map.
                double omega = PlanetaryUtil.fixangle(259.18 - 1934.142 * T) * ProjUtil.DEG_TO_RAD;
                lon = lon - .00569 - 0.00479 * Math.Sin(omega);  /*	  apply corrections to TRUE longitude */
                eps += 0.00256 * Math.Cos(omega);
            }
            slong = lon;
            rv = 1.0000002 * (1 - e * e) / (1.0 + e * Math.Cos(v * ProjUtil.DEG_TO_RAD));  /* Distance of sun */
            /* Convert to equatorial coordinates */
            eps *= ProjUtil.DEG_TO_RAD;
            lon *= ProjUtil.DEG_TO_RAD;
            // Rotates the ecliptic longitude by the obliquity into right ascension (folded by
            // fixangle) and declination, both in degrees.
            ra = PlanetaryUtil.fixangle(Math.Atan2(Math.Cos(eps) * Math.Sin(lon), Math.Cos(lon)) * ProjUtil.RAD_TO_DEG);
            dec = Math.Asin(Math.Sin(eps) * Math.Sin(lon)) * ProjUtil.RAD_TO_DEG;
        }
    }
}
