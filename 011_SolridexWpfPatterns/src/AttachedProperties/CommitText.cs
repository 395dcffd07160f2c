/*
 * Keeps a TextBox's edits away from the bound view model until focus is lost or TryCommit is
 * called. The attached Text property, two-way by default, holds the committed value. View model
 * changes to it are copied into TextBox.Text, and a commit copies TextBox.Text back into it and
 * then runs the attached Command with no parameter. A private bool attached property records that
 * the LostFocus handler is subscribed. Every entry point calls GetSubscription first, so setting
 * either Command or Text enables committing, with one subscription per box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class CommitText
    {
        static readonly DependencyProperty BehaviorDataProperty =
            DependencyProperty.RegisterAttached(
            "BehaviorData",
            typeof(bool),
            typeof(CommitText),
            new PropertyMetadata(false)
            );

        private static void SetBehaviorData(TextBox element, bool value)
        {
            element.SetValue(BehaviorDataProperty, value);
        }

        private static bool GetBehaviorData(TextBox element)
        {
            return (bool)element.GetValue(BehaviorDataProperty);
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(
            "Command",
            typeof(ICommand),
            typeof(CommitText),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnCommandChanged));

        public static void SetCommand(TextBox element, ICommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(TextBox element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }

        static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;

            GetSubscription(textBox);
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string),
            typeof(CommitText), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnViewModelTextChanged));

        public static void SetText(TextBox element, string value)
        {
            element.SetValue(TextProperty, value);
        }

        public static string GetText(TextBox element)
        {
            return (string)element.GetValue(TextProperty);
        }

        static void GetSubscription(TextBox textBox)
        {
            var isSubscribed = GetBehaviorData(textBox);

            if (isSubscribed)
            {
                return;
            }

            // The flag is set before subscribing, so repeated calls from either property callback
            // or from TryCommit return early.
            SetBehaviorData(textBox, true);

            textBox.LostFocus += textBox_LostFocus;
        }

        static void OnViewModelTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newText = (string)e.NewValue;

            var textBox = d as TextBox;

            GetSubscription(textBox);

            // Overwrites whatever the user has typed; a commit also passes through here and writes
            // back the same text.
            textBox.Text = newText;
        }

        private static void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            TryCommit(textBox);
        }

        public static bool TryCommit(TextBox textBox)
        {
            GetSubscription(textBox);

            var currentValue = textBox.Text;
            var previousValue = CommitText.GetText(textBox);

            // Example: with committed Text "a", the user types "ab" and leaves. The values differ,
            // so Text becomes "ab", the command runs and true is returned; a second call then
            // finds them equal and returns false.
            if (currentValue == previousValue)
            {
                return false;
            }

            // SetCurrentValue keeps the binding on Text in place, so the new value flows through
            // it to the source before the command runs; SetValue would replace the binding.
            textBox.SetCurrentValue(TextProperty, textBox.Text);

            var command = CommitText.GetCommand(textBox);

            // execute the command, without a command parameter
            if (command != null)
            {
                command.Execute(null);
            }

            return true;
        }
    }
}
