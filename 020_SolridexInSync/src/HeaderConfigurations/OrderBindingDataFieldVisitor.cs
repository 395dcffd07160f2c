/*
 * Maps an order field to a binding on the matching property of an order object. The Source is left
 * unset, so the binding resolves against the target's DataContext. Only order fields are handled;
 * the other four field kinds return null.
 */
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.InSync.ValueConverters;
using Solridex.InSync.Wpf.ValueConverters;
using System;
using System.Windows.Data;

namespace Solridex.InSync.HeaderConfigurations
{
    public class OrderBindingDataFieldVisitor : IFieldVisitor<BindingBase>
    {
        BindingBase IFieldVisitor<BindingBase>.Visit(HeaderField field)
        {
            return null;
        }

        BindingBase IFieldVisitor<BindingBase>.Visit(UnknownField field)
        {
            return null;
        }

        /// <summary>
        /// Paths are string literals, so renaming a property on the order object is not caught at
        /// compile time and the binding just fails to resolve. Example: OrderDescription binds to
        /// "Description", not to a property of the same name.
        /// </summary>
        BindingBase IFieldVisitor<BindingBase>.Visit(OrderField field)
        {
            Binding orderDataBinding;
            switch (field.Property)
            {
                case OrderFieldProperty.AccessionNumber:
                    orderDataBinding = new Binding("AccessionNumber");
                    break;
                case OrderFieldProperty.DateObserved:
                    orderDataBinding = new Binding("DateObserved");
                    // DateObserved is the only property with a converter, and each visit creates a
                    // new converter instance.
                    orderDataBinding.Converter = new DateTimeOffsetStringValueConverter();
                    break;
                case OrderFieldProperty.OrderDescription:
                    orderDataBinding = new Binding("Description");
                    break;
                case OrderFieldProperty.OrderingPhysician:
                    orderDataBinding = new Binding("OrderingPhysician");
                    break;
                case OrderFieldProperty.OrderNumber:
                    orderDataBinding = new Binding("OrderNumber");
                    break;
                case OrderFieldProperty.OrderStatusCode:
                    orderDataBinding = new Binding("OrderStatusCode");
                    break;
                // Unlisted properties return null directly, skipping the return of
                // orderDataBinding below.
                default:
                    return null;
            }
            return orderDataBinding;
        }

        BindingBase IFieldVisitor<BindingBase>.Visit(PatientVisitField field)
        {
            return null;
        }

        BindingBase IFieldVisitor<BindingBase>.Visit(PatientField field)
        {
            return null;
        }
    }
}
