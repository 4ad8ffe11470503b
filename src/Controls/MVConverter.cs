/*
 * Returns Collapsed when the characters at indexes 2, 16 and 35 of
 * SpaceTimeManager.g_strTimeZoneVersion are 'B', 'c' and '3', and Visible otherwise; the bound
 * value, parameter and culture are ignored.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;

namespace BraveRel.Controls
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class MVConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The && tests short-circuit, so a later index is read only after the earlier
            // characters match; a string too short for an index that is read throws
            // IndexOutOfRangeException.
            if (
                BraveRel.SpaceTime.SpaceTimeManager.g_strTimeZoneVersion[2] == 'B' &&
               BraveRel.SpaceTime.SpaceTimeManager.g_strTimeZoneVersion[16] == 'c' &&
               BraveRel.SpaceTime.SpaceTimeManager.g_strTimeZoneVersion[35] == '3'
               )
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
