/*
 * Recolors one control's foreground when another control gains or loses keyboard focus. Setting
 * FocusedControl on a control, such as a label, to a target control stores the label as
 * HighlightControl in state attached to the target. The first time a target is named, its
 * GotKeyboardFocus and LostKeyboardFocus events are hooked. On each focus change, the handlers
 * read that state back and assign the brush found by walking the label's logical tree upward:
 * FocusedBrush on gain and UnfocusedBrush on loss. Brush changes take effect only at the next
 * focus change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class FocusedControlAttachedProperty
    {
        /// <summary>
        /// Private slot on the target control that holds its FocusedControlBehaviorData. It stays
        /// null until GetSubscription first creates it, which is how repeat subscriptions are
        /// avoided.
        /// </summary>
        private static readonly DependencyProperty BehaviorDataProperty =
            DependencyProperty.RegisterAttached("BehaviorData",
                typeof(BehaviorData.FocusedControlBehaviorData),
                typeof(FocusedControlAttachedProperty), null);

        #region Attached property

        /// <summary>
        /// Brush given to the highlight control on focus gain. GetFocusedBrush also looks at
        /// logical ancestors, so this can be set once on a container for all controls inside it.
        /// </summary>
        public static readonly DependencyProperty FocusedBrushProperty = DependencyProperty.RegisterAttached(
            "FocusedBrush",
            typeof(Brush),
            typeof(FocusedControlAttachedProperty),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnChanged)
        );
        public static readonly DependencyProperty UnfocusedBrushProperty = DependencyProperty.RegisterAttached(
            "UnfocusedBrush",
            typeof(Brush),
            typeof(FocusedControlAttachedProperty),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnChanged)
        );
        /// <summary>
        /// Set on the control to recolor, with the control to watch as its value; only non-null
        /// Control values are acted on.
        /// </summary>
        public static readonly DependencyProperty FocusedControlProperty = DependencyProperty.RegisterAttached(
            "FocusedControl",
            typeof(Control),
            typeof(FocusedControlAttachedProperty),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnChanged)
        );

        #endregion

        #region BehaviorData

        private static void SetBehaviorData(Control element, BehaviorData.FocusedControlBehaviorData value)
        {
            element.SetValue(BehaviorDataProperty, value);
        }
        private static BehaviorData.FocusedControlBehaviorData GetBehaviorData(Control element)
        {
            return (BehaviorData.FocusedControlBehaviorData)element.GetValue(BehaviorDataProperty);
        }

        #endregion

        #region FocusedBrush attached property

        #region Getter - Setter

        public static void SetFocusedBrush(Control element, Brush value)
        {
            element.SetValue(FocusedBrushProperty, value);
        }

        /// <summary>
        /// Returns the first Brush value found on the element or its logical ancestors. For
        /// example, if it is unset on a label but set on the label's parent Grid, the Grid's brush
        /// is returned. If nothing up to the root has a value, HotTrackBrush is returned.
        /// </summary>
        public static Brush GetFocusedBrush(Control element)
        {
            var parent = element as DependencyObject;
            while(parent != null)
            {
                var brush = parent.GetValue(FocusedBrushProperty);
                if(brush != null)
                {
                    var brushResult = brush as Brush;
                    if(brushResult != null)
                    {
                        return brushResult;
                    }
                }
                parent = LogicalTreeHelper.GetParent(parent);
            }
            return SystemColors.HotTrackBrush;
        }
        #endregion

        #endregion

        #region UnfocusedBrush attached property

        #region Getter - Setter

        public static void SetUnfocusedBrush(Control element, Brush value)
        {
            element.SetValue(UnfocusedBrushProperty, value);
        }

        /// <summary>
        /// Same upward search as GetFocusedBrush, falling back to ControlTextBrush.
        /// </summary>
        public static Brush GetUnfocusedBrush(Control element)
        {
            var parent = element as DependencyObject;
            while(parent != null)
            {
                var brush = parent.GetValue(UnfocusedBrushProperty);
                if(brush != null)
                {
                    var brushResult = brush as Brush;
                    if(brushResult != null)
                    {
                        return brushResult;
                    }
                }
                parent = LogicalTreeHelper.GetParent(parent);
            }
            return SystemColors.ControlTextBrush;
        }

        #endregion

        #endregion

        #region FocusedControlProperty

        public static void SetFocusedControl(Control element, Control value)
        {
            element.SetValue(FocusedControlProperty, value);
        }

        public static Control GetFocusedControl(Control element)
        {
            return (Control) element.GetValue(FocusedControlProperty);
        }

        #endregion

        /// <summary>
        /// Runs for all three properties, but only a FocusedControl change does any work; the focus
        /// handlers read the brush properties when they need them.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myControl = d as Control;

            if(e.Property == FocusedControlProperty)
            {
                if(e.NewValue != null)
                {
                    var control = e.NewValue as Control;
                    if(control != null)
                    {
                        // If several controls name the same target, the last one set wins, because
                        // each overwrites the single HighlightControl in the target's state.
                        GetSubscription(control).HighlightControl = myControl;
                    }
                }
            }
            else if(e.Property == FocusedBrushProperty)
            {
                // Handled in focusedControl_[Got|Lost]KeyboardFocus
            }
            else if(e.Property == UnfocusedBrushProperty)
            {
                // Handled in focusedControl_[Got|Lost]KeyboardFocus
            }
        }
        /// <summary>
        /// Returns the target's state, creating and attaching it on the first call and subscribing
        /// the focus handlers only then. The handlers are therefore added once per target, however
        /// many times this runs.
        /// </summary>
        private static Solridex.WpfPatterns.AttachedProperties.BehaviorData.FocusedControlBehaviorData GetSubscription(Control focusedControl)
        {
            var behaviorData = GetBehaviorData(focusedControl);
            if(behaviorData != null)
            {
                return behaviorData;
            }
            behaviorData = new BehaviorData.FocusedControlBehaviorData();
            SetBehaviorData(focusedControl, behaviorData);
            focusedControl.GotKeyboardFocus += focusedControl_GotKeyboardFocus;
            focusedControl.LostKeyboardFocus += focusedControl_LostKeyboardFocus;
            return behaviorData;
        }
        private static void focusedControl_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            var focusedControl = sender as Control;
            var behaviorData = GetSubscription(focusedControl);
            var highlightControl = behaviorData.HighlightControl;
            highlightControl.Foreground = GetUnfocusedBrush(highlightControl);
        }
        private static void focusedControl_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            var focusedControl = sender as Control;
            var behaviorData = GetSubscription(focusedControl);
            var highlightControl = behaviorData.HighlightControl;
            // The brush lookup starts at the highlight control, not the focused one, so the
            // recolored control's own ancestors decide the color.
            highlightControl.Foreground = GetFocusedBrush(highlightControl);
        }
    }
}
