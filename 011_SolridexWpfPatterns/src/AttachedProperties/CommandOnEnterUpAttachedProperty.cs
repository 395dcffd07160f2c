/*
 * Runs a bound command, with the control as its parameter, when Enter is released on a Control,
 * and leaves the key press itself untouched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class CommandOnEnterUpAttachedProperty
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(CommandOnEnterUpAttachedProperty),
                (new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                    OnChanged)));


        public static void SetCommand(Control element, ICommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(Control element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }


        /// <summary>
        /// Subscribes on a change from null to a command and unsubscribes when the value becomes
        /// null. A non-null to non-null swap keeps the single subscription.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Control;
            if (e.Property == CommandProperty)
            {
                if (e.NewValue == null)
                {
                    control.PreviewKeyUp -= control_PreviewKeyUp;
                }
                else
                {
                    if (e.OldValue == null)
                    {
                        control.PreviewKeyUp += control_PreviewKeyUp;
                    }
                }
            }
        }

        private static void control_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            var control = sender as Control;

            // Reacting on release means that auto-repeated key-downs from a held Enter give one
            // run per release. The event is not marked handled, so other KeyUp handlers still
            // receive it.
            if (e.Key == Key.Return)
            {
                GetCommand(control).Execute(control);
            }
        }
    }
}
