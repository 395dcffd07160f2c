/*
 * Works out the display label for a header field by visitor dispatch on the field's kind, given an
 * optional label from the caller. A non-empty caller label always wins. Otherwise the field's
 * property selects either a client-specific label from the Labels record or fixed default text,
 * and properties with no case give an empty string. Client labels are checked with ??, so only
 * null falls back to the default; an empty client label is returned as is.
 */
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Fields;

namespace Solridex.InSync.HeaderConfigurations
{
    public class InSyncLabelFieldVisitor : IFieldVisitor<string, string>
    {
        /// <summary>
        /// Stored as given. If it is null, only branches that read a client label throw; fixed-text
        /// branches such as Date still return their text.
        /// </summary>
        private Labels clientLabels;
        public InSyncLabelFieldVisitor(Labels clientLabels)
        {
            this.clientLabels = clientLabels;
        }

        /// <summary>
        /// Unknown fields have no built-in text and ignore the client labels; a null caller label
        /// becomes an empty string.
        /// </summary>
        public string Visit(UnknownField field, string columnLabel)
        {
            return columnLabel ?? string.Empty;
        }

        /// <summary>
        /// A non-empty state is returned before any lookup, so a caller-supplied label overrides
        /// both client and default text.
        /// </summary>
        public string Visit(HeaderField field, string state)
        {
            if (!string.IsNullOrEmpty(state))
            {
                return state;
            }

            // Date, DocumentType and Location always use fixed text; only Author and PatientSex
            // can take client wording.
            switch (field.Property)
            {
                case HeaderFieldProperty.Author:
                    // Author reads the client's Dictator label and falls back to the enum member
                    // name.
                    return clientLabels.Dictator ?? nameof(HeaderFieldProperty.Author);

                case HeaderFieldProperty.Date:
                    return "Date Dictated";

                case HeaderFieldProperty.DocumentType:
                    return "Document Type";

                case HeaderFieldProperty.Location:
                    return nameof(HeaderFieldProperty.Location);

                // PatientSex takes its text from the client's PatientLetter label, with "Patient
                // Letter" as the fallback.
                case HeaderFieldProperty.PatientSex:
                    return clientLabels.PatientLetter ?? "Patient Letter";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Example: with columnLabel null and clientLabels.Bed set to "", the Bed case returns ""
        /// rather than "Bed", because ?? replaces only null.
        /// </summary>
        public string Visit(PatientVisitField field, string columnLabel)
        {
            if (!string.IsNullOrEmpty(columnLabel))
            {
                return columnLabel;
            }

            switch (field.Property)
            {
                case PatientVisitFieldProperty.AccountNumber:
                    return clientLabels.AccountNumber ?? "Account Number";

                case PatientVisitFieldProperty.AdmitDatetime:
                    return clientLabels.AdmitDate ?? "Admission Date";

                case PatientVisitFieldProperty.AdmittingPhysician:
                    return "Admitting Physician";

                case PatientVisitFieldProperty.AppointmentDate:
                    return clientLabels.AppointmentDate ?? "Appointment Date";

                // AppointmentDate and AppointmentDatetime share one client label and one default,
                // so both show the same text.
                case PatientVisitFieldProperty.AppointmentDatetime:
                    return clientLabels.AppointmentDate ?? "Appointment Date";

                case PatientVisitFieldProperty.AppointmentTime:
                    return "Time";

                case PatientVisitFieldProperty.AttendingDoctor:
                    return "Attending Physician";

                case PatientVisitFieldProperty.Bed:
                    return clientLabels.Bed ?? nameof(PatientVisitFieldProperty.Bed);

                case PatientVisitFieldProperty.ClientLocationAccount:
                    return "Location ID";

                case PatientVisitFieldProperty.ClientLocationName:
                    return "Location";

                case PatientVisitFieldProperty.ConsultingPhysician:
                    return "Consulting Physician";

                case PatientVisitFieldProperty.Description:
                    return nameof(PatientVisitFieldProperty.Description);

                case PatientVisitFieldProperty.DischargeDatetime:
                    return clientLabels.DischargeDate ?? "Discharge Date";

                case PatientVisitFieldProperty.Floor:
                    return clientLabels.Floor ?? nameof(PatientVisitFieldProperty.Floor);

                case PatientVisitFieldProperty.OrderNumber:
                    return clientLabels.OrderNumber ?? "Order Number";

                case PatientVisitFieldProperty.PatientAge:
                    return "Age";

                case PatientVisitFieldProperty.PatientClass:
                    return clientLabels.PatientClass ?? "Patient Class";

                case PatientVisitFieldProperty.PatientType:
                    return clientLabels.PatientType ?? "Patient Type";

                case PatientVisitFieldProperty.PrimaryCarePhysician:
                    return "Primary Care Physician";

                case PatientVisitFieldProperty.ReferringPhysician:
                    return "Referring Physician";

                // ResourceId and SchedulingResourceName both read "Resource" and have no client
                // override.
                case PatientVisitFieldProperty.ResourceId:
                    return "Resource";

                case PatientVisitFieldProperty.SchedulingResourceName:
                    return "Resource";

                // Each user field uses its own client label, with UF1 to UF5 as fallbacks. The
                // factory drops a whitespace-only label when choosing fields, but here such a
                // label is returned as is.
                case PatientVisitFieldProperty.UserField1:
                    return clientLabels.UserField1 ?? "UF1";

                case PatientVisitFieldProperty.UserField2:
                    return clientLabels.UserField2 ?? "UF2";

                case PatientVisitFieldProperty.UserField3:
                    return clientLabels.UserField3 ?? "UF3";

                case PatientVisitFieldProperty.UserField4:
                    return clientLabels.UserField4 ?? "UF4";

                case PatientVisitFieldProperty.UserField5:
                    return clientLabels.UserField5 ?? "UF5";

                // Any visit property not listed yields an empty label rather than an error.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Patient fields follow the same precedence; FirstName, LastName and Time use fixed text
        /// with no client override.
        /// </summary>
        public string Visit(PatientField field, string columnLabel)
        {
            if (!string.IsNullOrEmpty(columnLabel))
            {
                return columnLabel;
            }

            switch (field.Property)
            {
                case PatientFieldProperty.AppointmentDate:
                    return clientLabels.AppointmentDate ?? "Appointment Date";

                case PatientFieldProperty.Birthdate:
                    return clientLabels.Birthdate ?? "Birth Date";

                case PatientFieldProperty.FirstName:
                    return "First Name";

                case PatientFieldProperty.FullName:
                    return clientLabels.PatientName ?? "Name";

                case PatientFieldProperty.Gender:
                    return clientLabels.Gender ?? nameof(PatientFieldProperty.Gender);

                case PatientFieldProperty.Id:
                    return clientLabels.PatientId ?? "ID";

                case PatientFieldProperty.LastName:
                    return "Last Name";

                case PatientFieldProperty.Time:
                    return nameof(PatientFieldProperty.Time);

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Order fields follow the same precedence; only Description and OrderNumber consult client
        /// labels.
        /// </summary>
        public string Visit(OrderField field, string columnLabel)
        {
            if (!string.IsNullOrEmpty(columnLabel))
            {
                return columnLabel;
            }

            switch (field.Property)
            {
                case OrderFieldProperty.Description:
                    return clientLabels.OrderDescription ?? nameof(OrderFieldProperty.Description);

                case OrderFieldProperty.OrderingDoctor:
                    return "Ordering Physician";

                case OrderFieldProperty.OrderNumber:
                    // Order numbers here read OrdersOrderNumber, a separate client label from the
                    // OrderNumber label used for PatientVisitField.OrderNumber.
                    return clientLabels.OrdersOrderNumber ?? "Order Number";

                case OrderFieldProperty.OrderStatus:
                    return "Order Status";

                case OrderFieldProperty.PlacerNumber:
                    return "Accession Number";

                case OrderFieldProperty.DateObserved:
                    return "Date Observed";

                default:
                    return string.Empty;
            }
        }
    }
}
