/*
 * Builds one LegacyAppointment from header configuration fields, applied one at a time, each
 * paired with the IData value read for that field. Every Visit call writes at most one property of
 * the single Appointment created in the constructor, so a caller can run the same visitor over
 * many fields and then read the accumulated result. The nested objects (user fields, patient and
 * patient name) are created on first write and reused afterwards, so later fields add to earlier
 * ones instead of replacing them. A Visit returns true only when the field's property was
 * recognised and stored.
 */
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.ShadowSync.Model;
using System;

namespace Solridex.InSync.HeaderConfigurations
{
    /// <summary>
    /// The Boolean result means mapped (true) or ignored (false); the IData argument carries the
    /// value for the visited field.
    /// </summary>
    public class AppointmentFieldVisitor : IFieldVisitor<Boolean, IData>
    {
        /// <summary>
        /// The reference is readonly and fixed for the visitor's lifetime, but its properties
        /// change with every successful Visit, and callers read the outcome from here.
        /// </summary>
        public readonly LegacyAppointment Appointment;

        public AppointmentFieldVisitor()
        {
            Appointment = new LegacyAppointment();
        }

        private void CheckUserFields()
        {
            // Keeps an existing construct, so OrderNumber and UserField1 through UserField5 set by
            // separate visits end up on the same object.
            Appointment.Data = Appointment.Data ?? new UserFieldsConstruct();
        }

        private void CheckPatient()
        {
            Appointment.Patient = Appointment.Patient ?? new Patient();
        }

        private void CheckPatientName()
        {
            // The name hangs off the patient, so the patient must exist first; a first-name visit
            // followed by a last-name visit fills one NameConstruct.
            CheckPatient();

            Appointment.Patient.Name = Appointment.Patient.Name ?? new NameConstruct();
        }

        #region IVisitor<Boolean, IData> Members
        /// <summary>
        /// Order fields have no mapping, so the result is always false and Appointment stays
        /// untouched.
        /// </summary>
        public Boolean Visit(OrderField field, IData state)
        {
            var propertyName = field.Property;

            return false;
        }

        public Boolean Visit(UnknownField field, IData state)
        {
            return false;
        }

        /// <summary>
        /// Header fields are not mapped either; this always returns false.
        /// </summary>
        public Boolean Visit(HeaderField field, IData state)
        {
            var propertyName = field.Property;

            return false;
        }

        public Boolean Visit(PatientVisitField field, IData state)
        {
            // Most cases cast state straight to the data type they expect (TextData, MomentData,
            // UriData), so a value of another type throws InvalidCastException instead of
            // returning false.
            switch (field.Property)
            {
                case PatientVisitFieldProperty.AppointmentQueryDate:
                    // This case and AppointmentTimeStamp both write Appointment.Date, so whichever
                    // of the two is visited last wins.
                    Appointment.Date = state.ApplyVisitor(DataVisitors.DateDataVisitor.Instance);
                    break;

                case PatientVisitFieldProperty.AppointmentTimeStamp:
                    Appointment.Date = ((MomentData)state).Data;
                    break;

                case PatientVisitFieldProperty.Description:
                    Appointment.Description = ((TextData)state).Data;
                    break;

                case PatientVisitFieldProperty.OrderNumber:
                    CheckUserFields();
                    Appointment.Data.OrderNumber = ((TextData)state).Data;
                    break;

                case PatientVisitFieldProperty.SchedulingUserField1:
                    CheckUserFields();
                    Appointment.Data.UserField1 = ((TextData)state).Data;
                    break;

                case PatientVisitFieldProperty.SchedulingUserField2:
                    CheckUserFields();
                    Appointment.Data.UserField2 = ((TextData)state).Data;
                    break;

                case PatientVisitFieldProperty.SchedulingUserField3:
                    CheckUserFields();
                    Appointment.Data.UserField3 = ((TextData)state).Data;
                    break;

                case PatientVisitFieldProperty.SchedulingUserField4:
                    CheckUserFields();
                    Appointment.Data.UserField4 = ((TextData)state).Data;
                    break;

                case PatientVisitFieldProperty.SchedulingUserField5:
                    CheckUserFields();
                    Appointment.Data.UserField5 = ((TextData)state).Data;
                    break;

                case PatientVisitFieldProperty.SchedulingResourceId:
                    // Each visit replaces any earlier Resource with a new one that carries only
                    // the Id from the URI data.
                    Appointment.Resource = new Resource { Id = ((UriData)state).Data };
                    break;

                case PatientVisitFieldProperty.QueryKeyAttachment:
                    // A null integer result counts as 0, so 3 gives HasDictation true, while 0, a
                    // negative value or null give false.
                    var keyAttachment = state.ApplyVisitor(DataVisitors.IntegerDataVisitor.Instance) ?? 0;

                    Appointment.HasDictation = keyAttachment > 0;
                    break;

                // Unrecognised properties return here, skipping the shared return true below.
                default:
                    return false;
            }

            return true;
        }

        public Boolean Visit(PatientField field, IData state)
        {
            // Every case creates the patient, and the name for name parts, before writing, so
            // patient fields can arrive in any order.
            switch (field.Property)
            {
                case PatientFieldProperty.PatientID:
                    CheckPatient();

                    Appointment.Patient.Code = ((TextData)state).Data;
                    break;

                case PatientFieldProperty.Birthdate:
                    CheckPatient();

                    Appointment.Patient.Birthdate = state.ApplyVisitor(DataVisitors.DateDataVisitor.Instance);
                    break;

                case PatientFieldProperty.DisplayName:
                    CheckPatientName();

                    // FullName is stored on its own; nothing here derives it from First and Last
                    // or the other way round.
                    Appointment.Patient.Name.FullName = ((TextData)state).Data;
                    break;

                case PatientFieldProperty.FirstName:
                    CheckPatientName();

                    Appointment.Patient.Name.First = ((TextData)state).Data;
                    break;

                case PatientFieldProperty.LastName:
                    CheckPatientName();

                    Appointment.Patient.Name.Last = ((TextData)state).Data;
                    break;

                case PatientFieldProperty.Gender:
                    CheckPatient();

                    Appointment.Patient.Gender = ((TextData)state).Data;
                    break;

                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}
