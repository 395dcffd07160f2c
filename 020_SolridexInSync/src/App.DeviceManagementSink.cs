/*
 * Connects the device-management subsystem to the rest of the application. It hands that subsystem
 * shared services, settings and folders, and it turns the subsystem's events into changes to the
 * connected-device list, the ignore list kept in preferences, analytics records and system-tray
 * notifications. Most event handlers follow one pattern: trace a Start event, choose a title, text
 * and icon, pass a tray sink to systemTrayManagement.ShowNotification, and in finally trace a
 * Stop; in most of them a failure is traced, sent to analytics and shown in a message box. Device
 * configuration runs from login, to choosing between a legacy or full setup, to a wizard whose
 * sink listens to session events while the wizard is open. When a dictation has no client, a
 * non-modal prompt is shown and its view model is awaited until the user answers or the wait ends.
 */
using Solridex.DataFlow;
using Solridex.InSync.Common;
using Solridex.InSync.Properties;
using Solridex.InSync.Subsystems;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.DeviceConfiguration.ViewModels;
using Solridex.InSync.Windows.DeviceDictation;
using Solridex.InSync.Windows.DeviceDictation.ViewModels;
using Solridex.InSync.Wpf.Controls;
using Solridex.WpfPatterns;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace Solridex.InSync
{
    public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, Windows.Home.Sinks.IHomeControllerSink, Subsystems.Job.IJobSubsystemListener, Subsystems.Network.INetworkSubsystemListener, IOperationSubsystemSink, Subsystems.PACS.IPACSSubsystemListenerSink, Subsystems.Preferences.IPreferencesListenerSink, ISessionListenerSink, Subsystems.UploadManagement.IUploadListenerSink,
#pragma warning disable 618
        Subsystems.UploadManagement.IUploadManagementSink,
#pragma warning restore 618
        Subsystems.MicrophoneManagement.IMicrophoneManagementSubsystemListenerSink,
        Subsystems.Preferences.IPreferencesSink,
        Subsystems.SystemTrayManagement.ISystemTrayManagementSink,
        Subsystems.Tickets.ITicketSubsystemSink,
        Subsystems.Versions.IVersionSubsystemSink,
        Subsystems.WindowsHook.IWindowsHookSink
    {
        #region Device Management

        #region Device Management Subsystem

        int IDeviceManagementSink.UploadLimit
        {
            // Read from preferences on every access, so a changed preference is seen on the next
            // read without any notification.
            get { return preferences.UploadLimit; }
        }

        Subsystems.Session.SessionSubsystem IDeviceManagementSink.SessionSubsystem
        {
            get { return sessionSubsystem; }
        }

        HwndSource IDeviceManagementSink.HwndSource
        {
            // Worked out again on each read. PresentationSource.FromVisual returns null while
            // MainWindow is not presented, and the `as` cast returns null for a non-HWND source,
            // so callers can receive null, for example before the main window has been shown.
            get { return PresentationSource.FromVisual(MainWindow) as HwndSource; }
        }

        Subsystems.CacheManagement.CacheManagementSubsystem IDeviceManagementSink.CacheManagementSubsystem
        {
            get { return cacheManagement; }
        }

        Subsystems.WindowsHook.WindowsHookSubsystem IDeviceManagementSink.WindowsHookSubSystem
        {
            get { return WindowsHookSubsystem; }
        }

        Subsystems.Preferences.PreferencesSubsystem IDeviceManagementSink.preferences
        {
            get { return preferences; }
        }

        ServiceProxy.ServiceProxy IDeviceManagementSink.serviceProxy
        {
            get { return serviceProxy; }
        }

        Subsystems.Archive.ArchiveManagementSubsystem IDeviceManagementSink.ArchiveManagementSubsystem
        {
            get { return archiveManagement; }
        }

        string IDeviceManagementSink.DownloadFolderPath
        {
            // The device subsystem's download destination is the same folder the app uses as
            // UploadFolderPath. That is why OnDeviceDownloadsCompleted can start uploads right
            // after a download finishes.
            get { return UploadFolderPath; }
        }

        bool IDeviceManagementSink.IsDeviceIgnored(DeviceViewModel deviceViewModel)
        {
            // The argument must not be null, because Id is read for the trace before the try block
            // starts.
            traceSource.TraceEvent(TraceEventType.Start, 0, "IsDeviceIgnored, deviceid: {0}", deviceViewModel.Id);
            try
            {
                // The answer comes only from persisted preferences, not from
                // deviceViewModel.IsIgnored. A view model whose flag is out of step with
                // preferences is therefore judged by preferences.
                return preferences.HasIgnoredDevice(deviceViewModel.Id);
            }
            finally
            {
                // Pairs every Start trace with a Stop trace, even when the preferences lookup
                // throws. The exception still reaches the caller.
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IDeviceManagementSink.IgnoreDevice(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "IgnoreDevice, deviceID: {0}", deviceViewModel.Id);
            try
            {
                // Preferences are written before the view-model flag. If AddIgnoredDevice throws,
                // IsIgnored stays unchanged and the UI does not claim an ignore that was never
                // saved.
                preferences.AddIgnoredDevice(deviceViewModel.Id);
                deviceViewModel.IsIgnored = true;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IDeviceManagementSink.UnignoreDevice(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "UnignoreDevice, deviceID: {0}", deviceViewModel.Id);
            try
            {
                // Same order as IgnoreDevice: persist the removal first, then clear the flag, so a
                // failed write leaves the view model as it was.
                preferences.RemoveIgnoredDevice(deviceViewModel.Id);
                deviceViewModel.IsIgnored = false;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IDeviceManagementSink.OnInitializationFailed()
        {
            // The user sees the message before the exception is raised. Initialization failure is
            // fatal to the caller, unlike a device-factory failure.
            DisplayMessage("An error occurred while initializing the device management subsystem.", "Initialization Error", MessageBoxImage.Error);
            // Rethrown on purpose so the initialization path stops. No catch here turns this into
            // a notification.
            throw new InvalidOperationException("An error occurred while initializing the device management subsystem.");
        }

        void IDeviceManagementSink.OnInitializeDeviceFactoryFailed()
        {
            // A failed device factory only shows a message and does not throw, so initialization
            // continues without that factory.
            DisplayMessage("An error occurred while initializing a device factory.", "Device Factory Error", MessageBoxImage.Error);
        }

        async Task IDeviceManagementSink.OnDeviceConnectedAsync(DeviceManagementSubsystem sender, DeviceViewModel deviceViewModel)
        {
            // Records a connection for analytics, adds the device to ConnectedDevices and fetches
            // its details. Unless the device is in the ignore list, it then shows a clickable tray
            // balloon. The whole sequence is wrapped so that a failure is reported and never
            // reaches the subsystem.
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, deviceID: {1}", nameof(IDeviceManagementSink.OnDeviceConnectedAsync), deviceViewModel.Id);
            try
            {
                AnalyticsLabels e;
                // A null TypeId becomes the enum's default value. Any value not listed here, such
                // as InSyncWorkstation, is reported as RemovableMedia. The disconnect handler
                // lists InSyncWorkstation as its own case, which shows it is a different value
                // from the four matched here.
                switch (deviceViewModel.TypeId.GetValueOrDefault())
                {
                    case DeviceApiTypes.Grundig:
                        e = AnalyticsLabels.Grundig;
                        break;
                    case DeviceApiTypes.Olympus:
                        e = AnalyticsLabels.Olympus;
                        break;
                    case DeviceApiTypes.Philips:
                        e = AnalyticsLabels.Philips;
                        break;
                    case DeviceApiTypes.OlympusLegacy:
                        e = AnalyticsLabels.OlympusLegacy;
                        break;
                    default:
                        e = AnalyticsLabels.RemovableMedia;
                        break;
                }
                analyticsSubsystem.TrackEvent(AnalyticsEvents.Action, AnalyticsPropertyKeys.DeviceConnected, e);

                // The device is added before its details are fetched, so it appears in the list
                // even if GetDeviceAsync then throws. The catch below does not remove it.
                ConnectedDevices.Add(deviceViewModel);
                // Awaited before the ignore check, so the tray balloon appears only after the
                // device details have been loaded.
                await deviceManagement.GetDeviceAsync(deviceViewModel);
                // Called through the interface so the check is traced. Ignored devices are still
                // tracked and listed; only the notification is suppressed.
                if (!((IDeviceManagementSink)this).IsDeviceIgnored(deviceViewModel))
                {
                    string title = "Device Connected";
                    string toolTipText = "InSync has detected a device that has been connected to your system. \n\nClick here to view your devices.";
                    System.Windows.Forms.ToolTipIcon infoIcon = System.Windows.Forms.ToolTipIcon.Info;
                    // This sink is given the App instance, unlike the disconnect and failure
                    // sinks, which take no arguments.
                    DeviceConnectedTrayNotificationSink deviceConnectedTrayNotificationSink = new DeviceConnectedTrayNotificationSink(this);
                    systemTrayManagement.ShowNotification(deviceConnectedTrayNotificationSink, title, toolTipText, infoIcon);
                }
            }
            catch (Exception ex)
            {
                // A failure in GetDeviceAsync also lands here and is reported as a notification
                // error. The exception is swallowed, so the returned Task completes normally.
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        async Task DisplayConfigurationWizardAsync(bool LegacyConfigurationWizard, ConfigureDeviceViewModel configureDeviceViewModel)
        {
            // Preselects the first device folder, builds the wizard window with a session-aware
            // sink, and then either finishes it at once in legacy mode or starts the step-by-step
            // flow.
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DisplayConfigurationWizardAsync));
            try
            {
                // FirstOrDefault leaves SelectedFolder null when the device has no folders.
                configureDeviceViewModel.SelectedFolder = configureDeviceViewModel.Device.Folders.FirstOrDefault();

                var wizardSink = new ConfigurationWizardSink(this, configureDeviceViewModel);
                // The sink starts receiving session events here. The Closed handler below removes
                // it, so it only listens while the wizard window exists.
                sessionSubsystem.AddListener(wizardSink);

                Wizard wizard = new Wizard
                {
                    DataContext = configureDeviceViewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Sink = wizardSink,
                    Owner = MainWindow,
                };
                // Without this removal the session subsystem would keep calling the sink after the
                // wizard is gone.
                wizard.Closed += (sender, e) => sessionSubsystem.RemoveListener(wizardSink);
                analyticsSubsystem.TrackWindow(AnalyticsPages.ConfigurationWizard, wizard);

                // Legacy mode awaits FinishAsync, so the caller's Task completes only after the
                // wizard finishes. Otherwise the method returns once the wizard has started, while
                // the user is still working through it.
                if (LegacyConfigurationWizard)
                {
                    // Bypass the wizard and jump right into the device configuration settings
                    wizard.Height = 300;
                    wizard.Width = 500;
                    wizard.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    wizard.Show();
                    // An exception from FinishAsync propagates to
                    // StartDeviceConfigurationWizardAsync, whose catch reports it through
                    // OnDeviceConfigurationFailed.
                    await wizard.FinishAsync();
                }
                else
                {
                    wizard.Show();
                    // Start is called only after Show, so the wizard window already exists when
                    // the sink begins driving it.
                    wizardSink.Start(wizard);
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public async Task StartDeviceConfigurationWizardAsync(ConfigureDeviceViewModel configureDeviceViewModel)
        {
            // Makes sure a user session exists, then decides between a legacy or full
            // configuration before showing the wizard. Every failure is reported to
            // deviceManagement and not rethrown.
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(StartDeviceConfigurationWizardAsync));
            try
            {
                // A null session means no user signed in. The subsystem is told the configuration
                // was cancelled, and nothing else happens.
                UserSessionViewModel userSessionViewModel = await LoginAsCurrentOrNewUserAsync(LoginOptions.None, operationSubsystem);
                if (userSessionViewModel == null)
                {
                    deviceManagement.OnDeviceConfigurationCancelled();
                    return;
                }

                // The session is added to the list and made current before any configuration is
                // created, because the configuration steps below receive this view model.
                configureDeviceViewModel.UserSessions.Add(userSessionViewModel);
                configureDeviceViewModel.CurrentSession = userSessionViewModel;

                // Decision example: IsConfigured true gives the full wizard, whatever the legacy
                // flag says. A legacy configuration whose folders pass validation gives the legacy
                // fast path. A legacy configuration that fails validation, or a device with no
                // configuration at all, gets new unconfigured configurations and the full wizard.
                bool legacyConfig;
                // Is it already configured the new way?
                if (configureDeviceViewModel.Device.IsConfigured)
                {
                    legacyConfig = false;
                }
                // Is it already configured via registry keys?
                else if (configureDeviceViewModel.Device.IsLegacyConfigured)
                {
                    // Check that the folders exist
                    if (deviceManagement.LegacyDeviceConfigurationValid(configureDeviceViewModel))
                    {
                        // Only this branch sets legacyConfig to true, so the wizard is bypassed
                        // only when the legacy folders were validated.
                        legacyConfig = true;
                        // Set the new policy
                        deviceManagement.CreateLegacyDeviceConfiguration(configureDeviceViewModel);
                    }
                    else
                    {
                        // Error. Probably folders aren't there. Do it all the hard way
                        legacyConfig = false;
                        // Create the new configuration
                        deviceManagement.CreateUnconfiguredConfigurations(configureDeviceViewModel);
                    }
                }
                // Not configured at all. Do it the hard way
                else
                {
                    legacyConfig = false;
                    // Create the new configuration
                    deviceManagement.CreateUnconfiguredConfigurations(configureDeviceViewModel);
                }

                // Now bring up the Wizard
                await DisplayConfigurationWizardAsync(legacyConfig, configureDeviceViewModel);
            }
            catch (Exception ex)
            {
                // This catches errors from login, configuration creation and an awaited legacy
                // FinishAsync. The subsystem is told through OnDeviceConfigurationFailed, and the
                // exception does not reach the caller.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(StartDeviceConfigurationWizardAsync), ex);
                analyticsSubsystem.TrackException(ex);
                deviceManagement.OnDeviceConfigurationFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IDeviceManagementSink.OnDeviceDisconnected(DeviceManagementSubsystem sender, DeviceViewModel device)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDisconnected, deviceID: {0}", device.Id);
            try
            {
                switch (device.TypeId.GetValueOrDefault())
                {
                    case DeviceApiTypes.Philips:
                        break;
                    case DeviceApiTypes.Olympus:
                        break;
                    case DeviceApiTypes.Grundig:
                        break;
                    case DeviceApiTypes.InSyncWorkstation:
                        break;
                    case DeviceApiTypes.OlympusLegacy:
                        break;
                }
                // Removed before the ignore check. That check reads preferences only, so the
                // removal does not affect it.
                ConnectedDevices.Remove(device);

                // Ignored devices are removed from the list silently; others get a plain balloon.
                if (!((IDeviceManagementSink)this).IsDeviceIgnored(device))
                {
                    string title = "Device Disconnected";
                    string toolTipText = "InSync finished disconnecting your device.";
                    System.Windows.Forms.ToolTipIcon infoIcon = System.Windows.Forms.ToolTipIcon.Info;
                    // This sink takes no arguments, unlike the connected sink, which is given the
                    // App instance.
                    DeviceDisconnectedTrayNotificationSink deviceDisconnectedTrayNotificationSink = new DeviceDisconnectedTrayNotificationSink();
                    systemTrayManagement.ShowNotification(deviceDisconnectedTrayNotificationSink, title, toolTipText, infoIcon);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        void IDeviceManagementSink.OnDictationReadFailed(Exception ex)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnDictationReadFailed");
            try
            {
                string title = "Device Dictation Read Failed";
                // The exception's Message becomes the balloon text. A null ex throws here, and the
                // catch below reports it as a notification error.
                string toolTipText = ex.Message;
                System.Windows.Forms.ToolTipIcon infoIcon = System.Windows.Forms.ToolTipIcon.Warning;
                DownloadingDictationsTrayNotificationSink downloadingDictationsTrayNotificationSink = new DownloadingDictationsTrayNotificationSink();
                systemTrayManagement.ShowNotification(downloadingDictationsTrayNotificationSink, title, toolTipText, infoIcon);
            }
            catch (Exception ex2)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex2);
                analyticsSubsystem.TrackException(ex2);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IDeviceManagementSink.OnDeviceConnectFailed()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceConnectFailed");
            try
            {
                // Fixed text with an Error icon. No device details are passed to this handler, so
                // the balloon cannot name the device.
                DeviceConnectedFailedTrayNotificationSink deviceConnectedFailedTrayNotificationSink = new DeviceConnectedFailedTrayNotificationSink();
                string title = "Device Connect Failed";
                string toolTipText = "An error occurred while connecting a device.";
                System.Windows.Forms.ToolTipIcon infoIcon = System.Windows.Forms.ToolTipIcon.Error;
                systemTrayManagement.ShowNotification(deviceConnectedFailedTrayNotificationSink, title, toolTipText, infoIcon);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IDeviceManagementSink.OnDeviceDisconnectFailed()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDisconnectFailed");
            try
            {
                // Mirrors OnDeviceConnectFailed for the disconnect path, again with no device
                // details.
                DeviceDisconnectedFailedTrayNotificationSink deviceDisconnectedFailedTrayNotificationSink = new DeviceDisconnectedFailedTrayNotificationSink();
                string title = "Device Disconnect Failed";
                string toolTipText = "An error occurred while disconnecting a device.";
                System.Windows.Forms.ToolTipIcon infoIcon = System.Windows.Forms.ToolTipIcon.Error;
                systemTrayManagement.ShowNotification(deviceDisconnectedFailedTrayNotificationSink, title, toolTipText, infoIcon);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IDeviceManagementSink.OnDeviceDownloadsInProgress(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDownloadsInProgress");
            try
            {
                string title;
                string toolTipText;
                // deviceViewModel may be null. A null device, or a null TypeId through lifted
                // equality, falls through to the download wording. Only InSyncWorkstation devices
                // get the upload-preparation wording.
                if (deviceViewModel != null && deviceViewModel.TypeId == DeviceApiTypes.InSyncWorkstation)
                {
                    title = "Upload preparation failed";
                    toolTipText = "InSync could not prepare your files for upload because another operation is in progress. Please try again later.";
                }
                else
                {
                    title = "Download Failed";
                    toolTipText = "InSync could not start the download because another operation is in progress. Please try again later.";
                }
                System.Windows.Forms.ToolTipIcon infoIcon = System.Windows.Forms.ToolTipIcon.Warning;
                DownloadingDictationsTrayNotificationSink downloadingDictationsTrayNotificationSink = new DownloadingDictationsTrayNotificationSink();
                systemTrayManagement.ShowNotification(downloadingDictationsTrayNotificationSink, title, toolTipText, infoIcon);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Device may be null and then gets the download wording. downloadProgressViewModel itself
        /// is dereferenced inside the try, so a null argument is reported as a notification error.
        /// </summary>
        void IDeviceManagementSink.OnDeviceDownloadsStarted(DownloadProgressViewModel downloadProgressViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDownloadsStarted");
            try
            {
                string title;
                string toolTipText;
                if (downloadProgressViewModel.Device != null && downloadProgressViewModel.Device.TypeId == DeviceApiTypes.InSyncWorkstation)
                {
                    title = "Preparing files for upload";
                    toolTipText = "InSync is preparing your files for upload.";
                }
                else
                {
                    title = "Downloading dictations";
                    toolTipText = "InSync is downloading dictations from your device.";
                }
                System.Windows.Forms.ToolTipIcon infoIcon = System.Windows.Forms.ToolTipIcon.Info;
                DownloadingDictationsTrayNotificationSink downloadingDictationsTrayNotificationSink = new DownloadingDictationsTrayNotificationSink();
                systemTrayManagement.ShowNotification(downloadingDictationsTrayNotificationSink, title, toolTipText, infoIcon);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IDeviceManagementSink.OnDeviceDownloadsCompleted(DownloadProgressViewModel downloadProgressViewModel)
        {
            // This handler has no catch. Exceptions from analytics, ShowNotification or
            // InitiateUploads reach the caller instead of a message box, unlike the other
            // handlers.
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDownloadsCompleted");
            try
            {
                // The success counterpart of the OperationFailed event recorded in
                // OnDeviceDownloadsFailed.
                analyticsSubsystem.TrackEvent(AnalyticsEvents.Operation, AnalyticsPropertyKeys.OperationSucceeded, AnalyticsLabels.DownloadDictations);

                string title;
                string toolTipText;
                // Display time example: a workstation, or a device with an inactive client, keeps
                // the balloon for 10 seconds. A device download with no inactive client sets it to
                // 30 seconds, leaving time to read that disconnecting is now possible.
                TimeSpan hideAfterDuration = TimeSpan.FromSeconds(10);
                if (downloadProgressViewModel.Device != null && downloadProgressViewModel.Device.TypeId == DeviceApiTypes.InSyncWorkstation)
                {
                    title = "Upload preparation complete";
                    // Comparing with true means only a true value picks the partial-success text.
                    // False, or null if the flag is nullable, gives the plain completion text.
                    if (downloadProgressViewModel.HasInactiveClient == true)
                    {
                        toolTipText = "InSync completed preparing your files for upload, but some files could not be prepared because the client is inactive. Please verify the client and try again.";
                    }
                    else
                    {
                        toolTipText = "InSync completed preparing your files for upload.";
                    }
                }
                else
                {
                    title = "Downloading dictations complete";
                    if (downloadProgressViewModel.HasInactiveClient == true)
                    {
                        toolTipText = "InSync completed downloading dictations from your device, but some dictations could not be downloaded because the client is inactive. Please verify the client and try again.";
                    }
                    else
                    {
                        toolTipText = "InSync completed downloading dictations from your device. It is now safe to disconnect your device.";
                        hideAfterDuration = TimeSpan.FromSeconds(30);
                    }
                }

                System.Windows.Forms.ToolTipIcon infoIcon = System.Windows.Forms.ToolTipIcon.Info;
                DownloadingDictationsTrayNotificationSink downloadingDictationsTrayNotificationSink = new DownloadingDictationsTrayNotificationSink();
                // Uses the overload that takes a display duration, so the value chosen above
                // applies; the other handlers use the overload without one.
                systemTrayManagement.ShowNotification(downloadingDictationsTrayNotificationSink, title, toolTipText, hideAfterDuration, infoIcon);
                // Called after the notification. Downloads are written to the folder exposed as
                // UploadFolderPath, so this hands the new files to upload management.
                uploadManagement.InitiateUploads();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IDeviceManagementSink.OnDeviceDownloadsCancelled(DownloadProgressViewModel downloadProgressViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDownloadsCancelled");
            try
            {
                string title;
                string toolTipText;
                if (downloadProgressViewModel.Device != null && downloadProgressViewModel.Device.TypeId == DeviceApiTypes.InSyncWorkstation)
                {
                    title = "Upload preparation canceled";
                    toolTipText = "InSync has canceled preparing your files for upload.";
                }
                else
                {
                    title = "Downloading canceled";
                    toolTipText = "InSync has canceled downloading dictations from your device.";
                }
                // A cancellation uses a Warning icon and, unlike success and failure, records no
                // analytics operation event.
                System.Windows.Forms.ToolTipIcon infoIcon = System.Windows.Forms.ToolTipIcon.Warning;
                CancelledDownloadingDictationsTrayNotificationSink cancelledDownloadingDictationsTrayNotificationSink = new CancelledDownloadingDictationsTrayNotificationSink();
                systemTrayManagement.ShowNotification(cancelledDownloadingDictationsTrayNotificationSink, title, toolTipText, infoIcon);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IDeviceManagementSink.OnDeviceDownloadsFailed(DownloadProgressViewModel downloadProgressViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDownloadsFailed");
            try
            {
                // Recorded before the notification is built, so the failure is counted even if
                // showing the balloon fails.
                analyticsSubsystem.TrackEvent(AnalyticsEvents.Operation, AnalyticsPropertyKeys.OperationFailed, AnalyticsLabels.DownloadDictations);

                string title;
                string toolTipText;
                if (downloadProgressViewModel.Device != null && downloadProgressViewModel.Device.TypeId == DeviceApiTypes.InSyncWorkstation)
                {
                    title = "Upload preparation failed";
                    toolTipText = "An error occurred while preparing your files for upload.";
                }
                else
                {
                    title = "Downloading failed";
                    toolTipText = "An error occurred while downloading dictations from your device.";
                }
                System.Windows.Forms.ToolTipIcon infoIcon = System.Windows.Forms.ToolTipIcon.Error;
                DownloadingDictationsFailedTrayNotificationSink downloadingDictationsFailedTrayNotificationSink = new DownloadingDictationsFailedTrayNotificationSink();
                systemTrayManagement.ShowNotification(downloadingDictationsFailedTrayNotificationSink, title, toolTipText, infoIcon);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        async Task<ClientViewModel> IDeviceManagementSink.OnDeviceDictationMissingClientAsync(DownloadProgressViewModel downloadProgressViewModel, CancellationToken cancellationToken)
        {
            // Shows a non-modal client picker and awaits its view model. It returns the chosen
            // client, or null when the user closes or does not apply, and updates
            // downloadProgressViewModel.DefaultClient to match.
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDictationMissingClientAsync");
            try
            {
                PromptForClientViewModel promptForClientViewModel = CreatePromptForClientViewModel(downloadProgressViewModel);

                PromptForClientWindow window = new PromptForClientWindow
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Owner = MainWindow,
                    PromptForClientViewModel = promptForClientViewModel,
                };

                analyticsSubsystem.TrackWindow(AnalyticsPages.DictationMissingClient, window);

                // A user closing the window counts as a cancel: IsApplied is set to false and
                // IsDone to true, which ends the wait below. The IsDone guard stops a result the
                // user has already applied from being overwritten when the window is later closed
                // in code.
                EventHandler closedDelegate = (a, b) =>
                {
                    if (!promptForClientViewModel.IsDone)
                    {
                        promptForClientViewModel.IsApplied = false;
                        promptForClientViewModel.IsDone = true;
                    }
                };
                window.Closed += closedDelegate;
                // Show is non-modal, and the await below hands control back to the caller, so the
                // UI stays responsive while the prompt is open.
                window.Show();

                try
                {
                    // Whether this returns or throws, for example when cancellationToken fires,
                    // the finally block below closes the window.
                    await promptForClientViewModel.WaitUntilDoneAsync(cancellationToken);
                }
                finally
                {
                    // The window is closed before the handler is detached, so Closed still runs.
                    // If the wait ended without an answer, IsDone is still false and the prompt is
                    // marked not applied.
                    window.Close();
                    window.Closed -= closedDelegate;
                }

                // A client counts only when IsApplied is true. A selection left in place after a
                // cancel is ignored.
                ClientViewModel selectedClient = promptForClientViewModel.IsApplied ? promptForClientViewModel.SelectedClient : null;
                if (selectedClient == null)
                {
                    // A cancel also clears any DefaultClient stored earlier, so a previous
                    // apply-all choice is not kept afterwards.
                    downloadProgressViewModel.DefaultClient = null;
                    return null;
                }
                if (promptForClientViewModel.ApplyAll == true)
                {
                    // With ApplyAll set, the choice is stored as DefaultClient. Otherwise
                    // DefaultClient keeps its current value and only this call gets the client.
                    downloadProgressViewModel.DefaultClient = selectedClient;
                }
                return selectedClient;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        #endregion Device Management Subsystem
        #endregion Device Management
    }
}
