/*
 * Converts between geographic and screen coordinates through a configurable projection. Once
 * ProjectionDefinition, GeoExtents and ScreenExtents are set, Initialize builds the Project, and
 * ScaleProjection projects eight sample points of the extents to find the projected bounding box.
 * That box yields an offset and a screen-per-projected-unit factor. GeoToScreen projects forward
 * and then applies the offset and factor with Y flipped; ScreenToGeo undoes that and projects
 * inversely. Status reads "NULL" before initialization, "Error" after a failed step and "OK" once
 * scaling succeeds.
 */
namespace BraveRel.MapEngine
{
    #region Using Statements
    using BraveRel.ProjectionEngine;
    using System.Windows;
    #endregion	// Using Statements

    public class MapBase
    {
        private GeoRectangle m_rectGeoExtents = new GeoRectangle(-180.0f, 90.0f, 180.0f, -90.0f);
        private Rect m_rectScreenExtents = new Rect(0,0,0,0);
        private string m_strProjectionDefinition = "+proj=gall +lon_0=0";

        /// <summary>
        /// Smallest projected X and largest projected Y of the extents, the projected point that
        /// lands at screen (0,0).
        /// </summary>
        private Point m_pfProjOffset = new Point(0, 0);
        /// <summary>
        /// Screen units per projected unit on each axis, set by ScaleProjection.
        /// </summary>
        private Point m_pfProjFactor = new Point(0, 0);

        private Project m_proj = null;
        private string m_strStatus = "NULL";

        public MapBase()
        {
        }

        /// <summary>
        /// The setters do not rescale, so changing the definition or either extents needs another
        /// Initialize call. Returns false with Status "Error" at the first failing check; on
        /// success Status is "OK", set inside ScaleProjection.
        /// </summary>
        public bool Initialize()
        {
            if( m_strProjectionDefinition.Length == 0 )
            {
                m_strStatus = "Error";
                return false;
            }

            if( m_rectGeoExtents.IsEmpty )
            {
                m_strStatus = "Error";
                return false;
            }

            if( m_rectScreenExtents.IsEmpty )
            {
                m_strStatus = "Error";
                return false;
            }

            m_proj = new Project(m_strProjectionDefinition);

            if( m_proj.Status != "OK" )
            {
                // something wrong with our projection definition
                m_strStatus = "Error";
                return false;
            }

            if( !ScaleProjection() )
            {
                m_strStatus = "Error";
                return false;
            }

            return true;
        }

        public string Status
        {
            get
            {
                return m_strStatus;
            }
        }

        public string ProjectionDefinition
        {
            set
            {
                m_strProjectionDefinition = value;
            }
            get
            {
                return m_strProjectionDefinition;
            }
        }

        public System.Windows.Rect ScreenExtents
        {
            get
            {
                return m_rectScreenExtents;
            }
            set
            {
                m_rectScreenExtents = value;
            }
        }

        public GeoRectangle GeoExtents
        {
            get
            {
                return m_rectGeoExtents;
            }

            set
            {
                m_rectGeoExtents = value;
            }
        }

        /// <summary>
        /// Samples the four corners and four edge midpoints of the geographic extents, so an edge
        /// whose projected midpoint lies outside its corners still counts toward the bounds. Points
        /// run clockwise from the north-west corner: 0 NW, 1 N middle, 2 NE, 3 E middle, 4 SE, 5 S
        /// middle, 6 SW, 7 W middle.
        /// </summary>
        private bool ScaleProjection()
        {
            double fCenterLongitude;
            double fCenterLatitude;
			float fProjEast;
			float fProjSouth;
            Point[] arPointsIn = new Point[8];
            Point[] arPointsOut = new Point[8];

            if((m_proj == null) ||
               (m_rectScreenExtents.IsEmpty) ||
               (m_rectGeoExtents.IsEmpty))
            {
                m_strStatus = "Error";
                return false;
            }

            fCenterLongitude = ((m_rectGeoExtents.East + m_rectGeoExtents.West) / 2);
            fCenterLatitude = ((m_rectGeoExtents.South + m_rectGeoExtents.North) / 2);

            arPointsIn[0].X = m_rectGeoExtents.West;
            arPointsIn[0].Y = m_rectGeoExtents.North;
            arPointsIn[1].X = fCenterLongitude;
            arPointsIn[1].Y = m_rectGeoExtents.North;
            arPointsIn[2].X = m_rectGeoExtents.East;
            arPointsIn[2].Y = m_rectGeoExtents.North;
            arPointsIn[4].X = m_rectGeoExtents.East;
            arPointsIn[4].Y = m_rectGeoExtents.South;
            arPointsIn[6].X = m_rectGeoExtents.West;
            arPointsIn[6].Y = m_rectGeoExtents.South;

            arPointsIn[3].X = m_rectGeoExtents.East;
            arPointsIn[3].Y = fCenterLatitude;
            arPointsIn[5].X = fCenterLongitude;
            arPointsIn[5].Y = m_rectGeoExtents.South;
            arPointsIn[7].X = m_rectGeoExtents.West;
            arPointsIn[7].Y = fCenterLatitude;

            m_proj.ProjectForward(arPointsIn, ref arPointsOut);

            if(m_proj.Status != "OK")
            {
                m_strStatus = "Error";
                return false;
            }

            // The offset takes the smallest projected X and largest projected Y, while fProjEast
            // and fProjSouth track the largest X and smallest Y.
            m_pfProjOffset.X = fProjEast = (float)arPointsOut[0].X;
            m_pfProjOffset.Y = fProjSouth = (float)arPointsOut[0].Y;
            for(int i = 1; i < 8; i++)
            {
                if(m_pfProjOffset.X > arPointsOut[i].X)
                    m_pfProjOffset.X = arPointsOut[i].X;
                else if(fProjEast < arPointsOut[i].X)
                    fProjEast = (float)arPointsOut[i].X;

                if(m_pfProjOffset.Y < arPointsOut[i].Y)
                    m_pfProjOffset.Y = arPointsOut[i].Y;
                else if(fProjSouth > arPointsOut[i].Y)
                    fProjSouth = (float)arPointsOut[i].Y;
            }

            // Projected X from -2 to 2 on an 800-wide screen, for example, spans 4 units and gives
            // a factor of 200; projected Y from 1.5 down to -1.5 on a 600-high screen gives a
            // factor of 100.
            m_pfProjFactor.X = fProjEast - m_pfProjOffset.X;
            m_pfProjFactor.Y = m_pfProjOffset.Y - fProjSouth;

            m_pfProjFactor.X = ((float)m_rectScreenExtents.Width / m_pfProjFactor.X);
            m_pfProjFactor.Y = ((float)m_rectScreenExtents.Height / m_pfProjFactor.Y);
            m_strStatus = "OK";
            return true;
        }

