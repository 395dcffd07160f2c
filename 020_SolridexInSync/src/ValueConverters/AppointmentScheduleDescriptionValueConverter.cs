/*
 * Builds a schedule description from five multi-binding values, preferring the two diagnostics
 * strings and otherwise the first usable later value. values[0] and values[1] are read as strings.
 * When both are non-blank they are joined as "supplementary - diagnostics", and when only one is
 * non-blank it is returned alone.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Solridex.InSync.ValueConverters
{
    public class AppointmentScheduleDescriptionValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other count, such as a binding set with fewer bindings, returns null.
            if (values == null || values.Length != 5)
            {
                return null;
            }

            // The order of the values is from the order of the bindings in the WPF markup
            string supplementaryDiagnostics = values[0] as string;
            // Non-string values become null through the as cast, so they count as blank here. When
            // both are blank, the first non-blank string among values[2] to values[4] is returned,
            // or null if there is none.
            string diagnostics = values[1] as string;

            if (!string.IsNullOrWhiteSpace(supplementaryDiagnostics))
            {
                if (!string.IsNullOrWhiteSpace(diagnostics))
                {
                    return $"{supplementaryDiagnostics} - {diagnostics}";
                }

                return supplementaryDiagnostics;
            }
            
            if (!string.IsNullOrWhiteSpace(diagnostics))
            {
                return diagnostics;
            }
            
            // Nothing available, just grab the first one
            return values.Skip(2).OfType<string>().FirstOrDefault(n => !string.IsNullOrWhiteSpace(n));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
