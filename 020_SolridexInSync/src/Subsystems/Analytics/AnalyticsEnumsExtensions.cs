/*
 * Turns values of the four analytics enums (events, labels, property keys and pages) into the
 * fixed strings sent with analytics reports. Each method is a plain switch from member to literal
 * text, so the reported text never goes through ToString and stays the same if a member is
 * renamed. The methods share no state and can be called in any order and from any thread. Acronyms
 * are kept whole, so PACS gives "PACS" rather than being split letter by letter.
 */
using System;

namespace Solridex.InSync.Subsystems.Analytics
{
    /// <summary>
    /// The names under which the analytics enums are reported: the member name split into words.
    /// A value with no case throws, so each switch needs a case for every new member.
    /// </summary>
    public static class AnalyticsEnumsExtensions
    {
        /// <summary>
        /// Event name as reported, e.g. UnhandledExceptions gives "Unhandled Exceptions".
        /// </summary>
        public static string GetName(this AnalyticsEvents value)
        {
            // The switch compares the value itself, so any integer cast to AnalyticsEvents that
            // matches no case, such as (AnalyticsEvents)99, falls through to the default branch.
            switch (value)
            {
                // A single-word member gives its own name unchanged, as Operation gives
                // "Operation".
                case AnalyticsEvents.Operation:
                    return "Operation";
                case AnalyticsEvents.Device:
                    return "Device";
                // PACS is kept as one word in capitals, not split at each capital letter.
                case AnalyticsEvents.PACS:
                    return "PACS";
                case AnalyticsEvents.Action:
                    return "Action";
                case AnalyticsEvents.Exceptions:
                    return "Exceptions";
                // This is the only event here whose text differs from its member name, by the
                // space added between the two words.
                case AnalyticsEvents.UnhandledExceptions:
                    return "Unhandled Exceptions";
                case AnalyticsEvents.Dictations:
                    return "Dictations";
                default:
                    // The interpolated message prints a value that has no member as its number,
                    // e.g. "Invalid AnalyticsEvents value: 99", and the parameter name given is
                    // "value".
                    throw new ArgumentOutOfRangeException(nameof(value), $"Invalid AnalyticsEvents value: {value}");
            }
        }

