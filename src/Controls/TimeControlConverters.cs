/*
 * Provides one-way value converters for TimeControl's bindings. One formats minutes and seconds as
 * two digits, and the other hides the AM/PM field in 24-hour mode. Both return null from
 * ConvertBack, so neither supports writing back to the source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace BraveRel.Controls
{
    // Minutes and Seconds Converter
    [ValueConversion(typeof(int), typeof(string))]
    public class TCMinSecConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Pads to at least two digits, so 5 shows as "05" and 45 as "45". A value that is not
            // a boxed int throws on the cast.
            return ((int)value).ToString("00");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    // AMPM Visibility Converter
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class AMPMVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool bTime24Hour = (bool)value;
            if( bTime24Hour )
            {
                // Collapsed, rather than Hidden, frees the AM/PM field's layout space in 24-hour
                // mode.
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
