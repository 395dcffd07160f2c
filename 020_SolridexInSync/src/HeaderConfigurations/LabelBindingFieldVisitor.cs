/*
 * Builds the WPF binding that supplies the caption text for a header field control, with one Visit
 * overload per field kind. Each overload first honours a label already set on the
 * DemographicControl. Otherwise it maps the field's property to a label on the Labels instance and
 * a default caption on DefaultHeaderLabels, and CreateMultiBinding joins the two through one
 * shared multi-value converter. Properties with no mapping get null, so the caller receives no
 * caption binding for them. Both sources are held from construction, so every binding one visitor
 * makes points at the same two objects.
 */
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Demographics;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.InSync.Subsystems.Database.Entities;
using System;
using System.Windows.Data;

namespace Solridex.InSync.HeaderConfigurations
{
    /// <summary>
    /// Implements the field visitor with DemographicControl as the state argument, so the caller
    /// passes the control whose caption is being built alongside the field.
    /// </summary>
    public class LabelBindingFieldVisitor : IFieldVisitor<BindingBase, DemographicControl>
    {
        /// <summary>
        /// Static, so every multi-binding from every visitor instance shares one converter
        /// instance; it receives the child binding values in the order they were added.
        /// </summary>
        private static IMultiValueConverter multiValueConverter = new Wpf.ValueConverters.NotNullMultiValueConverter();
        /// <summary>
        /// Source of configured labels, used as Source for the first child binding. Its property
        /// names are taken with nameof, so renaming one of them breaks the build instead of
        /// silently breaking the binding.
        /// </summary>
        private readonly Labels vm;
        /// <summary>
        /// Source of default captions; when present, its binding is always the last child.
        /// </summary>
        private readonly DefaultHeaderLabels defaultLabels;

        public LabelBindingFieldVisitor(Labels vm, DefaultHeaderLabels defaultLabels)
        {
            this.vm = vm;
            this.defaultLabels = defaultLabels;
        }

        /// <summary>
        /// Either path may be null, which drops that child; with both null the multi-binding has no
        /// children. Example: Visit for OrderingPhysician passes null for the labels path, so the
        /// result holds only the DefaultHeaderLabels binding.
        /// </summary>
        private BindingBase CreateMultiBinding(string labelsBindingPath, string defaultsBindingPath)
        {
            var multiBinding = new MultiBinding()
            {
                Converter = multiValueConverter,
            };
            // The labels binding goes in first, so the converter sees the configured label before
            // the default caption.
            if (labelsBindingPath != null)
            {
                // FallbackValue null makes an unresolvable path hand null to the converter instead
                // of an unset value.
                var labelBinding = new Binding(labelsBindingPath)
                {
                    Source = vm,
                    FallbackValue = null,
                };
                multiBinding.Bindings.Add(labelBinding);
            }

            // Added after the labels binding; swapping these two blocks would reverse the order in
            // which the converter receives the values.
            if (defaultsBindingPath != null)
            {
                var defaultsBinding = new Binding(defaultsBindingPath)
                {
                    Source = defaultLabels,
                    FallbackValue = null,
                };
                multiBinding.Bindings.Add(defaultsBinding);
            }

            return multiBinding;
        }

