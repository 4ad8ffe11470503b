/*
 * Draws a world map with day/night shading in a lat/long, Robinson or 3D globe projection,
 * overlaid with city labels, grid lines, zoom transforms and four corner objects. Setting
 * MapProjectionProperty only chooses image files and a projection string; nothing is drawn until
 * InitializeMapControl runs, which returns at once while the projection is NotSet.
 * InitializeMapControl sets up two MapBase objects, rebuilds the day/night bitmaps shared through
 * SpaceTimeManager when they are missing or flagged stale, and then fills rectMap and the site
 * canvas. DateTime changes feed the corner objects and labels and, at most once per configured
 * interval, force a rebuild. The clock properties turn the globe to a city.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using BraveRel.MapEngine;
using BraveRel.ProjectionEngine;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using BraveRel.Utilities;
using BraveRel.SpaceTime;

namespace BraveRel.Controls
{
    /// <summary>
    /// Interaction logic for MapControl.xaml
    /// </summary>
    public partial class MapControl : UserControl
    {

        #region Enums

        /// <summary>
        /// Values start at 1. The projection field starts as NotSet, and InitializeMapControl does
        /// nothing while it keeps that value.
        /// </summary>
        public enum MapProjection
        {
            Robinson = 1,  // Spherical Map Projection
            LatLong,  // Non Spherical Map Projection 
            Globe,  // 3D Globe Projection
            /// <summary>
            /// Choosing NotSet leaves m_strProjDef as it was, and both image paths become just the
            /// application path.
            /// </summary>
            NotSet
        }

        /// <summary>
        /// Each value except ZoomGlobe is used in two places: MapZoomProperty picks a scale and
        /// shift for it, and InitializeMapControl picks a TimeShadeVisualBrush region for it. A new
        /// value must be added in both switches.
        /// </summary>
        public enum MapZoom
        {
            ZoomGlobe = 1,
            ZoomEurope,
            ZoomNorthAmerica,
            ZoomSouthAmerica,
            ZoomAfrica,
            ZoomAsia,
            ZoomAustralia,
        }

        #endregion

        #region Properties

        /// <summary>
        /// When this is true, the next InitializeMapControl regenerates the shaded bitmaps.
        /// UpdateTimeShadeBitmaps sets it back to false.
        /// </summary>
        public bool TimeShadeUpdate
        {
            get { return m_bTimeShadeUpdate; }
            set { m_bTimeShadeUpdate = value; }
        }

        /// <summary>
        /// When this is true, InitializeMapControl does not start the globe spinning, and
        /// MoreInformationClock changes set the globe angles directly instead of animating them.
        /// </summary>
        public bool RenderToBitmap
        {
            get { return m_bRenderToBitmap; }
            set { m_bRenderToBitmap = value; }
        }

        /// <summary>
        /// Only InitializeMapControl reads this. When it is false there, PlotCities is not called
        /// for that pass.
        /// </summary>
        public bool DisplayLabels
        {
            get { return m_bDisplayLabels; }
            set { m_bDisplayLabels = value; }
        }

        /// <summary>
        /// This gates both the DateTime push to the corners in OnDateTimeInvalidated and which
        /// branch UpdateCornerObjects takes.
        /// </summary>
        public bool DisplayCornerObjects
        {
            get { return m_bDisplayCornerObjects; }
            set { m_bDisplayCornerObjects = value; }
        }

        public MapZoom MapZoomProperty
        {
            get { return m_MapZoom; }
            set
            {
                m_MapZoom = value;
                // Both transforms are cleared before anything else, so choosing ZoomGlobe leaves
                // labels and grid unscaled, because the branch below is skipped.
                gridLatLonGrid.RenderTransform = null;
                m_siteCanvas.RenderTransform = null;

                // Every region uses scale 3 about the map's centre, then adds a per-region
                // shift given for a 1024-high map, as the zoomed image's 2048x1024 frame is.
                // ZoomTranslation scales the vertical shift to the map's height.
                if (m_MapZoom != MapZoom.ZoomGlobe)
                {
                    switch (m_MapZoom)
                    {
                        // For example, Europe at the default height of 1024 is scaled 3 times
                        // about (1024, 512) and then shifted by (-512, 768).
                        case MapZoom.ZoomEurope:
                            m_fZoomScale = 3;
                            m_fZoomTranslateX = -512;
                            m_fZoomTranslateY = 768;
                            break;
                        case MapZoom.ZoomNorthAmerica:
                            m_fZoomScale = 3;
                            m_fZoomTranslateX = 1877.3333;
                            m_fZoomTranslateY = 768;
                            break;
                        case MapZoom.ZoomSouthAmerica:
                            m_fZoomScale = 3;
                            m_fZoomTranslateX = 512;
                            m_fZoomTranslateY = -512;
                            break;
                        case MapZoom.ZoomAfrica:
                            m_fZoomScale = 3;
                            m_fZoomTranslateX = -512;
                            m_fZoomTranslateY = -256;
                            break;
                        case MapZoom.ZoomAsia:
                            m_fZoomScale = 3;
                            m_fZoomTranslateX = -1536;
                            m_fZoomTranslateY = 512;
                            break;
                        case MapZoom.ZoomAustralia:
                            m_fZoomScale = 3;
                            m_fZoomTranslateX = -2048;
                            m_fZoomTranslateY = -342.66666;
                            break;
                        // No listed region reaches this. Falling here would keep the scale and
                        // shift of the previous region.
                        default:
                            break;
                    }

                    // This must come after the switch, because it reads the scale and shift just
                    // stored and the current aspect ratio.
                    ZoomTranslation();
                }
            }
        }

        public MapProjection MapProjectionProperty
        {
            get { return m_MapProjection; }
            set
            {
                // Nothing is redrawn here. The new paths and projection only take effect on the
                // next InitializeMapControl.
                m_MapProjection = value;
                // The file names are appended directly to this prefix, so it has to end with a
                // path separator.
                m_strDay = SpaceTimeManager.g_strAppPath;
                m_strNight = SpaceTimeManager.g_strAppPath;

                switch (m_MapProjection)
                {
                    case MapProjection.LatLong:
                    // The globe uses the same lat/long images and projection string as the flat
                    // lat/long map.
                    case MapProjection.Globe:
                        m_strDay += "LatLon_2048_Day.jpg";
                        m_strNight += "LatLon_2048_Night.jpg";
                        // These are PROJ.4-style projection definitions, passed on to the MapBase
                        // objects in InitializeMapControl.
                        m_strProjDef = "+proj=latlong +lon_0=0";
                        break;
                    case MapProjection.Robinson:
                        m_strDay += "Robinson_2048_Day.png";
                        m_strNight += "Robinson_2048_Night.png";
                        m_strProjDef = "+proj=robin +lon_0=0";
                        break;
                    case MapProjection.NotSet:
                    default:
                        break;
                }
            }
        }

        // DependencyProperty 
        public bool Eval
        {
            // This defaults to true, and changing it invalidates measure, arrange and render. No
            // change callback is registered for it.
            get { return (bool)GetValue(EvalProperty); }
            set { SetValue(EvalProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Eval.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EvalProperty =
            DependencyProperty.Register("Eval", typeof(bool), typeof(MapControl),
                                        new FrameworkPropertyMetadata(true,
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                      FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                      FrameworkPropertyMetadataOptions.AffectsRender));
        
        /// <summary>
        /// Setting this to a clock turns the globe to that clock's city. OnMoreInfoClockChanged
        /// does the turning.
        /// </summary>
        public ClockSettings MoreInformationClock
        {
            get { return (ClockSettings)GetValue(MoreInformationClockProperty); }
            set { SetValue(MoreInformationClockProperty, value); }
        }
        public static readonly DependencyProperty MoreInformationClockProperty =
                DependencyProperty.Register("MoreInformationClock", typeof(ClockSettings), typeof(MapControl),
                                            new FrameworkPropertyMetadata(null, //default clock settings is null
                                                FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnMoreInfoClockChanged)));

        /// <summary>
        /// This acts only on the globe projection and only for a non-null clock.
        /// InitializeMapControl relies on that when it clears this property and sets it again.
        /// </summary>
        private static void OnMoreInfoClockChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MapControl mapControl = obj as MapControl;
            ClockSettings clockSettings = args.NewValue as ClockSettings;
            if (mapControl.m_MapProjection == MapProjection.Globe && clockSettings != null)
            {
                if (!mapControl.m_bRenderToBitmap)
                {
                    // The spin is paused first, so the storyboard's rotation does not keep running
                    // while the turn to the city is made.
                    if (mapControl.m_storyboard != null)
                        mapControl.m_storyboard.Pause(mapControl.earthViewport3D);
                    // When ReturntoZero() returns true, the turn begins after 2.2 seconds.
                    // Otherwise it begins at once.
                    if (mapControl._trackballDecorator.ReturntoZero())
                        mapControl.GoToLocation(clockSettings.City.Latitude, clockSettings.City.Longitude, 2.2);
                    else
                        mapControl.GoToLocation(clockSettings.City.Latitude, clockSettings.City.Longitude, 0);
                }
                else
                    mapControl.GoToLocationWithoutAnimation(clockSettings.City.Latitude, clockSettings.City.Longitude);
            }
        }

        /// <summary>
        /// The default DateTime.Now is evaluated a single time, when the static field is
        /// initialized, and not per instance.
        /// </summary>
        public static DependencyProperty DateTimeProperty =
                     DependencyProperty.Register("DateTime", typeof(DateTime), typeof(MapControl), 
                     new PropertyMetadata(
                         DateTime.Now,
                         new PropertyChangedCallback(OnDateTimeInvalidated)));

        public DateTime DateTime
        {
            get { return (DateTime)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        /// <summary>
        /// This starts at the construction time, so a rebuild driven by DateTime changes waits one
        /// full interval unless time is frozen.
        /// </summary>
        private DateTime m_dtLastTimeShadeUpdate = DateTime.UtcNow;   

        private static void OnDateTimeInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapControl mapControl = (MapControl)d;
            DateTime dateTime = (DateTime)(e.NewValue);

            // The corners get the new time only while they are displayed. The site canvas below
            // gets it every time.
            if (mapControl.m_bDisplayCornerObjects)
            {
                mapControl.ULCornerObject.DateTime = dateTime;
                mapControl.URCornerObject.DateTime = dateTime;
                mapControl.LRCornerObject.DateTime = dateTime;
                mapControl.LLCornerObject.DateTime = dateTime;
            }
            mapControl.m_siteCanvas.DateTime = dateTime;
            // For example, with a 60-second interval and a last rebuild at 10:00:00, a change at
            // 10:00:30 only updates the time, while one after 10:01:00 rebuilds everything. While
            // App.g_ndtFreezeTime has a value, every change rebuilds.
            if(App.g_ndtFreezeTime.HasValue || DateTime.UtcNow > mapControl.m_dtLastTimeShadeUpdate.Add(TimeSpan.FromSeconds(SpaceTimeManager.g_nTimeShadeUpdateSeconds)))
            {
                if (App.g_ndtFreezeTime.HasValue)
                {
                    System.Diagnostics.Trace.WriteLine("Map time shade update");
                    // While time is frozen, the stored value is never compared, so storing the
                    // frozen time only matters once freezing ends.
                    mapControl.m_dtLastTimeShadeUpdate = App.g_ndtFreezeTime.Value;
                }
                else
                {
                    mapControl.m_dtLastTimeShadeUpdate = DateTime.UtcNow;
                }
                // The flag makes InitializeMapControl regenerate the bitmaps. It is cleared again
                // during that rebuild, so the corner objects are refreshed afterwards too.
                mapControl.m_bTimeShadeUpdate = true;
                mapControl.InitializeMapControl();
            }
        }

        /// <summary>
        /// This works like MoreInformationClock, but it always animates and ignores RenderToBitmap.
        /// </summary>
        public ClockSettings WeatherClock
        {
            get { return (ClockSettings)GetValue(WeatherClockProperty); }
            set { SetValue(WeatherClockProperty, value); }
        }
        public static readonly DependencyProperty WeatherClockProperty =
                DependencyProperty.Register("WeatherClock", typeof(ClockSettings), typeof(MapControl),
                                            new FrameworkPropertyMetadata(null, //default clock settings is null
                                                FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnWeatherClockChanged)));

        private static void OnWeatherClockChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MapControl mapControl = obj as MapControl;
            ClockSettings clockSettings = args.NewValue as ClockSettings;
            if (mapControl.m_MapProjection == MapProjection.Globe && clockSettings != null)
            {
                if (mapControl.m_storyboard != null)
                    mapControl.m_storyboard.Pause(mapControl.earthViewport3D);
                if (mapControl._trackballDecorator.ReturntoZero())
                    mapControl.GoToLocation(clockSettings.City.Latitude, clockSettings.City.Longitude, 2.2);
                else
                    mapControl.GoToLocation(clockSettings.City.Latitude, clockSettings.City.Longitude, 0);
            }
        }

        public double MapAspectRatio
        {
            get { return (double)GetValue(MapAspectRatioProperty); }
            set { SetValue(MapAspectRatioProperty, value); }
        }

        /// <summary>
        /// The default ratio of 2 makes the map height half its width.
        /// </summary>
        public static readonly DependencyProperty MapAspectRatioProperty =
            DependencyProperty.Register("MapAspectRatio", typeof(double), typeof(MapControl),
            new FrameworkPropertyMetadata((double)2,
                FrameworkPropertyMetadataOptions.AffectsMeasure, new PropertyChangedCallback(OnMapAspectRatioChanged)));

        private static void OnMapAspectRatioChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MapControl mapControl = obj as MapControl;
            // The size has to be set before the rebuild, because ComputeScreenExtents and the zoom
            // transforms read the new ratio.
            mapControl.SetAspectRatio();
            mapControl.InitializeMapControl();
        }

        /// <summary>
        /// Height is the image width divided by the ratio. A width of 2048 with the default ratio of
        /// 2 gives 1024. The control's own height follows, so its frame is the map's, and the zoom
        /// is set again so that its transforms follow the new height.
        /// </summary>
        protected void SetAspectRatio()
        {
            Height = m_fImageWidth / (double)GetValue(MapControl.MapAspectRatioProperty);
            rectMap.Height = m_fImageWidth / (double)GetValue(MapControl.MapAspectRatioProperty);
            m_siteCanvas.Height = m_fImageWidth / (double)GetValue(MapControl.MapAspectRatioProperty);
            MapZoomProperty = m_MapZoom;
        }

        #endregion

        #region Data Members

        /// <summary>
        /// These hold the per-region shift chosen in MapZoomProperty, given for a map 1024 high.
        /// </summary>
        private double m_fZoomTranslateX;
        private double m_fZoomTranslateY;
        private bool m_bTimeShadeUpdate;
        private Storyboard m_storyboard;
        private bool m_bRenderToBitmap;

        /// <summary>
        /// The logical base spans the full image size and drives the Robinson bitmap. The screen
        /// base spans width by width/ratio and drives the grid, the labels and coordinate
        /// conversion.
        /// </summary>
        MapBase m_LogicalMapBase = new MapBase();
        MapBase m_ScreenMapBase = new MapBase();
        private TimeShader m_ts = new TimeShader();

        /// <summary>
        /// This covers the whole globe, from -180 to 180 longitude and 90 to -90 latitude.
        /// </summary>
        GeoRectangle m_geoExtents = new GeoRectangle(-180, 90, 180, -90);
        Rect m_rectLogicalExtents = new Rect(0, 0, 0, 0);
        Rect m_rectScreenExtents = new Rect(0, 0, 0, 0);

        // Set default values for the map projection and zoom
        MapProjection m_MapProjection = MapProjection.NotSet;
        MapZoom m_MapZoom = MapZoom.ZoomGlobe;

        /// <summary>
        /// The same value is used as the labels' ZoomFactor in PlotCities, so labels match the
        /// render transform.
        /// </summary>
        double m_fZoomScale = 3;

        String m_strDay = "";
        String m_strNight = "";
        /// <summary>
        /// This default applies only until a projection other than NotSet is chosen.
        /// </summary>
        String m_strProjDef = "+proj=gall +lon_0=0";

        /// <summary>
        /// Field initializers run before the constructor body and its try blocks. Both application
        /// properties must therefore be set, as doubles, before any MapControl is created.
        /// </summary>
        double m_fImageWidth = (double)Application.Current.Properties["MapImageWidth"];
        double m_fImageHeight = (double)Application.Current.Properties["MapImageHeight"];

        //Plotting preferences
        private bool m_bDisplayLabels = true;
        private bool m_bDisplayCornerObjects = true;

        #endregion

        #region Construction/Initialization

        public MapControl()
        {
            try
            {
                // The logical extents can only be sized once the image size fields are read. The
                // rectangle starts at the origin.
                InitializeComponent();
                m_rectLogicalExtents.Width = m_fImageWidth;
                m_rectLogicalExtents.Height = m_fImageHeight;
            }
            catch
            {
                // After this message, construction carries on with a partly built control.
                MessageBox.Show("BraveRel was unable to initialize the map object. Please contact BraveRel support at http://support.example/Help.aspx.", "Unable to create map", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            try
            {
                // A left click on the globe toggles its spin. See
                // earthViewport3D_MouseLeftButtonDown.
                earthViewport3D.MouseLeftButtonDown += this.earthViewport3D_MouseLeftButtonDown;
            }
            catch
            {
                MessageBox.Show("BraveRel was unable to create the globe object. Please contact BraveRel support at http://support.example/Help.aspx.", "Unable to create globe", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // this must be included     
            this.DataContext = this;
        }

        #endregion

        #region Events

        /// <summary>
        /// This does nothing until m_storyboardInit has created the storyboard, which happens on
        /// the first globe setup.
        /// </summary>
        private void earthViewport3D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_storyboard != null)
            {
                // The storyboard was begun as controllable with earthViewport3D, so the same
                // object must be passed to query, pause or resume it.
                if (m_storyboard.GetIsPaused(earthViewport3D))
                    m_storyboard.       Resume(earthViewport3D);
                else
                    m_storyboard.      Pause(earthViewport3D);
            }
        }

        #endregion
        
        #region Public Methods

        public void SetGridE()
        {
            // The && chain is short-circuited, so characters 16 and 35 are read only when the
            // earlier ones match. A string too short for the indices read throws
            // IndexOutOfRangeException.
            if (SpaceTimeManager.g_strTimeZoneVersion[2] == 'B' &&
                SpaceTimeManager.g_strTimeZoneVersion[16] == 'c' &&
                SpaceTimeManager.g_strTimeZoneVersion[35] == '3')
            {
                // gridE is made fully transparent only when all three characters match. Otherwise
                // it stays opaque.
                gridE.Opacity = 0;
            }
            else
            {
                gridE.Opacity = 1;
            }
        }

        /// <summary>
        /// The lat/long bitmap is always rebuilt at the full image size. For Robinson, a second
        /// bitmap is built from m_LogicalMapBase, which InitializeMapControl initializes before
        /// calling this.
        /// </summary>
        private void UpdateTimeShadeBitmaps()
        {
            Rect rectImage = new Rect(0, 0, (double)Application.Current.Properties["MapImageWidth"], (double)Application.Current.Properties["MapImageHeight"]);

            //Make SpaceTimeManager.g_bmpLatLonTS
            MapBase mapBase = new MapBase();
            mapBase.GeoExtents = new GeoRectangle(-180, 90, 180, -90);
            mapBase.ProjectionDefinition = "+proj=latlong +lon_0=0";
            mapBase.ScreenExtents = rectImage;
            // Initialize is called after all three settings are in place, the same order
            // InitializeMapControl uses.
            mapBase.Initialize();

            SpaceTimeManager.g_bmpLatLonTS = new TimeShader
              {
                  DayFilePath = SpaceTimeManager.g_strAppPath + "LatLon_2048_Day.jpg",
                  NightFilePath = SpaceTimeManager.g_strAppPath + "LatLon_2048_Night.jpg",
                  MapBaseObject = mapBase
              }.CreateDayNightImage();

            //Freeze the Lat/Lon Bitmap so that we can use it and not retain all the various things we camn modify
            SpaceTimeManager.g_bmpLatLonTS.Freeze();

            //Make SpaceTimeManager.g_bmpTS
            if (m_MapProjection != MapProjection.Robinson)
            {
                // For lat/long and globe, both globals point to the same frozen bitmap.
                SpaceTimeManager.g_bmpTS = SpaceTimeManager.g_bmpLatLonTS;
            }
            else
            {
                m_ts.DayFilePath = m_strDay;
                m_ts.NightFilePath = m_strNight;
                m_ts.MapBaseObject = m_LogicalMapBase;
                SpaceTimeManager.g_bmpTS = m_ts.CreateDayNightImage();
                SpaceTimeManager.g_bmpTS.Freeze();
            }

            // Clearing the flag here lets InitializeMapControl go on to refresh the corner
            // objects.
            m_bTimeShadeUpdate = false;
        }
        
        /// <summary>
        /// This method is called by the main window after all properties are set after the map loaded. 
        /// </summary>
        public void InitializeMapControl()
        {
            // Until a projection is chosen, nothing is set up, and a pending TimeShadeUpdate flag
            // stays set.
            if (m_MapProjection == MapProjection.NotSet)
                return;

            //
            // Initialize MapEngine Objects
            //
            m_LogicalMapBase.GeoExtents = m_geoExtents;
            m_LogicalMapBase.ProjectionDefinition = m_strProjDef;
            m_LogicalMapBase.ScreenExtents = m_rectLogicalExtents;
            // Each map base is initialized only after its extents and projection are assigned.
            m_LogicalMapBase.Initialize();

            m_ScreenMapBase.GeoExtents = m_geoExtents;
            m_ScreenMapBase.ProjectionDefinition = m_strProjDef;

            // The screen extents must be computed before they are assigned. Rect is a value type,
            // so the map base receives a copy.
            ComputeScreenExtents();

            m_ScreenMapBase.ScreenExtents = m_rectScreenExtents;
            m_ScreenMapBase.Initialize();

            // The bitmaps are built on the first call in the process, or whenever a rebuild was
            // requested.
            if (SpaceTimeManager.g_bmpTS == null || m_bTimeShadeUpdate == true)
            {
                UpdateTimeShadeBitmaps();
            }

            // This guard keeps the control from drawing when no shaded bitmap exists.
            if (SpaceTimeManager.g_bmpTS != null)
            {
                // Globe projection
                if (m_MapProjection == MapProjection.Globe)
                {
                    gridCover.Visibility = System.Windows.Visibility.Visible;
                    earthViewport3D.Opacity = 1;
                    rectMap.Opacity = 1;
                    m_siteCanvas.Opacity = 1;

                    // The map rectangle is painted through a VisualBrush over an Image of the
                    // shared shaded bitmap.
                    Image img = new Image();
                    img.Source = SpaceTimeManager.g_bmpTS;
                    VisualBrush vb = new VisualBrush(img);
                    rectMap.Fill = vb;

                    if (m_bDisplayLabels == true)
                    {
                        // Labels are told they are on the globe, so the site canvas can scale them
                        // for it.
                        m_siteCanvas.GlobeScale = true;
                        PlotCities();
                    }

                    earthImage.Visual = mapGrid;
                    _trackballDecorator.Visibility = System.Windows.Visibility.Visible;
                    // The flat grid lines would lie over the globe; the globe spins unless it is
                    // rendered to a bitmap.
                    gridLatLonGrid.Children.Clear();
                    // m_storyboardInit builds the storyboard only once, so later calls do not
                    // restart the spin.
                    if (!m_bRenderToBitmap)
                        m_storyboardInit();

                    //Force an update to get the text of the city
                    ClockSettings csTemp = this.MoreInformationClock;
                    // Setting null and then the old value raises the change callback twice. The
                    // null pass is ignored, and the second one turns the globe to the city. If
                    // there is no clock, nothing happens.
                    this.MoreInformationClock = null;
                    this.MoreInformationClock = csTemp;
                }
                else
                {
                    // Any Projection
                    earthViewport3D.Opacity = 0;
                    _trackballDecorator.Visibility = System.Windows.Visibility.Hidden;
                    gridCover.Visibility = System.Windows.Visibility.Hidden;
                    rectMap.Opacity = 1;
                    m_siteCanvas.Opacity = 1;
                    // PlotGridLines draws nothing for Robinson, but it still clears old lines.
                    PlotGridLines();
                    Image img = new Image();
                    // No Zoom, Use the entire SpaceTimeManager.g_bmpTS
                    if (m_MapZoom == MapZoom.ZoomGlobe)
                    {
                        img.Source = SpaceTimeManager.g_bmpTS;
                        VisualBrush vb = new VisualBrush(img);
                        rectMap.Fill = vb;
                    }
                    else
                    {
                        // Set up the time shader brush for map zoom ability
                        TimeShadeVisualBrush tsVisualBrush = new TimeShadeVisualBrush();

                        switch (m_MapZoom)
                        {
                            case MapZoom.ZoomEurope:
                                tsVisualBrush.SelectedZoomRegion = TimeShadeVisualBrush.ZoomRegion.Europe;
                                break;
                            case MapZoom.ZoomNorthAmerica:
                                tsVisualBrush.SelectedZoomRegion = TimeShadeVisualBrush.ZoomRegion.NorthAmerica;
                                break;
                            case MapZoom.ZoomSouthAmerica:
                                tsVisualBrush.SelectedZoomRegion = TimeShadeVisualBrush.ZoomRegion.SouthAmerica;
                                break;
                            case MapZoom.ZoomAfrica:
                                tsVisualBrush.SelectedZoomRegion = TimeShadeVisualBrush.ZoomRegion.Africa;
                                break;
                            case MapZoom.ZoomAsia:
                                tsVisualBrush.SelectedZoomRegion = TimeShadeVisualBrush.ZoomRegion.Asia;
                                break;
                            case MapZoom.ZoomAustralia:
                                tsVisualBrush.SelectedZoomRegion = TimeShadeVisualBrush.ZoomRegion.Australia;
                                break;
                            // This cannot be reached, because ZoomGlobe is handled in the branch
                            // above.
                            default:
                                tsVisualBrush.SelectedZoomRegion = TimeShadeVisualBrush.ZoomRegion.Planet;
                                break;
                        }

                        rectMap.Fill = tsVisualBrush.GetDayNightBrush();
                    }

                    if (m_bDisplayLabels == true)
                    {
                        m_siteCanvas.GlobeScale = false;
                        PlotCities();
                    }
                }
            }

            // UpdateTimeShadeBitmaps clears the flag whenever it ran, so a rebuild also refreshes
            // the corner objects.
            if(m_bTimeShadeUpdate == false)
                UpdateCornerObjects();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Labels and grid get separate but identical transform groups. The zoomed image's
        /// 2048x1024 frame is stretched to the map's height, so its vertical shift is too.
        /// </summary>
        private void ZoomTranslation()
        {
            // For example, a ratio of 2.5 gives a height of 819.2, so Europe's vertical shift of
            // 768 becomes 768 × 819.2 / 1024 = 614.4.
            double fHeight = m_fImageWidth / (double)GetValue(MapControl.MapAspectRatioProperty);
            ScaleTransform scaleTransform = new ScaleTransform(m_fZoomScale, m_fZoomScale);
            scaleTransform.CenterX = 1024;
            scaleTransform.CenterY = fHeight / 2;

            TranslateTransform translateTransform = new TranslateTransform(m_fZoomTranslateX, m_fZoomTranslateY * fHeight / 1024);

            // A TransformGroup applies its children in order, so content is scaled first and then
            // shifted in unscaled pixels.
            TransformGroup transformGroupCities = new TransformGroup();
            transformGroupCities.Children.Add(scaleTransform);
            transformGroupCities.Children.Add(translateTransform);

            m_siteCanvas.RenderTransform = transformGroupCities;

            ScaleTransform gridScaleTransform = new ScaleTransform(m_fZoomScale, m_fZoomScale);
            gridScaleTransform.CenterX = 1024;
            gridScaleTransform.CenterY = fHeight / 2;

            TranslateTransform gridTranslateTransform = new TranslateTransform(m_fZoomTranslateX, m_fZoomTranslateY * fHeight / 1024);

            TransformGroup transformGroupLatLonGrid = new TransformGroup();
            transformGroupLatLonGrid.Children.Add(gridScaleTransform);
            transformGroupLatLonGrid.Children.Add(gridTranslateTransform);

            gridLatLonGrid.RenderTransform = transformGroupLatLonGrid;
        }

        /// <summary>
        /// Lines are drawn every 15 degrees in screen coordinates, the map's size at its ratio.
        /// Latitudes run from -90 to 75, giving 12 lines, and longitudes from -180 to 165, giving
        /// 24 lines. The 90 and 180 lines are not drawn. Robinson gets no grid, because its
        /// meridians curve and these straight ones fit only the lat/long map.
        /// </summary>
        private void PlotGridLines()
        {
            // Old lines are cleared first, so repeated calls do not pile lines on top of each
            // other.
            gridLatLonGrid.Children.Clear();
            if (m_MapProjection == MapProjection.Robinson)
                return;

            // Create Canvas to drop lat lon grid onto
            Canvas canvasLatLonGrid = new Canvas();
            // The canvas matches the screen extents, the same frame m_ScreenMapBase maps into.
            canvasLatLonGrid.Width = m_rectScreenExtents.Width;
            canvasLatLonGrid.Height = m_rectScreenExtents.Height;
            gridLatLonGrid.Children.Add(canvasLatLonGrid);

            double fScreenXStart = 0;
            double fScreenXEnd = 0;
            double fScreenYStart = 0;
            double fScreenYEnd = 0;

            // Draw Latitude Lines
            double fLat = 0;
            for (fLat = -90.0; fLat < 90.0; )
            {
                Line line = new Line();
                // Each latitude line runs from longitude 180 to -180 at that latitude. The call
                // takes longitude first.
                m_ScreenMapBase.GeoToScreen(180, fLat, ref fScreenXStart, ref fScreenYStart);
                line.X1 = fScreenXStart;
                line.Y1 = fScreenYStart;
                m_ScreenMapBase.GeoToScreen(-180, fLat, ref fScreenXEnd, ref fScreenYEnd);
                line.X2 = fScreenXEnd;
                line.Y2 = fScreenYEnd;
                line.Stroke = Brushes.WhiteSmoke;
                line.StrokeThickness = 2;
                // The tooltip shows the line's degree value.
                line.ToolTip = fLat.ToString();
                canvasLatLonGrid.Children.Add(line);
                fLat += 15;
            }

            // Draw Longitude Lines
            double fLon = 0;
            for (fLon = -180.0; fLon < 180.0; )
            {
                Line line = new Line();
                // Each meridian runs from latitude 90 down to -90.
                m_ScreenMapBase.GeoToScreen(fLon, 90, ref fScreenXStart, ref fScreenYStart);
                line.X1 = fScreenXStart;
                line.Y1 = fScreenYStart;
                m_ScreenMapBase.GeoToScreen(fLon, -90.0, ref fScreenXEnd, ref fScreenYEnd);
                line.X2 = fScreenXEnd;
                line.Y2 = fScreenYEnd;
                line.Stroke = Brushes.WhiteSmoke;
                line.StrokeThickness = 2;
                line.ToolTip = fLon.ToString();
                canvasLatLonGrid.Children.Add(line);
                fLon += 15;
            }
        }
        
        /// <summary>
        /// This returns the given ID when that clock exists. Otherwise it falls back to the first
        /// clock's ID, or to Guid.Empty when there are no clocks.
        /// </summary>
        private Guid GetValidClockSettingsID(Guid csID)
        {
            ClockSettings newCS = App.g_AESpaceTimeData.GetClockSettingsByID(csID);

            if (newCS != null)
                return newCS.ID;
            else
            {
                if (App.g_AESpaceTimeData.ClockSettings.Count > 0)
                    return App.g_AESpaceTimeData.ClockSettings[0].ID;
                else
                    return Guid.Empty;
            }
        }
        
        public void UpdateCornerObjects()
        {
            // All four corners are cleared first. In the hidden branch below they stay with no
            // settings.
            ULCornerObject.CornerSettings = null;
            URCornerObject.CornerSettings = null;
            LRCornerObject.CornerSettings = null;
            LLCornerObject.CornerSettings = null;

            //Be sure Corner Settings have Valid Clock Settings
            App.g_AESpaceTimeData.ULCornerSettings.ClockSettingsID = GetValidClockSettingsID(App.g_AESpaceTimeData.ULCornerSettings.ClockSettingsID);
            App.g_AESpaceTimeData.URCornerSettings.ClockSettingsID = GetValidClockSettingsID(App.g_AESpaceTimeData.URCornerSettings.ClockSettingsID);
            App.g_AESpaceTimeData.LRCornerSettings.ClockSettingsID = GetValidClockSettingsID(App.g_AESpaceTimeData.LRCornerSettings.ClockSettingsID);
            App.g_AESpaceTimeData.LLCornerSettings.ClockSettingsID = GetValidClockSettingsID(App.g_AESpaceTimeData.LLCornerSettings.ClockSettingsID);

            if (m_bDisplayCornerObjects == true)
            {
                ULCornerObject.CornerSettings = App.g_AESpaceTimeData.ULCornerSettings;
                URCornerObject.CornerSettings = App.g_AESpaceTimeData.URCornerSettings;
                LRCornerObject.CornerSettings = App.g_AESpaceTimeData.LRCornerSettings;
                LLCornerObject.CornerSettings = App.g_AESpaceTimeData.LLCornerSettings;
            }
            else
            {
                // HideAllContent is called only when corner objects are turned off, after their
                // settings were cleared above.
                ULCornerObject.HideAllContent();
                URCornerObject.HideAllContent();
                LRCornerObject.HideAllContent();
                LLCornerObject.HideAllContent();
            }
        }

        public void HideCornerObjectBorders()
        {
            // This affects only the borders. Corner content and settings are left as they are.
            ULCornerObject.HideCornerObjectBorder();
            URCornerObject.HideCornerObjectBorder();
            LRCornerObject.HideCornerObjectBorder();
            LLCornerObject.HideCornerObjectBorder();
        }

        /// <summary>
        /// Annotations a map with cities that the consumer attempts to place
        /// </summary>
        private void PlotCities()
        {
            // All three are cleared before being set again, so the canvas never holds the new map
            // base together with the old label or clock lists.
            m_siteCanvas.MapBaseObject = null;
            m_siteCanvas.ClockSettings = null;
            m_siteCanvas.SiteLabelSettingsArray = null;
            m_siteCanvas.MapBaseObject = m_ScreenMapBase;
            // Zoomed views pass the same scale used by the render transform. Full view passes 1.
            if (m_MapZoom != MapZoom.ZoomGlobe)
                m_siteCanvas.ZoomFactor = m_fZoomScale;
            else
                m_siteCanvas.ZoomFactor = 1.0;

            // The label settings are assigned before the clocks, so the clock list is always the
            // last thing set.
            m_siteCanvas.SiteLabelSettingsArray = App.g_AESpaceTimeData.SiteLabelSettings;
            m_siteCanvas.ClockSettings = App.g_AESpaceTimeData.ClockSettings;
        }

        private void ComputeScreenExtents()
        {
            // Compute Map Extents
            m_rectScreenExtents.Width = m_fImageWidth;
            // For example, an image width of 2048 at the default ratio of 2 gives a 2048 by 1024
            // frame.
            m_rectScreenExtents.Height = m_rectScreenExtents.Width / (double)GetValue(MapControl.MapAspectRatioProperty);
        }

        public void GeoToScreen(Point pfIn, ref Point pfOut)
        {
            if (m_ScreenMapBase != null)
            {
                // This uses the screen map base, so results are in the width-by-width/ratio frame.
                // They are only meaningful after InitializeMapControl has run.
                m_ScreenMapBase.GeoToScreen(pfIn, ref pfOut);
            }
        }

        public void ScreenToGeo(Point pfIn, ref Point pfOut)
        {
            if (m_ScreenMapBase != null)
            {
                m_ScreenMapBase.ScreenToGeo(pfIn, ref pfOut);
                // MapBase.ScreenToGeo yields radians, so both parts are converted to degrees here.
                pfOut.X *= ProjUtil.RAD_TO_DEG;
                pfOut.Y *= ProjUtil.RAD_TO_DEG;
            }
        }

        private void m_storyboardInit()
        {
            // The storyboard is created and started only once. Later globe setups leave it running
            // as it is.
            if (m_storyboard == null)
            {
                m_storyboard = new Storyboard();
                DoubleAnimation doubleAnimationGlobe = new DoubleAnimation();
                doubleAnimationGlobe.To = 360;
                doubleAnimationGlobe.From = 0;
                // The globe makes one full turn from 0 to 360 degrees every 45 seconds, repeating
                // forever.
                doubleAnimationGlobe.Duration = new Duration(new TimeSpan(0, 0, 45)); //Seconds

                doubleAnimationGlobe.AutoReverse = false;
                doubleAnimationGlobe.RepeatBehavior = RepeatBehavior.Forever;
                // The target is found by name in earthViewport3D's name scope, which is the object
                // the storyboard is begun with.
                Storyboard.SetTargetName(doubleAnimationGlobe, "yAxisGlobeRotation");
                Storyboard.SetTargetProperty(doubleAnimationGlobe, new PropertyPath(AxisAngleRotation3D.AngleProperty));

                m_storyboard.Children.Add(doubleAnimationGlobe);
                // The true argument makes the storyboard controllable, which Pause, Resume and
                // GetIsPaused need.
                m_storyboard.Begin(earthViewport3D, true);
            }
        }

        /// <summary>
        /// Longitude turns the sphere about Y (east brought to the front by turning it back), and
        /// latitude tilts the scene about X.
        /// </summary>
        private void GoToLocationWithoutAnimation(double fLat, double fLon)
        {
            yAxisGlobeRotation.Angle = -fLon;
            xAxisCameraRotation.Angle = fLat;
        }

        private void GoToLocation(double fLat, double fLon, double fDelay)
        {
            // The turn starts from the current angle, so it continues from wherever the spin left
            // the globe. For example, longitude 120 turns the sphere to -120.
            DoubleAnimation rotAnim1 = new DoubleAnimation(yAxisGlobeRotation.Angle, -fLon, (Duration)TimeSpan.FromSeconds(2));
            // A zero or negative delay leaves BeginTime at its default, so the animation starts at
            // once.
            if (fDelay > 0)
                rotAnim1.BeginTime = TimeSpan.FromSeconds(fDelay);
            // The first half of the two seconds speeds up and the second half slows down.
            rotAnim1.AccelerationRatio = 0.5;
            rotAnim1.DecelerationRatio = 0.5;
            // By default, BeginAnimation replaces any animation already running on this property,
            // including the spin's.
            yAxisGlobeRotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, rotAnim1);

            // Latitude is animated on the camera tilt over the same two seconds, so both motions
            // finish together.
            DoubleAnimation rotAnim2 = new DoubleAnimation(xAxisCameraRotation.Angle, fLat, (Duration)TimeSpan.FromSeconds(2));
            if (fDelay > 0)
                rotAnim2.BeginTime = TimeSpan.FromSeconds(fDelay);
            rotAnim2.AccelerationRatio = 0.5;
            rotAnim2.DecelerationRatio = 0.5;
            xAxisCameraRotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, rotAnim2);
        }
        
        /// <summary>
        /// Hit test for clocks - used for remote
        /// </summary>
        public SiteLabelButton SiteLabelHitTest(Point ptClick)
        {
            // When the site canvas is missing, the hit test returns null, the same as a miss.
            if (m_siteCanvas != null)
                return m_siteCanvas.SiteLabelHitTest(ptClick);
            else
                return null;
        }

        public void RemoveCityAndClock(Guid labelID, bool bAskFirst)
        {
            // When there is no site canvas, this does nothing.
            if (m_siteCanvas != null)
                m_siteCanvas.RemoveCityAndClock(labelID, bAskFirst);
        }

        public void ClearBackground()
        {
            // The map border becomes transparent for every projection.
            borderMap.Background = Brushes.Transparent;
            borderMap.BorderBrush = Brushes.Transparent;
            // Only the globe also gets a black cover behind it.
            if (m_MapProjection == MapProjection.Globe)
            {
                gridCover.Background = Brushes.Black;
                gridCoverBorder.Background = Brushes.Black;
                gridCoverBorder.BorderBrush = Brushes.Black;
            }
        }

        public void ShrinkCornerObjectsToGlobe()
        {
            //shrink the width of the corner objects to correspond 
            //with the earth sphere. 1228.8 is derived by using the map's
            //height (the same as earth sphere height/dimension)and dividing 
            //it by the square root of 2.
            //This is how figureout the x,y of where to place the corner objects
            if (m_MapProjection == MapProjection.Globe)
            {
                gridCornerObjects.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                gridCornerObjects.Width = 1228.8;
            }
        }

        public void HideCornerObjects()
        {
            // Hidden, unlike Collapsed, keeps the corner grid's layout space.
            gridCornerObjects.Visibility = System.Windows.Visibility.Hidden;
        }

        #endregion
    }
}
