/*
 * Names four output file formats, valued 0 to 3 in declaration order.
 */
namespace Solridex.InSync.Common
{
    public enum TranscriptionFormatFileType
    {
        Html,
        PDF,
        TIFF,
        XPS
    }
}
