using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.Model.HeaderConfiguration.FieldVisitors;
using Solridex.Model.Metadata;

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// A field as it travels: the record it belongs to (Source: "Header", "Patient",
    /// "PatientVisit" or "Order") and the name of its property (Attribute). ApplyVisitor turns it
    /// into the kind of field its source names; a source or attribute this model doesn't know gives
    /// an UnknownField that keeps both. Two fields are equal when they name the same property, even
    /// under different names of it ("Fullname" and "FullName").
    /// </summary>
    public class Field
    {
        public string Source { get; set; }

        public string Attribute { get; set; }

        public TResult ApplyVisitor<TResult>(IFieldVisitor<TResult> visitor)
        {
            switch (Source)
            {
                case HeaderField.SourceName when EnumNames<HeaderFieldProperty>.TryParse(Attribute, out var headerProperty):
                    return new HeaderField { Property = headerProperty }.ApplyVisitor(visitor);

                case PatientField.SourceName when EnumNames<PatientFieldProperty>.TryParse(Attribute, out var patientProperty):
                    return new PatientField { Property = patientProperty }.ApplyVisitor(visitor);

                case PatientVisitField.SourceName when EnumNames<PatientVisitFieldProperty>.TryParse(Attribute, out var patientVisitProperty):
                    return new PatientVisitField { Property = patientVisitProperty }.ApplyVisitor(visitor);

                case OrderField.SourceName when EnumNames<OrderFieldProperty>.TryParse(Attribute, out var orderProperty):
                    return new OrderField { Property = orderProperty }.ApplyVisitor(visitor);

                default:
                    return new UnknownField { Source = Source, Attribute = Attribute }.ApplyVisitor(visitor);
            }
        }

        public TResult ApplyVisitor<TResult, TState>(IFieldVisitor<TResult, TState> visitor, TState state)
        {
            return ApplyVisitor(new StateFieldVisitor<TResult, TState>(visitor, state));
        }

        public override bool Equals(object obj)
        {
            var hashVisitor = new StringHashFieldVisitor();
            return obj is Field other && ApplyVisitor(hashVisitor) == other.ApplyVisitor(hashVisitor);
        }

        public override int GetHashCode()
        {
            return ApplyVisitor(new StringHashFieldVisitor()).GetHashCode();
        }

        /// <summary>
        /// Hands the state of a two-argument visit to a visitor through the one-argument dispatch.
        /// </summary>
        private class StateFieldVisitor<TResult, TState> : IFieldVisitor<TResult>
        {
            private readonly IFieldVisitor<TResult, TState> visitor;
            private readonly TState state;

            public StateFieldVisitor(IFieldVisitor<TResult, TState> visitor, TState state)
            {
                this.visitor = visitor;
                this.state = state;
            }

            public TResult Visit(HeaderField field) => visitor.Visit(field, state);

            public TResult Visit(PatientField field) => visitor.Visit(field, state);

            public TResult Visit(PatientVisitField field) => visitor.Visit(field, state);

            public TResult Visit(OrderField field) => visitor.Visit(field, state);

            public TResult Visit(UnknownField field) => visitor.Visit(field, state);
        }
    }
}
