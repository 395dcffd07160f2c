/*
 * Plain per-control state record: a SuppressCommit flag and the combo box value previously held,
 * both freely settable.
 */
namespace Solridex.WpfPatterns.AttachedProperties.BehaviorData
{
    internal class ComboBoxBehaviorData
    {
        #region Properties
        internal bool SuppressCommit
        {
            get;
            set;
        }
        public object PreviousComboBoxValue
        {
            get;
            set;
        }
        #endregion
    }
}
