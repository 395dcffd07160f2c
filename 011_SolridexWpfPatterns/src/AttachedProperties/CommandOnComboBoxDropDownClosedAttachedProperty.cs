/*
 * Runs a bound command, with the ComboBox as its parameter, each time the ComboBox's dropdown
 * closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class CommandOnComboBoxDropDownClosedAttachedProperty
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(CommandOnComboBoxDropDownClosedAttachedProperty),
                (new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                    OnChanged)));


        public static void SetCommand(ComboBox element, ICommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(ComboBox element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }


        /// <summary>
        /// Subscribes only when the value changes from null to a command, and unsubscribes when it
        /// is set back to null. Swapping one command for another keeps a single subscription, and
        /// the handler reads whichever command is current when it fires.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ComboBox;

            if (e.Property == CommandProperty)
            {
                if (e.NewValue == null)
                {
                    control.DropDownClosed -= comboBox_DropDownClosed;
                }
                else
                {
                    if (e.OldValue == null)
                    {
                        control.DropDownClosed += comboBox_DropDownClosed;
                    }
                }
            }
        }

        private static void comboBox_DropDownClosed(object sender, EventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null)
            {
                return;
            }

            // The command is executed directly, without checking CanExecute.
            GetCommand(comboBox).Execute(comboBox);
        }
    }
}
