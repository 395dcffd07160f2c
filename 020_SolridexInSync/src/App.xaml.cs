/*
 * Hosts the WPF application object: it builds the subsystems, wires itself and several subsystems
 * together as listeners and sinks, and drives startup, global hot keys, error reporting and
 * shutdown. Startup runs in two stages. CreateSubsystemsAsync constructs the subsystems and
 * initializes preferences, cache, versions and analytics.
 * OnValidateApplicationVersionCompleteAsync then initializes the rest, tries a remembered login
 * and finally subscribes to hot keys. Dispatcher and app-domain exceptions both go to
 * OnUnhandledException, while ExitAppAsync tears everything down inside a single operation before
 * closing the main window.
 */
using Solridex.DataFlow;
using Solridex.Encryption;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioCues;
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
using Solridex.InSync.Windows;
using Solridex.InSync.Windows.Authentication;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Messages;
using Solridex.InSync.Windows.Messages.ViewModels;
using Solridex.InSync.Windows.Recording;
using Solridex.InSync.Windows.Recording.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;

namespace Solridex.InSync
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application,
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
        #region InSync Specific Constants
        private const string DEVMAINSERVER_CONNECTION_STRING = "https://devmobile.vendor.example/ShadowSync/";
        private const string TranscriptionsFolder = "Transcriptions";
        private const string PreferencesFile = "preferences.xml";
        private const string InSyncAppName = "InSync";
        private const string INSYNC_MUTEX_NAME = "InSync-45cb194f-5efd-4cbd-a1f6-2bb28512b5fc";
        private const string INSYNC_MAPPED_FILENAME = "InSync-d63163f2-6794-4948-abba-aa032926f6ab";
        private const string INSYNC_MESSAGE_APPLICATIONID = "com.escription-one.insync6";
        #endregion
        #region Private Fields
        /// <summary>
        /// Set to true only as the last step of a startup continuation that threw nothing, so a
        /// failed startup leaves it false.
        /// </summary>
        private bool initializationComplete;
        /// <summary>
        /// Read near the end of startup; when true, the home window opens on its Home tab.
        /// </summary>
        private bool displayHomeAtStartup;
        /// <summary>
        /// Read near the end of startup; when true, OnOpenFilesAsync runs before the home window is
        /// considered.
        /// </summary>
        private bool uploadfiles;

        /// <summary>
        /// Shared by nearly every method here. Each method traces Start on entry and Stop in a
        /// finally block, so log entries pair up. OnUnhandledException flushes and closes it just
        /// before shutting down.
        /// </summary>
        private TraceSource traceSource;
        private PreferencesSubsystem preferences;
        private Solridex.InSync.ServiceProxy.ServiceProxy serviceProxy;
        private Solridex.InSync.Subsystems.Archive.ArchiveManagementSubsystem archiveManagement;
        private CacheManagementSubsystem cacheManagement;
        private DeviceManagementSubsystem deviceManagement;
        private UploadManagementSubsystem uploadManagement;
        private Solridex.InSync.Subsystems.SystemTrayManagement.SystemTrayManagementSubsystem systemTrayManagement;
        private WindowsHookSubsystem WindowsHookSubsystem;
        private SessionSubsystem sessionSubsystem;
        /// <summary>
        /// Used during startup to turn a remembered login stored in preferences into credentials
        /// for automatic login.
        /// </summary>
        private CryptoProvider authenticationEncryption;
        private HashAlgorithm hashAlgorithm;
        /// <summary>
        /// Passed to PackageFiles when the recording cache is rebuilt from the files in the
        /// recording folder.
        /// </summary>
        private IEncryptionSinkWithoutSalt deviceUploadEncryptionSink;
        private Solridex.InSync.Subsystems.Versions.VersionSubsystem versionSubsystem;
        private Solridex.InSync.Subsystems.Analytics.AnalyticsSubsystem analyticsSubsystem;
        private PACSSubsystem pacsSubsystem;
        private Solridex.InSync.Subsystems.SingleInstance.SingleInstanceSubsystem singleInstanceSubsystem;
        private Solridex.InSync.Subsystems.Tickets.TicketSubsystem ticketSubsystem;
        private MicrophoneManagementSubsystem microphoneManagementSubsystem;
        private AudioPlayerSubsystem audioPlayerSubsystem;
        private AudioCuesSubsystem audioCuesSubsystem;
        private FootPedalSubsystem footPedalSubsystem;
        private NetworkSubsystem networkSubsystem;

        private Solridex.InSync.Subsystems.Database.DatabaseSubsystem databaseSubsystem;
        private Solridex.InSync.Subsystems.Operation.OperationSubsystem operationSubsystem;
        /// <summary>
        /// Must already hold a current server before CreateSubsystemsAsync runs, because that
        /// method reads its address before creating anything else.
        /// </summary>
        private Solridex.InSync.Subsystems.Connections.ConnectionSettingsSubsystem connectionSettingsSubsystem;
        private Solridex.InSync.Subsystems.Job.JobSubsystem jobSubsystem;

        private const string APPLICATION_NAME = "InSync";
        private LoginWindow loginWindow;
        private SelectCredentialsViewModel selectCredentialsViewModel;
        private LoginViewModel loginViewModel;
        private CancellationToken appCancellationToken;
        private ChangePasswordWindow changePasswordWindow;
        private const string Default_Error_Message = "Error occurred during login. Please try to login again.";
        private CancellationTokenSource scheduleCancellationTokenSource;
        private CancellationTokenSource documentTemplateCancellationTokenSource;
        private CancellationTokenSource transcriptionCancellationTokenSource;
        private CancellationTokenSource artifactSearchCancellationTokenSource;
        private CancellationTokenSource dictationCancellationTokenSource;
        private CancellationTokenSource viewTranscriptionCancellationTokenSource;
        #endregion
        #region Folder Definitions
        private const string SolridexFolder = "Solridex";
        private const string InSyncFolder = "InSync 5";
        private const string CacheFolder = "Cache";
        private const string RecordingFolder = "Recording";
        private const string UploadFolder = "Uploading";
        private const string ArchiveFolder = "Save";
        private const string TempFolder = "Temp";
        private const string DictationsFolder = "Dictations";
        private const string DatabaseFileName = "database.enc";
        #endregion
        #region Window Fields
        /// <summary>
        /// When set, this window and the windows it owns rank just above MainWindow when
        /// GetActiveWindow picks a message box owner.
        /// </summary>
        private HomeWindow homeWindow;
        private SaveOptionsPromptWindow saveOptionsPromptWindow;
        private SaveSecuritySettingsPromptWindow saveSecuritySettingsPromptWindow;
        private PACSFieldWindow pacsFieldWindow;
        private CancellationTokenSource footPedalHoldingCancellationTokenSource;
        private CancellationTokenSource microphoneHoldingCancellationTokenSource;
        private const string AudioCuesFolder = "AudioCues";
        private RecordingCompactWindow recordingCompactWindow;
        private RecordingSettingsWindow recordingSettingsWindow;
        private ViewTranscriptionWindow viewTranscriptionWindow;
        private ScheduleSettingsWindow scheduleSettingsWindow;
        private HomeViewModel homeViewModel;
        private DictationLogViewModel dictationLogViewModel;
        private OptionsViewModel optionsViewModel;
        private HomeControllerViewModel homeControllerViewModel;
        private RecordingControllerViewModel recordingControllerViewModel;
        private SwitchUserViewModel switchUserViewModel;
        #endregion

        #region Environment
        private string WindowsVersion { get { return Environment.OSVersion.VersionString; } }
        private bool IsWindows64 { get { return Environment.Is64BitOperatingSystem; } }
        /// <summary>
        /// Builds a display version from the executing assembly's file version, keeping the fourth
        /// part only when it carries information.
        /// </summary>
        private string Version
        {
            get
            {
                // Any '*' in the file version becomes '0' before the string is split on dots.
                string fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                fileVersion = fileVersion.Replace('*', '0');
                string[] test = fileVersion.Split(".".ToCharArray());

                // Handle the 4th bit
                if (test.Length == 4 && test[3] != "0")
                {
                    return fileVersion;
                }

                // Handle pathological case
                if (test.Length < 4)
                {
                    // Fewer than four parts are returned as they are; for example "6.1.*" becomes
                    // "6.1.0" and is returned unchanged.
                    return fileVersion;
                }

                return test.Take(3).Aggregate((i, j) => i + "." + j);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Selects all text when a text box gains focus. The cast throws InvalidCastException if
        /// this handler is attached to anything other than a TextBox.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Since the control is selected, select the whole contents
            TextBox textbox = (TextBox)sender;
            textbox.SelectAll();
        }

        /// <summary>
        /// Brings the application's windows forward. The main window is briefly made topmost. Then
        /// every topmost window has its flag cleared and set again, and every window for which
        /// IsModal is true is passed to Restore. The two lists are built first, so the flags change
        /// only after the enumeration of Application.Current.Windows has finished.
        /// </summary>
        void FocusWindows()
        {
            if (this.MainWindow != null)
            {
                // The finally block returns Topmost to false even if setting it throws, so the
                // main window is pinned above other windows only for a moment.
                try
                {
                    this.MainWindow.Topmost = true;
                }
                finally
                {
                    this.MainWindow.Topmost = false;
                }
            }
            List<Window> modalWindows = new List<Window>();
            List<Window> topMostWindows = new List<Window>();
            foreach (Window window in Application.Current.Windows)
            {
                if (window.Topmost)
                {
                    topMostWindows.Add(window);
                }
                if (window.IsModal())
                {
                    modalWindows.Add(window);
                }
            }
            foreach (Window window in topMostWindows)
            {
                // Turning Topmost off and back on makes WPF re-apply the topmost placement to that
                // window.
                window.Topmost = false;
                window.Topmost = true;
            }
            foreach (Window window in modalWindows)
            {
                window.Restore();
            }
        }

        /// <summary>
        /// On activation, logs the open windows and refocuses them. Any error is traced and sent to
        /// analytics instead of propagating out of the event handler.
        /// </summary>
        private void App_Activated(object sender, EventArgs e)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "App_Activated");
            try
            {
                this.LogWindows();
                this.FocusWindows();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while activating the application: {0}", new object[] { ex });
                this.analyticsSubsystem.TrackException(ex);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// On deactivation, only logs the window list, with the same error handling as activation.
        /// </summary>
        private void App_Deactivated(object sender, EventArgs e)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "App_Deactivated");
            try
            {
                this.LogWindows();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while deactivating the application: {0}", new object[] { ex });
                this.analyticsSubsystem.TrackException(ex);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// A unified way to manage exceptions.
        /// </summary>
        /// <param name="exception"></param>
        private void OnUnhandledException(Exception exception)
        {
            // Logs the exception, its source and its stack trace as separate entries and reports
            // it to analytics. A null exception, which the app-domain handler's cast passes
            // through, gets a single error line instead.
            if (exception != null)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "OnUnhandledException: {0}", new object[] { exception });
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "OnUnhandledException_Source: {0}", new object[] { exception.Source });
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "OnUnandledException_StackTrace: {0}", new object[] { exception.StackTrace });
                analyticsSubsystem.TrackUnhandledException(exception);
            }
            else
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "OnUnhandledException had a null exception.");
            }
            // Whatever the exception, the window list is logged and the user is told. The trace
            // source is then flushed and closed, because Shutdown follows; this Shutdown uses the
            // default exit code rather than 7.
            this.LogWindows();
            this.DisplayMessage("An unexpected error occurred and InSync must shutdown.", "Unexpected Error", MessageBoxImage.Hand);
            this.traceSource.Flush();
            this.traceSource.Close();
            Shutdown();
        }

        /// <summary>
        /// App-domain handler: casts the exception object to Exception and hands it to the shared
        /// handler.
        /// </summary>
        private void CurrentDomain_UnhandledException(Object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            this.OnUnhandledException(ex);
        }
        /// <summary>
        /// Dispatcher handler for exceptions raised on the UI thread; it forwards them to the same
        /// shared handler.
        /// </summary>
        private void App_DispatcherUnhandledException(Object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            this.OnUnhandledException(ex);
        }

        /// <summary>
        /// Writes one information line per open window, using the type's full name and falling back
        /// to the window title when that name is null. Called on activation, on deactivation and on
        /// fatal errors.
        /// </summary>
        private void LogWindows()
        {
            foreach (Window window in Application.Current.Windows)
            {
                string str = window.GetType().FullName ?? window.Title;
                this.traceSource.TraceEvent(TraceEventType.Information, 0, "Window {0}", new object[] { str });
            }
        }

        /// <summary>
        /// Makes sure the root application data folder exists and can be written to. Any failure
        /// tells the user, traces the error and shuts down with exit code 7, the same code the
        /// other startup failures use.
        /// </summary>
        private void InitializeAppDataDirectory()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "InitializeAppDataDirectory");
            try
            {
                if (!Directory.Exists(this.RootApplicationDataPath))
                    Directory.CreateDirectory(this.RootApplicationDataPath);
                // The random file name avoids clashing with existing files, and the empty using
                // block only creates and closes the file before it is deleted again.
                string testFile = Path.Combine(this.RootApplicationDataPath, Path.GetRandomFileName());
                using (File.Create(testFile))
                {
                }
                File.Delete(testFile);
            }
            catch (Exception ex)
            {
                this.DisplayMessage(string.Format("InSync was unable to initialize the application data directory: {0}. Please contact your administrator to verify you have permission to modify this directory.", (object)this.RootApplicationDataPath), "Initialization Error", MessageBoxImage.Hand);
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to initialize application Directory: {0}", new object[] { ex });
                this.Shutdown(7);
                return;
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Deletes the files directly inside the temp folder and leaves subfolders alone. A file
        /// that cannot be deleted is logged as a warning and the loop moves on, so one locked file
        /// does not stop the purge. Runs during exit, after the subsystems are disposed.
        /// </summary>
        private void PurgeTemporaryDirectory()
        {
            DirectoryInfo directory = new DirectoryInfo(this.TempFolderPath);
            foreach (FileInfo file in directory.EnumerateFiles())
            {
                try
                {
                    File.Delete(file.FullName);
                }
                catch
                {
                    this.traceSource.TraceEvent(TraceEventType.Warning, 0, "Unable to purge temporary file: " + file.FullName);
                }
            }
        }

        /// <summary>
        /// First startup stage. It creates the service proxy, the crypto helpers and the
        /// subsystems, then registers listeners and initializes preferences, cache, versions and
        /// analytics. Subsystems constructed with this receive the application as their sink. There
        /// is no catch, so a failure reaches the caller after the Stop trace.
        /// </summary>
        private async Task CreateSubsystemsAsync()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "CreateSubsystemsAsync");
            try
            {
                // The proxy is initialized against the current server address before any subsystem
                // is created.
                Uri baseAddress = this.connectionSettingsSubsystem.CurrentServer.Address;
                this.serviceProxy = new Solridex.InSync.ServiceProxy.ServiceProxy();
                await this.serviceProxy.InitializeAsync(baseAddress);
                this.authenticationEncryption = new CryptoProvider(new byte[16], new byte[16], new byte[16], true);
                this.deviceUploadEncryptionSink = new EncryptionSinkWithoutSalt(new byte[16], new byte[16]);
                this.hashAlgorithm = HashProvider.Create(true);
                this.analyticsSubsystem = new Solridex.InSync.Subsystems.Analytics.AnalyticsSubsystem();
                this.versionSubsystem = new Solridex.InSync.Subsystems.Versions.VersionSubsystem(this);
                this.archiveManagement = new Solridex.InSync.Subsystems.Archive.ArchiveManagementSubsystem(this);
                this.systemTrayManagement = new Solridex.InSync.Subsystems.SystemTrayManagement.SystemTrayManagementSubsystem(this);
                this.cacheManagement = new CacheManagementSubsystem(this);
                this.deviceManagement = new DeviceManagementSubsystem(this);
                this.uploadManagement = new UploadManagementSubsystem(this);
                this.WindowsHookSubsystem = new Solridex.InSync.Subsystems.WindowsHook.WindowsHookSubsystem(this);
                this.sessionSubsystem = new Solridex.InSync.Subsystems.Session.SessionSubsystem();
                this.preferences = new Solridex.InSync.Subsystems.Preferences.PreferencesSubsystem(this);
                this.pacsSubsystem = new Solridex.InSync.Subsystems.PACS.PACSSubsystem();
                this.ticketSubsystem = new Solridex.InSync.Subsystems.Tickets.TicketSubsystem(this);
                this.microphoneManagementSubsystem = new Solridex.InSync.Subsystems.MicrophoneManagement.MicrophoneManagementSubsystem();
                this.audioPlayerSubsystem = new Solridex.InSync.Subsystems.AudioPlayer.AudioPlayerSubsystem();
                this.audioCuesSubsystem = new Solridex.InSync.Subsystems.AudioCues.AudioCuesSubsystem();
                this.footPedalSubsystem = new Solridex.InSync.Subsystems.FootPedals.FootPedalSubsystem();
                this.networkSubsystem = new Solridex.InSync.Subsystems.Network.NetworkSubsystem();

                this.databaseSubsystem = new Solridex.InSync.Subsystems.Database.DatabaseSubsystem();

                this.operationSubsystem = new Solridex.InSync.Subsystems.Operation.OperationSubsystem();
                this.jobSubsystem = new Solridex.InSync.Subsystems.Job.JobSubsystem();

                // The job subsystem notifies both the application and the PACS subsystem, so job
                // changes reach PACS directly without passing through the application.
                this.jobSubsystem.AddListener(this);
                this.jobSubsystem.AddListener(this.pacsSubsystem);

                this.pacsSubsystem.AddListener(this);

                this.uploadManagement.AddListener(this);
                this.audioPlayerSubsystem.AddListener(this);
                this.microphoneManagementSubsystem.AddListener(this);
                this.sessionSubsystem.AddListener(this);
                this.operationSubsystem.AddListener(this);

                // Preferences and cache are both initialized before the cache is registered as a
                // preferences listener, so the cache hears only changes made after its own
                // initialization.
                await this.preferences.InitializeAsync();
                await this.cacheManagement.InitializeAsync();
                this.preferences.AddListener(cacheManagement);
                this.preferences.AddListener(this);
                this.versionSubsystem.Initialize();
                await this.analyticsSubsystem.InitializeAsync();
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Second startup stage, run after version validation. It initializes the remaining
        /// subsystems in dependency order, tries an automatic login and rebuilds the recording
        /// cache if it is missing. It then optionally opens files and the home window, and lastly
        /// subscribes to global hot keys. Any exception shows a message, is tracked and shuts down
        /// with exit code 7.
        /// </summary>
        private async Task OnValidateApplicationVersionCompleteAsync()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnValidateApplicationVersionCompleteAsync");
            try
            {
                this.WindowsHookSubsystem.Initialize();
                this.preferences.AddListener(this.WindowsHookSubsystem);
                this.networkSubsystem.Initialize(this.Dispatcher);
                this.networkSubsystem.AddListener(this);
                await this.archiveManagement.InitializeAsync();
                // Session initialization takes preferences, analytics, the Windows hook and
                // operations, so all four are set up beforehand. Device management is registered
                // only after that, to hear session changes.
                this.sessionSubsystem.Initialize(this.preferences, this.analyticsSubsystem, this.WindowsHookSubsystem, this.operationSubsystem);
                this.sessionSubsystem.AddListener(this.deviceManagement);
                // Automatic login happens only when four conditions hold: a last user id is
                // stored, a remembered login exists for it, credentials can be built from it, and
                // RememberPassword is set. Any missing piece skips login silently.
                Uri lastUserId = this.preferences.LastUserId;
                if (lastUserId != null)
                {
                    Solridex.InSync.Subsystems.Preferences.Login rememberedLogin = this.preferences.GetRememberedLogin(lastUserId);
                    if (rememberedLogin != null)
                    {
                        Solridex.InSync.ViewModels.LoginCredentialsViewModel loginCredentials = ViewModelFactory.Create(rememberedLogin, this.authenticationEncryption);
                        // The login runs as an operation with ShouldWaitWhenBusy set, and startup
                        // awaits it before initializing the tray and the rest.
                        if (loginCredentials != null && loginCredentials.RememberPassword)
                            await this.operationSubsystem.ExecuteAsync(new Solridex.InSync.Subsystems.Operation.Operation()
                            {
                                Description = "Login",
                                ShouldWaitWhenBusy = true
                            }, (async delegate (Solridex.InSync.Subsystems.Operation.Operation op)
                            {
                                await this.LoginAsync(loginCredentials, LoginOptions.AttemptAutoLogin, op);
                            }));
                    }
                }
                this.systemTrayManagement.Initialize();
                // When the cache holds no recording dictations, it is seeded from the packages in
                // the recording folder using the device upload encryption sink.
                if (!this.cacheManagement.CacheExists(CacheTypes.RecordingDictations))
                    await PackageFiles.AddPackagesToCacheAsync(this.cacheManagement, this.RecordingFolderPath, this.deviceUploadEncryptionSink, CacheTypes.RecordingDictations);
                this.jobSubsystem.Initialize();
                await this.uploadManagement.InitializeAsync();
                this.deviceManagement.Initialize();
                this.ticketSubsystem.Initialize();
                // The audio player is initialized before audio cues and microphone management,
                // because both of those receive it.
                this.audioPlayerSubsystem.Initialize(this.Dispatcher, this.preferences, this.operationSubsystem);
                this.audioCuesSubsystem.Initialize(this.audioPlayerSubsystem, this.preferences);
                await this.microphoneManagementSubsystem.InitializeAsync(this.audioPlayerSubsystem, this.preferences, this.Dispatcher);
                await this.pacsSubsystem.InitializeAsync(this.preferences, this.WindowsHookSubsystem, this.analyticsSubsystem, this.operationSubsystem, this.Dispatcher);
                // Foot pedals are initialized with MainWindow, so the main window must exist by
                // this point.
                this.footPedalSubsystem.Initialize(this.MainWindow);
                this.footPedalSubsystem.AddListener(this);
                await this.databaseSubsystem.InitializeAsync(this.DatabaseFilePath);
                // Files are opened before the home window is shown, and each step depends on its
                // own startup flag.
                if (this.uploadfiles)
                    await this.OnOpenFilesAsync();
                if (this.displayHomeAtStartup)
                    await this.DisplayHomeWindowAsync(Solridex.InSync.Subsystems.Home.HomeTabs.Home);
                // The hot key handler is attached only after everything above has initialized, so
                // global keys are not acted on during startup.
                this.WindowsHookSubsystem.HotKeyActivity += new HotKeyActivityEventHandler(this.WindowsHookSubsystem_GlobalApplicationHotKeys);
                this.initializationComplete = true;
            }
            catch (Exception ex)
            {
                this.DisplayMessage("An error occurred while starting the application.", "Application Error", MessageBoxImage.Hand);
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while starting the application: {0}", new object[] { ex });
                this.analyticsSubsystem.TrackException(ex);
                this.Shutdown(7);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Handles a global hot key only when recording preferences enable global recording keys.
        /// The recording-window function starts a dictation; any other function runs only if a
        /// recording controller view model exists. SuppressKeyPress is set on every path before the
        /// first await, because this async void handler returns to its caller at that await.
        /// </summary>
        private async void WindowsHookSubsystem_GlobalApplicationHotKeys(object sender, HotKeyActivityEventArgs e)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "WindowsHookSubsystem_GlobalApplicationHotKeys");
            try
            {
                Solridex.InSync.ViewModels.RecordingPreferencesViewModel preferencesViewModel = this.preferences.GetRecordingPreferences();
                // Null-conditional access followed by GetValueOrDefault treats a missing
                // preferences object as false, meaning global keys are off.
                bool? nullable = preferencesViewModel?.UseGlobalRecordingKeys;
                bool valueOrDefault = nullable.GetValueOrDefault();
                RecordingControllerViewModel viewModel;
                if (valueOrDefault)
                {
                    // A null result means the key is not mapped to a recording function, so the
                    // key press is passed through.
                    RecordingFunction? recordingFunction = this.GetRecordingFunction(e.KeyCode, preferencesViewModel);
                    if (recordingFunction.HasValue)
                    {
                        if (recordingFunction.Value == RecordingFunction.RecordingWindow)
                        {
                            e.SuppressKeyPress = true;
                            await this.StartDictationAsync(true);
                        }
                        else
                        {
                            viewModel = this.recordingControllerViewModel;
                            if (viewModel != null)
                            {
                                e.SuppressKeyPress = true;
                                this.ExecuteRecordingFunction(recordingFunction.Value, viewModel, null);
                            }
                            else
                            {
                                e.SuppressKeyPress = false;
                            }
                        }
                    }
                    else
                    {
                        e.SuppressKeyPress = false;
                    }
                }
                else
                {
                    e.SuppressKeyPress = false;
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while processing a Global Application Key {0}", new object[] { ex });
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Shows an application message in a modal window and shuts down with exit code 7 when its
        /// ShutDown flag is true; a null flag counts as false. If the window cannot be shown, an
        /// error message box appears instead and the ShutDown flag is still honored.
        /// </summary>
        private void OnDisplayApplicationMessage(ApplicationMessageViewModel viewModel)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnValidateApplicationFailed");
            try
            {
                ApplicationMessageWindow applicationMessageWindow = new ApplicationMessageWindow() { ApplicationMessageViewModel = viewModel };
                this.analyticsSubsystem.TrackWindow(Solridex.InSync.Subsystems.Analytics.AnalyticsPages.ApplicationMessage, applicationMessageWindow);
                applicationMessageWindow.ShowDialog();
                if (viewModel.ShutDown.GetValueOrDefault())
                    this.Shutdown(7);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying an application message: {0}", new object[] { ex });
                this.analyticsSubsystem.TrackException(ex);
                this.DisplayMessage("An error occurred while displaying an application message.", "Application Error", MessageBoxImage.Hand);
                if (!viewModel.ShutDown.GetValueOrDefault())
                    return;
                this.Shutdown(7);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Shuts the application down in stages. It closes every window except the main one and
        /// waits for them to go. Then, inside one operation, it logs out, saves the cache, detaches
        /// listeners, disposes the subsystems and purges temp files, and only then closes the main
        /// window. Errors are traced, tracked and shown to the user rather than rethrown.
        /// </summary>
        private async Task ExitAppAsync()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "ExitAppAsync");
            try
            {
                foreach (Window window in Application.Current.Windows)
                {
                    bool flag = window != Application.Current.MainWindow;
                    if (flag)
                    {
                        try
                        {
                            window.Close();
                        }
                        catch (Exception ex)
                        {
                            this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while closing a window: {0}", new object[] { ex });
                            // A window that fails to close ends the exit attempt here; the finally
                            // block still traces Stop, and nothing has been disposed.
                            return;
                        }
                    }
                }
                // Allows up to three one-second waits for the closed windows to leave the
                // collection; the count of one left over is the main window. Cleanup runs only
                // while attempts stays above zero. If the count is already one, attempts stays 3;
                // if it drops during the first wait, attempts is 2. After a third wait attempts is
                // always 0, so nothing below runs.
                int attempts = 3;
                while (Application.Current.Windows.Count > 1 && attempts > 0)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1.0));
                    --attempts;
                }
                if (attempts > 0)
                {
                    Solridex.InSync.Subsystems.Operation.Operation operation = new Solridex.InSync.Subsystems.Operation.Operation()
                    {
                        Description = "Exiting Application",
                        ShouldWaitWhenBusy = true
                    };
                    // CancellationToken.None means the exit operation cannot be cancelled through
                    // a token.
                    await this.operationSubsystem.StartOperationAsync(operation, CancellationToken.None);
                    try
                    {
                        // Logout happens only when a session exists, and before the cache is
                        // saved, so the saved cache reflects the state after logout.
                        if (this.sessionSubsystem.GetCurrentSession() != null)
                            await this.LogoutAsync(operation);
                        await this.cacheManagement.SaveToDiskAsync();
                        // Listeners are removed before any subsystem is disposed, so the
                        // application, PACS, cache and hook subsystems are unregistered first.
                        this.jobSubsystem.RemoveListener(this.pacsSubsystem);
                        this.jobSubsystem.RemoveListener(this);
                        this.preferences.RemoveListener(this.cacheManagement);
                        this.preferences.RemoveListener(this.WindowsHookSubsystem);
                        this.pacsSubsystem.RemoveListener(this);
                        this.audioPlayerSubsystem.RemoveListener(this);
                        this.microphoneManagementSubsystem.RemoveListener(this);
                        this.uploadManagement.RemoveListener(this);
                        this.sessionSubsystem.RemoveListener(this);
                        this.operationSubsystem.RemoveListener(this);
                        this.pacsSubsystem.Dispose();
                        this.ticketSubsystem.Dispose();
                        this.deviceManagement.Dispose();
                        this.uploadManagement.Dispose();
                        this.archiveManagement.Dispose();
                        this.microphoneManagementSubsystem.Dispose();
                        this.systemTrayManagement.Dispose();
                        this.sessionSubsystem.Dispose();
                        this.WindowsHookSubsystem.Dispose();
                        this.versionSubsystem.Dispose();
                        this.cacheManagement.Dispose();
                        this.audioCuesSubsystem.Dispose();
                        this.audioPlayerSubsystem.Dispose();
                        this.preferences.Dispose();
                        this.singleInstanceSubsystem.Dispose();
                        this.serviceProxy.Dispose();
                        this.networkSubsystem.Dispose();
                        this.PurgeTemporaryDirectory();
                    }
                    finally
                    {
                        // Completing the operation in finally releases it even when cleanup
                        // throws; the exception then reaches the outer catch and the main window
                        // stays open.
                        await this.operationSubsystem.CompleteOperationAsync(operation);
                    }

                    this.MainWindow.Close();
                }
                return;
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while exiting the application: {0}", new object[] { ex });
                this.analyticsSubsystem.TrackException(ex);
                this.DisplayMessage("An error occurred while exiting the application.", "Exit Error", MessageBoxImage.Hand);
                return;
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Picks the owner for message boxes: the first visible window in a fixed priority order.
        /// The order is the login, recording settings, save prompt, schedule settings, view
        /// transcription, PACS field and compact recording windows. Next come windows owned by the
        /// home window, then the home window itself, then MainWindow. Null entries are skipped, and
        /// the result is null when no window is visible.
        /// </summary>
        private Window GetActiveWindow()
        {
            List<Window> windows = new List<Window>()
      {
        this.loginWindow,
        this.recordingSettingsWindow,
        this.saveOptionsPromptWindow,
        this.saveSecuritySettingsPromptWindow,
        this.scheduleSettingsWindow,
        this.viewTranscriptionWindow,
        this.pacsFieldWindow,
        this.recordingCompactWindow
      };
            if (this.homeWindow != null)
            {
                foreach (Window window in this.homeWindow.OwnedWindows)
                {
                    Window w = window;
                    // Skips owned windows that are already in the fixed list, so each window
                    // appears only once.
                    if (!windows.Any(i => i == w))
                        windows.Add(w);
                }
                windows.Add(this.homeWindow);
            }
            windows.Add(this.MainWindow);
            return windows.FirstOrDefault(window =>
            {
                if (window != null)
                    return window.IsVisible;
                return false;
            });
        }

        /// <summary>
        /// Shows a modal OK message box owned by the active window so that it stays in front of
        /// that window; with no visible window the box is shown unowned. In both cases the text is
        /// traced first.
        /// </summary>
        private void DisplayMessage(string message, string caption, MessageBoxImage image)
        {
            Window owner = this.GetActiveWindow();
            if (owner != null)
            {
                this.traceSource.TraceEvent(TraceEventType.Information, 0, "Message displayed for {0}: {1}", new object[] { owner.GetType().FullName, message });
                MessageBox.Show(owner, message, caption, MessageBoxButton.OK, image);
            }
            else
            {
                this.traceSource.TraceEvent(TraceEventType.Information, 0, "Message displayed without window: {0}", new object[] { message });
                MessageBox.Show(message, caption, MessageBoxButton.OK, image);
            }
        }
        #endregion
        #region IArchiveManagementSink Interface
        /// <summary>
        /// These explicit interface members give the archive subsystem the folder paths and the
        /// preferences subsystem it needs, forwarding to the application's own path properties and
        /// field.
        /// </summary>
        string IArchiveManagementSink.ArchiveFolderPath
        {
            get
            {
                return this.ArchiveFolderPath;
            }
        }

        string IArchiveManagementSink.DictationsFolderPath
        {
            get
            {
                return this.DictationsFolderPath;
            }
        }

        string IArchiveManagementSink.TempFolderPath
        {
            get
            {
                return this.TempFolderPath;
            }
        }

        PreferencesSubsystem IArchiveManagementSink.PreferencesSubsystem
        {
            get
            {
                return this.preferences;
            }
        }
        #endregion
    }
}
