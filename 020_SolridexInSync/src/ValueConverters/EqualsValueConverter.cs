using System;
using System.Globalization;
using System.Windows.Data;

namespace Solridex.InSync.ValueConverters
{
    /// <summary>
    /// Checks a choice (a radio button) while the value equals the converter parameter; checking
    /// it gives the parameter back as the value. Unchecking changes nothing, since another choice
    /// is then checked.
    /// </summary>
    public class EqualsValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool isChecked && isChecked)
            {
                return parameter;
            }

            return Binding.DoNothing;
        }
    }
}
