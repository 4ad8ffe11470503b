using System;
using System.Globalization;
using System.Windows.Data;

namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// Provides <see cref="DateTime"/> and <see cref="String"/> value convertion.
    /// </summary>
    public sealed class DateTimeValueConverter : IValueConverter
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
            // Unlike the other converters, this one requires a culture and throws rather than
            // falling back to the current culture.
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }

            var dateTimeFormatInfo = culture.DateTimeFormat;

            if (dateTimeFormatInfo == null)
            {
                throw new ArgumentNullException("culture.DateTimeFormat");
            }

            // The is-check already excludes null. Non-dates show as empty text.
            if (value != null && value is DateTime)
            {
                // The short date pattern is culture-specific, for example 3/5/2024 in en-US and
                // 05/03/2024 in en-GB. ConvertBack must parse with the same culture to round-trip.
                return ((DateTime)value).ToString(dateTimeFormatInfo.ShortDatePattern, dateTimeFormatInfo);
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
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }

            // Parsing uses the same culture's format as Convert. Unparseable text throws
            // FormatException out of the binding. Non-string input returns null.
            if (value != null && value is String)
            {
                return DateTime.Parse((String)value, culture.DateTimeFormat);
            }

            return null;
        }

        #endregion

        #endregion
    }
}
