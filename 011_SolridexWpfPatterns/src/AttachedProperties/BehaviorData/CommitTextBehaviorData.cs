/*
 * Plain per-control state record holding whether input came from the keyboard and the previous
 * text value, both freely settable.
 */
namespace Solridex.WpfPatterns.AttachedProperties.BehaviorData
{
    internal class CommitTextBehaviorData
    {
        #region Properties
        public bool IsKeyboardInput
        {
            get;
            set;
        }
        public string PreviousValue
        {
            get;
            set;
        }
        #endregion
    }
}
