using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BraveRel.Controls
{
    /// <summary>
    /// Countdown hand angles: the hands of a countdown clock show the time left as if it were a
    /// time of day, so the hour hand is at 3 with 3 h 0 min left.
    /// </summary>
    [ValueConversion(typeof(TimeSpan), typeof(double))]
    public class HoursCountdownConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan ts = (TimeSpan)value;
            return (ts.Hours % 12 + ts.Minutes / 60.0) * 30;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// The hour hand of a 24-hour dial: one turn a day.
    /// </summary>
    [ValueConversion(typeof(TimeSpan), typeof(double))]
    public class Hours24CountdownConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan ts = (TimeSpan)value;
            return (ts.Hours + ts.Minutes / 60.0) * 15;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(TimeSpan), typeof(double))]
    public class MinutesCountdownConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan ts = (TimeSpan)value;
            return (ts.Minutes + ts.Seconds / 60.0) * 6;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(TimeSpan), typeof(double))]
    public class SecondsCountdownConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan ts = (TimeSpan)value;
            return ts.Seconds * 6.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Hours and minutes left, "7:05"; the whole days are shown by the days-remaining text.
    /// </summary>
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class DigitalCountdownTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan ts = (TimeSpan)value;
            return ts.Hours + ":" + ts.Minutes.ToString("00");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// The seconds left, written like the seconds of the time display (":09").
    /// </summary>
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class DigitalCountdownSecondsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan ts = (TimeSpan)value;
            return ":" + ts.Seconds.ToString("00");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Hand angle of a time of day; the parameter names the hand: "Hour", "Hour24", "Minute" or
    /// "Second".
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(double))]
    public class ClockHandAngleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime dt = (DateTime)value;
            switch ((string)parameter)
            {
                case "Hour":
                    return (dt.Hour % 12 + dt.Minute / 60.0) * 30;
                case "Hour24":
                    return (dt.Hour + dt.Minute / 60.0) * 15;
                case "Minute":
                    return (dt.Minute + dt.Second / 60.0) * 6;
                default:
                    return dt.Second * 6.0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
