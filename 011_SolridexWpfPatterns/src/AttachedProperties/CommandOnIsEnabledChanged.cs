/*
 * Executes a RoutedCommand, targeted at the control, each time the control's IsEnabled changes in
 * either direction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public static class CommandOnIsEnabledChanged
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(RoutedCommand), typeof(CommandOnIsEnabledChanged),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnChanged));

        public static void SetCommand(Control element, RoutedCommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static RoutedCommand GetCommand(Control element)
        {
            return (RoutedCommand)element.GetValue(CommandProperty);
        }

        /// <summary>
        /// Subscribes on a change from null to a command and unsubscribes when the value is
        /// cleared. Replacing one command with another keeps one subscription.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Control;

            if (e.Property == CommandProperty)
            {
                if (e.NewValue == null)
                {
                    control.IsEnabledChanged -= control_IsEnabledChanged;
                }
                else
                {
                    if (e.OldValue == null)
                    {
                        control.IsEnabledChanged += control_IsEnabledChanged;
                    }
                }
            }
        }

        private static void control_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as Control;

            // The parameter is null and the control is the target, so routing starts at the
            // control. Neither CanExecute nor the new IsEnabled value is used.
            GetCommand(control).Execute(null, control);
        }
    }
}
