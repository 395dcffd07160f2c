/*
 * Supplies the default display text for each header field as read-only instance properties, one
 * fixed English string per field. Every property returns a private constant, so the class holds no
 * state and every instance returns the same text. The constants and properties are grouped by the
 * part of the record they describe: document-level fields first, then patient, order and
 * patient-visit fields.
 */
namespace Solridex.InSync.HeaderConfigurations
{
    public class DefaultHeaderLabels
    {
        /// <summary>
        /// Constant names use the group prefix with an underscore (Patient_, Order_, PatientVisit_)
        /// and no prefix for document-level fields; the property names below drop the underscores.
        /// </summary>
        private const string DateDictated_Label = "Date Dictated";
        private const string Author_Label                           = "Author";
        private const string DocumentType_Label                     = "Document Type";
        /// <summary>
        /// The same text is returned by PatientVisit_ClientLocationName_Label, so the two headers
        /// share one label.
        /// </summary>
        private const string Location_Label                         = "Location";
        private const string PatientLetter_Label                    = "Patient Letter";
        /// <summary>
        /// Three constants carry the text Appointment Date: this patient one, the visit date and
        /// the visit date-and-time, so those headers cannot be told apart by their label alone.
        /// </summary>
        private const string Patient_AppointmentDate_Label          = "Appointment Date";
        private const string Patient_Birthdate_Label                = "Birth Date";
        private const string Patient_FirstName_Label                = "First Name";
        private const string Patient_FullName_Label                 = "Name";
        private const string Patient_Gender_Label                   = "Gender";
        private const string Patient_Id_Label                       = "ID";
        private const string Patient_LastName_Label                 = "Last Name";
        /// <summary>
        /// Shares its text with PatientVisit_Description_Label.
        /// </summary>
        private const string Order_Description_Label                = "Description";
        private const string Order_OrderingPhysician_Label          = "Ordering Physician";
        /// <summary>
        /// Shares its text with PatientVisit_OrderNumber_Label.
        /// </summary>
        private const string Order_OrderNumber_Label                = "Order Number";
        private const string Order_OrderStatus_Label                = "Order Status";
        private const string PatientVisit_AccountNumber_Label       = "Account Number";
        private const string PatientVisit_AdmissionDate_Label       = "Admission Date";
        private const string PatientVisit_AdmittingPhysician_Label  = "Admitting Physician";
        private const string PatientVisit_AppointmentDate_Label     = "Appointment Date";
        /// <summary>
        /// The date-and-time variant uses the same text as the plain date label, not a combined
        /// date and time wording.
        /// </summary>
        private const string PatientVisit_AppointmentDateAndTime_Label = "Appointment Date";
        /// <summary>
        /// The time label is just Time, with no reference to the appointment.
        /// </summary>
        private const string PatientVisit_AppointmentTime_Label     = "Time";
        private const string PatientVisit_AttendingPhysician_Label  = "Attending Physician";
        private const string PatientVisit_Bed_Label                 = "Bed";
        /// <summary>
        /// The location ID label keeps the word ID, while the location name label uses the bare
        /// word Location.
        /// </summary>
        private const string PatientVisit_ClientLocationId_Label    = "Location ID";
        private const string PatientVisit_ClientLocationName_Label  = "Location";
        private const string PatientVisit_ConsultingPhysician_Label = "Consulting Physician";
        private const string PatientVisit_Description_Label         = "Description";
        private const string PatientVisit_DischargeDate_Label       = "Discharge Date";
        private const string PatientVisit_Floor_Label               = "Floor";
        private const string PatientVisit_OrderNumber_Label         = "Order Number";
        /// <summary>
        /// The age label is the single word Age.
        /// </summary>
        private const string PatientVisit_PatientAge_Label          = "Age";
        private const string PatientVisit_PatientClass_Label        = "Patient Class";
        private const string PatientVisit_PatientType_Label         = "Patient Type";
        private const string PatientVisit_PrimaryCarePhysician_Label = "Primary Care Physician";
        private const string PatientVisit_ReferringPhysician_Label  = "Referring Physician";
        private const string PatientVisit_SchedulingResource_Label  = "Resource";
        /// <summary>
        /// The five user-field labels are short codes, shown exactly as written.
        /// </summary>
        private const string PatientVisit_UserField1_Label          = "UF1";
        private const string PatientVisit_UserField2_Label          = "UF2";
        private const string PatientVisit_UserField3_Label          = "UF3";
        private const string PatientVisit_UserField4_Label          = "UF4";
        private const string PatientVisit_UserField5_Label          = "UF5";

