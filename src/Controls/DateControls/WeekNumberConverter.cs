using System;
using System.Globalization;
using System.Windows.Data;

namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// Provides week number based on the provided day of week and date.
    /// </summary>
    public sealed class WeekNumberConverter : IMultiValueConverter
    {
        #region Methods

        #region Implementation of IMultiValueConverter

        /// <summary>
        /// Converts source values to a value for the binding target.
        /// </summary>
        /// <returns>
        /// A converted value.
        /// </returns>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produces.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public Object Convert(Object[] values,
        Type targetType,
        Object parameter,
        CultureInfo culture)
        {
            // MultiBinding supplies exactly two values in order: the column's DayOfWeek, then the
            // displayed DateTime. Any other count is treated as a wiring error and throws.
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            const int NumberOfArguments = 2;
            if (values.Length != NumberOfArguments)
            {
                throw new ArgumentException("Wrong argument number.");
            }

            // While bindings are still resolving, the values may be UnsetValue or another type.
            // This falls through to -1 instead of throwing.
            if (values[0] is DayOfWeek && values[1] is DateTime)
            {
                var dayOfWeek = (DayOfWeek)values[0];
                var date = (DateTime)values[1];
                // The ConverterParameter must be an integer string, for example "0" to "6". It is
                // parsed invariantly, so the markup reads the same under every culture. A null or
                // non-numeric parameter throws here.
                var row = Int32.Parse((String)parameter, CultureInfo.InvariantCulture);
                var monthsStart = new DateTime(date.Year, date.Month, 1);
                // One second before the next month's first day. For example, March 2024 spans
                // 2024-03-01 00:00:00 to 2024-03-31 23:59:59.
                var monthsEnd = monthsStart.AddMonths(1).AddSeconds(-1);

                // The week rule comes from the binding culture, so week numbering follows the
                // user's locale.
                var weekNumber = CalendarDataGenerator.GetWeekNumber(
                    date.Year,
                    date.Month,
                    dayOfWeek,
                    culture.DateTimeFormat.CalendarWeekRule,
                    row,
                    monthsStart,
                    monthsEnd);

                if (weekNumber != -1)
                {
                    return weekNumber;
                }
            }

            // -1 is the shared "no week" sentinel for both mismatched inputs and a -1 from the
            // generator.
            return -1;
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <param name="value">The value that the binding target produces.</param><param name="targetType">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public Object[] ConvertBack(Object value,
        Type[] targetType,
        Object parameter,
        CultureInfo culture)
        {
            // One-way only. The header cannot be turned back into a date.
            return null;
        }

        #endregion

        #endregion
    }
}