        /// <summary>
        /// Order captions. AccessionNumber and DateObserved, which OrderFieldProperty also defines,
        /// reach the default branch and get no binding.
        /// </summary>
        public BindingBase Visit(OrderField field, DemographicControl state)
        {
            // An explicit label on the control overrides both label sources. The binding reads the
            // control's Label property rather than copying the current string.
            if (state.Label != null)
            {
                // nameof(state.Label) yields just "Label", a path resolved against Source = state.
                return new Binding(nameof(state.Label))
                {
                    Source = state
                };
            }
            switch (field.Property)
            {
                case OrderFieldProperty.OrderDescription:
                    return CreateMultiBinding(nameof(vm.OrderDescription), nameof(defaultLabels.OrderDescriptionLabel));
                case OrderFieldProperty.OrderingPhysician:
                    // No Labels property is used here, so only the default caption binding is
                    // created.
                    return CreateMultiBinding(null, nameof(defaultLabels.OrderOrderingPhysicianLabel));
                case OrderFieldProperty.OrderNumber:
                    return CreateMultiBinding(nameof(vm.OrdersOrderNumber), nameof(defaultLabels.OrderOrderNumberLabel));
                case OrderFieldProperty.OrderStatusCode:
                    return CreateMultiBinding(null, nameof(defaultLabels.OrderOrderStatusLabel));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unknown fields have no default caption, so they always bind to the control's Label, even
        /// when it is null.
        /// </summary>
        public BindingBase Visit(UnknownField field, DemographicControl state)
        {
            return new Binding(nameof(state.Label))
            {
                Source = state
            };
        }

        /// <summary>
        /// Header captions follow the same order as order captions: control label first, then the
        /// property mapping.
        /// </summary>
        public BindingBase Visit(HeaderField field, DemographicControl state)
        {
            if (state.Label != null)
            {
                return new Binding(nameof(state.Label))
                {
                    Source = state
                };
            }
            switch (field.Property)
            {
                case HeaderFieldProperty.Dictator:
                    // Dictator pairs the Labels Dictator entry with the AuthorLabel default, so
                    // the two names differ.
                    return CreateMultiBinding(nameof(vm.Dictator), nameof(defaultLabels.AuthorLabel));
                case HeaderFieldProperty.DateDictated:
                    return CreateMultiBinding(null, nameof(defaultLabels.DateDictatedLabel));
                case HeaderFieldProperty.DocumentType:
                    return CreateMultiBinding(null, nameof(defaultLabels.DocumentTypeLabel));
                case HeaderFieldProperty.DictationLocation:
                    return CreateMultiBinding(null, nameof(defaultLabels.LocationLabel));
                case HeaderFieldProperty.PatientLetter:
                    return CreateMultiBinding(nameof(vm.PatientLetter), nameof(defaultLabels.PatientLetterLabel));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Patient visit captions form the largest mapping; properties without a Labels counterpart
        /// pass null for the first path.
        /// </summary>
        public BindingBase Visit(PatientVisitField field, DemographicControl state)
        {
            if (state.Label != null)
            {
                return new Binding(nameof(state.Label))
                {
                    Source = state
                };
            }

            switch (field.Property)
            {
                case PatientVisitFieldProperty.AccountNumber:
                    return CreateMultiBinding(nameof(vm.AccountNumber), nameof(defaultLabels.PatientVisitAccountNumberLabel));
                case PatientVisitFieldProperty.AdmitDate:
                    return CreateMultiBinding(nameof(vm.AdmitDate), nameof(defaultLabels.PatientVisitAdmissionDateLabel));
                case PatientVisitFieldProperty.AdmittingPhysician:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitAdmittingPhysicianLabel));
                case PatientVisitFieldProperty.AppointmentDate:
                    return CreateMultiBinding(nameof(vm.AppointmentDate), nameof(defaultLabels.PatientVisitAppointmentDateLabel));
                // AppointmentDateAndTime reuses the AppointmentDate label but has its own default
                // caption. A configured AppointmentDate label therefore feeds both fields, while
                // their default captions differ.
                case PatientVisitFieldProperty.AppointmentDateAndTime:
                    return CreateMultiBinding(nameof(vm.AppointmentDate), nameof(defaultLabels.PatientVisitAppointmentDateAndTimeLabel));
                case PatientVisitFieldProperty.AppointmentTime:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitAppointmentTimeLabel));
                case PatientVisitFieldProperty.AttendingPhysician:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitAttendingPhysicianLabel));
                case PatientVisitFieldProperty.Bed:
                    return CreateMultiBinding(nameof(vm.Bed), nameof(defaultLabels.PatientVisitBedLabel));
                case PatientVisitFieldProperty.ClientLocationId:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitClientLocationIdLabel));
                case PatientVisitFieldProperty.ClientLocationName:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitClientLocationNameLabel));
                case PatientVisitFieldProperty.ConsultingPhysician:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitConsultingPhysicianLabel));
                case PatientVisitFieldProperty.Description:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitDescriptionLabel));
                case PatientVisitFieldProperty.DischargeDate:
                    return CreateMultiBinding(nameof(vm.DischargeDate), nameof(defaultLabels.PatientVisitDischargeDateLabel));
                case PatientVisitFieldProperty.Floor:
                    return CreateMultiBinding(nameof(vm.Floor), nameof(defaultLabels.PatientVisitFloorLabel));
                case PatientVisitFieldProperty.OrderNumber:
                    return CreateMultiBinding(nameof(vm.OrderNumber), nameof(defaultLabels.PatientVisitOrderNumberLabel));
                case PatientVisitFieldProperty.PatientAge:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitPatientAgeLabel));
                case PatientVisitFieldProperty.PatientClass:
                    return CreateMultiBinding(nameof(vm.PatientClass), nameof(defaultLabels.PatientVisitPatientClassLabel));
                case PatientVisitFieldProperty.PatientType:
                    return CreateMultiBinding(nameof(vm.PatientType), nameof(defaultLabels.PatientVisitPatientTypeLabel));
                case PatientVisitFieldProperty.PrimaryCarePhysician:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitPrimaryCarePhysicianLabel));
                case PatientVisitFieldProperty.ReferringPhysician:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitReferringPhysicianLabel));
                // Both scheduling provider fields share one default caption and neither has a
                // Labels entry. Their converter inputs are therefore identical unless the control
                // sets its own label.
                case PatientVisitFieldProperty.SchedulingProvider1:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitSchedulingResourceLabel));
                case PatientVisitFieldProperty.SchedulingProvider2:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientVisitSchedulingResourceLabel));
                case PatientVisitFieldProperty.UserField1:
                    return CreateMultiBinding(nameof(vm.UserField1), nameof(defaultLabels.PatientVisitUserField1Label));
                case PatientVisitFieldProperty.UserField2:
                    return CreateMultiBinding(nameof(vm.UserField2), nameof(defaultLabels.PatientVisitUserField2Label));
                case PatientVisitFieldProperty.UserField3:
                    return CreateMultiBinding(nameof(vm.UserField3), nameof(defaultLabels.PatientVisitUserField3Label));
                case PatientVisitFieldProperty.UserField4:
                    return CreateMultiBinding(nameof(vm.UserField4), nameof(defaultLabels.PatientVisitUserField4Label));
                case PatientVisitFieldProperty.UserField5:
                    return CreateMultiBinding(nameof(vm.UserField5), nameof(defaultLabels.PatientVisitUserField5Label));
                // Any property not listed, including any new enum value, yields null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Patient captions: Fullname and Id read Labels properties named PatientName and
        /// PatientId, while FirstName and LastName use defaults only.
        /// </summary>
        public BindingBase Visit(PatientField field, DemographicControl state)
        {
            if (state.Label != null)
            {
                return new Binding(nameof(state.Label))
                {
                    Source = state
                };
            }

            switch (field.Property)
            {
                case PatientFieldProperty.AppointmentDate:
                    return CreateMultiBinding(nameof(vm.AppointmentDate), nameof(defaultLabels.PatientAppointmentDateLabel));
                case PatientFieldProperty.Birthdate:
                    return CreateMultiBinding(nameof(vm.Birthdate), nameof(defaultLabels.PatientBirthdateLabel));
                case PatientFieldProperty.FirstName:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientFirstNameLabel));
                case PatientFieldProperty.Fullname:
                    return CreateMultiBinding(nameof(vm.PatientName), nameof(defaultLabels.PatientFullNameLabel));
                case PatientFieldProperty.Gender:
                    return CreateMultiBinding(nameof(vm.Gender), nameof(defaultLabels.PatientGenderLabel));
                case PatientFieldProperty.Id:
                    return CreateMultiBinding(nameof(vm.PatientId), nameof(defaultLabels.PatientIdLabel));
                case PatientFieldProperty.LastName:
                    return CreateMultiBinding(null, nameof(defaultLabels.PatientLastNameLabel));
                default:
                    return null;
            }
        }
    }
}