        /// <summary>
        /// Label as reported; the misspelled XmlMessaage member reports as "XML Message".
        /// </summary>
        public static string GetName(this AnalyticsLabels value)
        {
            // Labels of quite different kinds share this one switch. Each text is the member name
            // with a space before each inner capital, e.g. ConfigureDevice gives "Configure
            // Device".
            switch (value)
            {
                case AnalyticsLabels.DownloadDictations:
                    return "Download Dictations";
                case AnalyticsLabels.UploadDictations:
                    return "Upload Dictations";
                case AnalyticsLabels.ConfigureDevice:
                    return "Configure Device";
                case AnalyticsLabels.Login:
                    return "Login";
                case AnalyticsLabels.IgnoreDevice:
                    return "Ignore Device";
                // Unignore has no inner capital, so it stays one word rather than becoming "Un
                // Ignore".
                case AnalyticsLabels.UnignoreDevice:
                    return "Unignore Device";
                case AnalyticsLabels.ExploreDevice:
                    return "Explore Device";
                case AnalyticsLabels.DeleteDictations:
                    return "Delete Dictations";
                case AnalyticsLabels.Logout:
                    return "Logout";
                case AnalyticsLabels.PrintDictations:
                    return "Print Dictations";
                case AnalyticsLabels.OpenWeb:
                    return "Open Web";
                case AnalyticsLabels.DictationReceived:
                    return "Dictation Received";
                case AnalyticsLabels.RejectDictation:
                    return "Reject Dictation";
                case AnalyticsLabels.HoldDictation:
                    return "Hold Dictation";
                case AnalyticsLabels.DictationPrompt:
                    return "Dictation Prompt";
                case AnalyticsLabels.QueueDictation:
                    return "Queue Dictation";
                case AnalyticsLabels.SwitchRecordingView:
                    return "Switch Recording View";
                case AnalyticsLabels.SaveDictation:
                    return "Save Dictation";
                case AnalyticsLabels.DisplayWindowsSounds:
                    return "Display Windows Sounds";
                // DeleteDictation and DeleteDictations are separate members with separate singular
                // and plural texts, so the two are reported apart.
                case AnalyticsLabels.DeleteDictation:
                    return "Delete Dictation";
                case AnalyticsLabels.Grundig:
                    return "Grundig";
                case AnalyticsLabels.Olympus:
                    return "Olympus";
                case AnalyticsLabels.Philips:
                    return "Philips";
                case AnalyticsLabels.OlympusLegacy:
                    return "Olympus Legacy";
                case AnalyticsLabels.RemovableMedia:
                    return "Removable Media";
                case AnalyticsLabels.ChangePassword:
                    return "Change Password";
                case AnalyticsLabels.XmlMessaage:
                    return "XML Message";
                case AnalyticsLabels.PortMessage:
                    return "Port Message";
                // AdHoc becomes "Ad Hoc" through the same split at the inner capital.
                case AnalyticsLabels.AdHoc:
                    return "Ad Hoc";
                case AnalyticsLabels.Scheduled:
                    return "Scheduled";
                // AnalyticsLabels.PACS gives the same text as AnalyticsEvents.PACS. Only the enum
                // type of the argument decides which overload runs.
                case AnalyticsLabels.PACS:
                    return "PACS";
                case AnalyticsLabels.Recorder:
                    return "Recorder";
                case AnalyticsLabels.Folder:
                    return "Folder";
                case AnalyticsLabels.OtherSource:
                    return "Other Source";
                default:
                    // Any label value without a case throws here instead of returning an empty or
                    // default text.
                    throw new ArgumentOutOfRangeException(nameof(value), $"Invalid AnalyticsLabels value: {value}");
            }
        }

        /// <summary>
        /// Property key as reported, e.g. DictationSource gives "Dictation Source".
        /// </summary>
        public static string GetName(this AnalyticsPropertyKeys value)
        {
            // Property keys follow the same member-to-literal mapping, with their own default
            // branch.
            switch (value)
            {
                case AnalyticsPropertyKeys.OperationSucceeded:
                    return "Operation Succeeded";
                case AnalyticsPropertyKeys.OperationFailed:
                    return "Operation Failed";
                case AnalyticsPropertyKeys.DeviceConnected:
                    return "Device Connected";
                case AnalyticsPropertyKeys.AutomaticAction:
                    return "Automatic Action";
                case AnalyticsPropertyKeys.CommandAction:
                    return "Command Action";
                case AnalyticsPropertyKeys.MessageReceived:
                    return "Message Received";
                // Both the PACS prefix and the Xml inside the member are reported in capitals,
                // giving "PACS XML Action Setting".
                case AnalyticsPropertyKeys.PACSXmlActionSetting:
                    return "PACS XML Action Setting";
                // Socket keeps its ordinary casing; only the PACS prefix stays in capitals.
                case AnalyticsPropertyKeys.PACSSocketActionSetting:
                    return "PACS Socket Action Setting";
                case AnalyticsPropertyKeys.DictationSource:
                    return "Dictation Source";
                default:
                    // The message names AnalyticsPropertyKeys, so a failure shows which of the
                    // four enums held the bad value.
                    throw new ArgumentOutOfRangeException(nameof(value), $"Invalid AnalyticsPropertyKeys value: {value}");
            }
        }

