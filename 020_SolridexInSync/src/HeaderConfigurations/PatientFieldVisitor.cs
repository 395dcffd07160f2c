/*
 * Builds a Patient from field and data pairs: each visit writes one patient property and returns
 * true when the field was used. Only patient fields are consumed. All other kinds return false, as
 * do patient properties not listed. The caller reads the Patient field after visiting every pair.
 */
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.ShadowSync.Model;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.HeaderConfigurations
{
    public class PatientFieldVisitor : IFieldVisitor<bool, IData>
    {
        /// <summary>
        /// Readonly fixes only the reference; visits keep changing the same Patient.
        /// </summary>
        public readonly Patient Patient;

        public PatientFieldVisitor()
        {
            Patient = new Patient();
        }

        /// <summary>
        /// Creates the name only once, so first, last and full name visits fill the same
        /// NameConstruct in any order.
        /// </summary>
        private void CheckPatientName()
        {
            Patient.Name = Patient.Name ?? new NameConstruct();
        }

        bool IFieldVisitor<bool, IData>.Visit(HeaderField field, IData state)
        {
            return false;
        }

        bool IFieldVisitor<bool, IData>.Visit(UnknownField field, IData state)
        {
            return false;
        }

        bool IFieldVisitor<bool, IData>.Visit(OrderField field, IData state)
        {
            return false;
        }

        bool IFieldVisitor<bool, IData>.Visit(PatientVisitField field, IData state)
        {
            return false;
        }

        bool IFieldVisitor<bool, IData>.Visit(PatientField field, IData state)
        {
            var property = field.Property;
            switch (property)
            {
                case PatientFieldProperty.Id:
                    // State is cast directly, so data of any type other than TextData throws
                    // InvalidCastException rather than returning false.
                    Patient.Code = ((TextData)state).Data;
                    return true;
                case PatientFieldProperty.Birthdate:
                    // Birthdate is the only property read through a data visitor instead of a
                    // cast.
                    Patient.Birthdate = state.ApplyVisitor(DataVisitors.DateDataVisitor.Instance);
                    return true;
                case PatientFieldProperty.FirstName:
                    CheckPatientName();
                    Patient.Name.First = ((TextData)state).Data;
                    return true;
                case PatientFieldProperty.Fullname:
                    CheckPatientName();
                    Patient.Name.FullName = ((TextData)state).Data;
                    return true;
                case PatientFieldProperty.LastName:
                    CheckPatientName();
                    Patient.Name.Last = ((TextData)state).Data;
                    return true;
                case PatientFieldProperty.Gender:
                    Patient.Gender = ((TextData)state).Data;
                    return true;
                default:
                    return false;
            }
        }
    }
}
