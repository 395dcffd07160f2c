/*
 * Runs a bound command, with the ComboBox as its parameter, each time the ComboBox's dropdown
 * opens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class CommandOnComboBoxDropDownOpenedAttachedProperty
    {
        public static readonly DependencyProperty CommandProperty =
                    DependencyProperty.RegisterAttached("Command", typeof(ICommand),
                        typeof(CommandOnComboBoxDropDownOpenedAttachedProperty),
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
        /// Attaches the handler only on a change from null to a command and detaches it when the
        /// command becomes null. Replacing one non-null command with another leaves exactly one
        /// subscription, and the handler looks up the current command on each open.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ComboBox)d;

            if (e.Property == CommandProperty)
            {
                if (e.NewValue == null)
                {
                    control.DropDownOpened -= comboBox_DropDownOpened;
                }
                else
                {
                    if (e.OldValue == null)
                    {
                        control.DropDownOpened += comboBox_DropDownOpened;
                    }
                }
            }
        }

        private static void comboBox_DropDownOpened(object sender, EventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null)
            {
                return;
            }

            // Executed as is, with no CanExecute check before the call.
            GetCommand(comboBox).Execute(comboBox);
        }
    }
}
