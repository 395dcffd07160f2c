/*
 * Pack URI paths to the recording and playback button images. Each path points to a resource in
 * the Resources folder of the InSync assembly, and all are kept as string constants.
 */
namespace Solridex.InSync
{
    internal static class ImagePaths
    {
        #region Constants

        public const string RecordAppend = "/InSync;component/Resources/ic_media_record.png";
        public const string RecordInsert = "/InSync;component/Resources/ic_media_record_insert.png";
        public const string RecordOverwrite = "/InSync;component/Resources/ic_media_record_overwrite.png";
        public const string Stop = "/InSync;component/Resources/ic_media_stop.png";
        public const string Play = "/InSync;component/Resources/ic_media_play.png";
        public const string Pause = "/InSync;component/Resources/ic_media_stop.png";

        #endregion
    }
}
