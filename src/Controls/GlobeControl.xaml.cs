using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Diagnostics;
using BraveRel.SpaceTime;

namespace BraveRel.Controls
{
    /// <summary>
    /// Earth time clock control
    /// </summary>
    public partial class GlobeControl : UserControl
    {
        #region =============================================== DEPENDENCY PROPERTIES ===============================================
        #region == Dependency Property - EarthTimeClock ==
        /// <summary>
        /// Read only when SelectedClock changes, so toggling this alone does not move the globe.
        /// </summary>
        public static readonly DependencyProperty EarthTimeClockProperty = DependencyProperty.Register(
        "EarthTimeClock", typeof(bool), typeof(GlobeControl), new UIPropertyMetadata(false));

        public bool EarthTimeClock
        {
            get { return (bool)GetValue(EarthTimeClockProperty); }
            set { SetValue(EarthTimeClockProperty, value); }
        }
        #endregion == Dependency Property - EarthTimeClock ==

        #region == Dependency Property - SelectedClock ==
        //selected clock
        public static readonly DependencyProperty SelectedClockProperty = DependencyProperty.Register("SelectedClock",
            typeof(ClockSettings), typeof(GlobeControl), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnSelectedClockChanged)));

        public ClockSettings SelectedClock
        {
            get { return (ClockSettings)GetValue(SelectedClockProperty); }
            set { SetValue(SelectedClockProperty, value); }
        }

        /// <summary>
        /// A null clock leaves the globe where it is.
        /// </summary>
        private static void OnSelectedClockChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            GlobeControl globeSender = obj as GlobeControl;
            ClockSettings selectedClock = args.NewValue as ClockSettings;

            if (selectedClock != null && !globeSender.EarthTimeClock)
            {
                //return to zero - if sw trackball hte rotation back to zero
                if (globeSender._trackballDecorator.ReturntoZero())
                {
                    // When the reset reports true, the turn waits 2.2 seconds before starting;
                    // otherwise it starts at once.
                    globeSender.GoToLocation(selectedClock.City.Latitude, selectedClock.City.Longitude, 2.2);
                }
                else
                 {
                     globeSender.GoToLocation(selectedClock.City.Latitude, selectedClock.City.Longitude, 0.0);
                 }
            }
            else if (selectedClock != null && globeSender.EarthTimeClock)
            {
                globeSender._trackballDecorator.TrackingDisabled = true;
                // Latitude zero counts as north, so equator cities turn to the north pole.
                if (selectedClock.City.Latitude>=0)
                {
                    globeSender.GoToLocation(90.0, 0.0, 0.0); //go to north pole
                }
                else
                {
                    globeSender.GoToLocation(-90.0, 0.0, 0.0);//go to south pole
                }
            }
        }
        #endregion == Dependency Property - SelectedClock ==

        #region == Dependecy Property - Freeze Time ==
        //freeze time property
        public static readonly DependencyProperty FreezeTimeProperty = DependencyProperty.Register("FreezeTime",
            typeof(DateTime), typeof(GlobeControl), new PropertyMetadata(DateTime.UtcNow, OnFreezeTimeInvalidated));
        
        /// <summary>
        /// The UtcNow default is read once, when the property is registered. The callback runs only
        /// on a change, so setting an equal time does not refresh the globe.
        /// </summary>
        public DateTime FreezeTime
        {
            get { return (DateTime)GetValue(FreezeTimeProperty); }
            set { SetValue(FreezeTimeProperty, value); }
        } //end FreezeTime
        
        /// <summary>
        /// OnFreezeTimeInvalidated
        /// </summary>
        private static void OnFreezeTimeInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GlobeControl sender = (GlobeControl)d;
            sender.InitGlobe();
        }//end OnFreezeTimeInvalidated
        #endregion

        #endregion =========================================== DEPENDENCY PROPERTIES END =============================================

        public GlobeControl()
        {
            InitializeComponent();
        }

        public void InitGlobe()
        {
            // A null bitmap leaves the previous image in place.
            if (BraveRel.SpaceTime.SpaceTimeManager.g_bmpLatLonTS != null)
            {
                // Assigning the same bitmap again would not count as a change, so clearing it
                // first makes the brush refresh.
                this.earthImage.ImageSource = null; //this forces a brush update
                this.earthImage.ImageSource = BraveRel.SpaceTime.SpaceTimeManager.g_bmpLatLonTS;
                // Freezing makes the shared bitmap read-only.
                this.earthImage.ImageSource.Freeze();
            }
            Trace.WriteLine("InitGlobe called");
        }

        /// <summary>
        /// Animates from current location to a specified location
        /// </summary>
        /// <remarks>Note that the rotation for longitude is around the y axis, and the rotation for latitude is around the x axis </remarks>
        /// <param name="fLat">Latitude in decimal format</param>
        /// <param name="fLon">Longitude</param>
        /// <param name="fDelay">The time in seconds  to delay for the animation to wait before starting</param>
        private void GoToLocation(double fLat, double fLon, double fDelay)
        {
            // Longitude turns the inner globe group about y (east brought to the front by turning it
            // back), and latitude tilts the whole scene about x. Both start from the current angle, so a running turn is replaced without a
            // jump.
            DoubleAnimation animation = new DoubleAnimation(yAxisGlobeRotation.Angle, -fLon, new Duration(TimeSpan.FromSeconds(2.0)));
            if (fDelay > 0)
            {
                animation.BeginTime = new TimeSpan?(TimeSpan.FromSeconds(fDelay)); //delay it - this gives it time to stop spinning
            }
            // Equal ratios speed up over the first second and slow down over the last. With a 2.2
            // second delay, the turn ends at 4.2 seconds.
            animation.AccelerationRatio = 0.5;
            animation.DecelerationRatio = 0.5;
            
            yAxisGlobeRotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, animation);

            DoubleAnimation animationUp = new DoubleAnimation(this.xAxisCameraRotation.Angle, fLat, new Duration(TimeSpan.FromSeconds(2.0)));
            if (fDelay > 0)
            {
                animationUp.BeginTime = new TimeSpan?(TimeSpan.FromSeconds(fDelay)); //delay it - this gives it time to stop spinning
            }
            animationUp.AccelerationRatio = 0.5;
            animationUp.DecelerationRatio = 0.5;
            xAxisCameraRotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, animationUp);
        }//end
    }//end GlobeControl
} //end BraveRel.Controls.GlobeControl
