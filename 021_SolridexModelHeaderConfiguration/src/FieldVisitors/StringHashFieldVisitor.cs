using Solridex.Model.HeaderConfiguration.Fields;

namespace Solridex.Model.HeaderConfiguration.FieldVisitors
{
    /// <summary>
    /// Gives each field a string key, "Source.Attribute" ("Patient.Id", "PatientVisit.OrderNumber").
    /// A known property always gets its first name, whatever name the field came with; an unknown
    /// field keeps its own source and attribute.
    /// </summary>
    public class StringHashFieldVisitor : IFieldVisitor<string>
    {
        private static string GetHash(Field field)
        {
            return field.Source + "." + field.Attribute;
        }

        public string Visit(HeaderField field) => GetHash(field.ToField());

        public string Visit(PatientField field) => GetHash(field.ToField());

        public string Visit(PatientVisitField field) => GetHash(field.ToField());

        public string Visit(OrderField field) => GetHash(field.ToField());

        public string Visit(UnknownField field) => GetHash(field.ToField());
    }
}
