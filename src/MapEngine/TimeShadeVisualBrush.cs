/*
 * Draws a day/night world map as stacked WPF images clipped along the sun's terminator, at the
 * current UTC time or at App.g_ndtFreezeTime when set. GetDayNightBrush drives it: SetZoomRegion
 * picks the image files and zoom transform, then ComputeTerminator initializes the MapBase
 * projection, decides whether day and night swap, and stacks one unclipped base image under five
 * clipped layers at stepped opacities. FindStartStopPoints gets the sun's position from sunpos,
 * gmst and obliqeq, traces the terminator for a given solar angle, and projects it to screen
 * points through MapBase, which must already be initialized.
 */
namespace BraveRel.MapEngine
{
    /// <summary>
    /// Builds a Grid of layered day and night images clipped along the day/night boundary and wraps
    /// it in a VisualBrush. Each GetDayNightBrush call clears the grid and rebuilds its layers.
    /// </summary>
    internal class TimeShadeVisualBrush
    {
        /// <summary>
        /// Planet shows the full map unzoomed; every other value selects its own image files and a
        /// 3x zoom with its own pixel offsets in SetZoomRegion.
        /// </summary>
        public enum ZoomRegion
        {
            Planet,
            Europe,
            NorthAmerica,
            SouthAmerica,
            Africa,
            Asia,
            Australia
        }

        private ZoomRegion m_zoomRegion = ZoomRegion.Planet;

        /// <summary>
        /// A change takes effect on the next GetDayNightBrush call, since SetZoomRegion reads this
        /// field only there.
        /// </summary>
        public ZoomRegion SelectedZoomRegion
        {
            get => m_zoomRegion;
            set => this.m_zoomRegion = value;
        }

        /// <summary>
        /// Overwritten on every build by ComputeTerminator from App.g_ndtFreezeTime, so setting
        /// Frozen directly does not survive the next GetDayNightBrush call; FindStartStopPoints
        /// reads it to choose the time.
        /// </summary>
        private bool m_bFrozen = false;
        public bool Frozen
        {
            get => m_bFrozen;
            set => m_bFrozen = value;
        }
        /// <summary>
        /// Replaced by the freeze time in ComputeTerminator; FindStartStopPoints uses it only while
        /// m_bFrozen is true.
        /// </summary>
        System.DateTime m_dtFreezeTime = System.DateTime.UtcNow;

        private string m_strStatus = "OK";
        public string Status
        {
            get => m_strStatus;
        }

        double m_fJulianOffset = -0.005;

        /// <summary>
        /// Recreated and initialized in each ComputeTerminator call; GeoToScreen in
        /// FindStartStopPoints depends on that setup.
        /// </summary>
        private MapBase m_MapBase;

        /// <summary>
        /// One grid is reused by every build; its children are cleared and re-added each time.
        /// </summary>
        private System.Windows.Controls.Grid m_gridMain = new System.Windows.Controls.Grid();

        /// <summary>
        /// Zoom factors and pixel shifts applied to every clip polygon by CreateClipRegion;
        /// SetZoomRegion sets them per region.
        /// </summary>
        private double m_fXScale = 1.0;
        private double m_fYScale = 1.0;
        private double m_fXOffset = 0.0;
        private double m_fYOffset = 0.0;
        private string m_strDayFilePath = "";
        private string m_strNightFilePath = "";
        /// <summary>
        /// Width and Height set the image size, the MapBase screen extents and the flip and zoom
        /// centres; Width also scales the midnight x position.
        /// </summary>
        private double m_fWidth = 2048.0;
        public double Width
        {
            get => m_fWidth;
            set => m_fWidth = value;
        }

        private double m_fHeight = 1024.0;
        public double Height
        {
            get => m_fHeight;
            set => m_fHeight = value;
        }

