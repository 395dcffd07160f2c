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
using Solridex.InSync.Windows.Home.Sinks;
using System.Windows;

namespace Solridex.InSync;

/// <summary>
///     Interaction logic for App.xaml
/// </summary>
public partial class
    App : Application,
        IHomeControllerSink,
        ISessionListenerSink,
        IOperationSubsystemSink,
        ICacheManagementSink,
        IAudioPlayerSubsystemListenerSink,
        IUploadManagementSink,
        IUploadListenerSink,
        IJobSubsystemListener,
        INetworkSubsystemListener,
        IArchiveManagementSink,
        IPreferencesSink,
        IPreferencesListenerSink,
        IDeviceManagementSink,
        ITicketSubsystemSink,
        IWindowsHookSink,
        IFootPedalSubsystemSink,
        ISystemTrayManagementSink,
        IVersionSubsystemSink,
        IMicrophoneManagementSubsystemListenerSink,
        IPACSSubsystemListenerSink
{
}