        /// <summary>
        /// Screen name reported with each screen view, e.g. DictationLogTab gives "Dictation Log Tab".
        /// </summary>
        public static string GetTitle(this AnalyticsPages value)
        {
            // GetTitle gives page names rather than event texts, but it follows the same
            // member-to-literal rule.
            switch (value)
            {
                case AnalyticsPages.Login:
                    return "Login";
                case AnalyticsPages.ChangePassword:
                    return "Change Password";
                case AnalyticsPages.UpdateEmail:
                    return "Update Email";
                case AnalyticsPages.UnverifiedEmailNotification:
                    return "Unverified Email Notification";
                // Home and HomeTab are distinct pages, with the texts "Home" and "Home Tab".
                case AnalyticsPages.Home:
                    return "Home";
                case AnalyticsPages.HomeTab:
                    return "Home Tab";
                case AnalyticsPages.DictationLogTab:
                    return "Dictation Log Tab";
                case AnalyticsPages.RecordTab:
                    return "Record Tab";
                case AnalyticsPages.DevicesTab:
                    return "Devices Tab";
                case AnalyticsPages.OptionsTab:
                    return "Options Tab";
                case AnalyticsPages.WorkstationSettings:
                    return "Workstation Settings";
                case AnalyticsPages.WorkstationDefaults:
                    return "Workstation Defaults";
                case AnalyticsPages.RecordingOptions:
                    return "Recording Options";
                // PACS gives "PACS" here too, the same text used for the event and the label.
                case AnalyticsPages.PACS:
                    return "PACS";
                case AnalyticsPages.SecuritySettings:
                    return "Security Settings";
                case AnalyticsPages.SaveOptionsPrompt:
                    return "Save Options Prompt";
                case AnalyticsPages.SaveSecuritySettingsPrompt:
                    return "Save Security Settings Prompt";
                case AnalyticsPages.PrintDictationLogPrompt:
                    return "Print Dictation Log Prompt";
                case AnalyticsPages.CompactRecording:
                    return "Compact Recording";
                case AnalyticsPages.AppointmentSearch:
                    return "Appointment Search";
                case AnalyticsPages.LoadDictation:
                    return "Load Dictation";
                case AnalyticsPages.RecordingSettings:
                    return "Recording Settings";
                case AnalyticsPages.RecordingCommands:
                    return "Recording Commands";
                case AnalyticsPages.ViewTranscription:
                    return "View Transcription";
                case AnalyticsPages.ScheduleSettings:
                    return "Schedule Settings";
                // Longer names split at every inner capital, short words such as "With" and
                // "Without" included.
                case AnalyticsPages.DeviceWithDictationsDetected:
                    return "Device With Dictations Detected";
                case AnalyticsPages.UnconfiguredDeviceDetected:
                    return "Unconfigured Device Detected";
                case AnalyticsPages.DeviceWithoutFoldersDetected:
                    return "Device Without Folders Detected";
                case AnalyticsPages.DictationMissingClient:
                    return "Dictation Missing Client";
                case AnalyticsPages.DictationMissingUser:
                    return "Dictation Missing User";
                case AnalyticsPages.DictationMissingDocumentType:
                    return "Dictation Missing Document Type";
                case AnalyticsPages.DictationMissingLocation:
                    return "Dictation Missing Location";
                // DictationExceedsUploadLimit becomes four words, one for each capitalised part of
                // the member name.
                case AnalyticsPages.DictationExceedsUploadLimit:
                    return "Dictation Exceeds Upload Limit";
                case AnalyticsPages.ConfigurationWizard:
                    return "Configuration Wizard";
                case AnalyticsPages.ConfigureUser:
                    return "Configure User";
                case AnalyticsPages.ConfigureDocumentType:
                    return "Configure Document Type";
                case AnalyticsPages.ConfigureOptions:
                    return "Configure Options";
                case AnalyticsPages.ConfigureProgress:
                    return "Configure Progress";
                case AnalyticsPages.AdvancedConfiguration:
                    return "Advanced Configuration";
                case AnalyticsPages.UpgradeRequired:
                    return "Upgrade Required";
                case AnalyticsPages.UpgradeAvailable:
                    return "Upgrade Available";
                case AnalyticsPages.ApplicationMessage:
                    return "Application Message";
                default:
                    // As in the other switches, an undefined page value throws rather than
                    // returning a title, so a caller reporting a screen view sees the failure at
                    // once.
                    throw new ArgumentOutOfRangeException(nameof(value), $"Invalid AnalyticsPages value: {value}");
            }
        }
    }
}
