/*
 * Enumerations of names for the analytics subsystem: event categories, labels, pages, property
 * keys, and a single timing category and variable. None of them sets explicit values, so each
 * member takes its position from zero. Reordering or inserting members changes the numbers of the
 * members after them.
 */
namespace Solridex.InSync.Subsystems.Analytics
{
    public enum AnalyticsEvents
    {
        Operation,
        Device,
        PACS,
        Action,
        Exceptions,
        UnhandledExceptions,
        Dictations
    }

    /// <summary>
    /// PACS is a member here as well as in AnalyticsEvents and AnalyticsPages. Each enum is its own
    /// scope, so the names do not clash and their numbers are unrelated.
    /// </summary>
    public enum AnalyticsLabels
    {
        DownloadDictations,
        UploadDictations,
        ConfigureDevice,
        Login,
        IgnoreDevice,
        UnignoreDevice,
        ExploreDevice,
        DeleteDictations,
        Logout,
        PrintDictations,
        OpenWeb,
        DictationReceived,
        RejectDictation,
        HoldDictation,
        DictationPrompt,
        QueueDictation,
        SwitchRecordingView,
        SaveDictation,
        DisplayWindowsSounds,
        DeleteDictation,
        Grundig,
        Olympus,
        Philips,
        OlympusLegacy,
        RemovableMedia,
        ChangePassword,
        XmlMessaage,
        PortMessage,
        AdHoc,
        Scheduled,
        PACS,
        Recorder,
        Folder,
        OtherSource
    }

    /// <summary>
    /// Page names, running from login screens through device and dictation prompts to upgrade and
    /// message screens.
    /// </summary>
    public enum AnalyticsPages
    {
        Login,
        ChangePassword,
        UpdateEmail,
        UnverifiedEmailNotification,
        Home,
        HomeTab,
        DictationLogTab,
        RecordTab,
        DevicesTab,
        OptionsTab,
        WorkstationSettings,
        WorkstationDefaults,
        RecordingOptions,
        PACS,
        SecuritySettings,
        SaveOptionsPrompt,
        SaveSecuritySettingsPrompt,
        PrintDictationLogPrompt,
        CompactRecording,
        AppointmentSearch,
        LoadDictation,
        RecordingSettings,
        RecordingCommands,
        ViewTranscription,
        ScheduleSettings,
        DeviceWithDictationsDetected,
        UnconfiguredDeviceDetected,
        DeviceWithoutFoldersDetected,
        DictationMissingClient,
        DictationMissingUser,
        DictationMissingDocumentType,
        DictationMissingLocation,
        DictationExceedsUploadLimit,
        ConfigurationWizard,
        ConfigureUser,
        ConfigureDocumentType,
        ConfigureOptions,
        ConfigureProgress,
        AdvancedConfiguration,
        UpgradeRequired,
        UpgradeAvailable,
        ApplicationMessage
    }

    /// <summary>
    /// Nine keys numbered 0 to 8. They cover operation outcome, device connection, action kind,
    /// received messages, PACS settings and dictation source.
    /// </summary>
    public enum AnalyticsPropertyKeys
    {
        OperationSucceeded,
        OperationFailed,
        DeviceConnected,
        AutomaticAction,
        CommandAction,
        MessageReceived,
        PACSXmlActionSetting,
        PACSSocketActionSetting,
        DictationSource
    }

    /// <summary>
    /// The timing category and the timing variable each have one member, with value 0.
    /// </summary>
    public enum AnalyticsTimingCategory
    {
        Application
    }

    public enum AnalyticsTimingVariable
    {
        AppStartup
    }
}
