/*
 * Turns a HeaderFieldProperty value into a generic Field whose Source is "Header" and whose
 * Attribute is that value's name. ApplyVisitor hands the instance to the visitor's HeaderField
 * overload.
 */
using Solridex.Model.Metadata;

namespace Solridex.Model.HeaderConfiguration.Fields
{
    /// <summary>
    /// A field of the dictation itself (source "Header").
    /// </summary>
    public class HeaderField
    {
        internal const string SourceName = "Header";

        /// <summary>
        /// Each access builds a new instance, so changing one leaves the others alone.
        /// </summary>
        public static HeaderField Author => new HeaderField { Property = HeaderFieldProperty.Author };

        public static HeaderField DocumentType => new HeaderField { Property = HeaderFieldProperty.DocumentType };

        public static HeaderField Location => new HeaderField { Property = HeaderFieldProperty.Location };

        /// <summary>
        /// Alias members share their target's value, so Dictator or Clinician gives the same
        /// Attribute as Author.
        /// </summary>
        public HeaderFieldProperty Property { get; set; }

        public Field ToField()
        {
            return new Field { Source = SourceName, Attribute = EnumNames<HeaderFieldProperty>.GetName(Property) };
        }

        public TResult ApplyVisitor<TResult>(IFieldVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