        //// Use this to translate from a screen coordinate to a geographic coordinate
        public void ScreenToGeo(int nX, int nY, ref float fX, ref float fY)
        {
            // Screen pixels are widened to doubles for the Point overload and the results narrowed
            // back to float.
            if(m_proj == null)
                return;

            Point pfIn = new Point(nX, nY);
            Point pfOut = new Point(0, 0);
            ScreenToGeo(pfIn, ref pfOut);
            fX = (float)pfOut.X;
            fY = (float)pfOut.Y;
        }

        /// <summary>
        /// Reverses GeoToScreen's scaling and Y flip before the inverse projection; without a
        /// projection pfOut is left unchanged.
        /// </summary>
        public void ScreenToGeo(Point pfIn, ref Point pfOut)
        {
            Point pfInProject = new Point(0, 0);

            if(m_proj != null)
            {
                pfInProject.X = (pfIn.X / m_pfProjFactor.X) + m_pfProjOffset.X;
                pfInProject.Y = -((pfIn.Y / m_pfProjFactor.Y) - m_pfProjOffset.Y);	
                m_proj.ProjectInverse(pfInProject, ref pfOut);
            }
        }

        /// <summary>
        /// arpfOut must be at least as long as arpfIn. The loop stops at the first point after
        /// which the projection reports an error, leaving the later outputs unchanged.
        /// </summary>
        public void ScreenToGeo(Point[] arpfIn, ref Point[] arpfOut)
        {
            if(m_proj == null)
                return;

            for(int i = 0; i < arpfIn.Length; i++)
            {
                ScreenToGeo(arpfIn[i], ref arpfOut[i]);
                if(m_proj.ErrorCondition)
                    return;
            }
        }

        public void GeoToScreen(double fXGeo, double fYGeo, ref double fXScreen, ref double fYScreen)
        {
            if(m_proj == null)
                return;

            Point pfIn = new Point(fXGeo, fYGeo);
            Point pfOut = new Point(0, 0);
            GeoToScreen(pfIn, ref pfOut);

            fXScreen = pfOut.X;
            fYScreen = pfOut.Y;
        }

        /// <summary>
        /// Screen Y grows downward from the offset. With the factors from ScaleProjection's
        /// example, projected (0, 0.5) maps to X = (0 - -2) * 200 = 400 and Y = -((0.5 - 1.5) *
        /// 100) = 100.
        /// </summary>
        public void GeoToScreen(Point pfIn, ref Point pfOut)
        {
            if(m_proj == null)
                return;

            m_proj.ProjectForward(pfIn, ref pfOut);
            pfOut.X = (pfOut.X - m_pfProjOffset.X) * m_pfProjFactor.X;
            pfOut.Y = -((pfOut.Y - m_pfProjOffset.Y) * m_pfProjFactor.Y);	
        }

        /// <summary>
        /// Stops early on a projection error, just as the ScreenToGeo array overload does.
        /// </summary>
        public void GeoToScreen(Point[] arpfIn, ref Point[] arpfOut)
        {
            if(m_proj == null)
                return;
            for(int i = 0; i < arpfIn.Length; i++)
            {
                GeoToScreen(arpfIn[i], ref arpfOut[i]);
                if(m_proj.ErrorCondition)
                    return;
            }
        }
    }
}
