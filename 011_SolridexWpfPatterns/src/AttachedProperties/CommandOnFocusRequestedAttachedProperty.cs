/*
 * Runs a command when a Control is about to get focus or gets it: on a left or right mouse press
 * while it is not focused, and on GotFocus. Setting the command the first time stores an
 * EmptyBehaviorData marker and attaches three handlers once per control. Mouse presses and most
 * GotFocus events go through OnFocusRequested, which skips the command when the control already
 * has focus. GotFocus on the control itself with no mouse button down runs the command directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solridex.WpfPatterns.AttachedProperties.BehaviorData;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class CommandOnFocusRequestedAttachedProperty
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand),
                typeof(CommandOnFocusRequestedAttachedProperty),
                (new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                    OnChanged)));

        private static readonly DependencyProperty BehaviorDataProperty =
            DependencyProperty.RegisterAttached("BehaviorData", typeof(EmptyBehaviorData), typeof(CommandOnFocusRequestedAttachedProperty), null);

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
        /// The handlers are added only together with the marker and are never removed. A null
        /// command is tolerated by the null-conditional calls.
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
                control.GotFocus += control_GotFocus;
                control.PreviewMouseLeftButtonDown += control_PreviewMouseLeftButtonDown;
                control.PreviewMouseRightButtonDown += control_PreviewMouseRightButtonDown;
                return data;
            }
        }

        private static void control_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnFocusRequested(sender);
        }

        private static void control_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnFocusRequested(sender);
        }

        private static void control_GotFocus(object sender, RoutedEventArgs e)
        {
            // The control itself taking focus without a mouse press, such as by tabbing, runs the command here.
            if (e.OriginalSource == sender && sender is Control
                && Mouse.LeftButton != MouseButtonState.Pressed
                && Mouse.RightButton != MouseButtonState.Pressed)
            {
                // Called directly because IsFocused is already true at this point, and
                // OnFocusRequested would skip it.
                GetCommand((Control)sender)?.Execute(null);
                return;
            }

            // Reached by a mouse-driven focus change or by GotFocus bubbling up from an element
            // inside the control. Example: clicking an unfocused control runs the command in the
            // preview handler. The GotFocus that follows finds a button pressed and the control
            // focused, so OnFocusRequested skips it and the command runs once.
            OnFocusRequested(sender);
        }

        private static void OnFocusRequested(object sender)
        {
            var control = sender as Control;
            if (control == null)
            {
                return;
            }

            // For GotFocus raised by an inner element, this control's IsFocused is false, so the
            // command runs.
            if (control.IsFocused)
            {
                return;
            }

            GetCommand(control)?.Execute(null);
        }
    }
}
