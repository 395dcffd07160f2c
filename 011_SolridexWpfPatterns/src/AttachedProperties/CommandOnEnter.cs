/*
 * Runs a bound command, with the control as its parameter, when Enter is pressed on a Control, and
 * consumes the key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solridex.WpfPatterns.AttachedProperties
{
    [Obsolete("This should be replaced by input bindings")]
    public static class CommandOnEnter
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(CommandOnEnter),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnChanged));

        public static void SetCommand(Control element, ICommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(Control element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }

        /// <summary>
        /// Attaches on a change from null to a command and detaches when the value becomes null, so
        /// replacing one command with another keeps one subscription. AffectsRender on the metadata
        /// only asks for a re-render when the value changes.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Control;
            if (e.Property == CommandProperty)
            {
                if (e.NewValue == null)
                {
                    control.PreviewKeyDown -= control_PreviewKeyDown;
                }
                else
                {
                    if (e.OldValue == null)
                    {
                        control.PreviewKeyDown += control_PreviewKeyDown;
                    }
                }
            }
        }

        private static void control_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var control = sender as Control;

            if (e.Key == Key.Return)
            {
                // Handled in the tunneling preview stage, so the control's own KeyDown handling
                // and bubbling KeyDown handlers do not see this Enter. Key.Return and Key.Enter
                // are the same value.
                e.Handled = true;
                GetCommand(control).Execute(control);
            }
        }
    }
}
