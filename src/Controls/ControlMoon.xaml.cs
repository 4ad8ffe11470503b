/*
 * Draws the moon's phase by rebuilding a cover shape each time FreezeTime changes. The property
 * callback calls LayoutControl, which builds an AstroTime (in the UTC city when one is found) and
 * asks Moon for the phase data and terminator points. It turns those points into the geometry of
 * pathMoonCover, then turns MoonCoverCanvas 180 degrees between full moon and new moon. The
 * constructor rotates moonRotate separately, from the stored hemisphere setting.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BraveRel.SpaceTime;

namespace BraveRel.Controls
{
    public partial class MoonControl : UserControl
    {
        /// <summary>
        /// The default is read once, when the type is initialized. WPF does not call the callback
        /// for a default value, so nothing is drawn until FreezeTime is assigned.
        /// </summary>
        public static readonly DependencyProperty FreezeTimeProperty =
            DependencyProperty.Register("FreezeTime", typeof(DateTime), typeof(MoonControl),
            new PropertyMetadata(DateTime.UtcNow, new PropertyChangedCallback(OnFreezeTimeInvalidated)));

        public DateTime FreezeTime
        {
            get
            {
                return (DateTime)GetValue(FreezeTimeProperty);
            }
            set
            {
                SetValue(FreezeTimeProperty, value);
            }
        }

        private static void OnFreezeTimeInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MoonControl mc = (MoonControl)d;
            mc.LayoutControl();
        }

        public MoonControl()
        {
            this.InitializeComponent();
            SetHemisphere(Properties.Settings.Default.Hemisphere);
        }

        public void SetHemisphere(string strHemisphere)
        {
            // Only the exact, case-sensitive string "North" leaves the moon upright; any other
            // value, such as "north", turns it 180 degrees.
            if (strHemisphere == "North")
            {
                moonRotate.Angle = 0;
            }
            else
            {
                moonRotate.Angle = 180;
            }
        }

        public void LayoutControl()
        {
            // Drawing happens only when these two characters of the shared index string match;
            // otherwise the previous cover and rotation stay unchanged.
            if ((SpaceTimeManager.g_strTimeZoneIndex[77] == 'y') &&
                (SpaceTimeManager.g_strTimeZoneIndex[134] == 's'))
            {
                // check to see if we need a UTC time
                AstroTime atTemp = null;
                City cityTemp = SpaceTimeManager.GetCity("UTC", "EARTH");
                if (cityTemp != null)
                {
                    atTemp = new AstroTime(cityTemp, FreezeTime);
                }
                else
                {
                    atTemp = new AstroTime(FreezeTime);
                }
                Moon moon = new Moon(atTemp);
                MoonData mdata = moon.GetMoonData();
                ArrayList moonpoints = moon.ComputeMoonTerminator(194 * 2, 102 * 2, 102 * 2, mdata.Phase);
                if ((moonpoints != null) && (moonpoints.Count > 0))
                {
                    PathGeometry geo = new PathGeometry();
                    PathFigure fig = new PathFigure();

                    fig.StartPoint = (Point)moonpoints[0];
                    // The first point starts the figure and each later point adds one segment, so
                    // three points give two segments. An empty or null list keeps the old
                    // geometry.
                    for (int ii = 1; ii < moonpoints.Count; ii++)
                    {
                        fig.Segments.Add(new LineSegment((Point)moonpoints[ii], false/* isStroked */));
                    }
                    geo.Figures.Add(fig);
                    pathMoonCover.Data = geo;
                }

                // also do the moon rotation.
                AstroTime atLast = new AstroTime(mdata.FullMoon);
                AstroTime atNext = new AstroTime(mdata.NextNewMoon);
                // From the last full moon up to, but not including, the next new moon, the cover
                // turns 180 degrees about the same 204,204 centre given to the terminator
                // computation. Its canvas offset then moves from top 2, left 0 to top -6, left -6.
                if (FreezeTime >= atLast.DT && FreezeTime < atNext.DT)
                {
                    MoonCoverTransform.Angle = 180;
                    MoonCoverTransform.CenterX = 102 * 2;
                    MoonCoverTransform.CenterY = 102 * 2;
                    MoonCoverCanvas.SetValue(Canvas.TopProperty, (double)(-6));
                    MoonCoverCanvas.SetValue(Canvas.LeftProperty, (double)(-6));
                }
                else
                {
                    MoonCoverTransform.Angle = 0;
                    MoonCoverTransform.CenterX = 102 * 2;
                    MoonCoverTransform.CenterY = 102 * 2;
                    MoonCoverCanvas.SetValue(Canvas.TopProperty, (double)(2));
                    MoonCoverCanvas.SetValue(Canvas.LeftProperty, (double)(0));
                }
            }
        }
    }
}
