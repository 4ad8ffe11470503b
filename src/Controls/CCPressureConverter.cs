/*
 * Formats a pressure string for display. Null or the marker "-999" becomes "N/A", and any other
 * string passes through unchanged. ConvertBack returns null, so bindings through this converter
 * work one way only.
 */
using System;
using System.Windows.Data;

namespace BraveRel.Controls
{
    [ValueConversion(typeof(string), typeof(string))]
    public class CCPressureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // A value that is not a string throws InvalidCastException here, before any
                // comparison is made.
                if ((string)value == "-999")
                {
                    return "N/A";
                }
                else
                {
                    return (string)value;
                }
            }
            else
            {
                return "N/A";
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
