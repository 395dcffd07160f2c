/*
 * Selects all text in a TextBox or PasswordBox whenever it receives focus, once the attached
 * GotFocus flag is set. The flag's change callback calls GetSubscription. GetSubscription uses an
 * EmptyBehaviorData marker attached to the control to tell the first change apart from later ones,
 * and adds or removes the GotFocus handler accordingly.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.WpfPatterns.AttachedProperties.BehaviorData;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class SelectAllBehavior
    {
        private static readonly DependencyProperty BehaviorDataProperty =
            DependencyProperty.RegisterAttached("BehaviorData",
                typeof(BehaviorData.EmptyBehaviorData),
                typeof(SelectAllBehavior), null);

        /// <summary>
        /// Registered under the name GotFocus, which is the name the SetGotFocus and GetGotFocus
        /// accessors expose, even though the field is named CommandProperty.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("GotFocus",
                typeof(bool),
                typeof(SelectAllBehavior),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, OnChanged));

        #region BehaviorData

        private static void SetBehaviorData(Control element, BehaviorData.EmptyBehaviorData value)
        {
            element.SetValue(BehaviorDataProperty, value);
        }
        private static BehaviorData.EmptyBehaviorData GetBehaviorData(Control element)
        {
            return (BehaviorData.EmptyBehaviorData)element.GetValue(BehaviorDataProperty);
        }

        #endregion

        #region Attached property


        public static void SetGotFocus(Control element, bool value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static bool GetGotFocus(Control element)
        {
            return (bool) element.GetValue(CommandProperty);
        }
        #endregion

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myControl = d as Control;

            if(e.Property == CommandProperty)
            {
                var behaviorData = GetSubscription(myControl);
            }
        }
        private static Solridex.WpfPatterns.AttachedProperties.BehaviorData.EmptyBehaviorData GetSubscription(Control control)
        {
            var commandValue = GetGotFocus(control);
            var behaviorData = GetBehaviorData(control);
            // No marker means this is the first change. Because the default is false, that first
            // change is always to true, so the handler is added without checking the flag.
            if(behaviorData == null)
            {
                behaviorData = new BehaviorData.EmptyBehaviorData();
                SetBehaviorData(control, behaviorData);
                // Other control types get the marker but no handler, so the flag has no effect on
                // them.
                if(control is TextBox)
                {
                    control.GotFocus += textBox_GotFocus;
                }
                else if(control is PasswordBox)
                {
                    control.GotFocus += passwordBox_GotFocus;
                }
            }
            else
            {
                // When the flag is turned off, the handler is detached but the marker is kept, so
                // a later true re-attaches the handler rather than re-creating state.
                if(!commandValue)
                {
                    if(control is TextBox)
                    {
                        control.GotFocus -= textBox_GotFocus;
                    }
                    else if(control is PasswordBox)
                    {
                        control.GotFocus -= passwordBox_GotFocus;
                    }
                }
                else
                {
                    if(control is TextBox)
                    {
                        // Removing before adding keeps exactly one subscription, even if the
                        // handler is already attached.
                        control.GotFocus -= textBox_GotFocus;
                        control.GotFocus += textBox_GotFocus;
                    }
                    else if(control is PasswordBox)
                    {
                        control.GotFocus -= passwordBox_GotFocus;
                        control.GotFocus += passwordBox_GotFocus;
                    }
                }
            }
            return behaviorData;
        }
        /// <summary>
        /// The sender is the control the handler was attached to, and GetSubscription attaches this
        /// handler only to a TextBox.
        /// </summary>
        private static void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            textBox.SelectAll();
        }
        private static void passwordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            passwordBox.SelectAll();
        }
    }
}
