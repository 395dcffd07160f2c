/*
 * Per-control state naming the control whose foreground is recolored when this control's keyboard
 * focus changes.
 */
using System.Windows.Controls;

namespace Solridex.WpfPatterns.AttachedProperties.BehaviorData
{
    internal class FocusedControlBehaviorData
    {
        #region Properties

        public Control HighlightControl
        {
            get;
            set;
        }
        #endregion
    }
}
