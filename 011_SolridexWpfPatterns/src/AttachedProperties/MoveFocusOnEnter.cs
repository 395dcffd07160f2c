/*
 * Moves keyboard focus to the next element in tab order when Return is pressed inside a control
 * whose IsEnabled is set to true. The change callback adds or removes a PreviewKeyDown handler on
 * that control; null and false both remove it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solridex.WpfPatterns.AttachedProperties
{
    [Obsolete("This should be replaced by input bindings")]
    public static class MoveFocusOnEnter
    {
        #region IsEnabled

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool?),
            typeof(MoveFocusOnEnter),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnChanged)
        );
        public static void SetIsEnabled(Control element, bool? value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        public static bool? GetIsEnabled(Control element)
        {
            return (bool?) element.GetValue(IsEnabledProperty);
        }

        #endregion
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myControl = d as Control;

            if(e.Property == IsEnabledProperty)
            {
                // Removing a handler that was never added does nothing, so going from null to
                // false is harmless.
                if(e.NewValue == null || (bool) e.NewValue == false)
                {
                    myControl.PreviewKeyDown -= control_PreviewKeyDown;
                }
                else
                {
                    myControl.PreviewKeyDown += control_PreviewKeyDown;
                }
            }
        }
        private static void control_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The move starts from whatever element holds keyboard focus, which may be a child of
            // the control. Marking the event handled stops Return from being processed further by
            // the focused element.
            var moveFocusKeyboardAction = Keyboard.FocusedElement as UIElement;
            if(e.Key == Key.Return)
            {
                e.Handled = true;
                moveFocusKeyboardAction.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
