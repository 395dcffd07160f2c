/*
 * Splits two recording-related view models into one flow per property, so other code can observe
 * single values instead of whole view models. Each nested class takes a flow of its view model.
 * Its constructor calls Property once per member with a name string and a selector lambda, and
 * stores the flow that comes back. Every derived flow is built from the same source and none from
 * another, so the order of the assignments carries no meaning. Both classes sit inside App, which
 * also implements a long list of subsystem sink and listener interfaces.
 */
using Solridex.DataFlow;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Recording.ViewModels;
using System;

namespace Solridex.InSync
{
    public partial class App
        : System.Windows.Application,
            IArchiveManagementSink,
            ICacheManagementSink,
            IDeviceManagementSink,
            IAudioPlayerSubsystemListenerSink,
            IFootPedalSubsystemSink,
            IHomeControllerSink,
            IJobSubsystemListener,
            INetworkSubsystemListener,
            IOperationSubsystemSink,
            IPACSSubsystemListenerSink,
            IPreferencesListenerSink,
            ISessionListenerSink,
            IUploadListenerSink,
            IUploadManagementSink,
            IMicrophoneManagementSubsystemListenerSink,
            IPreferencesSink,
            ISystemTrayManagementSink,
            ITicketSubsystemSink,
            IVersionSubsystemSink,
            IWindowsHookSink
    {
        #region Strategies

        private partial class RecordingControllerViewModelPropertyFlows
        {
            /// <summary>
            /// Takes the Source of the recording controller view model and builds a separate flow
            /// for each of the thirty properties selected below.
            /// </summary>
            public RecordingControllerViewModelPropertyFlows(
                Source<RecordingControllerViewModel> viewModelSource)
            {
                // The Source is held as an IFlow so the Property calls below work on the same flow
                // type that RecordedDictationViewModelPropertyFlows receives. The assignment
                // compiles only because Source<RecordingControllerViewModel> converts to
                // IFlow<RecordingControllerViewModel>.
                IFlow<RecordingControllerViewModel> source = viewModelSource;

                // Each name string is typed by hand and matches the property its lambda reads. The
                // compiler does not check this, so renaming a view model property means updating
                // both the lambda and the string.
                HasData = source.Property("HasData", i => i.HasData);
                IsCompact = source.Property("IsCompact", i => i.IsCompact);
                IsUpdating = source.Property("IsUpdating", i => i.IsUpdating);
                HasChanged = source.Property("HasChanged", i => i.HasChanged);
                PromptText = source.Property("PromptText", i => i.PromptText);
                DragStarted = source.Property("DragStarted", i => i.DragStarted);
                RequestedScheduleDate = source.Property("RequestedScheduleDate", i => i.RequestedScheduleDate);
                CurrentScheduleDate = source.Property("CurrentScheduleDate", i => i.CurrentScheduleDate);
                HasAudioError = source.Property("HasAudioError", i => i.HasAudioError);
                FieldsEntered = source.Property("FieldsEntered", i => i.FieldsEntered);
                CurrentSession = source.Property("CurrentSession", i => i.CurrentSession);
                CurrentTemplate = source.Property("CurrentTemplate", i => i.CurrentTemplate);
                SelectedTemplate = source.Property("SelectedTemplate", i => i.SelectedTemplate);
                CurrentDictation = source.Property("CurrentDictation", i => i.CurrentDictation);
                IsDictationLoaded = source.Property("IsDictationLoaded", i => i.IsDictationLoaded);
                // RecordingPosition gets its own flow like every other member here, so it can be
                // observed without watching the whole view model.
                RecordingPosition = source.Property("RecordingPosition", i => i.RecordingPosition);
                IsSwitchingDictation = source.Property("IsSwitchingDictation", i => i.IsSwitchingDictation);
                IsUpdatingSchedule = source.Property("IsUpdatingSchedule", i => i.IsUpdatingSchedule);
                IsUpdatingDictation = source.Property("IsUpdatingDictation", i => i.IsUpdatingDictation);
                CurrentPlaybackMode = source.Property("CurrentPlaybackMode", i => i.CurrentPlaybackMode);
                IsUpdatingTemplates = source.Property("IsUpdatingTemplates", i => i.IsUpdatingTemplates);
                IsOnHoldScheduleView = source.Property("IsOnHoldScheduleView", i => i.IsOnHoldScheduleView);
                CurrentTranscription = source.Property("CurrentTranscription", i => i.CurrentTranscription);
                CurrentRecordingMode = source.Property("CurrentRecordingMode", i => i.CurrentRecordingMode);
                IsUpdatingAppointment = source.Property("IsUpdatingAppointment", i => i.IsUpdatingAppointment);
                IsUpdatingTranscriptions = source.Property("IsUpdatingTranscriptions", i => i.IsUpdatingTranscriptions);
                SelectedScheduleDictation = source.Property("SelectedScheduleDictation", i => i.SelectedScheduleDictation);
                // The last four selections follow the same pattern. A new view model property
                // needs its own line here to get a flow.
                SelectedUser = source.Property("SelectedUser", i => i.SelectedUser);
                SelectedDocumentType = source.Property("SelectedDocumentType", i => i.SelectedDocumentType);
                SelectedLocation = source.Property("SelectedLocation", i => i.SelectedLocation);
            }
        }

        /// <summary>
        /// Does the same for one recorded dictation, but the constructor takes an IFlow directly,
        /// so callers can pass any flow of that view model, not only a Source.
        /// </summary>
        private class RecordedDictationViewModelPropertyFlows
        {
            /// <summary>
            /// These fields are readonly, so each flow is set once in the constructor and cannot be
            /// replaced afterwards.
            /// </summary>
            public readonly IFlow<AppointmentViewModel> Appointment;
            public readonly IFlow<DocumentTypeViewModel> DocumentType;
            /// <summary>
            /// DictationLength is the only nullable value type here, so code reading it must handle
            /// a null length as well as a TimeSpan.
            /// </summary>
            public readonly IFlow<TimeSpan?> DictationLength;
            /// <summary>
            /// IsPrimary, IsStat, IsRecordingComplete and IsRecordingEmpty are plain bool flows and
            /// cannot carry null.
            /// </summary>
            public readonly IFlow<bool> IsPrimary;
            public readonly IFlow<bool> IsStat;
            public readonly IFlow<LocationViewModel> Location;
            public readonly IFlow<UserViewModel> User;
            public readonly IFlow<PatientViewModel> Patient;
            public readonly IFlow<bool> IsRecordingComplete;
            public readonly IFlow<bool> IsRecordingEmpty;

            /// <summary>
            /// All ten declared fields are assigned here, though in a different order from their
            /// declarations. Any order works because each flow reads only source.
            /// </summary>
            public RecordedDictationViewModelPropertyFlows(
                IFlow<RecordedDictationViewModel> source)
            {
                User = source.Property("User", i => i.User);
                IsStat = source.Property("IsStat", i => i.IsStat);
                Patient = source.Property("Patient", i => i.Patient);
                Location = source.Property("Location", i => i.Location);
                IsPrimary = source.Property("IsPrimary", i => i.IsPrimary);
                Appointment = source.Property("Appointment", i => i.Appointment);
                DocumentType = source.Property("DocumentType", i => i.DocumentType);
                IsRecordingEmpty = source.Property("IsRecordingEmpty", i => i.IsRecordingEmpty);
                IsRecordingComplete = source.Property("IsRecordingComplete", i => i.IsRecordingComplete);
                // The selector's result type must stay TimeSpan?. A flow of plain TimeSpan would
                // not convert to this field's type, because generic variance does not cover value
                // types.
                DictationLength = source.Property("DictationLength", i => i.DictationLength);
            }
        }
        #endregion
    }
}
