using System;
using System.Globalization;
using System.Windows.Data;

namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// Provides current month and year text.
    /// </summary>
    public sealed class MonthYearHeaderConverter : IValueConverter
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
            // Anything other than a DateTime, including null, yields an empty header instead of an
            // error.
            if (value is DateTime)
            {
                // WPF normally passes a culture. The current culture covers direct calls that pass
                // null.
                if (culture == null)
                {
                    culture = CultureInfo.CurrentCulture;
                }

                if (culture.DateTimeFormat != null)
                {
                    // YearMonthPattern gives the locale's month-and-year form, for example "March
                    // 2024" in en-US. The culture's own format info keeps month names localized.
                    return ((DateTime)value).ToString(culture.DateTimeFormat.YearMonthPattern, culture.DateTimeFormat);
                }
            }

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
            // Display-only converter, so no reverse conversion.
            return null;
        }

        #endregion

        #endregion
    }
}
