/*
 * Runs an ICommand each time a RibbonMenuButton opens its drop-down, passing the button as the
 * command parameter. OnChanged subscribes the static handler when the command goes from null to a
 * value and removes it when the command is set back to null. Swapping one command for another
 * leaves the single subscription in place, since the handler reads the current command each time.
 */
using System;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class CommandOnRibbonMenuButtonDropDownOpenedAttachedProperty
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(
            "Command",
            typeof(ICommand),
            typeof(CommandOnRibbonMenuButtonDropDownOpenedAttachedProperty),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnChanged));

        public static void SetCommand(RibbonMenuButton element, ICommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(RibbonMenuButton element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A direct cast, so attaching this property to anything other than a RibbonMenuButton
            // throws InvalidCastException.
            var control = (RibbonMenuButton)d;

            if (e.Property == CommandProperty)
            {
                if (e.NewValue == null)
                {
                    control.DropDownOpened -= ribbonMenuButton_DropDownOpened;
                }

                else
                {
                    if (e.OldValue == null)
                    {
                        control.DropDownOpened += ribbonMenuButton_DropDownOpened;
                    }
                }
            }
        }

        private static void ribbonMenuButton_DropDownOpened(object sender, EventArgs e)
        {
            var control = sender as RibbonMenuButton;

            if (control == null)
            {
                return;
            }

            // Read at event time, so the command most recently set is the one that runs.
            var command = GetCommand(control);

            // execute the command, passing the menu button as the command parameter
            command.Execute(control);
        }
    }
}
