using System;
using System.Globalization;
using System.Windows.Data;

namespace Solridex.InSync.Wpf.ValueConverters
{
	/// <summary>
	/// Shows a DateTime as a date (short date of the binding's culture).
	/// </summary>
	public class DateTimeStringValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ConverterValues.ToDateText(value, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
