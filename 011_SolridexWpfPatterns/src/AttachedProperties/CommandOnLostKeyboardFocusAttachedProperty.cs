/*
 * Runs a RoutedCommand when a control itself loses keyboard focus, with the control as the command
 * target. Setting Command only ensures a subscription: GetSubscription keeps an EmptyBehaviorData
 * in a private attached property as a marker and subscribes the LostKeyboardFocus handler only
 * when that marker is absent. A control is therefore subscribed at most once, however often its
 * command changes. The handler stays attached after the command is cleared; it then finds no
 * command and does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solridex.WpfPatterns.AttachedProperties.BehaviorData;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class CommandOnLostKeyboardFocusAttachedProperty
    {
        private static readonly DependencyProperty BehaviorDataProperty =
            DependencyProperty.RegisterAttached(
            "BehaviorData",
            typeof(EmptyBehaviorData),
            typeof(CommandOnLostKeyboardFocusAttachedProperty)
            );

        private static void SetBehaviorData(Control element, EmptyBehaviorData value)
        {
            element.SetValue(BehaviorDataProperty, value);
        }

        private static EmptyBehaviorData GetBehaviorData(Control element)
        {
            var data = (EmptyBehaviorData)element.GetValue(BehaviorDataProperty);

            return data;
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(
            "Command",
            typeof(RoutedCommand),
            typeof(CommandOnLostKeyboardFocusAttachedProperty),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnChanged));

        public static void SetCommand(Control element, RoutedCommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static RoutedCommand GetCommand(Control element)
        {
            return (RoutedCommand)element.GetValue(CommandProperty);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Control;

            // Called for its side effect of subscribing; the returned marker is not used here.
            var behavior = GetSubscription(control);
        }

        private static EmptyBehaviorData GetSubscription(Control control)
        {
            var data = GetBehaviorData(control);

            if (data != null)
            {
                // if already attached
                return data;
            }

            data = new EmptyBehaviorData();
            // The marker is stored before subscribing, so later calls return at the check above
            // instead of adding a second handler.
            SetBehaviorData(control, data);

            control.LostKeyboardFocus += control_LostKeyboardFocus;

            return data;
        }

        private static void control_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // because this is attached to a parent, be sure that the focus originated from the targeted control instance
            var control = sender as Control;

            // LostKeyboardFocus is a routed event, so a child element losing focus also reaches
            // this handler; only the control's own loss of focus counts.
            if ((control == null) || (control != e.OriginalSource))
            {
                return;
            }

            var command = GetCommand(control);

            // execute the command on the control, without a command parameter
            if (command != null)
            {
                command.Execute(null, control);
            }
        }
    }
}
