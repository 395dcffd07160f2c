/*
 * Converts dictation statuses between their enum values, compact names, spaced display names and
 * the coarser DictationStatusTypes groups. GetValue accepts either text form case-insensitively,
 * so any string from GetName or GetDisplayName parses back to the same value. GetName and
 * GetDisplayName go the other way, and GetStatusType folds the twelve statuses into six types.
 * Every method throws ArgumentOutOfRangeException on input it does not list, including integers
 * cast to the enum that have no named member.
 */
using System;

namespace Solridex.InSync.Common
{
    /// <summary>
    /// Each member carries an explicit value, 0 through 11, so a cast from int maps as listed here.
    /// The member InTransciption is written as InTranscription in every text form below.
    /// </summary>
    public enum DictationStatuses
    {
        None = 0,
        Server = 1,
        Recording = 2,
        RecordingComplete = 3,
        DownloadComplete = 4,
        Queued = 5,
        Uploading = 6,
        InTransciption = 7,
        Transcribed = 8,
        UploadError = 9,
        ConnectionError = 10,
        InactiveClient = 11
    }

    public static class DictationStatusesExtensions
    {
        /// <summary>
        /// Upper-cases the input with the invariant culture, then matches it against the joined
        /// form and, for multi-word statuses, the spaced form too, so "Upload Error", "uploaderror"
        /// and "UPLOADERROR" all give UploadError. Because this is an extension call, a null string
        /// fails at ToUpperInvariant with a NullReferenceException.
        /// </summary>
        public static DictationStatuses GetValue(this string nameOrDisplayname)
        {
            switch (nameOrDisplayname.ToUpperInvariant())
            {
                case "NONE":
                    return DictationStatuses.None;
                case "SERVER":
                    return DictationStatuses.Server;
                case "RECORDING":
                    return DictationStatuses.Recording;
                case "RECORDINGCOMPLETE":
                    return DictationStatuses.RecordingComplete;
                case "QUEUED":
                    return DictationStatuses.Queued;
                case "UPLOADING":
                    return DictationStatuses.Uploading;
                // The joined form is spelled InTranscription, so the enum's own ToString text,
                // InTransciption, is not accepted; parse text produced by GetName or
                // GetDisplayName instead.
                case "INTRANSCRIPTION":
                    return DictationStatuses.InTransciption;
                case "TRANSCRIBED":
                    return DictationStatuses.Transcribed;
                case "IN TRANSCRIPTION":
                    return DictationStatuses.InTransciption;
                case "UPLOADERROR":
                    return DictationStatuses.UploadError;
                case "UPLOAD ERROR":
                    return DictationStatuses.UploadError;
                case "CONNECTION ERROR":
                    return DictationStatuses.ConnectionError;
                case "CONNECTIONERROR":
                    return DictationStatuses.ConnectionError;
                case "INACTIVECLIENT":
                    return DictationStatuses.InactiveClient;
                case "INACTIVE CLIENT":
                    return DictationStatuses.InactiveClient;
                case "RECORDING COMPLETE":
                    return DictationStatuses.RecordingComplete;
                case "DOWNLOAD COMPLETE":
                    return DictationStatuses.DownloadComplete;
                case "DOWNLOADCOMPLETE":
                    return DictationStatuses.DownloadComplete;
                default:
                    // Any other text ends here, such as a padded, partial or misspelled name.
                    throw new ArgumentOutOfRangeException("name");
            }
        }

        /// <summary>
        /// Returns the joined form with no spaces, which GetValue parses back. Unlike ToString, it
        /// spells InTranscription with the r.
        /// </summary>
        public static string GetName(this DictationStatuses value)
        {
            switch (value)
            {
                case DictationStatuses.None:
                    return "None";
                case DictationStatuses.Server:
                    return "Server";
                case DictationStatuses.Recording:
                    return "Recording";
                case DictationStatuses.RecordingComplete:
                    return "RecordingComplete";
                case DictationStatuses.DownloadComplete:
                    return "DownloadComplete";
                case DictationStatuses.Queued:
                    return "Queued";
                case DictationStatuses.Uploading:
                    return "Uploading";
                case DictationStatuses.InTransciption:
                    return "InTranscription";
                case DictationStatuses.Transcribed:
                    return "Transcribed";
                case DictationStatuses.UploadError:
                    return "UploadError";
                case DictationStatuses.ConnectionError:
                    return "ConnectionError";
                case DictationStatuses.InactiveClient:
                    return "InactiveClient";
                default:
                    throw new ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// Returns the user-facing form with spaces between words, for example "Connection Error".
        /// Single-word statuses get the same text as from GetName, and every result parses back
        /// through GetValue.
        /// </summary>
        public static string GetDisplayName(this DictationStatuses value)
        {
            switch (value)
            {
                case DictationStatuses.None:
                    return "None";
                case DictationStatuses.Server:
                    return "Server";
                case DictationStatuses.Recording:
                    return "Recording";
                case DictationStatuses.RecordingComplete:
                    return "Recording Complete";
                case DictationStatuses.DownloadComplete:
                    return "Download Complete";
                case DictationStatuses.Queued:
                    return "Queued";
                case DictationStatuses.Uploading:
                    return "Uploading";
                case DictationStatuses.InTransciption:
                    return "In Transcription";
                case DictationStatuses.Transcribed:
                    return "Transcribed";
                case DictationStatuses.UploadError:
                    return "Upload Error";
                case DictationStatuses.ConnectionError:
                    return "Connection Error";
                case DictationStatuses.InactiveClient:
                    return "Inactive Client";
                default:
                    throw new ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// Folds the detailed statuses into six coarser groups. Everything from RecordingComplete
        /// to InactiveClient, both error statuses included, counts as Uploading, while
        /// InTransciption counts as Uploaded. So a ConnectionError dictation and a Queued one
        /// report the same type.
        /// </summary>
        public static DictationStatusTypes GetStatusType(this DictationStatuses value)
        {
            switch (value)
            {
                case DictationStatuses.None:
                    return DictationStatusTypes.None;
                case DictationStatuses.Server:
                    return DictationStatusTypes.Server;
                case DictationStatuses.Recording:
                    return DictationStatusTypes.Recording;
                case DictationStatuses.RecordingComplete:
                case DictationStatuses.DownloadComplete:
                case DictationStatuses.Queued:
                case DictationStatuses.Uploading:
                case DictationStatuses.UploadError:
                case DictationStatuses.ConnectionError:
                case DictationStatuses.InactiveClient:
                    return DictationStatusTypes.Uploading;
                case DictationStatuses.InTransciption:
                    return DictationStatusTypes.Uploaded;
                case DictationStatuses.Transcribed:
                    return DictationStatusTypes.Transcribed;
                default:
                    throw new ArgumentOutOfRangeException("value");
            }
        }
    }

    /// <summary>
    /// Coarse grouping returned by GetStatusType. Uploaded is reached only from InTransciption, and
    /// no status maps outside these six values.
    /// </summary>
    public enum DictationStatusTypes
    {
        None = 0,
        Server = 1,
        Recording = 2,
        Uploading = 3,
        Uploaded = 4,
        Transcribed = 5
    }
}
