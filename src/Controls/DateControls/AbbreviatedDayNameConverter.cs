using System;
using System.Globalization;
using System.Windows.Data;

namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// Provides abbreviated day names.
    /// </summary>
    public sealed class AbbreviatedDayNameConverter : IValueConverter
    {
        #region Methods

        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public Object Convert(Object value,
        Type targetType,
        Object parameter,
        CultureInfo culture)
        {
            // Non-DayOfWeek input yields an empty string.
            if (value is DayOfWeek)
            {
                if (culture == null)
                {
                    culture = CultureInfo.CurrentCulture;
                }

                if (culture.DateTimeFormat != null)
                {
                    // AbbreviatedDayNames is indexed Sunday = 0 to Saturday = 6, matching the
                    // DayOfWeek numeric values. A cast enum value outside 0..6 would throw
                    // IndexOutOfRange.
                    return culture.DateTimeFormat.AbbreviatedDayNames[(int)value];
                }
            }

            // Empty string, not null, so a bound TextBlock shows nothing.
            return String.Empty;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public Object ConvertBack(Object value,
        Type targetType,
        Object parameter,
        CultureInfo culture)
        {
            // One-way only.
            return null;
        }

        #endregion

        #endregion
    }
}
