/*
 * Builds a label that shows an appointment time. Only the patient-visit AppointmentTime property
 * yields a control; every other Visit returns null. The label's content is a MultiBinding over two
 * date paths. A private converter formats each path to a short time string before the shared
 * multi-value converter combines them.
 */
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Demographics;
using Solridex.Model.HeaderConfiguration.Fields;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solridex.InSync.HeaderConfigurations
{
    internal class TimeDataFieldVisitor : IFieldVisitor<Control, DemographicControl>
    {
        private static IValueConverter valueConverter = new PrivateValueConverter();
        private static IMultiValueConverter multiValueConverter = new Wpf.ValueConverters.NotNullMultiValueConverter();

        /// <summary>
        /// This is a one-way converter, and null stays null. Any other value is unboxed as
        /// DateTimeOffset, so a value of another type throws InvalidCastException. Format "t" is
        /// the short time pattern. With no provider passed, the current thread culture applies, so
        /// 14:05 shows as "2:05 PM" under en-US.
        /// </summary>
        private class PrivateValueConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == null)
                {
                    return null;
                }

                return ((System.DateTimeOffset)value).ToString("t");
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Each inner binding carries its own converter, so the multi-value converter sees
        /// formatted strings rather than DateTimeOffset values. FallbackValue null sends null for a
        /// path that does not resolve.
        /// </summary>
        private Control CreateControl(string primaryBindingPath, string secondaryBindingPath)
        {
            var label = new Label
            {
                Margin = new Thickness(0.0),
                Padding = new Thickness(0.0)
            };

            var multiBinding = new MultiBinding { Converter = multiValueConverter };
            var appointmentDateBinding = new Binding(primaryBindingPath) { Converter = valueConverter, FallbackValue = null };
            var fallbackBinding = new Binding(secondaryBindingPath) { Converter = valueConverter, FallbackValue = null };
            multiBinding.Bindings.Add(appointmentDateBinding);
            multiBinding.Bindings.Add(fallbackBinding);

            label.SetBinding(Label.ContentProperty, multiBinding);

            return label;
        }

        #region IFieldVisitor<Control, DemographicControl>

        /// <summary>
        /// These Visit members are explicit interface implementations, so they can be called only
        /// through an IFieldVisitor reference.
        /// </summary>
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
            return null;
        }

        Control IFieldVisitor<Control, DemographicControl>.Visit(PatientVisitField field, DemographicControl state)
        {
            if (field.Property == PatientVisitFieldProperty.AppointmentTime)
            {
                return CreateControl(
                    ViewModels.RecordedDictationViewModel.BindingPath_AppointmentDate,
                    ViewModels.RecordedDictationViewModel.BindingPath_Appointment_AppointmentDate);
            }

            return null;
        }

        Control IFieldVisitor<Control, DemographicControl>.Visit(PatientField field, DemographicControl state)
        {
            return null;
        }

        #endregion
    }
}
