/*
 * Runs a command when a Control is double-clicked. Setting the command the first time stores an
 * EmptyBehaviorData marker on the control and subscribes MouseDoubleClick. Later changes find the
 * marker and add nothing, and the handler reads the current command when each double-click
 * arrives.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solridex.WpfPatterns.AttachedProperties.BehaviorData;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class CommandOnDoubleClickAttachedProperty
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(CommandOnDoubleClickAttachedProperty),
                (new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                    OnChanged)));

        /// <summary>
        /// Private marker slot. Its value carries no data and only shows whether the handler is
        /// attached.
        /// </summary>
        private static readonly DependencyProperty BehaviorDataProperty =
            DependencyProperty.RegisterAttached("BehaviorData", typeof(EmptyBehaviorData), typeof(CommandOnDoubleClickAttachedProperty), null);

        private static void SetBehaviorData(Control element, EmptyBehaviorData value)
        {
            element.SetValue(BehaviorDataProperty, value);
        }

        private static EmptyBehaviorData GetBehaviorData(Control element)
        {
            return (EmptyBehaviorData)element.GetValue(BehaviorDataProperty);
        }


        public static void SetCommand(Control element, ICommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(Control element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }


        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Control;
            GetSubscription(control);
        }

        /// <summary>
        /// Returns the marker, creating it and subscribing on first use. The handler is never
        /// removed, so setting the command to null leaves it attached, and the null check in the
        /// handler covers that case.
        /// </summary>
        private static EmptyBehaviorData GetSubscription(Control control)
        {
            var data = GetBehaviorData(control);
            if (data != null)
            {
                return data;
            }
            else
            {
                data = new EmptyBehaviorData();
                SetBehaviorData(control, data);
                control.MouseDoubleClick += control_MouseDoubleClick;
                return data;
            }
        }

        private static void control_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var control = sender as Control;
            if (control == null)
            {
                return;
            }

            ICommand command = GetCommand(control);
            if (command == null)
            {
                return;
            }

            // A RoutedCommand is executed with the control as target, so routing starts there and
            // reaches CommandBindings on the control or its ancestors. Other commands get
            // Execute(null). CanExecute is not consulted.
            var routedCommand = command as RoutedCommand;
            if (routedCommand != null)
            {
                routedCommand.Execute(null, control);
            }
            else
            {
                command.Execute(null);
            }
        }
    }
}
