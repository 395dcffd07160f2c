/*
 * Turns a PatientFieldProperty value into a generic Field whose Source is "Patient" and whose
 * Attribute is the value's name. ApplyVisitor passes the instance to the visitor's PatientField
 * overload, so each field kind gets its own handling.
 */
using Solridex.Model.Metadata;

namespace Solridex.Model.HeaderConfiguration.Fields
{
    /// <summary>
    /// A field of the patient (source "Patient").
    /// </summary>
    public class PatientField
    {
        internal const string SourceName = "Patient";

        /// <summary>
        /// Each static property builds a new instance per access, so callers may change Property
        /// without affecting later uses.
        /// </summary>
        public static PatientField Id => new PatientField { Property = PatientFieldProperty.Id };

        public static PatientField FullName => new PatientField { Property = PatientFieldProperty.FullName };

        public static PatientField FirstName => new PatientField { Property = PatientFieldProperty.FirstName };

        public static PatientField LastName => new PatientField { Property = PatientFieldProperty.LastName };

        public static PatientField Gender => new PatientField { Property = PatientFieldProperty.Gender };

        public static PatientField Birthdate => new PatientField { Property = PatientFieldProperty.Birthdate };

        public PatientFieldProperty Property { get; set; }

        public Field ToField()
        {
            // PatientID and Code have the same value as Id, so all three produce the same
            // Attribute.
            return new Field { Source = SourceName, Attribute = EnumNames<PatientFieldProperty>.GetName(Property) };
        }

        public TResult ApplyVisitor<TResult>(IFieldVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
