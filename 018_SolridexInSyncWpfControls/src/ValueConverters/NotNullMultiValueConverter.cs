using System;
using System.Globalization;
using System.Windows.Data;

namespace Solridex.InSync.Wpf.ValueConverters
{
	/// <summary>
	/// Shows the first of the bound values that is there, so the first binding is preferred and
	/// the next ones are fallbacks.
	/// </summary>
	public class NotNullMultiValueConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			return ConverterValues.FirstNotNull(values, targetType, culture);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
