/*
 * WPF value converters that turn a ClockSettings or a DateTime into the text, face style and
 * visibility that clock controls bind to, followed by a plain settings holder for the screen
 * saver. The two countdown converters first stamp the current UTC time into the settings' shared
 * AstroTime, then subtract its LocalTime from the event time and render the whole days left. The
 * two time converters build a format string from the current culture's long time pattern. The
 * style converter looks up an application resource named by the clock style. Every ConvertBack
 * returns null, so these bindings only work one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BraveRel.Controls
{
    [ValueConversion(typeof(ClockSettings), typeof(string))]
    public class DaysRemainingConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The direct cast throws InvalidCastException for a non-null value of another type; a null
        /// value passes the cast and falls through to "NOT SET".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ClockSettings cs = (ClockSettings)value;

            if (cs != null && cs.City != null && cs.CountdownClockSettings != null)
            {
                // This writes to the settings object itself, so every other reader of this
                // AstroTime sees the new DT; it must run before LocalTime is read on the next
                // line.
                cs.CountdownClockSettings.AstroTime.DT = System.DateTime.UtcNow;

                
                // TimeSpan.Days and Hours truncate toward zero: an event 2 days 13 hours away
                // gives Days 2 and Hours 13, and a past event gives negative Days.
                TimeSpan ts = cs.CountdownClockSettings.EventDateTime - cs.CountdownClockSettings.AstroTime.LocalTime;
                // Only exactly one day is singular; zero and more than one are plural, and
                // negative counts take the else branch, e.g. -3 gives "-3 day". Tracing 2 days 13
                // hours: analog gives "2.5 days", digital gives "2 days"; 1 day 14 hours gives "1
                // day" on any clock type.
                if (ts.Days > 1 || ts.Days == 0)
                {
                    // For analog clocks, the date will be dispayed so only indicate .5 days on 12 o'clock day
                    if (ts.Hours >= 12 && (cs.ClockType != ClockType.Digital))
                        return ts.Days + ".5 days";
                    else
                        return ts.Days + " days";
                }
                else
                    return ts.Days + " day";

            }
            else
            {
                return "NOT SET";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Same countdown as DaysRemainingConverter but never adds the half-day suffix, whatever the
    /// clock type.
    /// </summary>
    [ValueConversion(typeof(ClockSettings), typeof(string))]
    public class DaysRemaining24HourConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ClockSettings cs = (ClockSettings)value;

            if (cs != null && cs.City != null && cs.CountdownClockSettings != null)
            {
                // As in the other countdown converter, this updates the shared AstroTime before
                // LocalTime is read.
                cs.CountdownClockSettings.AstroTime.DT = System.DateTime.UtcNow;


                TimeSpan ts = cs.CountdownClockSettings.EventDateTime - cs.CountdownClockSettings.AstroTime.LocalTime;
                if (ts.Days > 1 || ts.Days == 0)
                {
                    return ts.Days + " days";
                }
                else
                    return ts.Days + " day";

            }
            else
            {
                return "NOT SET";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    [ValueConversion(typeof(ClockSettings), typeof(Style))]
    public class ClockFaceStyleConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
         object parameter, System.Globalization.CultureInfo culture)
        {
            ClockSettings cs = (ClockSettings)value;

            // The style cast must match the clock type or it throws; FindResource throws if no
            // resource has that key. Null settings or any other clock type give null, so the
            // target keeps its default style.
            if (cs != null && cs.ClockType == ClockType.Analog)
            {
                return (Style)Application.Current.FindResource(((AnalogClockStyle)(cs.ClockStyle)).ClockFaceDecoratorName);
            }
            else if (cs != null && cs.ClockType == ClockType.Digital)
            {
                return (Style)Application.Current.FindResource(((DigitalClockStyle)(cs.ClockStyle)).ClockFaceDecoratorName);
            }
           

            return null;
        }

        public object ConvertBack(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }


        #endregion
    }


    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DigitalTimeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if the bound value is null or not a DateTime.
            DateTime dt = (DateTime)value;

            // standard date and time format string
            string formatString = DateTimeFormatInfo.CurrentInfo.LongTimePattern; // "T"

            // make it 12 hour and remove seconds
            formatString = formatString.Replace('H', 'h');
            // ":s" is removed first so the separator goes with the seconds. Tracing "h:mm:ss tt":
            // this step gives "h:mms tt", the next gives "h:mm tt", then " t" gives "h:mmt" and
            // "t" gives "h:mm". A 24-hour "HH:mm:ss" becomes "hh:mm:ss" and then "hh:mm".
            formatString = formatString.Replace(":s", "");
            formatString = formatString.Replace("s", "");

            // remove PM/AM
            formatString = formatString.Replace(" t", "");
            formatString = formatString.Replace("t", "");

            // Formats with the current culture; with the AM/PM designator gone, 2:05 PM and 2:05
            // AM render the same.
            return dt.ToString(formatString);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    // Converter for 24 hour time in string format
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class Digital24TimeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime dt = (DateTime)value;

            // standard date and time format string
            string formatString = DateTimeFormatInfo.CurrentInfo.LongTimePattern; // "T"

            // remove seconds
            formatString = formatString.Replace(":s", "");
            // The same seconds removal as the 12-hour converter: "h:mm:ss tt" becomes "h:mm tt"
            // after these two steps.
            formatString = formatString.Replace("s", "");

            // remove PM/AM
            formatString = formatString.Replace(" t", "");
            // After this step "h:mm tt" is down to "h:mm".
            formatString = formatString.Replace("t", "");

            // make it 24 hour
            formatString = formatString.Replace('h', 'H');

            // The earlier 'h' to 'H' swap turns "h:mm" into "H:mm", so 2:05 PM renders as "14:05".
            return dt.ToString(formatString);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }


        #endregion
    }

    /// <summary>
    /// Hides a part (24-hour mark, AM/PM) on countdown clocks.
    /// </summary>
    [ValueConversion(typeof(ClockSettings), typeof(Visibility))]
    public class IsCountdownNoVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ClockSettings cs = value as ClockSettings;
            // The "as" cast means null or any non-ClockSettings value yields Visible rather than
            // an exception.
            return (cs != null && cs.IsCountdownClock) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

/// <summary>
/// Serializable options for the screen saver, kept in private fields with read-write properties and
/// a public parameterless constructor, which XmlSerializer needs; the field initializers below are
/// the defaults a fresh instance starts with.
/// </summary>
[System.Xml.Serialization.XmlInclude(typeof(ScreenSaverSettings))]
public class ScreenSaverSettings
{
    private ScreenSaverContent m_ScreenSaverContent;
    private DisplayOption m_DisplayOption = BraveRel.Controls.DisplayOption.RandomLocations;
    private GlobeDisplayOption m_GlobeDisplayOption = BraveRel.Controls.GlobeDisplayOption.RotateThroughCities;
    private MapContentProjection m_MapContentProjection;
    private MovementOption m_MovementOption;

    /// <summary>
    /// Both intervals default to 10 seconds and are stored as given, with no range check.
    /// </summary>
    private int m_nMoveInterval = 10;   // seconds
    private int m_nChangeClockInterval = 10;    // seconds;
    /// <summary>
    /// Percentage, defaulting to 60; the setter accepts any int.
    /// </summary>
    private int m_nContentWidthPct = 60;
    private bool m_bShowCitiesOnMap = true;
    private bool m_bShowMapCornerObjects = true;
    private bool m_bRotatingCornerClock = true;

    /// <summary>
    /// Both IDs stay Guid.Empty until a value is assigned or copied in.
    /// </summary>
    private Guid m_guidClockID = Guid.Empty;
    private Guid m_guidCountdownID = Guid.Empty;

    public ScreenSaverSettings() {}
    /// <summary>
    /// Copies each of the thirteen settings through the property setters; a null source throws
    /// NullReferenceException.
    /// </summary>
    public ScreenSaverSettings(ScreenSaverSettings sss)
    {
        ChangeClockInterval = sss.ChangeClockInterval;
        ClockID = sss.ClockID;
        ContentWidthPct = sss.ContentWidthPct;
        CountdownID = sss.CountdownID;
        DisplayOption = sss.DisplayOption;
        GlobeDisplayOption = sss.GlobeDisplayOption;
        MapContentProjection = sss.MapContentProjection;
        MoveInterval = sss.MoveInterval;
        MovementOption = sss.MovementOption;
        RotatingCornerClock = sss.RotatingCornerClock;
        ScreenSaverContent = sss.ScreenSaverContent;
        ShowCitiesOnMap = sss.ShowCitiesOnMap;
        ShowMapCornerObjects = sss.ShowMapCornerObjects;
    }

    #region Getters and Setters
    public ScreenSaverContent ScreenSaverContent
    {
        get
        {
            return m_ScreenSaverContent;
        }
        set
        {
            m_ScreenSaverContent = value;
        }
    }
    public MapContentProjection MapContentProjection
    {
        get
        {
            return m_MapContentProjection;
        }
        set
        {
            m_MapContentProjection = value;
        }
    }
    public DisplayOption DisplayOption
    {
        get
        {
            return m_DisplayOption;
        }
        set
        {
            m_DisplayOption = value;
        }
    }
    public GlobeDisplayOption GlobeDisplayOption
    {
        get
        {
            return m_GlobeDisplayOption;
        }
        set
        {
            m_GlobeDisplayOption = value;
        }
    }
    public MovementOption MovementOption
    {
        get
        {
            return m_MovementOption;
        }
        set
        {
            m_MovementOption = value;
        }
    }
    /// <summary>
    /// Stored unchanged; the unit is seconds, as the field comment notes.
    /// </summary>
    public int MoveInterval    // seconds
    {
        get
        {
            return m_nMoveInterval;
        }
        set
        {
            m_nMoveInterval = value;
        }
    }
    public int ChangeClockInterval    // seconds
    {
        get
        {
            return m_nChangeClockInterval;
        }
        set
        {
            m_nChangeClockInterval = value;
        }
    }
    public int ContentWidthPct
    {
        get
        {
            return m_nContentWidthPct;
        }
        set
        {
            m_nContentWidthPct = value;
        }
    }
    public bool ShowCitiesOnMap
    {
        get
        { return m_bShowCitiesOnMap; }
        set
        { m_bShowCitiesOnMap = value; }
    }
    public bool ShowMapCornerObjects
    {
        get { return m_bShowMapCornerObjects; }
        set { m_bShowMapCornerObjects = value; }
    }
    public bool RotatingCornerClock
    {
        get { return m_bRotatingCornerClock; }
        set { m_bRotatingCornerClock = value; }
    }
    public Guid ClockID
    {
        get { return m_guidClockID; }
        set { m_guidClockID = value; }
    }
    public Guid CountdownID
    {
        get { return m_guidCountdownID; }
        set { m_guidCountdownID = value; }
    }
    #endregion
}
}
