/*
 * Gives a ComboBox a "commit" step: a bound command runs once the user has settled on a selection,
 * not on every SelectionChanged. Setting CommitSelectionCommand, AlwaysCommitOnEnter or
 * EnterKeyMovesFocus creates per-control ComboBoxBehaviorData through GetSubscription and hooks
 * three handlers that share it. That data holds a baseline value and a SuppressCommit flag. Focus
 * entry, Enter, focus loss and selection changes either reset the baseline or go through
 * CommitIfValueChanged, which compares the current selection against it. IsScrollingHackEnabled
 * works apart from this: it installs an item style that cancels bring-into-view requests unless a
 * navigation key is held.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solridex.WpfPatterns.AttachedProperties.BehaviorData;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class ComboBoxBehaviors
    {
        /// <summary>
        /// Private attached slot for the per-ComboBox state. A non-null value also shows that the
        /// handlers below are already attached.
        /// </summary>
        private static readonly DependencyProperty BehaviorDataProperty =
            DependencyProperty.RegisterAttached("BehaviorData", typeof(ComboBoxBehaviorData), typeof(ComboBoxBehaviors), null);

        private static void SetBehaviorData(ComboBox element, ComboBoxBehaviorData value)
        {
            element.SetValue(BehaviorDataProperty, value);
        }

        private static ComboBoxBehaviorData GetBehaviorData(ComboBox element)
        {
            return (ComboBoxBehaviorData)element.GetValue(BehaviorDataProperty);
        }

        /// <summary>
        /// Returns the control's state and creates it on the first call. The handlers are added
        /// only together with the data, so each ComboBox is subscribed once however many properties
        /// are set. They stay attached afterwards; clearing the command only makes
        /// CommitIfValueChanged return early.
        /// </summary>
        private static ComboBoxBehaviorData GetSubscription(ComboBox comboBox)
        {
            ComboBoxBehaviorData data = GetBehaviorData(comboBox);
            if (data != null)
            {
                return data;
            }
            else
            {
                // The baseline stays null until focus entry or a selection change sets it.
                data = new ComboBoxBehaviorData { PreviousComboBoxValue = null };
                SetBehaviorData(comboBox, data);

                comboBox.PreviewKeyDown += comboBox_PreviewKeyDown;
                comboBox.SelectionChanged += comboBox_SelectionChanged;
                comboBox.IsKeyboardFocusWithinChanged += comboBox_IsKeyboardFocusWithinChanged;

                return data;
            }
        }

        /// <summary>
        /// With no command it does nothing, not even a baseline update. Otherwise, unless
        /// SuppressCommit is set, it queues the command when forced or when SelectedValue differs
        /// from the baseline by object.Equals. It then takes SelectedValue as the new baseline in
        /// either case. Example: baseline "A" and selection "B" queues Execute("A") and moves the
        /// baseline to "B"; a second call with "B" still selected queues nothing.
        /// </summary>
        private static void CommitIfValueChanged(ComboBox comboBox, ComboBoxBehaviorData data,
            bool commitWithoutComparing = false)
        {
            var command = GetCommitSelectionCommand(comboBox);
            if (command == null)
                return;

            object newValue = comboBox.SelectedValue;
            object oldValue = data.PreviousComboBoxValue;
            if (!data.SuppressCommit)
            {
                if (commitWithoutComparing || !Equals(newValue, oldValue))
                {
                    // The command receives the value from before the change, captured in oldValue.
                    // It runs later on the dispatcher, after the current event has finished.
                    comboBox.Dispatcher.InvokeAsync(() => { command.Execute(oldValue); });
                }
            }
            // Updated even when the commit was suppressed, so focus loss does not commit a
            // suppressed change later.
            data.PreviousComboBoxValue = newValue;
        }

        /// <summary>
        /// True while any key that can move a ComboBox selection is held: arrows, PageUp/PageDown,
        /// Home/End, letters A to Z or top-row digits. Number-pad keys are not checked.
        /// SelectionChanged and the item style use it to tell keyboard navigation from other
        /// changes.
        /// </summary>
        private static bool IsSelectionKeyDown()
        {
            if (Keyboard.IsKeyDown(Key.Down) ||
                Keyboard.IsKeyDown(Key.Up) ||
                Keyboard.IsKeyDown(Key.Left) ||
                Keyboard.IsKeyDown(Key.Right) ||
                Keyboard.IsKeyDown(Key.PageDown) ||
                Keyboard.IsKeyDown(Key.PageUp) ||
                Keyboard.IsKeyDown(Key.Home) ||
                Keyboard.IsKeyDown(Key.End) ||
                Keyboard.IsKeyDown(Key.A) ||
                Keyboard.IsKeyDown(Key.B) ||
                Keyboard.IsKeyDown(Key.C) ||
                Keyboard.IsKeyDown(Key.D) ||
                Keyboard.IsKeyDown(Key.E) ||
                Keyboard.IsKeyDown(Key.F) ||
                Keyboard.IsKeyDown(Key.G) ||
                Keyboard.IsKeyDown(Key.H) ||
                Keyboard.IsKeyDown(Key.I) ||
                Keyboard.IsKeyDown(Key.J) ||
                Keyboard.IsKeyDown(Key.K) ||
                Keyboard.IsKeyDown(Key.L) ||
                Keyboard.IsKeyDown(Key.M) ||
                Keyboard.IsKeyDown(Key.N) ||
                Keyboard.IsKeyDown(Key.O) ||
                Keyboard.IsKeyDown(Key.P) ||
                Keyboard.IsKeyDown(Key.Q) ||
                Keyboard.IsKeyDown(Key.R) ||
                Keyboard.IsKeyDown(Key.S) ||
                Keyboard.IsKeyDown(Key.T) ||
                Keyboard.IsKeyDown(Key.U) ||
                Keyboard.IsKeyDown(Key.V) ||
                Keyboard.IsKeyDown(Key.W) ||
                Keyboard.IsKeyDown(Key.X) ||
                Keyboard.IsKeyDown(Key.Y) ||
                Keyboard.IsKeyDown(Key.Z) ||
                Keyboard.IsKeyDown(Key.D0) ||
                Keyboard.IsKeyDown(Key.D1) ||
                Keyboard.IsKeyDown(Key.D2) ||
                Keyboard.IsKeyDown(Key.D3) ||
                Keyboard.IsKeyDown(Key.D4) ||
                Keyboard.IsKeyDown(Key.D5) ||
                Keyboard.IsKeyDown(Key.D6) ||
                Keyboard.IsKeyDown(Key.D7) ||
                Keyboard.IsKeyDown(Key.D8) ||
                Keyboard.IsKeyDown(Key.D9)
            )
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// The command run on commit. Setting it the first time attaches the handlers through
        /// GetSubscription.
        /// </summary>
        public static readonly DependencyProperty CommitSelectionCommandProperty =
            DependencyProperty.RegisterAttached("CommitSelectionCommand", typeof(ICommand), typeof(ComboBoxBehaviors),
                (new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                    OnCommitSelectionCommandChanged)));

        public static void SetCommitSelectionCommand(ComboBox element, ICommand value)
        {
            element.SetValue(CommitSelectionCommandProperty, value);
        }

        public static ICommand GetCommitSelectionCommand(ComboBox element)
        {
            return (ICommand)element.GetValue(CommitSelectionCommandProperty);
        }


        private static void OnCommitSelectionCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = (ComboBox)d;
            GetSubscription(comboBox);
        }

        /// <summary>
        /// When true, Enter on the closed ComboBox commits even if the selection equals the
        /// baseline.
        /// </summary>
        public static readonly DependencyProperty AlwaysCommitOnEnterProperty =
            DependencyProperty.RegisterAttached("AlwaysCommitOnEnter", typeof(bool), typeof(ComboBoxBehaviors),
                (new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None,
                    OnAlwaysCommitOnEnterChanged)));

        private static void OnAlwaysCommitOnEnterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = (ComboBox)d;
            GetSubscription(comboBox);
        }

        public static void SetAlwaysCommitOnEnter(ComboBox element, bool value)
        {
            element.SetValue(AlwaysCommitOnEnterProperty, value);
        }

        public static bool GetAlwaysCommitOnEnter(ComboBox element)
        {
            return (bool)element.GetValue(AlwaysCommitOnEnterProperty);
        }

        /// <summary>
        /// When true, Enter on the closed ComboBox moves focus to the next element after
        /// committing.
        /// </summary>
        public static readonly DependencyProperty EnterKeyMovesFocusProperty =
            DependencyProperty.RegisterAttached("EnterKeyMovesFocus", typeof(bool), typeof(ComboBoxBehaviors),
                (new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None,
                    OnEnterKeyMovesFocusChanged)));

        private static void OnEnterKeyMovesFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = (ComboBox)d;
            GetSubscription(comboBox);
        }

        public static void SetEnterKeyMovesFocus(ComboBox element, bool value)
        {
            element.SetValue(EnterKeyMovesFocusProperty, value);
        }

        public static bool GetEnterKeyMovesFocus(ComboBox element)
        {
            return (bool)element.GetValue(EnterKeyMovesFocusProperty);
        }


        /// <summary>
        /// No explicit default is given, so the bool default false applies and the first change
        /// arrives with OldValue false.
        /// </summary>
        public static readonly DependencyProperty IsScrollingHackEnabledProperty =
            DependencyProperty.RegisterAttached("IsScrollingHackEnabled", typeof(bool), typeof(ComboBoxBehaviors),
                new PropertyMetadata(OnIsScrollingHackEnabledChanged));
        public static bool GetIsScrollingHackEnabled(ComboBox obj)
        {
            return (bool)obj.GetValue(IsScrollingHackEnabledProperty);
        }

        public static void SetIsScrollingHackEnabled(ComboBox obj, bool value)
        {
            obj.SetValue(IsScrollingHackEnabledProperty, value);
        }

        /// <summary>
        /// Adds or removes an implicit ComboBoxItem style, keyed by type, in the ComboBox's own
        /// Resources, where its items pick it up. Turning the property off removes whatever
        /// resource sits under that key.
        /// </summary>
        private static void OnIsScrollingHackEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = (ComboBox)d;
            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;

            if (oldValue == newValue)
            {
                return;
            }

            if (!newValue)
            {
                comboBox.Resources.Remove(typeof(ComboBoxItem));
                return;
            }

            // The style holds one EventSetter, so each item container routes RequestBringIntoView
            // to the handler below.
            var style = new Style(typeof(ComboBoxItem));
            var setter = new EventSetter(FrameworkElement.RequestBringIntoViewEvent, new RequestBringIntoViewEventHandler(
                IsScrollingHackEnabled_OnRequestBringIntoViewEvent));

            style.Setters.Add(setter);
            comboBox.Resources.Add(typeof(ComboBoxItem), style);
        }

        /// <summary>
        /// Marking the request handled stops the enclosing scroll host from scrolling the item into
        /// view. While a navigation key is held, the request passes through, so keyboard selection
        /// still scrolls to the new item.
        /// </summary>
        private static void IsScrollingHackEnabled_OnRequestBringIntoViewEvent(object sender,
            RequestBringIntoViewEventArgs e)
        {
            if (IsSelectionKeyDown())
            {
                return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// When true, losing keyboard focus does not commit, but Enter still does.
        /// </summary>
        public static readonly DependencyProperty SuppressCommitOnBlurProperty =
            DependencyProperty.RegisterAttached("SuppressCommitOnBlur", typeof(bool), typeof(ComboBoxBehaviors),
                new PropertyMetadata(false));

        public static bool GetSuppressCommitOnBlur(ComboBox obj)
        {
            return (bool)obj.GetValue(SuppressCommitOnBlurProperty);
        }

        public static void SetSuppressCommitOnBlur(ComboBox obj, bool value)
        {
            obj.SetValue(SuppressCommitOnBlurProperty, value);
        }

        /// <summary>
        /// Focus entry and exit bracket an edit: entering records the current selection as the
        /// baseline, and leaving commits any difference. The equality check skips notifications
        /// that carry no real change.
        /// </summary>
        private static void comboBox_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }

            var comboBox = sender as ComboBox;
            if (comboBox == null)
            {
                return;
            }

            var subscription = GetSubscription(comboBox);
            if (newValue)
            {
                // A change made while the control was unfocused becomes the starting point and
                // does not count as a user edit.
                subscription.PreviousComboBoxValue = comboBox.SelectedValue;
            }
            else if (!GetSuppressCommitOnBlur(comboBox))
            {
                CommitIfValueChanged(comboBox, subscription);
            }
        }

        /// <summary>
        /// Handles Enter only. propagateEvent is true when the key was raised on the ComboBox
        /// itself rather than on an element inside it, such as the editable text box or an
        /// open-list item.
        /// </summary>
        private static void comboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null) return;
            var propagateEvent = comboBox == e.OriginalSource;
            var subscription = GetSubscription(comboBox);

            var alwaysCommit = GetAlwaysCommitOnEnter(comboBox);
            if (propagateEvent)
            {
                // While the dropdown is open, Enter is left to the ComboBox to pick the
                // highlighted item, and the SelectionChanged path commits it.
                if (e.Key == Key.Return && !comboBox.IsDropDownOpen)
                {
                    // Marking the key handled in the preview stage keeps this Enter from the
                    // bubbling KeyDown handlers on this control and its ancestors.
                    e.Handled = true;
                    CommitIfValueChanged(comboBox, subscription, alwaysCommit);

                    if (GetEnterKeyMovesFocus(comboBox))
                    {
                        // SuppressCommit stays raised while focus moves, so any commit reached
                        // during the move is skipped. The finally block restores the earlier flag
                        // even if MoveFocus throws; a flag left set would block every later
                        // commit.
                        var oldValue = subscription.SuppressCommit;
                        subscription.SuppressCommit = true;
                        try
                        {
                            var focusedElement = Keyboard.FocusedElement as UIElement;
                            focusedElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                        finally
                        {
                            subscription.SuppressCommit = oldValue;
                        }
                    }
                }
            }
            else if (e.Key == Key.Return)
            {
                // Enter from an inner element is left unhandled. The commit is queued so it runs
                // after that element has processed the key and any selection it causes is in
                // place.
                comboBox.Dispatcher.InvokeAsync(() => { CommitIfValueChanged(comboBox, subscription, alwaysCommit); });
            }
        }

        /// <summary>
        /// Key state is read first, so it reflects the input behind this change. An open dropdown
        /// means the user picked an item, so the change commits at once. With the dropdown closed,
        /// a navigation-key change keeps the old baseline, to be committed by Enter or focus loss.
        /// Any other change, such as one from a binding, only moves the baseline. Example: the
        /// closed box shows "A" and Down selects "B"; the baseline stays "A", and tabbing away runs
        /// the command with "A".
        /// </summary>
        private static void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var isSelectionKeyDown = IsSelectionKeyDown();
            var comboBox = sender as ComboBox;
            if (comboBox == null)
            {
                return;
            }

            var subscription = GetSubscription(comboBox);
            if (comboBox.IsDropDownOpen)
            {
                CommitIfValueChanged(comboBox, subscription);
            }
            else
            {
                if (!isSelectionKeyDown)
                {
                    // using asynchronous dispatch for subscription.PreviousComboBoxValue since we need to take this action AFTER the selection change has finished.
                    comboBox.Dispatcher.InvokeAsync(() => { subscription.PreviousComboBoxValue = comboBox.SelectedValue; });
                }
            }
        }
    }
}
