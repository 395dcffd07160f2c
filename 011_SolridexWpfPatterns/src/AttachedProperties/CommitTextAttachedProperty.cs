/*
 * Commits a TextBox edit when focus leaves it: if the text was changed by keyboard since the box
 * gained focus, the Text binding is pushed to its source and an ICommand runs with the text held
 * at focus time as its parameter. Per-box state is a CommitTextBehaviorData kept in a private
 * attached property. GetSubscription creates it once and subscribes GotFocus, LostFocus,
 * PreviewKeyUp and TextChanged. GotFocus snapshots the text and clears IsKeyboardInput,
 * TextChanged clears it, PreviewKeyUp sets it, and LostFocus decides. Typing fires TextChanged
 * before the key-up, so the flag ends set after a keystroke and cleared after a change made in
 * code.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solridex.WpfPatterns.AttachedProperties.BehaviorData;

namespace Solridex.WpfPatterns.AttachedProperties
{
    [Obsolete("Consider using CommitText instead.")]
    public class CommitTextAttachedProperty
    {
        private static readonly DependencyProperty BehaviorDataProperty =
            DependencyProperty.RegisterAttached(
            "BehaviorData",
            typeof(CommitTextBehaviorData),
            typeof(CommitTextAttachedProperty)
            );

        private static void SetBehaviorData(TextBox element, CommitTextBehaviorData value)
        {
            element.SetValue(BehaviorDataProperty, value);
        }

        private static CommitTextBehaviorData GetBehaviorData(TextBox element)
        {
            var data = (CommitTextBehaviorData)element.GetValue(BehaviorDataProperty);

            return data;
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(
            "Command",
            typeof(ICommand),
            typeof(CommitTextAttachedProperty),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnChanged)
            );

        public static void SetCommand(TextBox element, ICommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(TextBox element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;

            // Only ensures the subscription, which is made once and kept when Command is changed
            // or cleared.
            var behavior = GetSubscription(textBox);
        }

        private static CommitTextBehaviorData GetSubscription(TextBox textBox)
        {
            var data = GetBehaviorData(textBox);

            if (data != null)
            {
                // if already attached
                return data;
            }

            data = new CommitTextBehaviorData();
            data.PreviousValue = null;
            // Starting values, used until the first GotFocus overwrites both.
            data.IsKeyboardInput = true;
            SetBehaviorData(textBox, data);

            textBox.GotFocus += textBox_GotFocus;
            textBox.LostFocus += textBox_LostFocus;
            textBox.PreviewKeyUp += textBox_PreviewKeyUp;
            textBox.TextChanged += textBox_TextChanged;

            return data;
        }

        private static void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // because this is attached to a parent, be sure that the focus originated from the targeted control instance
            var textBox = sender as TextBox;

            if ((textBox == null) || (textBox != e.OriginalSource))
            {
                return;
            }

            var behaviorData = GetSubscription(textBox);

            // Any text change, including one pushed in from a binding, clears the flag; only a
            // later key-up in this box sets it again.
            behaviorData.IsKeyboardInput = false;
        }

        private static void textBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // because this is attached to a parent, be sure that the focus originated from the targeted control instance
            var textBox = sender as TextBox;

            if ((textBox == null) || (textBox != e.OriginalSource))
            {
                // if received a key-up event, but we didn't originate the key-down event
                return;
            }

            var textBoxSubscription = GetSubscription(textBox);
            textBoxSubscription.IsKeyboardInput = true;
        }

        private static void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // because this is attached to a parent, be sure that the focus originated from the targeted control instance
            var textBox = sender as TextBox;

            if ((textBox == null) || (textBox != e.OriginalSource))
            {
                return;
            }

            var behaviorData = GetSubscription(textBox);

            // Either branch leaves PreviousValue equal to Text.
            if (textBox.Text != null)
            {
                behaviorData.PreviousValue = textBox.Text;
            }
            else
            {
                behaviorData.PreviousValue = null;
            }

            behaviorData.IsKeyboardInput = false;
        }

        private static void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // because this is attached to a parent, be sure that the focus originated from the targeted control instance
            var textBox = sender as TextBox;

            if ((textBox == null) || (textBox != e.OriginalSource))
            {
                return;
            }

            var behaviorData = GetSubscription(textBox);

            var currentValue = textBox.Text;
            var previousValue = behaviorData.PreviousValue;
            var isKeyboardInput = behaviorData.IsKeyboardInput;

            // Example: focusing a box holding "cat" stores "cat". Typing "s" gives TextChanged and
            // then PreviewKeyUp, so the flag is set. On leaving, "cats" differs from "cat" and the
            // command runs with "cat". If code replaces the text after the last keystroke, the
            // flag is clear and nothing is committed.
            if (currentValue != previousValue && isKeyboardInput)
            {
                var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                {
                    // Pushes the typed text to the source now, so the source already holds the new
                    // text when the command runs.
                    bindingExpression.UpdateSource();
                }

                var command = GetCommand(textBox);

                if (command != null)
                {
                    // execute the command, passing the previous text as the command parameter
                    command.Execute(previousValue);
                }
            }
        }
    }
}
