/*
 * Supplies a templated WPF control with the text styles, times and weather document a clock face
 * shows, and keeps those text styles in step with the saved ClockSettings. Assigning ClockSettings
 * copies each stored text style override into the matching Style property, picking analog or
 * digital slots by ClockType. It then runs each style's change callback, so any slot still empty
 * in the settings is filled with a TextStyle built from the style in use. Default styles are read
 * from application resources when the static fields initialise, so Application.Current and those
 * keys must exist before the type is first used. The Has properties search the applied template
 * for named text elements.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;

namespace BraveRel.Controls
{
    public class ClockFaceDecorator : Control
    {
        static ClockFaceDecorator()
        {
            // Overriding DefaultStyleKey makes WPF look for a theme style keyed by
            // typeof(ClockFaceDecorator), which supplies the template that the Has properties
            // search.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata
                (typeof(ClockFaceDecorator),
                new FrameworkPropertyMetadata(typeof(ClockFaceDecorator)));
        }

        #region Clock Settings

        /// <summary>
        /// Default is null; a change invalidates measure and arrange so the template lays out
        /// again, and OnClockSettingsChanged copies styles from the new value.
        /// </summary>
        public static readonly DependencyProperty ClockSettingsProperty =
           DependencyProperty.Register("ClockSettings",
           typeof(ClockSettings),
           typeof(ClockFaceDecorator),
           new FrameworkPropertyMetadata(null,
               FrameworkPropertyMetadataOptions.AffectsMeasure |
               FrameworkPropertyMetadataOptions.AffectsArrange,
               new PropertyChangedCallback(OnClockSettingsChanged)));

        public ClockSettings ClockSettings
        {
            get { return (ClockSettings)GetValue(ClockSettingsProperty); }
            set { SetValue(ClockSettingsProperty, value); }
        }

        /// <summary>
        /// Copies the style overrides stored in the settings into the style properties. A style
        /// that is null in the settings leaves the current style, which may be the application
        /// default, in place, and is filled from it.
        /// </summary>
        private static void OnClockSettingsChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            // OnClockSettingsChanged calls the other callbacks with the decorator itself, and the
            // properties are registered only on this type, so obj is a ClockFaceDecorator here.
            ClockFaceDecorator decorator = obj as ClockFaceDecorator;
            // Clearing the property to null copies nothing, so the four text styles keep whatever
            // they last held.
            ClockSettings clockSettings = (ClockSettings)args.NewValue;

            if (clockSettings != null)
            {
                // Any type other than Analog is treated as digital. ClockStyle is cast to the
                // matching style class, so it must be an AnalogClockStyle or a DigitalClockStyle
                // accordingly, or the cast throws.
                if (clockSettings.ClockType == ClockType.Analog)
                {
                    if (((AnalogClockStyle)clockSettings.ClockStyle).ClockTextStyleOverride != null)
                    {
                        // An override that is null leaves ClockText unchanged; GetStyle turns the
                        // saved TextStyle into the Style assigned here.
                        decorator.ClockText = ((AnalogClockStyle)clockSettings.ClockStyle).ClockTextStyleOverride.GetStyle();
                    }

                    if (((AnalogClockStyle)clockSettings.ClockStyle).WeatherTextStyleOverride != null)
                    {
                        decorator.WeatherText = ((AnalogClockStyle)clockSettings.ClockStyle).WeatherTextStyleOverride.GetStyle();
                    }

                    if (((AnalogClockStyle)clockSettings.ClockStyle).CityTextStyleOverride != null)
                    {
                        decorator.CityText = ((AnalogClockStyle)clockSettings.ClockStyle).CityTextStyleOverride.GetStyle();
                    }
                }
                else
                {
                    if (((DigitalClockStyle)clockSettings.ClockStyle).DigitalTimeText != null)
                    {
                        // Digital clocks have a fourth slot, DigitalTimeText, which the analog
                        // branch never touches.
                        decorator.DigitalTimeText = ((DigitalClockStyle)clockSettings.ClockStyle).DigitalTimeText.GetStyle();
                    }

                    if (((DigitalClockStyle)clockSettings.ClockStyle).DigitalDateText != null)
                    {
                        // The digital date style is fed into ClockText, the same property the
                        // analog branch fills from ClockTextStyleOverride;
                        // OnClockTextPropertyChanged maps it back to DigitalDateText.
                        decorator.ClockText = ((DigitalClockStyle)clockSettings.ClockStyle).DigitalDateText.GetStyle();
                    }

                    if (((DigitalClockStyle)clockSettings.ClockStyle).DigitalWeatherTextStyle != null)
                    {
                        decorator.WeatherText = ((DigitalClockStyle)clockSettings.ClockStyle).DigitalWeatherTextStyle.GetStyle();
                    }

                    if (((DigitalClockStyle)clockSettings.ClockStyle).DigitalCityTextStyle != null)
                    {
                        decorator.CityText = ((DigitalClockStyle)clockSettings.ClockStyle).DigitalCityTextStyle.GetStyle();
                    }

                    // Padding and background are copied every time in the digital branch; an
                    // analog clock leaves them at their current values.
                    decorator.DigitalTimePadding            = ((DigitalClockStyle)clockSettings.ClockStyle).Padding;
                    decorator.DigitalTimeBackground         = ((DigitalClockStyle)clockSettings.ClockStyle).Background;
                }

                // A text style the settings lack is taken from the face's current one (the default
                // text style), so Clock properties can change it and it is saved with the clock.
                OnDigitalTimeTextPropertyChanged(decorator, new DependencyPropertyChangedEventArgs(DigitalTimeTextProperty, null, decorator.DigitalTimeText));
                // The callbacks are called by hand because assigning a property the value it
                // already holds raises no change notification, so a style left at its resource
                // default would never be written back. The old value passed is null and is not
                // read.
                OnCityTextPropertyChanged(decorator, new DependencyPropertyChangedEventArgs(CityTextProperty, null, decorator.CityText));
                OnClockTextPropertyChanged(decorator, new DependencyPropertyChangedEventArgs(ClockTextProperty, null, decorator.ClockText));
                // Example: if digital settings have a null DigitalWeatherTextStyle, WeatherText
                // keeps its current value, such as the DefaultWeatherText resource, and this call
                // stores new TextStyle(that style) in DigitalWeatherTextStyle; slots that already
                // had overrides keep them.
                OnWeatherTextPropertyChanged(decorator, new DependencyPropertyChangedEventArgs(WeatherTextProperty, null, decorator.WeatherText));
            }
        }
        #endregion

        #region Digital Time Background
        /// <summary>
        /// Filled only from digital settings; starts as Brushes.Transparent.
        /// </summary>
        public static readonly DependencyProperty DigitalTimeBackgroundProperty =
            DependencyProperty.Register("DigitalTimeBackground", typeof(Brush),
            typeof(ClockFaceDecorator), new UIPropertyMetadata(Brushes.Transparent));

        public Brush DigitalTimeBackground
        {
            get { return (Brush)GetValue(DigitalTimeBackgroundProperty); }
            set { SetValue(DigitalTimeBackgroundProperty, value); }
        }
        #endregion

        #region Digital Time Padding
        public static readonly DependencyProperty DigitalTimePaddingProperty =
            DependencyProperty.Register("DigitalTimePadding", typeof(Thickness),
            typeof(ClockFaceDecorator), new UIPropertyMetadata(new Thickness(0)));

        public Thickness DigitalTimePadding
        {
            get { return (Thickness)GetValue(DigitalTimePaddingProperty); }
            set { SetValue(DigitalTimePaddingProperty, value); }
        }
        #endregion

        #region Display 24 Hour Time

        /// <summary>
        /// Computed from the settings rather than stored, so it raises no change notification. It
        /// is false for analog clocks, and ClockSettings must be set before it is read.
        /// </summary>
        public bool Display24HourTime
        {
            get
            {
                return (ClockSettings.ClockType == ClockType.Digital) &&
                       ((DigitalClockStyle)ClockSettings.ClockStyle).Display24HourTime;
            }
        }

        #endregion

        #region Display Seconds

        /// <summary>
        /// Same rule as Display24HourTime, for the seconds flag.
        /// </summary>
        public bool DisplaySeconds
        {
            get
            {
                return (ClockSettings.ClockType == ClockType.Digital) &&
                       ((DigitalClockStyle)ClockSettings.ClockStyle).DisplaySeconds;
            }
        }

        #endregion

        #region CurrentConditions

        /// <summary>
        /// No metadata, so the default is null and the control runs no code when it changes.
        /// </summary>
        public static readonly DependencyProperty CurrentConditionsProperty =
            DependencyProperty.Register("CurrentConditions",
            typeof(WeatherDocument),
            typeof(ClockFaceDecorator));

        public WeatherDocument CurrentConditions
        {
            get { return (WeatherDocument)GetValue(CurrentConditionsProperty); }
            set { SetValue(CurrentConditionsProperty, value); }
        }

        #endregion

        #region DateTime

        /// <summary>
        /// Neither DateTime nor FreezeTime has metadata, so both default to default(DateTime) and
        /// trigger no callback in this class.
        /// </summary>
        public static DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof(DateTime),
            typeof(ClockFaceDecorator));

        public DateTime DateTime
        {
            get { return (DateTime)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        #endregion

        #region FreezeTime

        public static DependencyProperty FreezeTimeProperty =
            DependencyProperty.Register("FreezeTime", typeof(DateTime),
            typeof(ClockFaceDecorator));

        public DateTime FreezeTime
        {
            get { return (DateTime)GetValue(FreezeTimeProperty); }
            set { SetValue(FreezeTimeProperty, value); }
        }

        #endregion

        #region CountdownTimeSpan

        /// <summary>
        /// Defaults to TimeSpan.Zero; no callback.
        /// </summary>
        public static readonly DependencyProperty CountdownTimeSpanProperty =
            DependencyProperty.Register("CountdownTimeSpan",
            typeof(TimeSpan),
            typeof(ClockFaceDecorator));

        /// <summary>
        /// Countdown Time Span
        /// </summary>
        public TimeSpan CountdownTimeSpan
        {
            get { return (TimeSpan)GetValue(CountdownTimeSpanProperty); }
            set { SetValue(CountdownTimeSpanProperty, value); }
        }

        #endregion

        #region DigitalTimeText

        /// <summary>
        /// The default Style is fetched once with FindResource while the static fields initialise.
        /// Every instance therefore shares that one object, and a missing key throws at that point,
        /// not at use.
        /// </summary>
        public static readonly DependencyProperty DigitalTimeTextProperty =
           DependencyProperty.Register("DigitalTimeText",
           typeof(Style),
           typeof(ClockFaceDecorator),
           new UIPropertyMetadata((Style)System.Windows.Application.Current.FindResource("DefaultDigitalTimeText"),
               new PropertyChangedCallback(OnDigitalTimeTextPropertyChanged)));

        public Style DigitalTimeText
        {
            get { return (Style)GetValue(DigitalTimeTextProperty); }
            set { SetValue(DigitalTimeTextProperty, value); }
        }

        /// <summary>
        /// Writes back in only one case: the clock is digital and its DigitalTimeText is still
        /// null. An existing override is never replaced, so setting DigitalTimeText afterwards
        /// changes the property but not the saved settings; analog clocks have no slot for it.
        /// </summary>
        private static void OnDigitalTimeTextPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            ClockFaceDecorator decorator = obj as ClockFaceDecorator;
            Style style = (Style)args.NewValue;

            if (style != null)
            {
                if (decorator.ClockSettings != null && decorator.ClockSettings.ClockType == ClockType.Digital)
                {
                    if (((DigitalClockStyle)decorator.ClockSettings.ClockStyle).DigitalTimeText == null)
                    {
                        ((DigitalClockStyle)decorator.ClockSettings.ClockStyle).DigitalTimeText = new TextStyle(style);
                    }
                }
            }
        }

        #endregion

        #region CityText

        public static readonly DependencyProperty CityTextProperty =
            DependencyProperty.Register("CityText",
            typeof(Style),
            typeof(ClockFaceDecorator),
            new UIPropertyMetadata((Style)System.Windows.Application.Current.FindResource("DefaultCityText"),
                new PropertyChangedCallback(OnCityTextPropertyChanged)));

        public Style CityText
        {
            get { return (Style)GetValue(CityTextProperty); }
            set { SetValue(CityTextProperty, value); }
        }

        /// <summary>
        /// Same pattern as the other text callbacks: it fills CityTextStyleOverride on analog
        /// clocks or DigitalCityTextStyle on digital ones, only while that slot is null.
        /// </summary>
        private static void OnCityTextPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            ClockFaceDecorator decorator = obj as ClockFaceDecorator;
            Style style = (Style)args.NewValue;

            if (style != null)
            {
                if (decorator.ClockSettings != null && decorator.ClockSettings.ClockType == ClockType.Analog)
                {
                    if (((AnalogClockStyle)decorator.ClockSettings.ClockStyle).CityTextStyleOverride == null)
                    {
                       ((AnalogClockStyle)decorator.ClockSettings.ClockStyle).CityTextStyleOverride = new TextStyle(style);
                    }
                }
                else if (decorator.ClockSettings != null && decorator.ClockSettings.ClockType == ClockType.Digital)
                {
                    if (((DigitalClockStyle)decorator.ClockSettings.ClockStyle).DigitalCityTextStyle == null)
                    {
                        ((DigitalClockStyle)decorator.ClockSettings.ClockStyle).DigitalCityTextStyle = new TextStyle(style);
                    }
                }
            }
        }
        #endregion

        #region ClockText
        public static readonly DependencyProperty ClockTextProperty =
            DependencyProperty.Register("ClockText",
            typeof(Style),
            typeof(ClockFaceDecorator),
            new UIPropertyMetadata((Style)System.Windows.Application.Current.FindResource("DefaultClockText"),
                new PropertyChangedCallback(OnClockTextPropertyChanged)));

        public Style ClockText
        {
            get { return (Style)GetValue(ClockTextProperty); }
            set { SetValue(ClockTextProperty,value); }
        }

        /// <summary>
        /// ClockText maps to ClockTextStyleOverride on analog clocks and to DigitalDateText on
        /// digital ones, mirroring OnClockSettingsChanged.
        /// </summary>
        private static void OnClockTextPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            ClockFaceDecorator decorator = obj as ClockFaceDecorator;
            Style style = (Style)args.NewValue;

            if (style != null)
            {
                if (decorator.ClockSettings != null && decorator.ClockSettings.ClockType == ClockType.Analog)
                {
                    if (((AnalogClockStyle)decorator.ClockSettings.ClockStyle).ClockTextStyleOverride == null)
                    {
                        ((AnalogClockStyle)decorator.ClockSettings.ClockStyle).ClockTextStyleOverride = new TextStyle(style);
                    }
                }
                else if (decorator.ClockSettings != null && decorator.ClockSettings.ClockType == ClockType.Digital)
                {
                    if (((DigitalClockStyle)decorator.ClockSettings.ClockStyle).DigitalDateText == null)
                    {
                        ((DigitalClockStyle)decorator.ClockSettings.ClockStyle).DigitalDateText = new TextStyle(style);
                    }
                }
            }
        }
        #endregion

        #region WeatherText
        public static readonly DependencyProperty WeatherTextProperty =
            DependencyProperty.Register("WeatherText",
            typeof(Style),
            typeof(ClockFaceDecorator),
            new UIPropertyMetadata((Style)System.Windows.Application.Current.FindResource("DefaultWeatherText"),
                new PropertyChangedCallback(OnWeatherTextPropertyChanged)));

        public Style WeatherText
        {
            get { return (Style)GetValue(WeatherTextProperty); }
            set { SetValue(WeatherTextProperty, value); }
        }

        private static void OnWeatherTextPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            ClockFaceDecorator decorator = obj as ClockFaceDecorator;
            Style style = (Style)args.NewValue;

            if (style != null)
            {
                if (decorator.ClockSettings != null && decorator.ClockSettings.ClockType == ClockType.Analog)
                {
                    if (((AnalogClockStyle)decorator.ClockSettings.ClockStyle).WeatherTextStyleOverride == null)
                    {
                       ((AnalogClockStyle)decorator.ClockSettings.ClockStyle).WeatherTextStyleOverride = new TextStyle(style);
                    }
                }

                // This is a separate if rather than an else-if, but ClockType holds one value, so
                // at most one branch runs.
                if (decorator.ClockSettings != null && decorator.ClockSettings.ClockType == ClockType.Digital)
                {
                    if (((DigitalClockStyle)decorator.ClockSettings.ClockStyle).DigitalWeatherTextStyle == null)
                    {
                        ((DigitalClockStyle)decorator.ClockSettings.ClockStyle).DigitalWeatherTextStyle = new TextStyle(style);
                    }
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Searches the applied control template for an element named txtCityName within this
        /// control. Template must be set, and the result reflects the template, not the settings.
        /// </summary>
        public bool HasCityName
        {
            get
            {
                if (this.Template.FindName("txtCityName", this) == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Analog faces count txtTime, txtDate or txtWeekday; digital faces count only txtDate or
        /// txtWeekday, and txtTime is ignored. Without ClockSettings the answer is false.
        /// </summary>
        public bool HasClockText
        {
            get
            {
                if (this.ClockSettings != null)
                {
                    if (this.ClockSettings.ClockType == ClockType.Analog)
                    {
                        if (this.Template.FindName("txtTime", this) == null &&
                            this.Template.FindName("txtDate", this) == null &&
                            this.Template.FindName("txtWeekday", this) == null)
                        {
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        if (this.Template.FindName("txtDate", this) == null &&
                            this.Template.FindName("txtWeekday", this) == null)
                        {
                            return false;
                        }
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// True when the applied template has an element named txtWeather; like HasCityName, it
        /// needs Template set.
        /// </summary>
        public bool HasWeatherText
        {
            get
            {
                if (this.Template.FindName("txtWeather", this) == null)
                {
                    return false;
                }
                return true;
            }
        }

        #endregion
    }
}
