/*
 * Pairs a nullable dictation status type with a flag marking whether it is selected.
 */
using Solridex.InSync.Common;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class ScheduleDictationStatusType
    {
        #region Properties

        public DictationStatusTypes? DictationStatusType { get; set; }

        public bool IsSelected { get; set; }

        #endregion Properties
    }
}
