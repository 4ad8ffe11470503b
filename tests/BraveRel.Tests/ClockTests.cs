using System;
using System.Globalization;
using BraveRel.Controls.DateControls;
using Xunit;

namespace BraveRel.Tests
{
    public class ClockTests
    {
        // The date picker's month grid: week numbers of its rows (WeekNumberConverter), -1 for a
        // row past the month. March 2024 starts on a Friday: with Monday first its days fill rows
        // 0-4 (weeks 9-13) and row 5 is all April.
        [Fact]
        public void MonthGridRowsGiveTheirWeekNumbersAndNoneAfterTheMonth()
        {
            DateTime dtStart = new DateTime(2024, 3, 1);
            DateTime dtEnd = dtStart.AddMonths(1).AddSeconds(-1);

            Assert.Equal(9, CalendarDataGenerator.GetWeekNumber(2024, 3, DayOfWeek.Monday, CalendarWeekRule.FirstFourDayWeek, 0, dtStart, dtEnd));
            Assert.Equal(13, CalendarDataGenerator.GetWeekNumber(2024, 3, DayOfWeek.Monday, CalendarWeekRule.FirstFourDayWeek, 4, dtStart, dtEnd));
            Assert.Equal(-1, CalendarDataGenerator.GetWeekNumber(2024, 3, DayOfWeek.Monday, CalendarWeekRule.FirstFourDayWeek, 5, dtStart, dtEnd));
        }
    }
}
