/*
 * Turns an OrderFieldProperty value into a generic Field whose Source is "Order" and whose
 * Attribute is that value's name. ApplyVisitor dispatches to the visitor's OrderField overload.
 */
using Solridex.Model.Metadata;

namespace Solridex.Model.HeaderConfiguration.Fields
{
    /// <summary>
    /// A field of the order (source "Order").
    /// </summary>
    public class OrderField
    {
        internal const string SourceName = "Order";

        /// <summary>
        /// A fresh instance is built on every access.
        /// </summary>
        public static OrderField URI => new OrderField { Property = OrderFieldProperty.URI };

        public static OrderField OrderNumber => new OrderField { Property = OrderFieldProperty.OrderNumber };

        /// <summary>
        /// PlacerNumber has the same value as AccessionNumber, so setting either gives the same
        /// Attribute.
        /// </summary>
        public OrderFieldProperty Property { get; set; }

        public Field ToField()
        {
            return new Field { Source = SourceName, Attribute = EnumNames<OrderFieldProperty>.GetName(Property) };
        }

        public TResult ApplyVisitor<TResult>(IFieldVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
