using System;
using System.Globalization;

namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// The dates of the six-row month grid of a MonthCalendar.
    /// </summary>
    public static class CalendarDataGenerator
    {
        /// <summary>
        /// The first date shown in the grid: the last firstDayOfWeek on or before the 1st.
        /// </summary>
        public static DateTime GetFirstGridDate(int year, int month, DayOfWeek firstDayOfWeek)
        {
            DateTime dtFirst = new DateTime(year, month, 1);
            int nDaysBefore = ((int)dtFirst.DayOfWeek - (int)firstDayOfWeek + 7) % 7;
            return dtFirst.AddDays(-nDaysBefore);
        }

        /// <summary>
        /// The week of the year of grid row "row" (0-5) of the month, counted by the given rule;
        /// -1 when that row holds no day of the month.
        /// </summary>
        public static int GetWeekNumber(int year, int month, DayOfWeek firstDayOfWeek,
            CalendarWeekRule rule, int row, DateTime monthsStart, DateTime monthsEnd)
        {
            DateTime dtRowStart = GetFirstGridDate(year, month, firstDayOfWeek).AddDays(row * 7);
            DateTime dtRowEnd = dtRowStart.AddDays(7).AddSeconds(-1);
            if (dtRowStart > monthsEnd || dtRowEnd < monthsStart)
            {
                return -1;
            }
            DateTime dtDay = dtRowStart < monthsStart ? monthsStart : dtRowStart;
            return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dtDay, rule, firstDayOfWeek);
        }
    }
}
