namespace Solridex.InSync.Windows.DeviceDictation
{
    /// <summary>
    /// Device download actions
    /// </summary>
    public enum DictationDownloadAction
    {
        Send = 0,
        Ignore = 1,
        Delete = 2,
        /// <summary>
        /// Cancel has no counterpart in DefaultDictationDownloadAction.
        /// </summary>
        Cancel = 3
    }
}