        /// <summary>
        /// Starting each path from a fresh copy of g_strAppPath keeps repeated calls from stacking
        /// file names. A value outside the enum matches no case, leaving the bare application path
        /// and the previous scale and offsets.
        /// </summary>
        private void SetZoomRegion()
        {
            m_strDayFilePath = BraveRel.SpaceTime.SpaceTimeManager.g_strAppPath;
            m_strNightFilePath = BraveRel.SpaceTime.SpaceTimeManager.g_strAppPath;
            switch (m_zoomRegion)
            {
                case ZoomRegion.Planet:
                    m_strDayFilePath += "LatLon_2048_Day.jpg";
                    m_strNightFilePath += "LatLon_2048_Night.jpg";
                    m_fXScale = 1.0;
                    m_fYScale = 1.0;
                    m_fXOffset = 0.0;
                    m_fYOffset = 0.0;
                    break;
                case ZoomRegion.Europe:
                    m_strDayFilePath += "LatLonEuropeZoom_Day.jpg";
                    m_strNightFilePath += "LatLonEuropeZoom_Night.jpg";
                    m_fXScale = 3.0;
                    m_fYScale = 3.0;
                    // Integer arithmetic: (-1 * 3072) / 6 = -512 and 3072 / 4 = 768 pixels, both
                    // exact.
                    m_fXOffset = -1 * (1024 * 3) / 6;
                    m_fYOffset = (1024 * 3) / 4;
                    break;
                case ZoomRegion.NorthAmerica:
                    m_strDayFilePath += "LatLonNorthAmericaZoom_Day.jpg";
                    m_strNightFilePath += "LatLonNorthAmericaZoom_Night.jpg";
                    m_fXScale = 3.0;
                    m_fYScale = 3.0;
                    m_fXOffset = 1877.3333;
                    m_fYOffset = (1024 * 3) / 4;
                    break;
                case ZoomRegion.SouthAmerica:
                    m_strDayFilePath += "LatLonSouthAmericaZoom_Day.jpg";
                    m_strNightFilePath += "LatLonSouthAmericaZoom_Night.jpg";
                    m_fXScale = 3.0;
                    m_fYScale = 3.0;
                    m_fXOffset = (1024 * 3) / 6;
                    m_fYOffset = -512.0;
                    break;
                case ZoomRegion.Africa:
                    m_strDayFilePath += "LatLonAfricaZoom_Day.jpg";
                    m_strNightFilePath += "LatLonAfricaZoom_Night.jpg";
                    m_fXScale = 3.0;
                    m_fYScale = 3.0;
                    m_fXOffset = -1 * (1024 * 3) / 6;
                    m_fYOffset = -256.0;
                    break;
                case ZoomRegion.Asia:
                    m_strDayFilePath += "LatLonAsiaZoom_Day.jpg";
                    m_strNightFilePath += "LatLonAsiaZoom_Night.jpg";
                    m_fXScale = 3.0;
                    m_fYScale = 3.0;
                    m_fXOffset = -1 * (1024 * 6) / 4;
                    m_fYOffset = 512.0;
                    break;
                case ZoomRegion.Australia:
                    m_strDayFilePath += "LatLonAustraliaZoom_Day.jpg";
                    m_strNightFilePath += "LatLonAustraliaZoom_Night.jpg";
                    m_fXScale = 3.0;
                    m_fYScale = 3.0;
                    m_fXOffset = -2048.0;
                    m_fYOffset = -342.66666;
                    break;
            }
        }

        /// <summary>
        /// Tests whether the point at the computed midnight x, y at half the height, lies inside the shaded
        /// polygon. If it does not, the polygon covers the daylight side and the day and night
        /// images must swap roles.
        /// </summary>
        private bool ShouldInvertImages()
        {
            System.Collections.Generic.List<System.Windows.Point> alTStartStopPoints = new System.Collections.Generic.List<System.Windows.Point>();
            // Uses the same sunset angle, equinox handling, sorting and padding as
            // ComputeTerminator's full-opacity layer, so the test is made against that polygon;
            // m_MapBase must be initialized first.
            FindStartStopPoints(ref alTStartStopPoints, (int)Height, BraveRel.SpaceTime.RiseSetInfo.SunsetAngle);
            System.Collections.Generic.List<SortablePoint> alClipPoints1 = new System.Collections.Generic.List<SortablePoint>();
            // Near an equinox the traced points keep their traced order with no end points;
            // otherwise they are sorted by X and padded to the map edges by InsertEndPoints.
            if (CheckForEquinox())
            {
                foreach (System.Windows.Point pt in alTStartStopPoints)
                {
                    alClipPoints1.Add(new SortablePoint(pt.X, pt.Y));
                }
            }
            else
            {
                foreach (System.Windows.Point pt in alTStartStopPoints)
                {
                    alClipPoints1.Add(new SortablePoint(pt.X, pt.Y));
                }
                alClipPoints1.Sort();
                InsertEndPoints(ref alClipPoints1);
            }
            // The y is half the height.
            System.Windows.Point pt1 = new System.Windows.Point(ComputeMidnightXPosition(), m_fHeight / 2.0);
            System.Windows.Media.PathGeometry pg = CreateClipRegion(alClipPoints1);
            // The point is put through the region's zoom like the clip polygon.
            pt1 = pg.Transform.Transform(pt1);
            if (pg.FillContains(pt1))
                return true;
            return false;
        }
        /// <summary>
        /// Adds the unclipped bottom layer at full opacity; it goes in first, so the clipped layers
        /// added later draw over it.
        /// </summary>
        private void InsertBaseDayImage(string strImagePath, double fWidth, double fHeight)
        {
            System.Windows.Controls.Image imgDay = new System.Windows.Controls.Image();
            // new Uri(string) rejects relative strings, so the path built in SetZoomRegion has to
            // be absolute.
            imgDay.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(strImagePath));
            imgDay.Width = fWidth;
            imgDay.Height = fHeight;
            m_gridMain.Children.Add(imgDay);
        }

