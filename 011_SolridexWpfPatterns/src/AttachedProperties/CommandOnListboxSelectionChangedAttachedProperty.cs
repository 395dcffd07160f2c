/*
 * Lets a view model react to ListBox selection changes: setting the attached Command subscribes
 * one shared static handler to the ListBox's SelectionChanged, and each change then runs the
 * command with the ListBox itself as parameter. Clearing the command to null removes that handler
 * again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class CommandOnListboxSelectionChangedAttachedProperty
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(
            "Command",
            typeof(ICommand),
            typeof(CommandOnListboxSelectionChangedAttachedProperty),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsRender, OnChanged));

        public static void SetCommand(ListBox element, ICommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(ListBox element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ListBox;

            if (e.Property == CommandProperty)
            {
                if (e.NewValue == null)
                {
                    control.SelectionChanged -= control_SelectionChanged;
                }

                else
                {
                    // Subscribes only on the null-to-command transition, so replacing one command
                    // with another keeps a single subscription; the handler reads whichever
                    // command is current when it fires.
                    if (e.OldValue == null)
                    {
                        control.SelectionChanged += control_SelectionChanged;
                    }
                }
            }
        }

        private static void control_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var control = sender as ListBox;
            // Looked up at event time, so the most recently set command is the one that runs.
            var command = GetCommand(control);
            command.Execute(control);
        }
    }
}
