/*
 * Produces WPF labels for date-valued header fields, bound to a date on the data context and shown
 * as a short date string, and returns null for every other field. Only the patient-visit
 * appointment query date and the patient birthdate get a control. The appointment date label uses
 * a MultiBinding whose two child bindings are each formatted by the private converter before
 * NotNullMultiValueConverter receives them, while the birthdate uses one plain binding. Both
 * converters are static, so every control made by any instance shares them.
 */
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Demographics;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Wpf.ValueConverters;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solridex.InSync.HeaderConfigurations
{
    class DateDataFieldVisitor : IFieldVisitor<Control, DemographicControl>
    {
        class PrivateValueConverter : IValueConverter
        {
            public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
            {
                // Null passes through so an unset date shows nothing; any other value must be a
                // DateTimeOffset or the cast throws.
                if (value == null) return null;

                // The "d" pattern formats with the current thread culture, not the culture
                // argument passed to Convert.
                return ((DateTimeOffset)value).ToString("d");
            }

            public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
            {
                // The bindings here only read into the label, so a binding that tried to write a
                // value back would throw.
                throw new NotImplementedException();
            }
        }

        private static IValueConverter valueConverter = new PrivateValueConverter();
        private static IMultiValueConverter multiValueConverter = new NotNullMultiValueConverter();

        private Control CreateControl(string primaryBindingPath, string secondaryBindingPath)
        {
            var control = new Label
            {
                Margin = new System.Windows.Thickness(0),
                Padding = new System.Windows.Thickness(0)
            };
            // The two child bindings are added in order, primary then secondary, and the
            // multi-value converter receives their values in that order.
            var binding = new MultiBinding { Converter = multiValueConverter };

            // FallbackValue null makes an unresolvable path hand null to the multi-value converter
            // instead of DependencyProperty.UnsetValue.
            var primaryBinding = new Binding(primaryBindingPath)
            {
                Converter = valueConverter,
                FallbackValue = null
            };
            var secondaryBinding = new Binding(secondaryBindingPath)
            {
                Converter = valueConverter,
                FallbackValue = null
            };

            binding.Bindings.Add(primaryBinding);
            binding.Bindings.Add(secondaryBinding);

            control.SetBinding(Label.ContentProperty, binding);

            return control;
        }

        private Control CreateControl(string bindingPath)
        {
            var control = new Label
            {
                Margin = new System.Windows.Thickness(0),
                Padding = new System.Windows.Thickness(0)
            };
            // Unlike the two-path overload, no FallbackValue is set here, so an unresolvable path
            // leaves the label with its default content.
            var binding = new Binding(bindingPath)
            {
                Converter = valueConverter
            };

            control.SetBinding(Label.ContentProperty, binding);

            return control;
        }

        #region IFieldVisitor<Control, DemographicControl> Members
        /// <summary>
        /// Null tells the caller that this field gets no date control.
        /// </summary>
        public Control Visit(OrderField field, DemographicControl state)
        {
            return null;
        }

        public Control Visit(UnknownField field, DemographicControl state)
        {
            return null;
        }

        public Control Visit(HeaderField field, DemographicControl state)
        {
            return null;
        }

        public Control Visit(PatientVisitField field, DemographicControl state)
        {
            switch (field.Property)
            {
                // Both the top-level appointment date and the appointment's own date path are
                // passed to the multi-value converter.
                case PatientVisitFieldProperty.AppointmentQueryDate:
                    return CreateControl(
                        RecordedDictationViewModel.BindingPath_AppointmentDate,
                        RecordedDictationViewModel.BindingPath_Appointment_AppointmentDate
                    );

                default:
                    return null;
            }
        }

        public Control Visit(PatientField field, DemographicControl state)
        {
            switch (field.Property)
            {
                // Birthdate has a single source, so the one-path overload is enough.
                case PatientFieldProperty.Birthdate:
                    return CreateControl(RecordedDictationViewModel.BindingPath_Patient_Birthdate);

                default:
                    return null;
            }
        }
        #endregion
    }
}
