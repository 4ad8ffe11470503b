using System;
using System.Globalization;
using System.Windows.Data;

namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// Provides the day of week shifted by the offset given as parameter.
    /// </summary>
    public sealed class DayHeaderConverter : IValueConverter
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
            // Non-DayOfWeek input, including null, returns null so the header stays empty.
            if (value is DayOfWeek)
            {
                // The parameter must be an integer string parsed invariantly. A missing or
                // non-numeric parameter throws.
                var offset = Int32.Parse((String)parameter, CultureInfo.InvariantCulture);
                // Rotates the week start and wraps with modulo 7. For example, Saturday (6) + 2 =
                // 8 % 7 = 1, which is Monday. A negative offset below -value would give an
                // out-of-range DayOfWeek.
                return (DayOfWeek)(((int)value + offset) % 7);
            }

            return null;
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
