/*
 * Defines a visitor that, as written, returns null for every field kind, so callers get no control
 * from it. It also holds a helper that builds a padding-free Label. That Label's Content is bound,
 * through a static converter, to a path on its data context, and the converter renders date-time
 * offsets as text.
 */
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Demographics;
using Solridex.Model.HeaderConfiguration.Fields;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solridex.InSync.HeaderConfigurations
{
    internal class MomentDataFieldVisitor : IFieldVisitor<Control, DemographicControl>
    {
        /// <summary>
        /// One stateless converter is shared across all instances.
        /// </summary>
        private static IValueConverter valueConverter = new PrivateValueConverter();

        private class PrivateValueConverter : IValueConverter
        {
            /// <summary>
            /// Null passes through as null; any other value is cast to DateTimeOffset, so another
            /// type throws InvalidCastException. "g" is the general short date and short time
            /// pattern of the current culture, and the culture argument is not consulted.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    return null;
                }
                var dateTimeOffset = (DateTimeOffset)value;
                return dateTimeOffset.ToString("g");
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A two-way binding would throw here when the target changed, so these labels are
                // display-only.
                throw new NotSupportedException();
            }
        }

        private Control CreateControl(string bindingPath)
        {
            var label = new Label
            {
                Margin = new System.Windows.Thickness(0),
                Padding = new System.Windows.Thickness(0),
            };

            // No Source is set, so the path resolves against the label's DataContext.
            var binding = new Binding(bindingPath)
            {
                Converter = valueConverter,
            };

            label.SetBinding(Label.ContentProperty, binding);

            return label;
        }

        Control IFieldVisitor<Control, DemographicControl>.Visit(OrderField field, DemographicControl state)
        {
            return null;
        }

        Control IFieldVisitor<Control, DemographicControl>.Visit(UnknownField field, DemographicControl state)
        {
            return null;
        }

        Control IFieldVisitor<Control, DemographicControl>.Visit(HeaderField field, DemographicControl state)
        {
            // The switch has only a default case, so every header property yields null.
            switch (field.Property)
            {
                default:
                    return null;
            }
        }

        Control IFieldVisitor<Control, DemographicControl>.Visit(PatientVisitField field, DemographicControl state)
        {
            return null;
        }

        Control IFieldVisitor<Control, DemographicControl>.Visit(PatientField field, DemographicControl state)
        {
            return null;
        }
    }
}
