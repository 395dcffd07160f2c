using System;
using System.Globalization;
using System.Windows.Data;

namespace Solridex.InSync.Wpf.ValueConverters
{
	/// <summary>
	/// Shows a DateTimeOffset as local date and time (short date and time of the binding's
	/// culture).
	/// </summary>
	public class DateTimeOffsetStringValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ConverterValues.ToDateTimeText(value, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
