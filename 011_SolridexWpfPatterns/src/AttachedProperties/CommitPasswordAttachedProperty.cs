/*
 * Runs a RoutedCommand when a PasswordBox loses focus after the user changed its password by
 * keyboard since it gained focus. The command gets the password held at focus time as its
 * parameter and the box as its target. Per-box state lives in a CommitTextBehaviorData stored in a
 * private attached property and created once by GetSubscription, which also subscribes four
 * handlers. GotFocus snapshots the password and clears IsKeyboardInput, PasswordChanged clears it,
 * PreviewKeyUp sets it, and LostFocus compares the snapshot with the current password. Because
 * typing fires PasswordChanged before the key-up, a keystroke leaves the flag set, while a change
 * made in code after the last keystroke leaves it cleared.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solridex.WpfPatterns.AttachedProperties.BehaviorData;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class CommitPasswordAttachedProperty
    {
        private static readonly DependencyProperty BehaviorDataProperty =
            DependencyProperty.RegisterAttached(
            "BehaviorData",
            typeof(CommitTextBehaviorData),
            typeof(CommitPasswordAttachedProperty)
            );

        private static void SetBehaviorData(PasswordBox element, CommitTextBehaviorData value)
        {
            element.SetValue(BehaviorDataProperty, value);
        }

        private static CommitTextBehaviorData GetBehaviorData(PasswordBox element)
        {
            var data = (CommitTextBehaviorData)element.GetValue(BehaviorDataProperty);

            return data;
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(
            "Command",
            typeof(RoutedCommand),
            typeof(CommitPasswordAttachedProperty),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnChanged));

        public static void SetCommand(PasswordBox element, RoutedCommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static RoutedCommand GetCommand(PasswordBox element)
        {
            return (RoutedCommand)element.GetValue(CommandProperty);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = d as PasswordBox;

            // Setting Command only ensures the box is subscribed; that subscription is made once
            // and stays when the command is later changed or cleared.
            var behavior = GetSubscription(passwordBox);
        }

        private static CommitTextBehaviorData GetSubscription(PasswordBox passwordBox)
        {
            var data = GetBehaviorData(passwordBox);

            if (data != null)
            {
                // if already attached
                return data;
            }

            data = new CommitTextBehaviorData();
            data.PreviousValue = null;
            // Starting values only, used until the first GotFocus overwrites both.
            data.IsKeyboardInput = true;
            SetBehaviorData(passwordBox, data);

            passwordBox.GotFocus += passwordBox_GotFocus;
            passwordBox.LostFocus += passwordBox_LostFocus;
            passwordBox.PreviewKeyUp += passwordBox_PreviewKeyUp;
            passwordBox.PasswordChanged += passwordBox_PasswordChanged;

            return data;
        }

        private static void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // because this is attached to a parent, be sure that the focus originated from the targeted control instance
            var passwordBox = sender as PasswordBox;

            if ((passwordBox == null) || (passwordBox != e.OriginalSource))
            {
                return;
            }

            // Each handler fetches its state through GetSubscription, which returns the existing
            // data without subscribing again.
            var behaviorData = GetSubscription(passwordBox);

            // A change that is not followed by a key-up in this box, such as one made in code,
            // will not lead to the command running.
            behaviorData.IsKeyboardInput = false;
        }

        private static void passwordBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // because this is attached to a parent, be sure that the focus originated from the targeted control instance
            var passwordBox = sender as PasswordBox;

            if ((passwordBox == null) || (passwordBox != e.OriginalSource))
            {
                // if received a key-up event, but we didn't originate the key-down event
                return;
            }

            var textBoxSubscription = GetSubscription(passwordBox);
            textBoxSubscription.IsKeyboardInput = true;
        }

        private static void passwordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // because this is attached to a parent, be sure that the focus originated from the targeted control instance
            var passwordBox = sender as PasswordBox;

            if ((passwordBox == null) || (passwordBox != e.OriginalSource))
            {
                return;
            }

            var behaviorData = GetSubscription(passwordBox);

            // Both branches leave PreviousValue equal to the current Password, null included.
            if (passwordBox.Password != null)
            {
                behaviorData.PreviousValue = passwordBox.Password;
            }
            else
            {
                behaviorData.PreviousValue = null;
            }

            behaviorData.IsKeyboardInput = false;
        }

        private static void passwordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // because this is attached to a parent, be sure that the focus originated from the targeted control instance
            var passwordBox = sender as PasswordBox;

            if ((passwordBox == null) || (passwordBox != e.OriginalSource))
            {
                return;
            }

            var behaviorData = GetSubscription(passwordBox);

            var currentValue = passwordBox.Password;
            var previousValue = behaviorData.PreviousValue;
            var isKeyboardInput = behaviorData.IsKeyboardInput;

            // Worked case: focusing a box holding "abc" stores "abc" and clears the flag. Typing
            // "d" fires PasswordChanged, which clears the flag, then PreviewKeyUp, which sets it.
            // On leaving, "abcd" differs from "abc" and the flag is set, so the command runs with
            // "abc". String != compares contents, so retyping the same password runs nothing.
            if (currentValue != previousValue && isKeyboardInput)
            {
                var command = GetCommand(passwordBox);

                // execute the command, passing the previous value as the command parameter
                if (command != null)
                {
                    command.Execute(previousValue, passwordBox);
                }
            }
        }
    }
}
