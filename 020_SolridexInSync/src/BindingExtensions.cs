using System.Windows;
using System.Windows.Data;

namespace Solridex.InSync
{
    static public class BindingExtensions
    {
        /// <summary>
        /// Evaluates the binding once and returns its value, or the default when the value is
        /// missing or not a T.
        /// </summary>
        static public T GetValue<T>(this Binding binding)
        {
            var target = new BindingTarget();
            BindingOperations.SetBinding(target, BindingTarget.ValueProperty, binding);
            var value = target.GetValue(BindingTarget.ValueProperty);
            BindingOperations.ClearBinding(target, BindingTarget.ValueProperty);
            return value is T result ? result : default(T);
        }

        private class BindingTarget : DependencyObject
        {
            public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register("Value", typeof(object), typeof(BindingTarget));
        }
    }
}
