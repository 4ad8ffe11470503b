/*
 * A binding converter that truncates a double to an int toward zero, so 249.9 becomes 249.
 * ConvertBack returns null, so the conversion only works in one direction.
 */
using System;
using System.Windows.Data;

namespace BraveRel.Controls
{
	[ValueConversion(typeof(double), typeof(int))]
	public class SliderValueToInt : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter,
									 System.Globalization.CultureInfo culture)
		{
			double d = (double)value;
			return (int)d;
		}

		public object ConvertBack(object value, Type targetType, object parameter,
										  System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}
}
