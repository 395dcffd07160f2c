/*
 * Wraps a PatientVisitFieldProperty value as a field of the patient visit. ToField gives a generic
 * Field with Source "PatientVisit" and the value's name as Attribute. ApplyVisitor passes the
 * instance to the visitor's PatientVisitField overload, letting callers handle each field kind
 * without type tests.
 */
using Solridex.Model.Metadata;

namespace Solridex.Model.HeaderConfiguration.Fields
{
    /// <summary>
    /// A field of the patient visit (source "PatientVisit").
    /// </summary>
    public class PatientVisitField
    {
        internal const string SourceName = "PatientVisit";

        /// <summary>
        /// Expression-bodied, so every access returns a separate new object, and mutating one never
        /// changes the next.
        /// </summary>
        public static PatientVisitField URI => new PatientVisitField { Property = PatientVisitFieldProperty.URI };

        public static PatientVisitField AccountNumber => new PatientVisitField { Property = PatientVisitFieldProperty.AccountNumber };

        public static PatientVisitField AppointmentDate => new PatientVisitField { Property = PatientVisitFieldProperty.AppointmentDate };

        public static PatientVisitField AppointmentDateAndTime => new PatientVisitField { Property = PatientVisitFieldProperty.AppointmentDateAndTime };

        public static PatientVisitField AppointmentTime => new PatientVisitField { Property = PatientVisitFieldProperty.AppointmentTime };

        public static PatientVisitField ClientLocationName => new PatientVisitField { Property = PatientVisitFieldProperty.ClientLocationName };

        public static PatientVisitField Description => new PatientVisitField { Property = PatientVisitFieldProperty.Description };

        public static PatientVisitField DictationCount => new PatientVisitField { Property = PatientVisitFieldProperty.DictationCount };

        public static PatientVisitField OrderNumber => new PatientVisitField { Property = PatientVisitFieldProperty.OrderNumber };

        public static PatientVisitField PatientAge => new PatientVisitField { Property = PatientVisitFieldProperty.PatientAge };

        public static PatientVisitField SchedulingResource => new PatientVisitField { Property = PatientVisitFieldProperty.SchedulingResource };

        public static PatientVisitField SchedulingResourceName => new PatientVisitField { Property = PatientVisitFieldProperty.SchedulingResourceName };

        public static PatientVisitField UserField1 => new PatientVisitField { Property = PatientVisitFieldProperty.UserField1 };

        public static PatientVisitField UserField2 => new PatientVisitField { Property = PatientVisitFieldProperty.UserField2 };

        public static PatientVisitField UserField3 => new PatientVisitField { Property = PatientVisitFieldProperty.UserField3 };

        public static PatientVisitField UserField4 => new PatientVisitField { Property = PatientVisitFieldProperty.UserField4 };

        public static PatientVisitField UserField5 => new PatientVisitField { Property = PatientVisitFieldProperty.UserField5 };

        /// <summary>
        /// Only some members have a static shortcut above. Others, such as Bed, Floor or AdmitDate,
        /// are chosen by setting this property directly.
        /// </summary>
        public PatientVisitFieldProperty Property { get; set; }

        public Field ToField()
        {
            // Aliases share a value with their target; for example, SchedulingProvider1 equals
            // SchedulingResource. ToField cannot tell them apart and gives the same Attribute for
            // both.
            return new Field { Source = SourceName, Attribute = EnumNames<PatientVisitFieldProperty>.GetName(Property) };
        }

        public TResult ApplyVisitor<TResult>(IFieldVisitor<TResult> visitor)
        {
            // Calls the Visit overload for PatientVisitField, so the visitor's result type is the
            // caller's choice.
            return visitor.Visit(this);
        }
    }
}
