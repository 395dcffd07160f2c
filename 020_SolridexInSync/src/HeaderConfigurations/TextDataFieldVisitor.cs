/*
 * Builds read-only text controls for header fields by visiting each field kind and mapping its
 * property to one or more view-model binding paths. Every control is a Label with zero margin and
 * padding that wraps a TextBlock. The TextBlock's Text comes from a MultiBinding over those paths,
 * run through a converter shared by all controls. Patient and patient-visit fields get controls.
 * Order, unknown and header fields, and any property not listed in the switches, yield null. Age
 * is the one case with its own converter, which combines a birthdate with two appointment-date
 * paths.
 */
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Demographics;
using Solridex.Model.HeaderConfiguration.Fields;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solridex.InSync.HeaderConfigurations
{
    /// <summary>
    /// Implements the field visitor with Control as the result and DemographicControl as the state.
    /// No Visit method here reads the state argument.
    /// </summary>
    internal class TextDataFieldVisitor : IFieldVisitor<Control, DemographicControl>
    {
        /// <summary>
        /// Because this field is static, one instance is shared by every control built by every
        /// instance of the visitor.
        /// </summary>
        private static IMultiValueConverter notNullMultiValueConverter = new Wpf.ValueConverters.NotNullMultiValueConverter();
        /// <summary>
        /// Only the Age case uses this converter. It receives the birthdate first and then the two
        /// appointment-date values.
        /// </summary>
        private static IMultiValueConverter appointmentAgeMultiValueConverter = new ValueConverters.AppointmentAgeMultiValueConverter();

        /// <summary>
        /// Each path becomes its own Binding and is added in the given order, so the converter
        /// receives the values in that same order. With FallbackValue set to null, a path that
        /// cannot be resolved on the data context passes null to the converter instead of leaving
        /// the value unset. The TextBlock is wrapped in a Label with zero margin and padding so the
        /// wrapper adds no spacing of its own.
        /// </summary>
        private Control CreateControl(string[] bindingPaths, IMultiValueConverter multiValueConverter)
        {
            var textBlock = new TextBlock();
            var multiBinding = new MultiBinding { Converter = multiValueConverter };
            foreach (string bindingPath in bindingPaths)
            {
                var binding = new Binding(bindingPath) { FallbackValue = null };
                multiBinding.Bindings.Add(binding);
            }

            textBlock.SetBinding(TextBlock.TextProperty, multiBinding);
            return new Label { Content = textBlock, Margin = new Thickness(0.0), Padding = new Thickness(0.0) };
        }

        /// <summary>
        /// A call with exactly one string binds to this overload ahead of the params form. Both
        /// overloads end in the same builder with the shared not-null converter, so the result is
        /// identical.
        /// </summary>
        private Control CreateControl(string bindingPath)
        {
            return CreateControl(new[] { bindingPath }, notNullMultiValueConverter);
        }

        /// <summary>
        /// This overload is used when a value can be read from several paths, for example the
        /// top-level account number and the appointment's account number.
        /// </summary>
        private Control CreateControl(params string[] bindingPaths)
        {
            return CreateControl(bindingPaths, notNullMultiValueConverter);
        }

        #region IFieldVisitor<Control, DemographicControl>

        /// <summary>
        /// Order fields have no text control here, so the caller gets null.
        /// </summary>
        public Control Visit(OrderField field, DemographicControl state)
        {
            return null;
        }

        /// <summary>
        /// Unknown fields likewise produce no control.
        /// </summary>
        public Control Visit(UnknownField field, DemographicControl state)
        {
            return null;
        }

        /// <summary>
        /// Header fields also produce no control.
        /// </summary>
        public Control Visit(HeaderField field, DemographicControl state)
        {
            return null;
        }

        /// <summary>
        /// Each case picks the paths for one property. Multi-path cases list the top-level
        /// view-model path first, then the appointment path, then the patient user-field path where
        /// there is one.
        /// </summary>
        public Control Visit(PatientVisitField field, DemographicControl state)
        {
            switch (field.Property)
            {
                case PatientVisitFieldProperty.AccountNumber:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_AccountNumber,
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_AccountNumber);

                case PatientVisitFieldProperty.AdmitDate:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_AdmitDate);

                case PatientVisitFieldProperty.AppointmentDate:
                    return CreateControl("TODO.AppointmentDate");

                case PatientVisitFieldProperty.AppointmentTime:
                    return CreateControl("TODO.AppointmentTime");

                case PatientVisitFieldProperty.Bed:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_Bed);

                case PatientVisitFieldProperty.Description:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_Description);

                case PatientVisitFieldProperty.DischargeDate:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_DischargeDate);

                case PatientVisitFieldProperty.Floor:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_Floor);

                case PatientVisitFieldProperty.OrderNumber:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_OrderNumber,
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_UserFields_OrderNumber,
                        ViewModels.RecordedDictationViewModel.BindingPath_Patient_UserFields_OrderNumber);

                case PatientVisitFieldProperty.UserField1:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_UserField1,
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_UserFields_UF1,
                        ViewModels.RecordedDictationViewModel.BindingPath_Patient_UserFields_UF1);

                case PatientVisitFieldProperty.UserField2:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_UserField2,
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_UserFields_UF2,
                        ViewModels.RecordedDictationViewModel.BindingPath_Patient_UserFields_UF2);

                case PatientVisitFieldProperty.UserField3:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_UserField3,
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_UserFields_UF3,
                        ViewModels.RecordedDictationViewModel.BindingPath_Patient_UserFields_UF3);

                case PatientVisitFieldProperty.UserField4:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_UserField4,
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_UserFields_UF4,
                        ViewModels.RecordedDictationViewModel.BindingPath_Patient_UserFields_UF4);

                case PatientVisitFieldProperty.UserField5:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_UserField5,
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_UserFields_UF5,
                        ViewModels.RecordedDictationViewModel.BindingPath_Patient_UserFields_UF5);

                case PatientVisitFieldProperty.AdmittingPhysicianName:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_AdmittingPhysician);

                case PatientVisitFieldProperty.AttendingPhysicianName:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_AttendingPhysician);

                case PatientVisitFieldProperty.ConsultingPhysicianName:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_ConsultingPhysician);

                case PatientVisitFieldProperty.PatientClass:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_PatientClass);

                case PatientVisitFieldProperty.PatientType:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_PatientType);

                case PatientVisitFieldProperty.PrimaryCarePhysicianName:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_PrimaryCarePhysician);

                case PatientVisitFieldProperty.ReferringPhysicianName:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_ReferringPhysician);

                case PatientVisitFieldProperty.LocationName:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_Location_Name);

                case PatientVisitFieldProperty.Resource:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Appointment_Resource_Name);

                // Age is derived rather than read. The age converter gets the patient birthdate
                // plus both appointment-date paths, in that order. Unlike every other case, it
                // does not go through the not-null converter.
                case PatientVisitFieldProperty.Age:
                    return CreateControl(
                        new[]
                        {
                            ViewModels.RecordedDictationViewModel.BindingPath_Patient_Birthdate,
                            ViewModels.RecordedDictationViewModel.BindingPath_AppointmentDate,
                            ViewModels.RecordedDictationViewModel.BindingPath_Appointment_AppointmentDate
                        }, appointmentAgeMultiValueConverter);

                // Any property not listed above produces no control.
                default: return null;
            }
        }

        /// <summary>
        /// Code reads two paths, a top-level patient code and the patient's own code. Name and
        /// gender read one path each.
        /// </summary>
        public Control Visit(PatientField field, DemographicControl state)
        {
            switch (field.Property)
            {
                case PatientFieldProperty.Code:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_PatientCode,
                        ViewModels.RecordedDictationViewModel.BindingPath_Patient_Code);

                case PatientFieldProperty.Name:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Patient_Name_Full);

                case PatientFieldProperty.Gender:
                    return CreateControl(
                        ViewModels.RecordedDictationViewModel.BindingPath_Patient_Gender);

                // Other patient properties produce no control.
                default: return null;
            }
        }

        #endregion
    }
}
