/*
 * A WPF user control that shows one image clipped to a circle, square or rectangle, and can step
 * through a list of images as a slideshow. Changes to ImageUri and to ControlImageShape both run
 * SetControlImageShape, which repaints the chosen shape with a fresh brush. Setting MediaSettings
 * loads a single file or web image straight away. For folder and feed sources, each change to
 * DateTime may move to the next path. That move sets ImageUri, which in turn repaints the control.
 */
namespace BraveRel.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;

    /// <summary>
    /// Interaction logic for AEImageControl.xaml
    /// </summary>
    public partial class AEImageControl : UserControl {
        #region Control Image Shape Dependency Property
        public enum ImageShape
        {
            Circular,
            Square,
            Rectangle
        }

        public ImageShape ControlImageShape
        {
            get { return (ImageShape)GetValue(ControlImageShapeProperty); }
            set { SetValue(ControlImageShapeProperty, value); }
        }

        public static readonly DependencyProperty ControlImageShapeProperty =
            DependencyProperty.Register("ControlImageShape", typeof(ImageShape), typeof(AEImageControl),
            new UIPropertyMetadata(ImageShape.Circular, OnControlImageShapeChanged));

        /// <summary>
        /// This same callback is registered for ImageUri, so a new picture and a new shape take the
        /// same repaint path.
        /// </summary>
        private static void OnControlImageShapeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            AEImageControl userControl = obj as AEImageControl;

            userControl.SetControlImageShape();
        }

        /// <summary>
        /// All three shapes are hidden first so that exactly one is visible afterwards. A new
        /// ImageBrush is built from ImageUri on every call, so the current image is always used.
        /// </summary>
        private void SetControlImageShape()
        {
            ellipseCircular.Visibility = Visibility.Hidden;
            rectRectangular.Visibility = Visibility.Hidden;
            rectSquare.Visibility = Visibility.Hidden;

            ImageBrush brushImage = new ImageBrush();
            brushImage.ImageSource = new BitmapImage(ImageUri);

            switch (ControlImageShape)
            {
                case ImageShape.Circular:
                    ellipseCircular.Visibility = Visibility.Visible;
                    // UniformToFill scales the image to cover the whole shape and crops any
                    // overflow, so the circle has no empty bands.
                    brushImage.Stretch = Stretch.UniformToFill;
                    ellipseCircular.Fill = brushImage;
                    break;
                case ImageShape.Rectangle:
                    rectRectangular.Visibility = Visibility.Visible;
                    // Uniform fits the whole image inside the rectangle, which can leave empty
                    // margins instead of cropping.
                    brushImage.Stretch = Stretch.Uniform;
                    rectRectangular.Fill = brushImage;
                    break;
                case ImageShape.Square:
                    rectSquare.Visibility = Visibility.Visible;
                    brushImage.Stretch = Stretch.UniformToFill;
                    rectSquare.Fill = brushImage;
                    break;
            }
        }
        #endregion Control Image Shape Dependency 

        #region DateTime Dependency Property
        public DateTime DateTime
        {
            get { return (DateTime)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        /// <summary>
        /// The default is DateTime.Now read once, when the property is registered, not when each
        /// control is created.
        /// </summary>
        public static DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof(DateTime), typeof(AEImageControl),
            new PropertyMetadata(DateTime.Now, OnDateTimeInvalidated));

        /// <summary>
        /// This is a property-changed callback, so it runs only when a new value differs from the
        /// old one. Each distinct tick is a chance to advance the slideshow.
        /// </summary>
        private static void OnDateTimeInvalidated(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            AEImageControl aeImageControl = obj as AEImageControl;

            if (aeImageControl.MediaSettings != null) {
                if ((aeImageControl.MediaSettings.MediaLocation == MediaLocation.LocalImageFolder) ||
                    (aeImageControl.MediaSettings.MediaLocation == MediaLocation.ImageFeed)) {

                    // The image advances only when ImageDisplayTime seconds have passed since
                    // LastImageUpdate. For example, with an update at 12:00:00 UTC and a display
                    // time of 10, the first tick after 12:00:10 advances.
                    if (DateTime.UtcNow > aeImageControl.MediaSettings.LastImageUpdate.AddSeconds(aeImageControl.MediaSettings.ImageDisplayTime)) {
                        // A list with zero or one path never advances, so a single image stays on
                        // screen.
                        if ((aeImageControl.MediaSettings.ImagePaths != null) && aeImageControl.MediaSettings.ImagePaths.Count > 1) {
                            aeImageControl.MediaSettings.CurrentImageIndex++;

                            // The index wraps back to the start. With 3 paths, index 2 becomes 3
                            // and is then reset to 0.
                            if (aeImageControl.MediaSettings.CurrentImageIndex >= aeImageControl.MediaSettings.ImagePaths.Count) {
                                aeImageControl.MediaSettings.CurrentImageIndex = 0;
                            }

                            // Realize image
                            aeImageControl.ImageUri = new Uri(aeImageControl.MediaSettings.ImagePaths[aeImageControl.MediaSettings.CurrentImageIndex]);
                            // The timestamp is reset after the switch, so the next interval is
                            // counted from this change. It uses UtcNow, the same clock as the
                            // check above.
                            aeImageControl.MediaSettings.LastImageUpdate = DateTime.UtcNow;
                        }
                    }
                }
            }
        }
        #endregion

        #region MediaSettings Dependency Property
        public MediaSettings MediaSettings
        {
            get { return (MediaSettings)GetValue(MediaSettingsProperty); }
            set { SetValue(MediaSettingsProperty, value); }
        }

        public static readonly DependencyProperty MediaSettingsProperty =
            DependencyProperty.Register("MediaSettings", typeof(MediaSettings), typeof(AEImageControl),
            new UIPropertyMetadata(null, OnMediaSettingsChanged));

        /// <summary>
        /// A single saved picture (file or web address) is shown at once; folders and feeds advance
        /// through ImagePaths on the DateTime ticks.
        /// </summary>
        private static void OnMediaSettingsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Single-image sources with an empty path, and a null value, leave ImageUri unchanged.
            MediaSettings ms = args.NewValue as MediaSettings;
            if (ms != null && (ms.MediaLocation == MediaLocation.LocalImage || ms.MediaLocation == MediaLocation.WebImage) &&
                !String.IsNullOrEmpty(ms.MediaPath))
            {
                ((AEImageControl)obj).ImageUri = new Uri(ms.MediaPath);
            }
        }
        #endregion MediaSettings Dependency Property

        #region Control Width Dependency Property
        public double ControlWidth
        {
            get { return (double)GetValue(ControlWidthProperty); }
            set { SetValue(ControlWidthProperty, value); }
        }

        /// <summary>
        /// There is no change callback, so a new width takes effect only through whatever binds to
        /// this property. The default is 300.
        /// </summary>
        public static readonly DependencyProperty ControlWidthProperty =
            DependencyProperty.Register("ControlWidth", typeof(double), typeof(AEImageControl),
            new UIPropertyMetadata(300.0));
        #endregion Control Width Dependency Property

        #region Control Height Dependency Property
        public double ControlHeight
        {
            get { return (double)GetValue(ControlHeightProperty); }
            set { SetValue(ControlHeightProperty, value); }
        }

        public static readonly DependencyProperty ControlHeightProperty =
            DependencyProperty.Register("ControlHeight", typeof(double), typeof(AEImageControl),
            new UIPropertyMetadata(300.0));
        #endregion Control Height Dependency Property

        #region Image URI Dependency Property
        public Uri ImageUri
        {
            get { return (Uri)GetValue(ImageUriProperty); }
            set { SetValue(ImageUriProperty, value); }
        }

        /// <summary>
        /// The default points at an image packed into the application. Its change callback repaints
        /// the shape whenever the URI is replaced.
        /// </summary>
        public static readonly DependencyProperty ImageUriProperty =
            DependencyProperty.Register("ImageUri", typeof(Uri), typeof(AEImageControl),
            new UIPropertyMetadata(new Uri(@"pack://application:,,,/Controls/AEPhotoClockDefault.jpg"), OnControlImageShapeChanged));
        #endregion Image URI Dependency Property

        public AEImageControl() {
            this.InitializeComponent();
            // Bindings with no explicit source resolve against this control's own properties, such
            // as ControlWidth and ControlHeight.
            this.DataContext = this;

            // Default property values do not fire change callbacks, so the first paint with the
            // default image and circular shape must be done here.
            SetControlImageShape();
        }
    }
}
