/*
 * Defines a content control whose brushes, weather document and image path are dependency
 * properties that templates and styles can bind to, plus two one-way converters that turn a
 * weather document or condition into a Style. Each converter reduces its input to the text of a
 * WeatherDocument.WeatherCondition value, falling back to the key "NotSet". It then looks up the
 * application resource with that key. The control holds no logic of its own; its defaults come
 * from the metadata registered in the static fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Data;


namespace BraveRel.Controls
{
    /// <summary>
    /// Content control that displays a configurable weather symbol.
    /// </summary>
    public class SymbolContentControl : ContentControl
    {
        /// <summary>
        /// The configurable background color of the symbol.
        /// </summary>
        public System.Windows.Media.Brush SymbolBackground
        {
            // Each wrapper only forwards to GetValue/SetValue, so values set by styles, bindings
            // or animations are returned here too; with nothing set, the default brush from the
            // registration below is returned.
            get { return (System.Windows.Media.Brush)GetValue(SymbolBackgroundProperty); }
            set { SetValue(SymbolBackgroundProperty, value); }

        }
        
        /// <summary>
        /// The configurable stroke color of the symbol.
        /// </summary>
        public System.Windows.Media.Brush SymbolStroke
        {
            get { return (System.Windows.Media.Brush)GetValue(SymbolStrokeProperty); }
            set { SetValue(SymbolStrokeProperty, value); }

        }


        /// <summary>
        /// The configurable glow color of the symbol.
        /// </summary>
        public System.Windows.Media.Brush SymbolGlow
        {
            get { return (System.Windows.Media.Brush)GetValue(SymbolGlowProperty); }
            set { SetValue(SymbolGlowProperty, value); }

        }

        /// <summary>
        /// The current conditions object to be used when binding this symbol
        /// </summary>
        public WeatherDocument CurrentConditions
        {
            // Null by default per its metadata, and no property-changed callback is registered, so
            // the control itself does nothing when the document changes and relies on bindings to
            // react.
            get { return (WeatherDocument)GetValue(CurrentConditionsProperty); }
            set { SetValue(CurrentConditionsProperty, value); }

        }

        /// <summary>
        /// Path to be used to point to a custom icon for a CustomUrl default style.
        /// </summary>
        public string CustomImagePath
        {
            // Returns the default pack URI from the registration until a value is set.
            get { return (string)GetValue(CustomImagePathProperty); }
            set { SetValue(CustomImagePathProperty, value); }

        }

        #region Static DP Registrations

        /// <summary>
        /// Background Dependency Property woohoo!
        /// </summary>
        public static readonly DependencyProperty SymbolBackgroundProperty =
            DependencyProperty.Register("SymbolBackground",
                                            typeof(System.Windows.Media.Brush),
                                            typeof(SymbolContentControl),
                                            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 119, 136)))
                                        );

        /// <summary>
        /// Stroke Dependency Property woohoo!
        /// </summary>
        public static readonly DependencyProperty SymbolStrokeProperty =
            DependencyProperty.Register("SymbolStroke",
                                            typeof(System.Windows.Media.Brush),
                                            typeof(SymbolContentControl),
                                            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 0, 0)))
                                        );
                                        
        /// <summary>
        /// Glow Dependency Property woohoo!
        /// </summary>
        public static readonly DependencyProperty SymbolGlowProperty =
            DependencyProperty.Register("SymbolGlow",
                                            typeof(System.Windows.Media.Brush),
                                            typeof(SymbolContentControl),
                                            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(45, 210, 253)))
                                        );                                   
                                        
        /// <summary>
        /// CurrentConditions DP registration
        /// </summary>
        public static readonly DependencyProperty CurrentConditionsProperty =
            DependencyProperty.Register("CurrentConditions",
                    typeof(WeatherDocument),
                    typeof(SymbolContentControl),
                    new UIPropertyMetadata(null)
                );

        /// <summary>
        /// CustomImagePath DP registraton
        /// </summary>
        public static readonly DependencyProperty CustomImagePathProperty =
            DependencyProperty.Register("CustomImagePath",
                    typeof(string),
                    typeof(SymbolContentControl),
                    new UIPropertyMetadata("pack://application:,,,/AE3.ico")
                );


        #endregion                                            
    }

    /// <summary>
    /// Binary Converter of WeatherDocument to valid style
    /// </summary>
    [ValueConversion(typeof(WeatherDocument), typeof(Style))]
    public class CCStyleConverter : IValueConverter
    {
        /// <summary>
        /// Only an exact WeatherDocument or WeatherDocument.WeatherCondition is recognised, because
        /// GetType() is compared for equality, so a subclass of WeatherDocument, null or any other
        /// type falls through to the "NotSet" key.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strWeatherCondition = "NotSet";

            // If you got an actual document
            if (value != null && value.GetType() == typeof(WeatherDocument))
            {
                WeatherDocument doc = (WeatherDocument)value;
                // The enum's ToString gives the member name, which doubles as the resource key, so
                // each condition value needs a Style resource of exactly that name.
                strWeatherCondition = doc.CurrentCondition.ToString();
            }

            // If you got just a weather condition
            else if (value != null && value.GetType() == typeof(WeatherDocument.WeatherCondition))
            {
                WeatherDocument.WeatherCondition cond = (WeatherDocument.WeatherCondition)value;
                strWeatherCondition = cond.ToString();
            }

            // Application.FindResource throws when the key is missing, so a "NotSet" resource must
            // also exist; the cast fails if the resource found is not a Style.
            return (Style)System.Windows.Application.Current.FindResource(strWeatherCondition);
        }

        /// <summary>
        /// Conversion is one-way; nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }

    /// <summary>
    /// Same lookup as CCStyleConverter, restricted to a bare condition value; a WeatherDocument
    /// passed here is not unwrapped and maps to "NotSet".
    /// </summary>
    [ValueConversion(typeof(WeatherDocument.WeatherCondition), typeof(Style))]
    public class CCWeatherConditionStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fallback key for null or any value that is not a WeatherDocument.WeatherCondition.
            string strWeatherCondition = "NotSet";

            // If you got some good conditions
            if (value != null && value.GetType() == typeof(WeatherDocument.WeatherCondition))
            {
                WeatherDocument.WeatherCondition cond = (WeatherDocument.WeatherCondition)value;
                strWeatherCondition = cond.ToString();
            }

            // Same FindResource rules as above: a missing key throws, so Styles named "NotSet" and
            // after each condition must be in application resources.
            return (Style)System.Windows.Application.Current.FindResource(strWeatherCondition);

        }

        /// <summary>
        /// One-way only, like the other converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
}
