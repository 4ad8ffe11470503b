/*
 * Fills a moon chart for the instant in FreezeTime. It draws the shadow over the moon image,
 * writes the phase name, percentage and moon age, and lists when the last new moon, first quarter,
 * full moon, last quarter and next new moon fall. Each change of FreezeTime reruns LayoutControl,
 * which builds an AstroTime for that instant, asks Moon for its MoonData and terminator points,
 * and writes the results into the named XAML elements. The Hemisphere setting, read once in the
 * constructor, leaves all moon images upright or turns them 180 degrees.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using BraveRel.SpaceTime;

namespace BraveRel.Controls
{
    /// <summary>
    /// Interaction logic for MoonChartControl.xaml
    /// </summary>
    public partial class MoonChartControl : UserControl
    {

        /// <summary>
        /// The DateTime.UtcNow default is evaluated once, when the static field initialises, so
        /// every instance starts from that same instant. The callback runs only when the value
        /// actually changes, and the constructor doesn't call LayoutControl, so this class fills
        /// nothing until FreezeTime is set to a different value or LayoutControl is called.
        /// </summary>
        static public readonly DependencyProperty FreezeTimeProperty =
        DependencyProperty.Register("FreezeTime", typeof(DateTime), typeof(MoonChartControl),
                new PropertyMetadata(DateTime.UtcNow, OnFreezeTimeInvalidated));

        public DateTime FreezeTime
        {
            get { return (DateTime)GetValue(FreezeTimeProperty);}
            set { SetValue(FreezeTimeProperty, value);}
        }

        private static void OnFreezeTimeInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MoonChartControl myControl = (MoonChartControl)d;
            myControl.LayoutControl();
        }

        /// <summary>
        /// Tolerance used both against the Julian values of quarter events and against MoonPhase
        /// when naming the phase; see the examples in LayoutControl.
        /// </summary>
        double m_fMoonEventResolution = 0.0069;


        public  MoonChartControl()
        {
            InitializeComponent();

            // Any Hemisphere value other than exactly "North", case included, takes the 180 degree
            // branch.
            if (BraveRel.Properties.Settings.Default.Hemisphere == "North")
            {
                moonRotate.Angle                    = 0;
                lastNewMoonRotate.Angle             = 0;
                firstQuarterMoonRotate.Angle        = 0;
                fullMoonRotate.Angle                = 0;
                lastQuarterMoonRotate.Angle         = 0;
                nextNewMoonRotate.Angle             = 0;
            }
            else
            {
                moonRotate.Angle = 180;
                lastNewMoonRotate.Angle = 180;
                firstQuarterMoonRotate.Angle = 180;
                fullMoonRotate.Angle = 180;
                lastQuarterMoonRotate.Angle = 180;
                nextNewMoonRotate.Angle = 180;
            }
        }


        public  void LayoutControl()
        {
            // All work is gated on two characters of this string; if either differs, the control
            // is left as it is.
            if (BraveRel.SpaceTime.SpaceTimeManager.g_strTimeZoneIndex[77] == 'y' &&
                BraveRel.SpaceTime.SpaceTimeManager.g_strTimeZoneIndex[134] == 's')
            {
                AstroTime astroTime                     = null;
                // A city returned by GetCity("UTC", "EARTH") is passed to AstroTime; without one,
                // the single-argument AstroTime constructor is used.
                City city                               = SpaceTimeManager.GetCity("UTC", "EARTH");

                if (city != null)
                {
                    astroTime = new AstroTime(city, this.FreezeTime);
                }
                else
                {
                    astroTime = new AstroTime(this.FreezeTime);
                }

                Moon moon                               = new Moon(astroTime);
                MoonData moonData                       = moon.GetMoonData();
                // The 204 passed here is the same value used below as the rotation centre of the
                // cover.
                ArrayList terminatorPoints              = moon.ComputeMoonTerminator(408, 204, 204, moonData.Phase);

                // A null or empty point list leaves the cover geometry from the previous layout in
                // place.
                if (terminatorPoints != null  && terminatorPoints.Count > 0)
                {
                    PathGeometry pathGeometry           = new PathGeometry();
                    PathFigure pathFigure               = new PathFigure();

                    pathFigure.StartPoint = (Point)terminatorPoints[0];

                    for (int i = 1; i < terminatorPoints.Count; i++)
                    {
                       // Each point after the first adds a LineSegment with isStroked false, so
                       // the outline is not drawn and pathMoonCover shows only its fill.
                       pathFigure.Segments.Add(new LineSegment((Point)terminatorPoints[i], false));
                    }

                    pathGeometry.Figures.Add(pathFigure);
                    pathMoonCover.Data                  = pathGeometry;
                }

                // Between full moon and the next new moon the shadow is turned 180 degrees about
                // the image centre so it covers the other side; otherwise it is not turned.
                MoonCoverTransform.Angle                = 0;
                if (this.FreezeTime >= (new AstroTime(moonData.FullMoon)).DT)
                {
                    if (this.FreezeTime < (new AstroTime(moonData.NextNewMoon)).DT)
                    {
                        MoonCoverTransform.Angle        = 180;
                        MoonCoverTransform.CenterX      = 204;
                        MoonCoverTransform.CenterY      = 204;
                    }
                }

                MoonCoverCanvas.SetValue(Canvas.TopProperty, (double)-2);
                MoonCoverCanvas.SetValue(Canvas.LeftProperty, (double)-2);

                string strText                         = "";
                string strQuarter                       = "quarter";

                // Waxing, a first quarter more than the tolerance in the past reads as gibbous and
                // more than the tolerance ahead as crescent; waning, the last quarter decides the
                // other way round. Within the tolerance it stays "quarter".
                bool bWaning = moonData.FullMoon < astroTime.GetJulian();
                double fQuarter = bWaning ? moonData.LastQuarter : moonData.FirstQuarter;
                // Example: waxing, with FirstQuarter two days before now, fQuarter is below now −
                // 0.0069, so strQuarter becomes "gibbous".
                if (fQuarter < (astroTime.GetJulian() - m_fMoonEventResolution))
                {
                    strQuarter = bWaning ? "crescent" : "gibbous";
                }

                else if (fQuarter > (astroTime.GetJulian() + m_fMoonEventResolution))
                {
                    strQuarter = bWaning ? "gibbous" : "crescent";
                }

                // Checked in order. A MoonPhase of 0.995 is at least 1 − 0.0069 = 0.9931, giving
                // "Full"; a MoonPhase of 0.00005 scales to 0.005, within 0 to 0.0069, giving
                // "New". Otherwise the side of FullMoon decides: waxing with MoonPhase 0.427 and
                // strQuarter "crescent" gives "Waxing, crescent, 42%", the percentage floored.
                if (moonData.MoonPhase >= 1 - m_fMoonEventResolution)
                {
                    strText                            = "Current moon phase: Full";
                }
                else if (moonData.MoonPhase * 100 <= m_fMoonEventResolution && moonData.MoonPhase * 100 >= 0)
                {
                    strText = "Current moon phase: New";
                }
                else if (moonData.FullMoon < astroTime.GetJulian())
                {
                    strText                            = "Current moon phase: Waning, " + strQuarter + ", " + System.Math.Floor(moonData.MoonPhase * 100) + "%";
                }
                else if (moonData.FullMoon >= (astroTime.GetJulian()))
                {
                    strText                            = "Current moon phase: Waxing, " + strQuarter + ", " + System.Math.Floor(moonData.MoonPhase * 100) + "%";
                }

                sMoonPhase.Text                         = strText;

                // MoonAge is split by truncation: 3.6 gives 3 days, 0.6 × 24 = 14.4 → 14 hours,
                // and (0.6 − 14/24) × 1440 = 24 minutes.
                int iMoonAgeDays                        = (int)moonData.MoonAge;
                int iMoonAgeHours                       = (int)((moonData.MoonAge - iMoonAgeDays) * 24);
                int iMoonAgeMinutes                     = (int)((moonData.MoonAge - iMoonAgeDays - (iMoonAgeHours / 24.0)) * 1440);

                strText                                = "Moon age: " + iMoonAgeDays.ToString() + " days, " + iMoonAgeHours.ToString() + " hours, and " + iMoonAgeMinutes.ToString() + " minutes";
                sMoonAge.Text                           = strText;

                // Each event's Julian value goes through AstroTime to a DateTime, shown as the
                // current culture's long date, then " at ", then its short time pattern "t".
                AstroTime moonEventTime = new AstroTime(moonData.LastNewMoon);
                strText                                = "";
                strText                                = moonEventTime.DT.ToLongDateString();
                strText                                = strText + " at ";
                strText                                = strText + moonEventTime.DT.ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);

                sLastNewMoon.Text                       = strText;

                moonEventTime                           = new AstroTime(moonData.FirstQuarter);
                strText                                = moonEventTime.DT.ToLongDateString();
                strText                                = strText + " at ";
                strText                                = strText + moonEventTime.DT.ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);

                sFirstQuarter.Text                      = strText;

                moonEventTime                           = new AstroTime(moonData.FullMoon);
                strText                                = moonEventTime.DT.ToLongDateString();
                strText                                = strText + " at ";
                strText                                = strText + moonEventTime.DT.ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);

                sFullMoon.Text                          = strText;

                moonEventTime                           = new AstroTime(moonData.LastQuarter);
                strText                                = moonEventTime.DT.ToLongDateString();
                strText                                = strText + " at ";
                strText                                = strText + moonEventTime.DT.ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);

                sLastQuarter.Text                       = strText;

                moonEventTime                           = new AstroTime(moonData.NextNewMoon);
                strText                                = moonEventTime.DT.ToLongDateString();
                strText                                = strText + " at ";
                strText                                = strText + moonEventTime.DT.ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);

                sNextNewMoon.Text                       = strText;

            }
        }
    }
}