        /// <summary>
        /// Properties rather than public constants, because a WPF binding path can name a property
        /// but not a constant; each getter returns the same string on every call.
        /// </summary>
        public string DateDictatedLabel => DateDictated_Label;
        public string AuthorLabel => Author_Label;
        public string DocumentTypeLabel => DocumentType_Label;
        public string LocationLabel => Location_Label;
        public string PatientLetterLabel => PatientLetter_Label;
        /// <summary>
        /// Returns the same text as PatientVisitAppointmentDateLabel and
        /// PatientVisitAppointmentDateAndTimeLabel.
        /// </summary>
        public string PatientAppointmentDateLabel => Patient_AppointmentDate_Label;
        public string PatientBirthdateLabel => Patient_Birthdate_Label;
        public string PatientFirstNameLabel => Patient_FirstName_Label;
        public string PatientFullNameLabel => Patient_FullName_Label;
        public string PatientGenderLabel => Patient_Gender_Label;
        public string PatientIdLabel => Patient_Id_Label;
        public string PatientLastNameLabel => Patient_LastName_Label;
        public string OrderDescriptionLabel => Order_Description_Label;
        public string OrderOrderingPhysicianLabel => Order_OrderingPhysician_Label;
        public string OrderOrderNumberLabel => Order_OrderNumber_Label;
        public string OrderOrderStatusLabel => Order_OrderStatus_Label;
        public string PatientVisitAccountNumberLabel => PatientVisit_AccountNumber_Label;
        public string PatientVisitAdmissionDateLabel => PatientVisit_AdmissionDate_Label;
        public string PatientVisitAdmittingPhysicianLabel => PatientVisit_AdmittingPhysician_Label;
        public string PatientVisitAppointmentDateLabel => PatientVisit_AppointmentDate_Label;
        /// <summary>
        /// Identical to PatientVisitAppointmentDateLabel.
        /// </summary>
        public string PatientVisitAppointmentDateAndTimeLabel => PatientVisit_AppointmentDateAndTime_Label;
        public string PatientVisitAppointmentTimeLabel => PatientVisit_AppointmentTime_Label;
        public string PatientVisitAttendingPhysicianLabel => PatientVisit_AttendingPhysician_Label;
        public string PatientVisitBedLabel => PatientVisit_Bed_Label;
        public string PatientVisitClientLocationIdLabel => PatientVisit_ClientLocationId_Label;
        /// <summary>
        /// Returns the same text as LocationLabel.
        /// </summary>
        public string PatientVisitClientLocationNameLabel => PatientVisit_ClientLocationName_Label;
        public string PatientVisitConsultingPhysicianLabel => PatientVisit_ConsultingPhysician_Label;
        /// <summary>
        /// Returns the same text as OrderDescriptionLabel.
        /// </summary>
        public string PatientVisitDescriptionLabel => PatientVisit_Description_Label;
        public string PatientVisitDischargeDateLabel => PatientVisit_DischargeDate_Label;
        public string PatientVisitFloorLabel => PatientVisit_Floor_Label;
        /// <summary>
        /// Returns the same text as OrderOrderNumberLabel.
        /// </summary>
        public string PatientVisitOrderNumberLabel => PatientVisit_OrderNumber_Label;
        public string PatientVisitPatientAgeLabel => PatientVisit_PatientAge_Label;
        public string PatientVisitPatientClassLabel => PatientVisit_PatientClass_Label;
        public string PatientVisitPatientTypeLabel => PatientVisit_PatientType_Label;
        public string PatientVisitPrimaryCarePhysicianLabel => PatientVisit_PrimaryCarePhysician_Label;
        public string PatientVisitReferringPhysicianLabel => PatientVisit_ReferringPhysician_Label;
        public string PatientVisitSchedulingResourceLabel => PatientVisit_SchedulingResource_Label;
        /// <summary>
        /// The user-field label properties return the short codes unchanged.
        /// </summary>
        public string PatientVisitUserField1Label => PatientVisit_UserField1_Label;
        public string PatientVisitUserField2Label => PatientVisit_UserField2_Label;
        public string PatientVisitUserField3Label => PatientVisit_UserField3_Label;
        public string PatientVisitUserField4Label => PatientVisit_UserField4_Label;
        public string PatientVisitUserField5Label => PatientVisit_UserField5_Label;
    }
}