        /// <summary>
        /// Returns true from 18 to 23 March and from 19 to 24 September, in UTC or in the freeze
        /// time when set; the bounds are exclusive, so 17 March gives false.
        /// </summary>
        private bool CheckForEquinox()
        {
            System.DateTime tmNow = System.DateTime.UtcNow;
            if (App.g_ndtFreezeTime != null)
                tmNow = (System.DateTime)App.g_ndtFreezeTime;

            if (tmNow.Month == 3 || tmNow.Month == 9)
            {
                if ((tmNow.Month == 3 && tmNow.Day > 17 && tmNow.Day < 24) ||
                    (tmNow.Month == 9 && tmNow.Day > 18 && tmNow.Day < 25))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Maps hours remaining until 24:00 UTC to x at 85 pixels per hour for the 2048 default
        /// width, scaled in proportion for other widths. For example, 18:30 gives 5.5 hours and
        /// x = 467.5 at the default width.
        /// </summary>
        private double ComputeMidnightXPosition()
        {
            System.DateTime tmNow = System.DateTime.UtcNow;
            if (App.g_ndtFreezeTime != null)
                tmNow = (System.DateTime)App.g_ndtFreezeTime;

            double fXPos = 0.0;
            double fPixelsPerHour = 85.0 * m_fWidth / 2048.0;

            // Seconds are dropped. At 00:00 the hour count is 24 and x = 2040 at the default
            // width; at 23:59 it is about 0.017 hours, so x is about 1.4.
            double fHour = tmNow.Hour + tmNow.Minute / 60.0;
            fHour = 24.0 - fHour;
            fXPos += fPixelsPerHour * fHour;
            return fXPos;
        }
        /// <summary>
        /// Builds a polygon from the points in list order, then flips it about the map centre,
        /// scales it by the zoom factors around that centre and shifts it by the zoom offsets; the
        /// TransformGroup applies its children in that order.
        /// </summary>
        private System.Windows.Media.PathGeometry CreateClipRegion(System.Collections.Generic.List<SortablePoint> alClipPoints)
        {
            System.Windows.Media.PathGeometry pg = new System.Windows.Media.PathGeometry();
            System.Windows.Media.PathFigure pf = new System.Windows.Media.PathFigure();
            // An empty list throws here, so callers must supply at least one point.
            pf.StartPoint = alClipPoints[0];
            for (int nIndex = 1; nIndex < alClipPoints.Count; nIndex++)
            {
                // Segments are unstroked; the geometry serves only for clipping and hit testing,
                // where its fill closes the figure back to the start point.
                pf.Segments.Add(new System.Windows.Media.LineSegment(alClipPoints[nIndex], false));
            }
            pg.Figures.Add(pf);
            System.Windows.Media.TransformGroup tg = new System.Windows.Media.TransformGroup();
            // Vertical mirror about the centre: y becomes height minus y, so with height 1024 a
            // point at y = 0 moves to y = 1024.
            System.Windows.Media.ScaleTransform st2 = new System.Windows.Media.ScaleTransform(1.0, -1.0);
            st2.CenterX = m_fWidth / 2.0;
            st2.CenterY = m_fHeight / 2.0;
            tg.Children.Add(st2);
            // Zoom around the centre: with factor 3 and width 2048, x becomes 1024 + 3 * (x -
            // 1024), so x = 1024 stays put and x = 1366 moves to 2050.
            System.Windows.Media.ScaleTransform st = new System.Windows.Media.ScaleTransform(m_fXScale, m_fYScale);
            st.CenterX = m_fWidth / 2.0;
            st.CenterY = m_fHeight / 2.0;
            tg.Children.Add(st);
            // The shift comes last, in zoomed pixels; for Europe the map centre (1024, 512) ends
            // at (512, 1280).
            System.Windows.Media.TranslateTransform tn = new System.Windows.Media.TranslateTransform(m_fXOffset, m_fYOffset);
            tg.Children.Add(tn);
            pg.Transform = tg;
            return pg;
        }
        /// <summary>
        /// Like InsertBaseDayImage plus opacity and a clip built from the given points, so only the
        /// polygon area of this image shows.
        /// </summary>
        private void InsertNightImage(string strImagePath, double fOpacity, double fWidth, double fHeight, System.Collections.Generic.List<SortablePoint> alClipPoints)
        {
            System.Windows.Controls.Image imgNight = new System.Windows.Controls.Image();
            imgNight.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(strImagePath));
            imgNight.Width = fWidth;
            imgNight.Height = fHeight;
            imgNight.Opacity = fOpacity;
            imgNight.Clip = CreateClipRegion(alClipPoints);
            m_gridMain.Children.Add(imgNight);
        }
        /// <summary>
        /// SetZoomRegion must run first so ComputeTerminator sees the current paths and zoom
        /// values; clearing the grid before the rebuild keeps old layers from piling up.
        /// </summary>
        public System.Windows.Media.VisualBrush GetDayNightBrush()
        {
            SetZoomRegion();
            m_gridMain.Children.Clear();
            ComputeTerminator();
            // Every brush returned wraps the same m_gridMain.
            System.Windows.Media.VisualBrush vb = new System.Windows.Media.VisualBrush(m_gridMain);
            return vb;
        }

        /// <summary>
        /// Pads an X-sorted list so the polygon reaches both map edges: two points are prepended at
        /// x = 0 and two appended at x = Width, extrapolating one step of Y. A list of two or fewer
        /// points is left unchanged.
        /// </summary>
        private void InsertEndPoints(ref System.Collections.Generic.List<SortablePoint> alPoints)
        {
            double fPixels = 0.0;
            if (alPoints.Count > 2)
            {
                fPixels = System.Math.Abs(alPoints[1].Y - alPoints[0].Y);
                // Example: first Y values 300 and 310 give a step of 10, so (0, 0) and then (0,
                // 290) end up in front.
                alPoints.Insert(0, new SortablePoint(0.0, alPoints[0].Y - fPixels));
                alPoints.Insert(0, new SortablePoint(0.0, 0.0));
            }
            if (alPoints.Count > 2)
            {
                fPixels = System.Math.Abs(alPoints[alPoints.Count - 1].Y - alPoints[alPoints.Count - 2].Y);
                // At this end the step is added: last Y values 400 and 412 give (Width, 424) and
                // then (Width, 0).
                alPoints.Insert(alPoints.Count, new SortablePoint(m_fWidth, alPoints[alPoints.Count - 1].Y + fPixels));
                alPoints.Insert(alPoints.Count, new SortablePoint(m_fWidth, 0.0));
            }
        }

        /// <summary>
        /// Rebuilds all layers: projection setup, inversion test, base image, then five clip
        /// polygons traced at the sunset angle and at four smaller angles.
        /// </summary>
        private void ComputeTerminator()
        {
            // The freeze state is copied into fields because FindStartStopPoints reads m_bFrozen
            // and m_dtFreezeTime rather than App.g_ndtFreezeTime.
            if (App.g_ndtFreezeTime != null)
            {
                m_bFrozen = true;
                m_dtFreezeTime = (System.DateTime)App.g_ndtFreezeTime;
            }
            else
            {
                m_bFrozen = false;
            }

            // create the base map used to convert between lat/lon and x,y
            m_MapBase = new MapBase();
            // Whole-world extents with the lat/lon projection string, mapped onto a Width by
            // Height screen rectangle matching the image size.
            m_MapBase.GeoExtents = new GeoRectangle(-180.0f, 90.0f, 180.0f, -90.0f); // world image
            m_MapBase.ProjectionDefinition = "+proj=latlon +lon_0=0";
            m_MapBase.ScreenExtents = new System.Windows.Rect(0, 0, m_fWidth, m_fHeight); // in PIs
            // Must come before ShouldInvertImages and the FindStartStopPoints calls below, which
            // project through m_MapBase.
            m_MapBase.Initialize();
            bool bInvert = ShouldInvertImages();
            bool bEquinox = CheckForEquinox();
            // Without inversion the base layer is the day image with night layers on top; with
            // inversion the roles swap.
            if (!bInvert)
                InsertBaseDayImage(m_strDayFilePath, m_fWidth, m_fHeight);
            else
                InsertBaseDayImage(m_strNightFilePath, m_fWidth, m_fHeight);
            //	Compute display of shaded regions according to time offset
            System.Collections.Generic.List<System.Windows.Point> alPoints = new System.Collections.Generic.List<System.Windows.Point>();
            FindStartStopPoints(ref alPoints, (int)Height, BraveRel.SpaceTime.RiseSetInfo.SunsetAngle);
            System.Collections.Generic.List<SortablePoint> alClipPoints = new System.Collections.Generic.List<SortablePoint>();
            foreach (System.Windows.Point pt in alPoints)
            {
                alClipPoints.Add(new SortablePoint(pt.X, pt.Y));
            }
            // Each of the five polygons gets the same equinox check, sort and padding, so their
            // point orders match the inversion test's polygon.
            if (!bEquinox)
            {
                alClipPoints.Sort();
                InsertEndPoints(ref alClipPoints);
            }
            System.Collections.Generic.List<System.Windows.Point> alPoints80 = new System.Collections.Generic.List<System.Windows.Point>();
            // The four extra layers subtract 2.5 * k / 10 degrees, in radians, from the sunset
            // angle: k = 1.5, 3, 4.5 and 6 give 0.375, 0.75, 1.125 and 1.5 degrees.
            FindStartStopPoints(ref alPoints80, (int)Height, BraveRel.SpaceTime.RiseSetInfo.SunsetAngle - 2.5 * BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD*1.5/10.0);
            System.Collections.Generic.List<SortablePoint> alClipPoints80 = new System.Collections.Generic.List<SortablePoint>();
            foreach (System.Windows.Point pt in alPoints80)
            {
                alClipPoints80.Add(new SortablePoint(pt.X, pt.Y));
            }
            if (!bEquinox)
            {
                alClipPoints80.Sort();
                InsertEndPoints(ref alClipPoints80);
            }
            System.Collections.Generic.List<System.Windows.Point> alPoints60 = new System.Collections.Generic.List<System.Windows.Point>();
            FindStartStopPoints(ref alPoints60, (int)Height, BraveRel.SpaceTime.RiseSetInfo.SunsetAngle - 2.5 * BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD*3.0/10.0);
            System.Collections.Generic.List<SortablePoint> alClipPoints60 = new System.Collections.Generic.List<SortablePoint>();
            foreach (System.Windows.Point pt in alPoints60)
            {
                alClipPoints60.Add(new SortablePoint(pt.X, pt.Y));
            }
            if (!bEquinox)
            {
                alClipPoints60.Sort();
                InsertEndPoints(ref alClipPoints60);
            }
            System.Collections.Generic.List<System.Windows.Point> alPoints40 = new System.Collections.Generic.List<System.Windows.Point>();
            FindStartStopPoints(ref alPoints40, (int)Height, BraveRel.SpaceTime.RiseSetInfo.SunsetAngle - 2.5 * BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD*4.5/10.0);
            System.Collections.Generic.List<SortablePoint> alClipPoints40 = new System.Collections.Generic.List<SortablePoint>();
            foreach (System.Windows.Point pt in alPoints40)
            {
                alClipPoints40.Add(new SortablePoint(pt.X, pt.Y));
            }
            if (!bEquinox)
            {
                alClipPoints40.Sort();
                InsertEndPoints(ref alClipPoints40);
            }
            System.Collections.Generic.List<System.Windows.Point> alPoints20 = new System.Collections.Generic.List<System.Windows.Point>();
            FindStartStopPoints(ref alPoints20, (int)Height, BraveRel.SpaceTime.RiseSetInfo.SunsetAngle - 2.5 * BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD*6.0/10.0);
            System.Collections.Generic.List<SortablePoint> alClipPoints20 = new System.Collections.Generic.List<SortablePoint>();
            foreach (System.Windows.Point pt in alPoints20)
            {
                alClipPoints20.Add(new SortablePoint(pt.X, pt.Y));
            }
            if (!bEquinox)
            {
                alClipPoints20.Sort();
                InsertEndPoints(ref alClipPoints20);
            }
            // Grid children draw in insertion order, so each later layer lies over the earlier
            // ones; opacities here run from 1.0 down to 0.2.
            if (!bInvert)
            {
                InsertNightImage(m_strNightFilePath, 1.0, m_fWidth, m_fHeight, alClipPoints);
                InsertNightImage(m_strNightFilePath, 0.8, m_fWidth, m_fHeight, alClipPoints80);
                InsertNightImage(m_strNightFilePath, 0.6, m_fWidth, m_fHeight, alClipPoints60);
                InsertNightImage(m_strNightFilePath, 0.4, m_fWidth, m_fHeight, alClipPoints40);
                InsertNightImage(m_strNightFilePath, 0.2, m_fWidth, m_fHeight, alClipPoints20);
            }
            else
            {
                // In the inverted case the day image is layered instead, with opacities rising
                // from 0.2 to 1.0 across the same five polygons.
                InsertNightImage(m_strDayFilePath, 0.2, m_fWidth, m_fHeight, alClipPoints);
                InsertNightImage(m_strDayFilePath, 0.4, m_fWidth, m_fHeight, alClipPoints80);
                InsertNightImage(m_strDayFilePath, 0.6, m_fWidth, m_fHeight, alClipPoints60);
                InsertNightImage(m_strDayFilePath, 0.8, m_fWidth, m_fHeight, alClipPoints40);
                InsertNightImage(m_strDayFilePath, 1.0, m_fWidth, m_fHeight, alClipPoints20);
            }
        }

        /// <summary>
        /// Returns hours in [0, 24): a polynomial for the date at the preceding midnight plus the
        /// elapsed part of the day scaled by a fixed rate.
        /// </summary>
        private double gmst(double jd)
        {
            // Julian dates begin at noon, so floor(jd + 0.5) - 0.5 is the preceding midnight; t
            // divides the days since 2415020 by JulianCenturyConstant.
            double t = (System.Math.Floor(jd + 0.5) - 0.5 - 2415020.0) / BraveRel.SpaceTime.AstroTime.JulianCenturyConstant;
            double gmst = 6.6460656 + 2400.051262 * t + 2.581E-5 * t * t;
            // t is reused as the fraction of the day past midnight, from 0 up to but not including
            // 1.
            t = jd + 0.5 - System.Math.Floor(jd + 0.5);
            gmst = gmst + t * 24.0 * 1.002737908;
            // Wraps into [0, 24) for either sign, since Floor rounds toward negative infinity:
            // 25.3 gives 1.3 and -2.0 gives 22.0.
            gmst = gmst - 24.0 * System.Math.Floor(gmst / 24.0);
            return gmst;
        }

        /// <summary>
        /// Appends the projected terminator outline for solar angle theta, in radians, to alPoints
        /// without clearing it, so callers pass a fresh list.
        /// </summary>
        private void FindStartStopPoints(ref System.Collections.Generic.List<System.Windows.Point> alPoints, int ypoints, double theta)
        {
            BraveRel.SpaceTime.AstroTime at = new BraveRel.SpaceTime.AstroTime(System.DateTime.UtcNow);

            CheckForEquinox();

            // The AstroTime starts at the current UTC time and moves to the freeze time only when
            // ComputeTerminator has set m_bFrozen.
            if (this.m_bFrozen)
            {
                at.DT = m_dtFreezeTime;
            }
            // m_fJulianOffset shifts the Julian date by -0.005 days, about 7.2 minutes.
            double jd = at.GetJulian() + m_fJulianOffset;
            double ra = 0.0;
            double dec = 0.0;
            double rv = 0.0;
            double slong = 0.0;
            // apparent is false, so sunpos skips its correction terms; ra and dec come back in
            // degrees, and rv and slong are not used here.
            sunpos(jd, false, ref ra, ref dec, ref rv, ref slong);

            double sidtim = gmst(jd);
            // Degrees, with hours times 15, folded into [-180, 180]: ra 10 and 20 hours give -290,
            // which becomes 70.
            double hrang = ra - sidtim * 15;
            if (hrang > 180)
                hrang = -(360 - hrang);
            else if (hrang < -180)
                hrang = hrang + 360;

            //	Compute lat and lon from ra and dec, as well as rotation matrices.
            //	Convert all angles to radians along the way.
            double glat = (-dec) * BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD;
            // Negated dec and the folded angle serve as latitude and longitude, both in radians
            // from here on.
            double glon = hrang * BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD;
            //	Compute trig functions of latitude and longitude.
            //	These are the coefficients of the matrix transformations.
            double sinTheta = -1.0 * (System.Math.Sin(theta));
            double cosTheta = System.Math.Cos(theta);
            double cosGLat = System.Math.Cos(glat);
            double cosGLon = System.Math.Cos(glon);
            double sinGLat = System.Math.Sin(glat);
            double sinGLon = System.Math.Sin(glon);
            System.Collections.Generic.List<System.Windows.Point> alPtsLow = new System.Collections.Generic.List<System.Windows.Point>();
            System.Collections.Generic.List<System.Windows.Point> alPtsHigh = new System.Collections.Generic.List<System.Windows.Point>();
            // t runs from π/100 in steps of π/100 and stops before reaching π - π/100; each step
            // yields one point on each side of the outline at the same latitude.
            double step = System.Math.PI / 100.0;
            double t;
            for (t = step; t < System.Math.PI - step; t += step)
            {
                double theta2 = t;

                double x = cosTheta * System.Math.Cos(theta2);
                double y = cosTheta * System.Math.Sin(theta2);

                // xe and ye rotate the circle point by glat, then ze and zf rotate by glon; rlat
                // is the arcsine of ye and rlon is atan2(zf, ze).
                double xe = (cosGLat * sinTheta - sinGLat * x);
                double ye = sinGLat * sinTheta + cosGLat * x;
                double ze = cosGLon * xe - sinGLon * y;
                double zf = sinGLon * xe + cosGLon * y;

                //	Find latitude and longitude of start & stop points of this 
                //	cross-section of the solar terminator ellipsoid.

                double zftemp = -y;
                // Repeats the glon rotation with y negated, giving the mirror point at the same
                // latitude rlat.
                double ze2 = cosGLon * xe - sinGLon * zftemp;
                double rlat = System.Math.Asin(ye) * BraveRel.ProjectionEngine.ProjUtil.RAD_TO_DEG;
                double rlon = System.Math.Atan2(zf, ze) * BraveRel.ProjectionEngine.ProjUtil.RAD_TO_DEG;
                double rlon2 = System.Math.Atan2(sinGLon * xe + cosGLon * zftemp, ze2) * BraveRel.ProjectionEngine.ProjUtil.RAD_TO_DEG;

                System.Windows.Point pt = new System.Windows.Point((float)rlon, (float)rlat);
                System.Windows.Point pt2 = new System.Windows.Point((float)rlon2, (float)rlat);
                System.Windows.Point cPtOut = new System.Windows.Point(0, 0);
                System.Windows.Point cPtOut2 = new System.Windows.Point(0, 0);

                // Degrees go to screen pixels through m_MapBase, which ComputeTerminator has to
                // have initialized.
                m_MapBase.GeoToScreen(pt, ref cPtOut);
                m_MapBase.GeoToScreen(pt2, ref cPtOut2);
                alPtsLow.Add(cPtOut);
                alPtsHigh.Add(cPtOut2);
            }
            double fXComp;

            fXComp = alPtsLow[0].X;
            for (int index = 0; index < alPtsLow.Count; index++)
            {
                if (alPtsLow[index].X < fXComp)
                    fXComp = alPtsLow[index].X;

                alPoints.Add(alPtsLow[index]);
            }
            // One side is appended in increasing t and the other reversed after it, so the points
            // run around the outline in one direction.
            alPtsHigh.Reverse();
            for (int index = 0; index < alPtsHigh.Count; index++)
            {
                if (alPtsHigh[index].X < fXComp)
                {
                    fXComp = alPtsHigh[index].X;
                }
                alPoints.Add(alPtsHigh[index]);
            }
        }

        // Obliqeq, returns the obliquity of the ecliptic vs. julian date.
        private double obliqeq(double jd)
        {
            double[] coefs = new double[10] { -1.3002583333333335, -0.00043055555555555555, 0.5553472222222222, -0.014272222222222223,
                            -0.06935277777777778, -0.010847222222222222, 0.001977777777777778, 0.007741666666666667,
                            0.0016083333333333334, 0.0006805555555555556 };

            double coef = 23.43929111111111;
            int c;                                  // For counting loops
            double t, t2;

            // t is the offset from J2000Constant over 100 JulianCenturyConstant, and t2 holds the
            // running power of t.
            t = t2 = (jd - BraveRel.SpaceTime.AstroTime.J2000Constant) / (BraveRel.SpaceTime.AstroTime.JulianCenturyConstant * 100.0);

            // Outside |t| < 1 the series is skipped and only the base value is returned.
            if (System.Math.Abs(t) < 1.0)
            {
                for (c = 0; c < 10; c++)
                {
                    // Adds coefs[c] times t to the power c + 1, from t up to t^10; the result is
                    // in degrees, as sunpos converts it with DEG_TO_RAD.
                    coef += (coefs[c] * t2);
                    t2 *= t;
                }
            }
            return (coef);
        }

        /// <summary>
        /// Fills ra, dec, rv and slong for Julian date jd from mean longitude and mean anomaly,
        /// with the eccentric anomaly from PlanetaryUtil.kepler; the angle outputs are in degrees.
        /// </summary>
        private void sunpos(double jd, bool apparent, ref double ra, ref double dec, ref double rv, ref double slong)
        {
            double meanlon, meananom, eccen;
            double eccenan;
            double trueanom;
            double lon;
            double t, t2, t3;
            double omega;
            double eclips;

            // t divides the days since 2415020 by JulianCenturyConstant; t2 and t3 are its powers
            // for the polynomial terms.
            t = (jd - 2415020.0) / BraveRel.SpaceTime.AstroTime.JulianCenturyConstant;
            t2 = t * t;
            t3 = t2 * t;

            //	Compute mean longitude of sun.
            meanlon = BraveRel.SpaceTime.PlanetaryUtil.fixangle(279.69668 + 36000.76892 * t + 0.0003025 * t2);

            //	Compute mean anomaly for the sun.
            meananom = BraveRel.SpaceTime.PlanetaryUtil.fixangle(358.47583 + 35999.04975 * t - 0.0001500 * t2 - 0.0000033 * t3);

            //	Get eccentricity as a function of time.
            eccen = 0.01675104 - 0.00004180 * t - 0.000000126 * t2;

            //	Compute the eccentric deviation (eccentric anomaly) from the 
            //	mean anomaly, eccen and meanAnom, return in eccenAn.
            eccenan = BraveRel.SpaceTime.PlanetaryUtil.kepler(meananom, eccen);
            //	Convert to true anomaly
            trueanom = BraveRel.SpaceTime.PlanetaryUtil.fixangle(2.0 * BraveRel.ProjectionEngine.ProjUtil.RAD_TO_DEG * System.Math.Atan(System.Math.Sqrt((1.0 + eccen) / (1.0 - eccen)) * System.Math.Tan(eccenan / 2.0)));
            //	Add true anomaly to mean longitude to get true longitude.
            lon = meanlon + trueanom - meananom;

            // obliqeq returns degrees; the apparent branch may adjust the value before it is
            // converted to radians below.
            eclips = obliqeq(jd);                  // Get ecliptic

            if (apparent)
            {
                // Only when apparent is true: omega shifts the longitude and the ecliptic value by
                // small corrections.
                omega = BraveRel.SpaceTime.PlanetaryUtil.fixangle(259.18 - 1934.142 * t) * BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD;
                lon = lon - 0.00569 - 0.00479 * System.Math.Sin(omega);
                eclips += (0.00256 * System.Math.Cos(omega));
            }
            // slong is captured in degrees before the radian conversion, including any apparent
            // correction.
            slong = lon;

            //	Given the true anomaly, solar distance (radius vector).
            rv = (1.0000002 * (1.0 - eccen * eccen) / (1.0 + eccen * System.Math.Cos(trueanom * BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD)));

            //	Convert everything to radians.
            eclips *= BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD;
            lon *= BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD;

            //	Use lon and eclips to compute ra and dec.
            ra = BraveRel.SpaceTime.PlanetaryUtil.fixangle(System.Math.Atan2(System.Math.Cos(eclips) * System.Math.Sin(lon), System.Math.Cos(lon)) * BraveRel.ProjectionEngine.ProjUtil.RAD_TO_DEG);
            // dec comes from Asin, so it lies within [-90, 90]; ra is normalized by fixangle on
            // the previous line.
            dec = System.Math.Asin(System.Math.Sin(eclips) * System.Math.Sin(lon)) * BraveRel.ProjectionEngine.ProjUtil.RAD_TO_DEG;
        }
    }
}
