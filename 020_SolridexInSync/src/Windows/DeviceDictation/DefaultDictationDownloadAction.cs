namespace Solridex.InSync.Windows.DeviceDictation
{
    /// <summary>
    /// Device default download actions
    /// </summary>
    public enum DefaultDictationDownloadAction
    {
        /// <summary>
        /// Values match DictationDownloadAction, which adds Cancel at 3.
        /// </summary>
        Send = 0,
        Ignore = 1,
        Delete = 2,
    }
}
