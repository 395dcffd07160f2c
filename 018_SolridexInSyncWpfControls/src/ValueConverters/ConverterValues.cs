using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Solridex.InSync.Wpf.ValueConverters
{
	/// <summary>
	/// What the converters of this namespace make of their values (kept apart from the WPF
	/// interfaces they implement).
	/// </summary>
	public static class ConverterValues
	{
		/// <summary>
		/// The first value that is there (not null, and not unset by its binding), as text when
		/// text is asked for; null when there is none.
		/// </summary>
		public static object FirstNotNull(IEnumerable<object> values, Type targetType, CultureInfo culture)
		{
			var value = values?.FirstOrDefault(i => i != null && i != DependencyProperty.UnsetValue);
			if (value != null && targetType == typeof(string))
			{
				return System.Convert.ToString(value, culture);
			}
			return value;
		}

		/// <summary>
		/// A date as its short date text; any other value as it is.
		/// </summary>
		public static object ToDateText(object value, CultureInfo culture)
		{
			if (value is DateTime dateTime)
			{
				return dateTime.ToString("d", culture);
			}
			return value;
		}

		/// <summary>
		/// A point in time as its local short date and time text; any other value as it is.
		/// </summary>
		public static object ToDateTimeText(object value, CultureInfo culture)
		{
			if (value is DateTimeOffset dateTimeOffset)
			{
				return dateTimeOffset.ToLocalTime().ToString("g", culture);
			}
			return value;
		}
	}
}
