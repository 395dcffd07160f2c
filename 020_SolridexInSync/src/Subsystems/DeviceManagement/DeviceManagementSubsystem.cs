/*
 * Tracks recorder devices that connect to the workstation, keeps one view model per connected
 * device, and drives both device configuration and dictation downloads. Initialize builds a
 * DeviceManager, loads device factories from several assemblies and wires factory and Windows hook
 * events, so connect and disconnect notifications update the deviceViewModels dictionary and are
 * passed on to the sink. Configuration runs in two steps: PrepareConfigurationAsync clones the
 * device into configureDeviceViewModel, and UpdateConfigurationAsync pushes the edited folder tree
 * to the service before writing it to the device. Downloads fetch device data from the server or
 * the local cache, check each dictation's size and fields (asking the user where needed), package
 * it into the download folder and queue it for upload. The configureDeviceViewModel and
 * downloadProgressViewModel fields each hold at most one running operation, and the completion
 * handlers set them back to null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using Solridex.Encryption;
using Solridex.InSync.Common;
using Solridex.InSync.Devices;
using Solridex.InSync.Devices.Workstation;
using Solridex.InSync.Packages;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.DeviceConfiguration.ViewModels;
using Solridex.InSync.Windows.DeviceDictation;
using Solridex.InSync.Windows.DeviceDictation.ViewModels;
using Solridex.Veracode.Cleansers;

namespace Solridex.InSync.Subsystems.DeviceManagement
{
    /// <summary>
    /// Every UI notification, service call and cache access goes through the sink. The
    /// ISessionListenerSink implementation at the end lets session changes reach an active download
    /// run.
    /// </summary>
    public class DeviceManagementSubsystem : ISessionListenerSink
    {
        /// <summary>
        /// Host object set once in the constructor. It supplies the service proxy, cache, archive
        /// and hook subsystems and the preferences, and it receives every success and failure
        /// notification raised here.
        /// </summary>
        private readonly IDeviceManagementSink sink;

        /// <summary>
        /// Named after the runtime type's full name, so trace configuration can target this
        /// subsystem by that name. Most methods pair a Start event with a Stop event in a finally
        /// block, so a Stop is written even when the method throws.
        /// </summary>
        private readonly TraceSource traceSource;

        /// <summary>
        /// Created in Initialize, and Dispose dereferences it, so Dispose expects Initialize to
        /// have run first.
        /// </summary>
        private DeviceManager deviceManager;

        /// <summary>
        /// Set to true in Initialize and then follows the hook's SessionChanged event. While it is
        /// false, connect events are dropped and DownloadDictationsAsync returns without starting a
        /// run.
        /// </summary>
        private bool isActiveSession;

        /// <summary>
        /// Non-null only while a download run is active. DownloadDictationsAsync refuses to start a
        /// second run while it is set. VerifyDictationSizeAsync and VerifyDictationAsync read
        /// defaults from it, and OnDeviceDownloadsDone sets it back to null.
        /// </summary>
        private DownloadProgressViewModel downloadProgressViewModel;

        /// <summary>
        /// Non-null while a configuration is in progress. PrepareConfigurationAsync sets it, and
        /// the Cancelled, Failed and Complete handlers clear it. OnDeviceConfigurationAddUserFailed
        /// dereferences it without a check, so it may only be called during a configuration.
        /// </summary>
        private ConfigureDeviceViewModel configureDeviceViewModel;

        /// <summary>
        /// Keyed by device Id. A connect with an Id that is already present replaces the entry, and
        /// a disconnect removes it. Devices filters this dictionary down to connected entries.
        /// </summary>
        private Dictionary<string, DeviceViewModel> deviceViewModels =
            new Dictionary<string, DeviceViewModel>();

        /// <summary>
        /// Only stores the sink and creates the trace source. No device work happens until
        /// Initialize is called.
        /// </summary>
        public DeviceManagementSubsystem(IDeviceManagementSink sink)
        {
            this.sink = sink;
            traceSource = new TraceSource(GetType().FullName);
        }

        /// <summary>
        /// Must run before any member that touches deviceManager. Failures are not thrown to the
        /// caller; they are reported through OnException and OnInitializationFailed.
        /// </summary>
        public void Initialize()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "Initialize");

            try
            {
                var sink = this.sink;
                // Read once, so all five factory loads receive the same startup-registration flag.
                var registerDevicesOnStartup = sink.RegisterDevicesOnStartup;
                // The session is assumed active at startup until the hook reports a change.
                isActiveSession = true;
                sink.WindowsHookSubSystem.SessionChanged += WindowsHookSubSystem_SessionChanged;
                sink.WindowsHookSubSystem.OpenFileMessageReceived +=
                    WindowsHookSubSystem_OpenFileMessageReceived;
                // All manager handlers are attached before any factory is loaded, so events raised
                // while the factories load reach them.
                deviceManager = new DeviceManager();
                deviceManager.DeviceFactoryAdded +=
                    DeviceManager_DeviceFactoryAdded;
                deviceManager.DeviceConnected +=
                    DeviceManager_DeviceConnected;
                deviceManager.DeviceDisconnected +=
                    DeviceManager_DeviceDisconnected;
                deviceManager.DeviceConnectedFailed += deviceManager_DeviceConnectedFailed;
                deviceManager.DeviceDisconnectedFailed += deviceManager_DeviceDisconnectedFailed;
                // Each call names an assembly and passes the hook window's handle. All five loads
                // share one try block, so if one throws, the loads after it are skipped and
                // initialization is reported as failed.
                deviceManager.LoadDeviceFactoriesFromAssembly(
                    "Solridex.InSync.Devices.RemovableMedia",
                    sink.HwndSource.Handle, registerDevicesOnStartup);
                deviceManager.LoadDeviceFactoriesFromAssembly(
                    "Solridex.InSync.Devices.Olympus", sink.HwndSource.Handle,
                    registerDevicesOnStartup);
                deviceManager.LoadDeviceFactoriesFromAssembly(
                    "Solridex.InSync.Devices.Philips", sink.HwndSource.Handle,
                    registerDevicesOnStartup);
                deviceManager.LoadDeviceFactoriesFromAssembly(
                    "Solridex.InSync.Devices.Olympus.Legacy", sink.HwndSource.Handle,
                    registerDevicesOnStartup);
                deviceManager.LoadDeviceFactoriesFromAssembly(
                    "Solridex.InSync.Devices.Grundig", sink.HwndSource.Handle,
                    registerDevicesOnStartup);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error initializating Device Managment subsystem: {0}", ex);
                sink.OnException(ex);
                sink.OnInitializationFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void WindowsHookSubSystem_SessionChanged(object sender, SessionChangedEventArgs e)
        {
            // Only the flag is updated. Devices that are already connected and downloads that are
            // already running are left as they are.
            isActiveSession = e.IsCurrentSessionActive; }

        /// <summary>
        /// The handler is async void, so any exception it let escape would be rethrown on the
        /// synchronization context. The empty catch keeps a failure in the sink's handler inside
        /// this method.
        /// </summary>
        private async void WindowsHookSubSystem_OpenFileMessageReceived(object sender, EventArgs e)
        {
            try
            {
                await sink.OnOpenFileMessageReceivedAsync();
            }
            catch { }
        }

        public void Dispose()
        {
            deviceManager.Dispose();
        }

        /// <summary>
        /// Filtered lazily on each enumeration. Changing deviceViewModels while a caller enumerates
        /// throws InvalidOperationException, so callers that await inside the loop take a snapshot
        /// first, as InitiateDeviceDownloadsAsync does with ToList.
        /// </summary>
        public IEnumerable<DeviceViewModel> Devices
        {
            get
            {
                foreach (var kvp in deviceViewModels)
                {
                    if (kvp.Value.IsConnected)
                    {
                        yield return kvp.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Considers only devices that are both configured and registered, and stops at the first
        /// one with dictations. Reading this property calls Repopulate on each such device it
        /// reaches, so it refreshes device contents as a side effect.
        /// </summary>
        public bool DictationsAvailableForDownload
        {
            get
            {
                foreach (var deviceViewModel in Devices)
                {
                    if (!deviceViewModel.IsConfigured || !deviceViewModel.IsRegistered)
                    {
                        continue;
                    }
                    deviceViewModel.Repopulate();
                    if (deviceViewModel.HasDictations)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Called once per loaded factory. It subscribes four lambdas to the hook's device and
        /// drive events, so a single hook event is forwarded to every factory loaded so far.
        /// </summary>
        private void AddManualDeviceFactoryEvents(IDeviceFactory deviceFactory)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "AddManualDeviceFactoryEvents");
            try
            {
                // Each lambda catches its own exceptions. A multicast event stops at the first
                // handler that throws, so without these catches one failing factory would keep
                // later factories from seeing the event.
                sink.WindowsHookSubSystem.DeviceAdded +=
                    (a_, b_) =>
                    {
                        try
                        {
                            deviceFactory.OnDeviceAdded();
                        }
                        catch (Exception ex)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0,
                                "An error occurred while connecting a device: {0}", ex);
                            sink.OnException(ex);
                            sink.OnDeviceConnectFailed();
                        }
                    };
                sink.WindowsHookSubSystem.DeviceRemoved +=
                    (a_, b_) =>
                    {
                        try
                        {
                            deviceFactory.OnDeviceRemoved();
                        }
                        catch (Exception ex)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0,
                                "An error occurred while disconnecting a device: {0}", ex);
                            sink.OnException(ex);
                            sink.OnDeviceDisconnectFailed();
                        }
                    };
                // Drive events carry the drive letter, which is passed to the factory so it can
                // decide whether that drive is one of its devices.
                sink.WindowsHookSubSystem.DriveAdded +=
                    (senderDriveInfo, e) =>
                    {
                        try
                        {
                            deviceFactory.OnDriveAdded(e.DriveLetter);
                        }
                        catch (Exception ex)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0,
                                "An error occurred while connecting a device: {0}", ex);
                            sink.OnException(ex);
                            sink.OnDeviceConnectFailed();
                        }
                    };
                sink.WindowsHookSubSystem.DriveRemoved +=
                    (senderDriveInfo, e) =>
                    {
                        try
                        {
                            deviceFactory.OnDriveRemoved(e.DriveLetter);
                        }
                        catch (Exception ex)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0,
                                "An error occurred while disconnecting a device: {0}", ex);
                            sink.OnException(ex);
                            sink.OnDeviceDisconnectFailed();
                        }
                    };
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #region Legacy

        /// <summary>
        /// Turns legacy settings stored on the device into configuration options for the root
        /// folder and, recursively, its subfolders, all under the current session's client.
        /// </summary>
        internal void CreateLegacyDeviceConfiguration(
            ConfigureDeviceViewModel configureDeviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0,
                nameof(CreateLegacyDeviceConfiguration));

            try
            {
                var deviceViewModel = configureDeviceViewModel.Device;
                // Only the first folder is treated as the root. If the device has no folders, this
                // is null and CreateLegacyFolderConfiguration returns at once.
                var deviceRootFolderViewModel = deviceViewModel.Folders.FirstOrDefault();
                var deviceClientViewModel = configureDeviceViewModel.CurrentSession.User.Client;
                // A blank LegacyUser becomes a "Prompt for User" entry carrying the PromptForValue
                // sentinel Id. Otherwise the user is looked up in the cache by that value and the
                // session client's Id.
                var deviceUserViewModel =
                    string.IsNullOrWhiteSpace(deviceViewModel.DeviceObject.LegacyUser)
                        ? new UserViewModel
                        {
                            Name = new NameViewModel { DisplayName = "Prompt for User" },
                            Id = Uris.PromptForValue
                        }
                        : sink.CacheManagementSubsystem.GetUser(
                            deviceViewModel.DeviceObject.LegacyUser,
                            deviceClientViewModel.Id);
                CreateLegacyFolderConfiguration(
                    configureDeviceViewModel,
                    deviceRootFolderViewModel,
                    deviceClientViewModel,
                    deviceUserViewModel);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Clears the folder's options and adds at most one option, only when the folder has a
        /// legacy configuration, then recurses into subfolders. Only the top call receives a user:
        /// subfolders are passed null, so their options keep whatever User the new option starts
        /// with.
        /// </summary>
        private void CreateLegacyFolderConfiguration(
            ConfigureDeviceViewModel configureDeviceViewModel,
            DeviceFolderViewModel deviceFolderViewModel,
            ClientViewModel deviceClient, UserViewModel deviceUser)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(CreateLegacyFolderConfiguration));
            try
            {
                if (deviceFolderViewModel == null)
                {
                    return;
                }

                // Runs before the legacy check, so a folder without legacy settings ends up with
                // no options at all.
                deviceFolderViewModel.ConfigurationOptions.Clear();
                if (deviceFolderViewModel.folderObject.HasLegacyConfiguration)
                {
                    var deviceFolderConfigurationOptionViewModel =
                        new DeviceFolderConfigurationOptionViewModel { Client = deviceClient };
                    if (deviceUser != null)
                        deviceFolderConfigurationOptionViewModel.User = deviceUser;
                    // IsStat is copied only when the device stored a value, so the option keeps
                    // its default otherwise.
                    if (deviceFolderViewModel.folderObject.IsStat.HasValue)
                        deviceFolderConfigurationOptionViewModel.IsStat =
                            deviceFolderViewModel.folderObject.IsStat;
                    // After the null check, GetValueOrDefault returns the stored location value,
                    // which is looked up in the cache.
                    if (deviceFolderViewModel.folderObject.LegacyLocation != null)
                        deviceFolderConfigurationOptionViewModel.Location =
                            sink.CacheManagementSubsystem.GetLocation(
                                deviceFolderViewModel.folderObject.LegacyLocation.GetValueOrDefault());
                    if (!string.IsNullOrWhiteSpace(
                            deviceFolderViewModel.folderObject.LegacyDocumentType))
                        deviceFolderConfigurationOptionViewModel.DocumentType =
                            sink.CacheManagementSubsystem.GetDocumentType(
                                deviceFolderViewModel.folderObject.LegacyDocumentType,
                                configureDeviceViewModel.CurrentSession.ClientId);
                    // The recursion goes from the top down, so the parent's option, if it has one,
                    // already exists and can be linked. It is matched to the session client with
                    // ==.
                    if (deviceFolderViewModel.Parent != null)
                        deviceFolderConfigurationOptionViewModel.Parent =
                            deviceFolderViewModel.Parent.ConfigurationOptions.FirstOrDefault(
                                i => i.Client == configureDeviceViewModel.CurrentSession.User.Client);
                    deviceFolderViewModel.ConfigurationOptions.Add(
                        deviceFolderConfigurationOptionViewModel);
                }

                foreach (var subfolderViewModel in deviceFolderViewModel.SubFolders)
                {
                    CreateLegacyFolderConfiguration(
                        configureDeviceViewModel, subfolderViewModel, deviceClient, null);
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Selects the root folder and fills its selected option with the user-default location,
        /// the session client and, if none is set, the session user.
        /// </summary>
        internal void CreateUnconfiguredConfigurations(
            ConfigureDeviceViewModel configureDeviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "CreateUnconfiguredConfigurations");
            try
            {
                configureDeviceViewModel.SelectedFolder =
                    configureDeviceViewModel.Device.Folders.FirstOrDefault();
                // Leaves everything untouched when the device has no folders or no option is
                // selected.
                if (configureDeviceViewModel.SelectedFolder == null ||
                    configureDeviceViewModel.SelectedFolderOption == null)
                {
                    return;
                }

                configureDeviceViewModel.SelectedFolderOption.Location =
                    sink.CacheManagementSubsystem.GetLocation(Uris.UserDefault);
                configureDeviceViewModel.SelectedFolderOption.Client =
                    configureDeviceViewModel.CurrentSession.User.Client;
                // A user already chosen on the option is kept. Only an empty user falls back to
                // the session user.
                if (configureDeviceViewModel.SelectedFolderOption.User == null)
                {
                    configureDeviceViewModel.SelectedFolderOption.User =
                        configureDeviceViewModel.CurrentSession.User;
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Returns false when any legacy document type or location in the folder tree cannot be
        /// found in the cache. A null folder counts as valid. The walk is depth first and stops at
        /// the first failure.
        /// </summary>
        private bool LegacyFolderConfigurationValid(ConfigureDeviceViewModel configureDeviceViewModel,
            DeviceFolderViewModel deviceFolderViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(LegacyFolderConfigurationValid));

            try
            {
                if (deviceFolderViewModel != null)
                {
                    if (deviceFolderViewModel.folderObject.HasLegacyConfiguration)
                    {
                        // A blank legacy document type passes. A non-blank one must resolve for
                        // the session's client Id.
                        if (!string.IsNullOrWhiteSpace(deviceFolderViewModel.folderObject
                                .LegacyDocumentType) &&
                            sink.CacheManagementSubsystem.GetDocumentType(
                                deviceFolderViewModel.folderObject.LegacyDocumentType,
                                configureDeviceViewModel.CurrentSession.ClientId) == null)
                        {
                            return false;
                        }

                        if (deviceFolderViewModel.folderObject.LegacyLocation != null)
                        {
                            if (sink.CacheManagementSubsystem.GetLocation(
                                    deviceFolderViewModel.folderObject.LegacyLocation.GetValueOrDefault()) == null)
                            {
                                return false;
                            }
                        }
                    }

                    foreach (var subfolderViewModel in deviceFolderViewModel.SubFolders)
                    {
                        if (!LegacyFolderConfigurationValid(configureDeviceViewModel,
                                subfolderViewModel))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Checks the legacy user and then every top-level folder tree. These are the legacy values
        /// that CreateLegacyDeviceConfiguration resolves. A null Device counts as valid.
        /// </summary>
        internal bool LegacyDeviceConfigurationValid(
            ConfigureDeviceViewModel configureDeviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "LegacyDeviceConfigurationValid");
            try
            {
                if (configureDeviceViewModel.Device != null)
                {
                    // A blank LegacyUser passes, matching the prompt entry that
                    // CreateLegacyDeviceConfiguration uses in that case.
                    if (!string.IsNullOrWhiteSpace(configureDeviceViewModel.Device.DeviceObject
                            .LegacyUser) &&
                        sink.CacheManagementSubsystem.GetUser(
                            configureDeviceViewModel.Device.DeviceObject.LegacyUser,
                            configureDeviceViewModel.CurrentSession.ClientId) == null)
                    {
                        return false;
                    }

                    foreach (var deviceFolderViewModel in configureDeviceViewModel.Device.Folders)
                    {
                        if (!LegacyFolderConfigurationValid(configureDeviceViewModel,
                                deviceFolderViewModel))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Runs in this order: unignore the device, edit it on the server, delete its folder
        /// configuration, re-add each server folder with its options, then write the settings to
        /// the device. Any false result calls OnFailure and stops. Server steps already done are
        /// not rolled back.
        /// </summary>
        internal async Task UpdateConfigurationAsync(
            ConfigureDeviceViewModel configureDeviceViewModel,
            ConfigureDeviceProgressViewModel progressViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(UpdateConfigurationAsync));
            try
            {
                // These server calls cannot be cancelled.
                var cancellationToken = CancellationToken.None;
                var deviceViewModel = configureDeviceViewModel.Device;
                // The first user session's token is used for the device edit and for every folder
                // add. Options may be saved under other sessions, chosen in
                // SaveDeviceFolderConfigurationOptionAsync.
                var userSessionViewModel = progressViewModel.UserSessions.FirstOrDefault();

                var sessionToken = userSessionViewModel.SessionToken;
                var deviceUri = configureDeviceViewModel.Device.DeviceUri;
                var foldersUri = configureDeviceViewModel.Device.FoldersUri;

                // UnignoreDevice catches and reports its own errors, so a failure there does not
                // stop the update.
                UnignoreDevice(deviceViewModel);

                if (!await sink.serviceProxy.EditDeviceAsync(sessionToken,
                        deviceUri, ModelFactory.Create(deviceViewModel), cancellationToken))
                {
                    progressViewModel.OnFailure();
                    return;
                }

                // The existing folder configuration is removed before anything is re-added, so the
                // server has the full folder set again only after the loop below completes.
                var deleteDeviceConfigurationResult =
                    await sink.serviceProxy.DeleteDeviceConfigurationAsync(sessionToken,
                        foldersUri,
                        cancellationToken);
                if (!deleteDeviceConfigurationResult)
                {
                    progressViewModel.OnFailure();
                    return;
                }

                // Order matters. A subfolder is added under its parent's FoldersUri, which is set
                // only when the parent is saved, so parents must come before their children in
                // ServerFolders.
                foreach (var serverFolder in progressViewModel.ServerFolders)
                {
                    if (!await SaveDeviceFolderConfigurationAsync(serverFolder, progressViewModel,
                            cancellationToken))
                    {
                        progressViewModel.OnFailure();
                        return;
                    }

                    // The folder's options are exposed on the progress view model before each one
                    // is saved.
                    progressViewModel.ServerFolderOptions =
                        serverFolder.ConfigurationOptions;

                    foreach (var progressViewModelServerFolderOption in
                        progressViewModel.ServerFolderOptions)
                    {
                        // A false result here means the service call returned null. An option with
                        // no matching session returns true and is skipped.
                        if (!await SaveDeviceFolderConfigurationOptionAsync(serverFolder,
                                progressViewModelServerFolderOption, progressViewModel,
                                cancellationToken))
                        {
                            progressViewModel.OnFailure();
                            return;
                        }
                    }
                }

                // The device is written only after every server save has succeeded, using the
                // session user's client.
                progressViewModel.Caption = "Saving to device";
                progressViewModel.ConfigureDeviceViewModel.Device.SaveSettings(progressViewModel
                    .ConfigureDeviceViewModel
                    .CurrentSession.User.Client);
                progressViewModel.IsFinished = true;
                // The final caption depends on whether the configured device already holds
                // dictations.
                if (progressViewModel.ConfigureDeviceViewModel.Device.HasDictations)
                {
                    progressViewModel.Caption =
                        "Configuration is complete. InSync will now download your dictations.";
                }
                else
                {
                    progressViewModel.Caption =
                        "Configuration is complete – you may now disconnect and use your device";
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}",
                    nameof(UpdateConfigurationAsync), ex);
                sink.OnException(ex);
                progressViewModel.OnFailure();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// A root folder (no Parent) is added under the device's FoldersUri; a subfolder is added
        /// under its parent's FoldersUri. A null response gives false. On success the server Id and
        /// URIs are copied back, so child folders and options can address this folder.
        /// </summary>
        public async Task<bool> SaveDeviceFolderConfigurationAsync(
            DeviceFolderViewModel deviceFolderViewModel, ConfigureDeviceProgressViewModel progressViewModel,
            CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "SaveDeviceFolderConfigurationAsync");
            try
            {
                ServiceResponseDeviceFolderData result;
                if (deviceFolderViewModel.Parent == null)
                {
                    result = await sink.serviceProxy.AddDeviceFolderAsync(
                        progressViewModel.UserSessions.FirstOrDefault().SessionToken,
                        progressViewModel.ConfigureDeviceViewModel.Device.FoldersUri,
                        ModelFactory.Create(progressViewModel.ConfigureDeviceViewModel.Device),
                        ModelFactory.Create(deviceFolderViewModel),
                        cancellationToken);
                }
                else
                {
                    result = await sink.serviceProxy.AddDeviceSubFolderAsync(
                        progressViewModel.UserSessions.FirstOrDefault().SessionToken,
                        deviceFolderViewModel.Parent.FoldersUri,
                        ModelFactory.Create(deviceFolderViewModel),
                        ModelFactory.Create(deviceFolderViewModel.Parent), cancellationToken);
                }

                if (result == null)
                {
                    return false;
                }

                deviceFolderViewModel.Id = result.Data.Id;
                deviceFolderViewModel.FoldersUri = result.FoldersUri;
                deviceFolderViewModel.OptionsUri = result.OptionsUri;
                return true;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Saves one option using the first user session that can see all of the option's values.
        /// If no session matches, it returns true without saving, so the option is skipped and the
        /// update still continues.
        /// </summary>
        private async Task<bool> SaveDeviceFolderConfigurationOptionAsync(
            DeviceFolderViewModel deviceFolderViewModel,
            DeviceFolderConfigurationOptionViewModel optionViewModel,
            ConfigureDeviceProgressViewModel progressViewModel,
            CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0,
                "SaveDeviceFolderConfigurationOptionAsync");
            try
            {
                // Sentinel Ids that pass the location and document type checks even when the
                // session does not list them. The user check accepts only PromptForValue from this
                // set.
                var defaultUris = new List<Uri>
                    { Uris.ClientDefault, Uris.UserDefault, Uris.WorkstationDefault, Uris.PromptForValue };
                // Example: an option with client C, user U, location ClientDefault and no document
                // type. It needs a session with ClientId C that lists U in AvailableUsers. The
                // location passes through defaultUris and the null document type passes.
                var userSessionViewModel =
                    progressViewModel.ConfigureDeviceViewModel.UserSessions.Where(
                        s => s.ClientId == optionViewModel.Client.Id)
                        .Where(
                            s =>
                                optionViewModel.User == null ||
                                s.User.AvailableUsers.Any(i => i.Id == optionViewModel.User.Id) ||
                                optionViewModel.User.Id == Uris.PromptForValue)
                        .Where(
                            s =>
                                optionViewModel.Location == null ||
                                s.User.AvailableLocations.Any(i =>
                                    i.Id == optionViewModel.Location.Id) ||
                                defaultUris.Any(i => i == optionViewModel.Location.Id))
                        .Where(
                            s =>
                                optionViewModel.DocumentType == null ||
                                s.User.AvailableDocumentTypes.Any(i =>
                                    i.Id == optionViewModel.DocumentType.Id) ||
                                defaultUris.Any(i => i == optionViewModel.DocumentType.Id))
                        .FirstOrDefault();
                if (userSessionViewModel == null)
                {
                    return true;
                }

                // Options are saved under the folder's OptionsUri, which
                // SaveDeviceFolderConfigurationAsync filled in earlier in the same loop.
                var result = await sink.serviceProxy.AddDeviceFolderOptionAsync(
                    userSessionViewModel.SessionToken,
                    deviceFolderViewModel.OptionsUri,
                    ModelFactory.Create(optionViewModel), cancellationToken);
                if (result == null)
                {
                    return false;
                }

                return true;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion

        #region Device Configuration

        /// <summary>
        /// Allows one configuration at a time. Edits go to a clone, and OriginalDevice is kept so
        /// the completion handlers can report on and update the real view model.
        /// </summary>
        internal async Task PrepareConfigurationAsync(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PrepareConfigurationAsync));

            try
            {
                // A second request while one is active is reported to the sink and left alone; it
                // does not replace the running configuration.
                if (configureDeviceViewModel != null)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0,
                        "A device configuration process is already in progress.");
                    sink.OnDeviceConfigurationInProgress();
                    return;
                }

                configureDeviceViewModel =
                    new ConfigureDeviceViewModel(sink.CacheManagementSubsystem);
                configureDeviceViewModel.Device = deviceViewModel.Clone();
                configureDeviceViewModel.OriginalDevice = deviceViewModel;
                var rootDeviceFolder = configureDeviceViewModel.Device.Folders.FirstOrDefault();
                // A device without folders throws here. The catch below reports this as a
                // configuration failure and clears configureDeviceViewModel.
                if (rootDeviceFolder == null)
                {
                    throw new InvalidOperationException();
                }

                await sink.OnDeviceConfigurationStartedAsync(configureDeviceViewModel);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "An error occurred while preparing device configuration: {0}", ex);
                sink.OnException(ex);
                OnDeviceConfigurationFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Does not clear configureDeviceViewModel, so the configuration stays open after this
        /// report.
        /// </summary>
        internal void OnDeviceConfigurationAddUserFailed()
        {
            sink.OnDeviceConfigurationAddUserFailed(configureDeviceViewModel.OriginalDevice);
        }

        internal void OnDeviceConfigurationCancelled()
        {
            sink.OnDeviceConfigurationCancelled(configureDeviceViewModel.OriginalDevice);
            configureDeviceViewModel = null;
        }

        internal void OnDeviceConfigurationFailed()
        {
            sink.OnDeviceConfigurationFailed(configureDeviceViewModel.OriginalDevice);
            configureDeviceViewModel = null;
        }

        /// <summary>
        /// The original device is marked configured and repopulated before the sink is told, so the
        /// sink sees the refreshed state.
        /// </summary>
        internal void OnDeviceConfigurationComplete()
        {
            configureDeviceViewModel.OriginalDevice.IsConfigured = true;
            configureDeviceViewModel.OriginalDevice.Repopulate();
            sink.OnDeviceConfigurationComplete(configureDeviceViewModel.OriginalDevice);
            configureDeviceViewModel = null;
        }

        #endregion

        #region Device Connect/Disconnect

        /// <summary>
        /// Raised once for each factory the manager loads, including those loaded during
        /// Initialize.
        /// </summary>
        private void DeviceManager_DeviceFactoryAdded(DeviceManager sender, DeviceFactoryAddedEventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "Event: DeviceFactoryAdded");

            try
            {
                AddManualDeviceFactoryEvents(e.DeviceFactory);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error adding deviceFactory: {0}",
                    ex);
                sink.OnException(ex);
                sink.OnInitializeDeviceFactoryFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The handler is async void, so the whole body is wrapped in try/catch and failures go to
        /// the sink instead of the synchronization context.
        /// </summary>
        private async void DeviceManager_DeviceConnected(IDeviceFactory sender,
            DeviceConnectedEventArgs e)
        {
            try
            {
                traceSource.TraceEvent(TraceEventType.Start, 0, "Event: {0}, Id = {1}",
                    nameof(DeviceManager_DeviceConnected), e.Device.Id);

                // While the session is inactive the device is not recorded, so a later disconnect
                // event for it finds no entry and does nothing.
                if (!isActiveSession)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0,
                        "Inactive session, device connect cancelled.");
                    return;
                }

                var device = e.Device;
                var id = device.Id;
                // A reconnect with the same Id drops the old view model from the dictionary
                // without calling OnDisconnected on it.
                if (deviceViewModels.TryGetValue(id, out _))
                {
                    deviceViewModels.Remove(id);
                }

                // Each device view model gets its own adapter over the host sink, which exposes
                // only dictation-read failures.
                var deviceViewModel = new DeviceViewModel(new DeviceViewModelSink(sink), device)
                {
                    Id = id,
                    TypeId = device.TypeId
                };
                // The view model is stored and connected before the ignore state is read and the
                // sink is notified, so the sink receives a fully set-up entry.
                deviceViewModels.Add(id, deviceViewModel);
                deviceViewModel.OnConnected();
                deviceViewModel.IsIgnored = sink.IsDeviceIgnored(deviceViewModel);
                await sink.OnDeviceConnectedAsync(this, deviceViewModel);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}",
                    nameof(DeviceManager_DeviceConnected), ex);
                sink.OnException(ex);
                sink.OnDeviceConnectFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Disconnects for Ids that are not in the dictionary are ignored.
        /// </summary>
        private void DeviceManager_DeviceDisconnected(IDeviceFactory sender,
            DeviceDisconnectedEventArgs e)
        {
            try
            {
                traceSource.TraceEvent(TraceEventType.Start, 0, "Event: DeviceDisconnected, Id = {0}",
                    e.Device.Id);

                var device = e.Device;
                if (deviceViewModels.TryGetValue(device.Id, out var deviceViewModel))
                {
                    // OnDisconnected runs before the entry is removed and before the sink is
                    // notified, so the sink receives the view model after its disconnect handling.
                    deviceViewModel.OnDisconnected();
                    deviceViewModels.Remove(device.Id);
                    sink.OnDeviceDisconnected(this, deviceViewModel);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error disconnecting device: {0}", ex);
                sink.OnException(ex);
                sink.OnDeviceDisconnectFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void deviceManager_DeviceDisconnectedFailed(object sender, EventArgs e)
        {
            sink.OnDeviceDisconnectFailed();
        }

        private void deviceManager_DeviceConnectedFailed(object sender, EventArgs e)
        {
            sink.OnDeviceConnectFailed();
        }

        #endregion

        #region Device Sessions

        /// <summary>
        /// An unregistered device is registered first, then the sink records it as ignored. Errors
        /// are reported together with the device.
        /// </summary>
        public void IgnoreDevice(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "IgnoreDevice");

            try
            {
                if (!deviceViewModel.IsRegistered)
                {
                    deviceViewModel.Register();
                }

                sink.IgnoreDevice(deviceViewModel);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error ignoring device: {0}", ex);
                sink.OnException(ex);
                sink.OnDeviceIgnoreFailed(deviceViewModel);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Called by UpdateConfigurationAsync before any server edit, so configuring a device also
        /// clears its ignored state.
        /// </summary>
        public void UnignoreDevice(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "UnignoreDevice");

            try
            {
                sink.UnignoreDevice(deviceViewModel);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error using device: {0}", ex);
                sink.OnException(ex);
                sink.OnDeviceUnignoreFailed(deviceViewModel);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion

        #region DeviceDownloads

        /// <summary>
        /// Converts a server device response into a DeviceDataViewModel, copies its folder tree,
        /// then saves it to the cache and writes the device cache to disk. GetLocalDeviceData can
        /// then return it when the server cannot be reached.
        /// </summary>
        private async Task<DeviceDataViewModel> GetServerDeviceDataAsync(DeviceViewModel deviceViewModel,
            ServiceResponseDeviceData device)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetServerDeviceDataAsync");

            try
            {
                var deviceDataViewModel = new DeviceDataViewModel
                {
                    Identifier = device.Data.Identifier,
                    IsConfigured = device.Data.IsConfigured,
                    DeviceUri = device.DeviceUri,
                    DictationsUri = device.DictationsUri,
                    FoldersUri = device.FoldersUri,
                    ShowsDictationLog = device.Data.ShowsDictationLog,
                    PrintsDictationLog = device.Data.PrintsDictationLog,
                    TypeId = device.Data.TypeId
                };
                if (device.Data.RootFolder != null)
                {
                    // Each queue entry pairs a new view-model folder with the server folder it
                    // mirrors. Children are appended and then enqueued, so the tree is built level
                    // by level without recursion. Example: a root with A and B, where A holds A1,
                    // is processed as root, A, B, A1.
                    var queue =
                        new Queue<Tuple<DeviceFolderDataViewModel, Solridex.ShadowSync.Model.DeviceFolder>>();
                    deviceDataViewModel.RootFolder = new DeviceFolderDataViewModel
                    {
                        Id = device.Data.RootFolder.Id,
                        Name = device.Data.RootFolder.Name,
                        Description = device.Data.RootFolder.Description
                    };
                    queue.Enqueue(
                        new Tuple<DeviceFolderDataViewModel, Solridex.ShadowSync.Model.DeviceFolder>(
                            deviceDataViewModel.RootFolder, device.Data.RootFolder));
                    while (queue.Count != 0)
                    {
                        var value = queue.Dequeue();
                        // A server folder with null Configurations or Folders simply contributes
                        // nothing at that level.
                        if (value.Item2.Configurations != null)
                        {
                            foreach (var deviceFolderConfigurationOption in
                                value.Item2.Configurations)
                            {
                                var deviceFolderConfigurationDataViewModel =
                                    new DeviceFolderConfigurationDataViewModel
                                    {
                                        ClientId = deviceFolderConfigurationOption.ClientId,
                                        DocumentId = deviceFolderConfigurationOption.DocumentId,
                                        LocationId = deviceFolderConfigurationOption.LocationId,
                                        UserId = deviceFolderConfigurationOption.UserId,
                                        IsStat = deviceFolderConfigurationOption.IsStat
                                    };
                                value.Item1.Configurations.Add(deviceFolderConfigurationDataViewModel);
                            }
                        }

                        if (value.Item2.Folders != null)
                        {
                            foreach (var folder in value.Item2.Folders)
                            {
                                var folderDataViewModel = new DeviceFolderDataViewModel
                                {
                                    Id = folder.Id,
                                    Name = folder.Name,
                                    Description = folder.Description
                                };
                                value.Item1.Folders.Add(folderDataViewModel);
                                queue.Enqueue(
                                    new Tuple<DeviceFolderDataViewModel, Solridex.ShadowSync.Model.DeviceFolder>(
                                        folderDataViewModel, folder));
                            }
                        }
                    }
                }

                // The cache is saved in memory and then flushed to disk before the result is
                // returned.
                sink.CacheManagementSubsystem.Save(deviceDataViewModel);
                await sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes.Devices);
                return deviceDataViewModel;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Returns whatever the cache holds for the device Id. It is used when the server call
        /// fails.
        /// </summary>
        private DeviceDataViewModel GetLocalDeviceData(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetLocalDeviceData");
            try
            {
                return sink.CacheManagementSubsystem.GetDevice(deviceViewModel.Id);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Copies only flags and URIs. A null IsConfigured becomes false. Folder options are
        /// applied separately by SynchronizeConfigurations.
        /// </summary>
        private void UpdateDeviceInformation(DeviceViewModel deviceViewModel,
            DeviceDataViewModel deviceDataViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "UpdateDeviceInformation");

            try
            {
                deviceViewModel.IsConfigured = deviceDataViewModel.IsConfigured.GetValueOrDefault();
                deviceViewModel.DeviceUri = deviceDataViewModel.DeviceUri;
                deviceViewModel.DictationsUri = deviceDataViewModel.DictationsUri;
                deviceViewModel.FoldersUri = deviceDataViewModel.FoldersUri;
                deviceViewModel.ShowsDictationLog = deviceDataViewModel.ShowsDictationLog;
                deviceViewModel.PrintsDictationLog = deviceDataViewModel.PrintsDictationLog;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Folder options are synchronized even for ignored devices. Downloads start only when the
        /// device is not ignored, has dictations and initiateDownloads is true.
        /// </summary>
        private async Task OnConfiguredDeviceFoundAsync(DeviceViewModel deviceViewModel,
            DeviceDataViewModel deviceDataViewModel, bool initiateDownloads,
            Uri downloadClient, string trackDictation, CancellationToken cancellationToken)
        {
            // A configured device must have server or cached folder data; without a root folder
            // there is nothing to resolve dictation settings from.
            if (deviceDataViewModel.RootFolder == null)
            {
                throw new InvalidOperationException("Root folder not found");
            }

            SynchronizeConfigurations(deviceViewModel.Folders.FirstOrDefault(),
                deviceDataViewModel.RootFolder);
            if (deviceViewModel.IsIgnored)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "Device is ignored");
            }
            else
            {
                if (deviceViewModel.HasDictations && initiateDownloads)
                {
                    await DownloadDictationsAsync(deviceViewModel, downloadClient, trackDictation,
                        cancellationToken);
                }
            }
        }

        /// <summary>
        /// Ignored devices are only traced. Others are passed to the sink so it can start
        /// configuration.
        /// </summary>
        private void OnUnconfiguredDeviceFound(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnUnconfiguredDeviceFound");
            try
            {
                if (deviceViewModel.IsIgnored)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Device is ignored");
                    return;
                }

                sink.OnUnconfiguredDeviceFound(deviceViewModel);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Replaces a folder's options with those from the server data, then recurses into
        /// subfolders matched by Name. If either argument is null it returns before clearing, so
        /// that folder keeps its current options.
        /// </summary>
        private void SynchronizeConfigurations(DeviceFolderViewModel deviceFolderViewModel,
            DeviceFolderDataViewModel deviceFolder)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "SynchronizeConfiguration");

            try
            {
                if (deviceFolderViewModel == null)
                {
                    return;
                }

                if (deviceFolder == null)
                {
                    return;
                }

                deviceFolderViewModel.Description = deviceFolderViewModel.DisplayName;
                deviceFolderViewModel.ConfigurationOptions.Clear();
                // The description ends up as the server folder's description.
                deviceFolderViewModel.Description = deviceFolder.Description;
                foreach (var config in deviceFolder.Configurations)
                {
                    // Configurations with a null client Id are skipped, and so are repeats of a
                    // client already added, so the first one per client wins. Example: [C1 stat,
                    // C1 not stat, C2] gives two options, C1 stat and C2.
                    if (!(null == config.ClientId) && !deviceFolderViewModel.ConfigurationOptions.Any(i => i.Client.Id == config.ClientId))
                    {
                        var client = sink.CacheManagementSubsystem.GetClient(config.ClientId);
                        var deviceFolderConfigurationOptionViewModel =
                            new DeviceFolderConfigurationOptionViewModel
                            {
                                Client = client,
                                IsStat = config.IsStat ?? false
                            };
                        // The parent is synchronized before its children, so its options for this
                        // client already exist when the link is made.
                        if (deviceFolderViewModel.Parent != null)
                        {
                            deviceFolderConfigurationOptionViewModel.Parent =
                                deviceFolderViewModel.Parent.ConfigurationOptions.FirstOrDefault(
                                    i => i.Client == client);
                        }

                        // Each Id is resolved through the cache only when present. Missing values
                        // stay null, and GetMergedDeviceConfiguration later fills them from
                        // ancestors.
                        if (null != config.UserId)
                            deviceFolderConfigurationOptionViewModel.User =
                                sink.CacheManagementSubsystem.GetUser(config.UserId);
                        if (null != config.LocationId)
                            deviceFolderConfigurationOptionViewModel.Location =
                                sink.CacheManagementSubsystem.GetLocation(config.LocationId);
                        if (null != config.DocumentId)
                            deviceFolderConfigurationOptionViewModel.DocumentType =
                                sink.CacheManagementSubsystem.GetDocumentType(config.DocumentId);
                        deviceFolderViewModel.ConfigurationOptions.Add(deviceFolderConfigurationOptionViewModel);
                    }
                }

                // Subfolders with no server folder of the same Name receive null and keep their
                // existing options.
                foreach (var subfolderViewModel in deviceFolderViewModel.SubFolders)
                {
                    var deviceFolderDataViewModel =
                        deviceFolder == null || deviceFolder.Folders == null ||
                        deviceFolder.Folders.Count == 0
                            ? null
                            : deviceFolder.Folders.FirstOrDefault(i => i.Name == subfolderViewModel.Name);
                    SynchronizeConfigurations(subfolderViewModel, deviceFolderDataViewModel);
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Asks the server first. On a session token error, a failure or a connection failure it
        /// falls back to the cache, and any other status throws.
        /// </summary>
        private async Task<DeviceDataViewModel> GetDeviceDataAsync(DeviceViewModel deviceViewModel,
            CancellationToken cancellationToken)
        {
            var deviceTypeId = deviceViewModel.TypeId;
            var Id = deviceViewModel.Id;
            var result =
                await sink.serviceProxy.GetDeviceAsync(deviceTypeId, Id, false, false,
                    cancellationToken);
            switch (result.Status)
            {
                case ContainerStatus.Success:
                    return await GetServerDeviceDataAsync(deviceViewModel, result.Data);
                case ContainerStatus.SessionTokenError:
                case ContainerStatus.Failure:
                case ContainerStatus.ConnectionFailure:
                    return GetLocalDeviceData(deviceViewModel);
                default:
                    throw new InvalidOperationException(string.Format("Unknown status code: {0}",
                        result.Status));
            }
        }

        public async Task InitiateDeviceDownloadsAsync()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(InitiateDeviceDownloadsAsync));

            try
            {
                // The ToList snapshot lets deviceViewModels change during the awaits without
                // breaking the loop. The per-device overload handles errors inside its own try
                // block.
                foreach (var deviceViewModel in Devices.ToList())
                {
                    await InitiateDeviceDownloadsAsync(deviceViewModel);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "An error occurred while retrieving dictations: {0}", ex);
                sink.OnException(ex);
                sink.OnDeviceDownloadsFailed(null);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Requires the device to be registered, configured and holding dictations. It then
        /// refreshes from the server and checks IsConfigured again, because the server data may now
        /// say the device is not configured.
        /// </summary>
        public async Task InitiateDeviceDownloadsAsync(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, deviceID: {1}",
                nameof(deviceViewModel),
                deviceViewModel.Id);
            try
            {
                var cancellationToken = CancellationToken.None;
                if (!deviceViewModel.IsRegistered || !deviceViewModel.IsConfigured || !deviceViewModel.HasDictations)
                {
                    return;
                }

                deviceViewModel.Repopulate();
                var deviceDataViewModel =
                    await GetDeviceDataAsync(deviceViewModel, cancellationToken);
                UpdateDeviceInformation(deviceViewModel, deviceDataViewModel);
                if (deviceViewModel.IsConfigured)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Device is configured");
                    // "Recorder" is stored on each queued upload entry as its tracking value. A
                    // null client means no preselected client.
                    await OnConfiguredDeviceFoundAsync(deviceViewModel, deviceDataViewModel, true,
                        null, "Recorder", cancellationToken);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "An error occurred while retrieving dictations: {0}", ex);
                sink.OnException(ex);
                sink.OnDeviceDownloadsFailed(null);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Registers the device if needed, refreshes its data and synchronizes folder options
        /// without downloading. It then always opens a configuration, so an already configured
        /// device starts with its server options loaded.
        /// </summary>
        public async Task ReconfigureDeviceAsync(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, deviceID: {1}",
                nameof(ReconfigureDeviceAsync), deviceViewModel.Id);
            try
            {
                var cancellationToken = CancellationToken.None;
                if (!deviceViewModel.IsRegistered)
                {
                    deviceViewModel.Register();
                }

                deviceViewModel.Repopulate();
                var deviceDataViewModel =
                    await GetDeviceDataAsync(deviceViewModel, cancellationToken);
                UpdateDeviceInformation(deviceViewModel, deviceDataViewModel);
                if (deviceViewModel.IsConfigured)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Device is configured");
                    await OnConfiguredDeviceFoundAsync(deviceViewModel, deviceDataViewModel, false,
                        null, "Recorder", cancellationToken);
                }

                await PrepareConfigurationAsync(deviceViewModel);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}",
                    nameof(ReconfigureDeviceAsync), ex);
                sink.OnException(ex);
                // No device is passed here because the failure may happen before any configuration
                // state exists.
                sink.OnDeviceConfigurationFailed(null);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// For a registered device it uses server or cached data, then either downloads or reports
        /// it as unconfigured. An unregistered device has its flags reset and is reported as
        /// unconfigured without any server call.
        /// </summary>
        public async Task GetDeviceAsync(DeviceViewModel deviceViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, deviceID: {1}",
                nameof(GetDeviceAsync), deviceViewModel.Id);
            try
            {
                var cancellationToken = CancellationToken.None;
                if (deviceViewModel.IsRegistered)
                {
                    var deviceDataViewModel =
                        await GetDeviceDataAsync(deviceViewModel, cancellationToken);
                    UpdateDeviceInformation(deviceViewModel, deviceDataViewModel);
                    if (deviceViewModel.IsConfigured)
                    {
                        traceSource.TraceEvent(TraceEventType.Information, 0,
                            "Device is configured");
                        await OnConfiguredDeviceFoundAsync(deviceViewModel, deviceDataViewModel,
                            true, null, "Recorder", cancellationToken);
                    }
                    else
                    {
                        traceSource.TraceEvent(TraceEventType.Information, 0,
                            "Device is not configured");
                        OnUnconfiguredDeviceFound(deviceViewModel);
                    }
                }
                else
                {
                    deviceViewModel.IsConfigured = false;
                    deviceViewModel.ShowsDictationLog = false;
                    deviceViewModel.PrintsDictationLog = false;
                    OnUnconfiguredDeviceFound(deviceViewModel);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}",
                    nameof(GetDeviceAsync), ex);
                sink.OnException(ex);
                sink.OnDeviceConnectFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Wraps loose files in a workstation device built from the preferences' workstation
        /// identifier and runs the same pipeline. This device is not added to deviceViewModels, so
        /// it never appears in Devices. If it is not configured, nothing is downloaded.
        /// </summary>
        public async Task InitiateFileDownloadsAsync(
            IEnumerable<string> files, Uri downloadClient)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(InitiateFileDownloadsAsync));

            try
            {
                var cancellationToken = CancellationToken.None;
                var workstationDevice =
                    new InSyncWorkstationDevice(sink.preferences.WorkstationIdentifier);
                foreach (var file in files)
                {
                    workstationDevice.AddDictation(file);
                }

                var deviceViewModelSink = new DeviceViewModelSink(sink);
                var deviceViewModel = new DeviceViewModel(deviceViewModelSink, workstationDevice)
                {
                    Id = workstationDevice.Id,
                    TypeId = workstationDevice.TypeId
                };
                deviceViewModel.OnConnected();
                var deviceDataViewModel =
                    await GetDeviceDataAsync(deviceViewModel, cancellationToken);
                UpdateDeviceInformation(deviceViewModel, deviceDataViewModel);
                if (deviceViewModel.IsConfigured)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Device is configured");
                    // "Folder" marks these uploads as coming from files, and downloadClient
                    // preselects the client used in FindValidDeviceConfigurations.
                    await OnConfiguredDeviceFoundAsync(deviceViewModel, deviceDataViewModel, true,
                        downloadClient, "Folder", cancellationToken);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error while downloading dictations: {0}", ex);
                sink.OnException(ex);
                OnDeviceDownloadsFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Runs one download run over every dictation in the device's folder tree. A Skipped result
        /// moves on to the next dictation, a Canceled result ends the run, and any exception fails
        /// the run.
        /// </summary>
        private async Task DownloadDictationsAsync(DeviceViewModel deviceViewModel,
            Uri downloadClient, string trackDictation, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DownloadDictationsAsync));

            try
            {
                // An inactive session ends here without a sink notification.
                if (!isActiveSession)
                {
                    return;
                }

                if (this.downloadProgressViewModel != null)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0,
                        "Unable to initiate downloads because another download operation is already active.");
                    sink.OnDeviceDownloadsInProgress(deviceViewModel);
                    return;
                }

                // The run works on a clone. The original is repopulated by the completion handlers
                // so it shows what is left on the device.
                var deviceClone = deviceViewModel.Clone();
                var downloadProgressViewModel = new DownloadProgressViewModel(sink.CacheManagementSubsystem)
                {
                    OriginalDevice = deviceViewModel,
                    Device = deviceClone,
                    CurrentUser = sink.SessionSubsystem.GetCurrentSession()
                };
                if (downloadClient != null)
                {
                    downloadProgressViewModel.SelectedClientId = downloadClient;
                }

                // The field is set before the sink is told, so session changes and the verify
                // steps can already see the active run.
                this.downloadProgressViewModel = downloadProgressViewModel;
                sink.OnDeviceDownloadsStarted(downloadProgressViewModel);
                var collectionDictationViewModels = new ObservableCollection<DeviceDictationViewModel>();
                // The lambda calls itself, so the variable must be declared first. The walk is
                // depth first, taking a folder's own dictations before its subfolders. Example:
                // root holds d1 and folder F holds d2, giving the queue d1, d2.
                Action<DeviceFolderViewModel> recurse = null;
                recurse = folder =>
                {
                    foreach (var i in folder.Dictations)
                    {
                        collectionDictationViewModels.Add(i);
                    }

                    foreach (var subfolderViewModel in folder.SubFolders)
                    {
                        recurse(subfolderViewModel);
                    }
                };
                foreach (var subfolderViewModel in this.downloadProgressViewModel.Device.Folders)
                {
                    recurse(subfolderViewModel);
                }


                var device = this.downloadProgressViewModel.Device;
                downloadProgressViewModel.DictationsQueue = collectionDictationViewModels;
                // First and Next move the progress view model's cursor, and the loop ends when
                // CurrentDictation becomes null.
                downloadProgressViewModel.First();
                var dictation = downloadProgressViewModel.CurrentDictation;
                while (dictation != null)
                {
                    var downloadDictationResult =
                        await DownloadDictationAsync(device,  dictation, trackDictation, cancellationToken);
                    if (downloadDictationResult == DownloadProgressResult.Canceled)
                    {
                        OnDeviceDownloadsCancelled();
                        return;
                    }

                    this.downloadProgressViewModel.Next();
                    dictation = downloadProgressViewModel.CurrentDictation;
                }

                OnDeviceDownloadsCompleted();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error while downloading dictations: {0}", ex);
                sink.OnException(ex);
                OnDeviceDownloadsFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Runs the size check, then field verification, then packaging. The first result that is
        /// not Success is returned, and in that case the dictation is not packaged.
        /// </summary>
        private async Task<DownloadProgressResult> DownloadDictationAsync(DeviceViewModel deviceViewModel,
            DeviceDictationViewModel deviceDictationViewModel, string trackDictation,
            CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DownloadDictationAsync));
            try
            {
                var downloadProgressResult =
                    await VerifyDictationSizeAsync(deviceDictationViewModel, cancellationToken);
                if (downloadProgressResult != DownloadProgressResult.Success)
                {
                    return downloadProgressResult;
                }

                var progressResult =
                    await VerifyDictationAsync(deviceDictationViewModel, cancellationToken);
                if (progressResult != DownloadProgressResult.Success)
                {
                    return progressResult;
                }
                await DownloadDictationFileAsync(deviceViewModel.Id, deviceDictationViewModel.ToDeviceDictationDownload(), trackDictation);
                return DownloadProgressResult.Success;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Rounds the size up to whole units of 1,048,576 bytes and compares the result with
        /// UploadLimit. Example: 3,145,729 bytes gives 3 with remainder 1, so 4 units. A dictation
        /// over the limit uses the run's stored default action, or asks the user if none is set.
        /// </summary>
        private async Task<DownloadProgressResult> VerifyDictationSizeAsync(
            DeviceDictationViewModel deviceDictationViewModel,
            CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(VerifyDictationSizeAsync));
            try
            {
                long remainder;
                var dictationUploadTotal =
                    Math.DivRem(deviceDictationViewModel.Size(), 1048576L, out remainder);
                if (remainder > 0L)
                {
                    dictationUploadTotal += 1L;
                }

                if (dictationUploadTotal <= sink.UploadLimit)
                {
                    return DownloadProgressResult.Success;
                }

                DictationDownloadAction dictationDownloadAction;
                switch (downloadProgressViewModel.DefaultDictationDownloadAction)
                {
                    case DefaultDictationDownloadAction.Send:
                        dictationDownloadAction = DictationDownloadAction.Send;
                        break;
                    case DefaultDictationDownloadAction.Delete:
                        dictationDownloadAction = DictationDownloadAction.Delete;
                        break;
                    case DefaultDictationDownloadAction.Ignore:
                        dictationDownloadAction = DictationDownloadAction.Ignore;
                        break;
                    default:
                        dictationDownloadAction =
                            await sink.OnDeviceDictationExceedsUploadLimitAsync(
                                downloadProgressViewModel, cancellationToken);
                        break;
                }

                switch (dictationDownloadAction)
                {
                    case DictationDownloadAction.Send:
                        return DownloadProgressResult.Success;
                    case DictationDownloadAction.Delete:
                        // Delete removes the dictation from the device, so a deleted oversize
                        // dictation is not offered again.
                        deviceDictationViewModel.Delete();
                        return DownloadProgressResult.Skipped;
                    case DictationDownloadAction.Ignore:
                        return DownloadProgressResult.Skipped;
                    // Any other answer, including one the user gave up on, ends the whole run.
                    default:
                        return DownloadProgressResult.Canceled;
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Walks up from the dictation's folder. At each folder it keeps the options whose client
        /// matches the dictation's client, or all options if the dictation has none. An empty set
        /// moves up a level. Without a selected client the first non-empty set is returned; with
        /// one, only its match is returned, and the walk keeps climbing if there is no match.
        /// </summary>
        private DeviceFolderConfigurationOptionViewModel[] FindValidDeviceConfigurations(
            DeviceDictationViewModel dictation, Uri selectedClientId)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(FindValidDeviceConfigurations));
            try
            {
                var deviceFolder = dictation.Folder;
                var client = dictation.Client;
                while (deviceFolder != null)
                {
                    var array = (from i in deviceFolder.ConfigurationOptions
                                    where client == null || client.Id == i.Client.Id
                                    select i).ToArray();
                    if (array.Length == 0)
                    {
                        deviceFolder = deviceFolder.Parent;
                        continue;
                    }

                    // Example: the folder has options for C1 and C2 and the selected client is C2,
                    // so only C2's option is returned. If the selected client were C3, the parent
                    // folders would be searched instead.
                    if (selectedClientId != null)
                    {
                        var configuration = array.FirstOrDefault(i => i.Client.Id == selectedClientId);
                        if (configuration != null)
                        {
                            return new[] { configuration };
                        }
                        deviceFolder = deviceFolder.Parent;
                    }
                    else
                    {
                        return array;
                    }
                }

                return Array.Empty<DeviceFolderConfigurationOptionViewModel>();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Starts from the worktype folder option whose folder name matches the dictation's
        /// document type and client. A stat dictation forces IsStat to true. Fields still empty are
        /// then filled from the nearest folder upward, so nearer folders win over their ancestors.
        /// </summary>
        private DeviceFolderConfigurationOptionViewModel GetMergedDeviceConfiguration(
            DeviceViewModel device, DeviceDictationViewModel dictation, ClientViewModel client)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(GetMergedDeviceConfiguration));
            try
            {
                var deviceFolder = dictation.Folder;
                var deviceFolderConfigurationOption =
                    new DeviceFolderConfigurationOptionViewModel { Client = client };
                var documentTypeString = dictation.Info.DocumentType;
                if (documentTypeString != null && device.WorktypeFolders != null)
                {
                    // Takes the first option, across worktype folders, whose folder DisplayName
                    // equals the dictation's document type string and whose client Id matches.
                    var worktypeOption = (from worktypeFolder in device.WorktypeFolders
                                            where worktypeFolder.DisplayName == documentTypeString
                                            from option in worktypeFolder.ConfigurationOptions
                                            select new
                                            { worktypeFolder, worktypeOption = option })
                        .Where(a => a.worktypeOption.Client.Id == client.Id).Select(a => a.worktypeOption).FirstOrDefault();
                    if (worktypeOption != null)
                    {
                        deviceFolderConfigurationOption.Client = worktypeOption.Client;
                        deviceFolderConfigurationOption.User = worktypeOption.User;
                        deviceFolderConfigurationOption.DocumentType = worktypeOption.DocumentType;
                        deviceFolderConfigurationOption.Location = worktypeOption.Location;
                        deviceFolderConfigurationOption.IsStat = worktypeOption.IsStat;
                    }
                }
                if (dictation.Info.IsStat)
                {
                    deviceFolderConfigurationOption.IsStat = true;
                }

                while (deviceFolder != null)
                {
                    var deviceFolderConfigurationOptionViewModel =
                        deviceFolder.ConfigurationOptions.FirstOrDefault(i =>
                            i.Client.Id == client.Id);
                    if (deviceFolderConfigurationOptionViewModel != null)
                    {
                        // Each field is filled only while it is still null, so values from the
                        // worktype or a nearer folder are never overwritten by an ancestor.
                        if (deviceFolderConfigurationOption.DocumentType == null)
                            deviceFolderConfigurationOption.DocumentType =
                                deviceFolderConfigurationOptionViewModel.DocumentType;
                        if (deviceFolderConfigurationOption.Location == null)
                            deviceFolderConfigurationOption.Location =
                                deviceFolderConfigurationOptionViewModel.Location;
                        if (deviceFolderConfigurationOption.User == null)
                            deviceFolderConfigurationOption.User =
                                deviceFolderConfigurationOptionViewModel.User;
                        if (!deviceFolderConfigurationOption.IsStat.HasValue)
                            deviceFolderConfigurationOption.IsStat =
                                deviceFolderConfigurationOptionViewModel.IsStat;
                    }

                    deviceFolder = deviceFolder.Parent;
                }

                return deviceFolderConfigurationOption;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Null or PromptForValue is rejected. ClientDefault and UserDefault pass only when
        /// areDefaultValuesValid is true. Any other Id passes only when the selection's client
        /// matches the dictation client's Id. WorkstationDefault gets no special case and goes to
        /// the client check.
        /// </summary>
        private bool VerifyDictationSelection(Uri id, ClientViewModel selectionClient,
            ClientViewModel dictationClient, bool areDefaultValuesValid)
        {
            if (id == null || id == Uris.PromptForValue)
            {
                return false;
            }

            if (id == Uris.ClientDefault || id == Uris.UserDefault)
            {
                return areDefaultValuesValid;
            }

            if (selectionClient == null || selectionClient.Id != dictationClient?.Id)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves client, user, document type and location for one dictation. When a prompt
        /// returns a value, it is stored on the dictation and the loop starts over, where that
        /// value takes precedence through the ?? steps. The result is Success, Skipped for an
        /// inactive client, or Canceled when a prompt returns nothing.
        /// </summary>
        private async Task<DownloadProgressResult> VerifyDictationAsync(
            DeviceDictationViewModel deviceDictationViewModel,
            CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(VerifyDictationAsync));

            try
            {
                if (downloadProgressViewModel == null)
                {
                    throw new InvalidOperationException(
                        $"{nameof(downloadProgressViewModel)} is null");
                }

                var deviceFolder = deviceDictationViewModel.Folder;
                DeviceFolderConfigurationOptionViewModel deviceFolderConfigurationOptionViewModel;
                ClientViewModel deviceFolderConfigurationOptionClient;
                UserViewModel deviceFolderConfigurationUserOption;
                LocationViewModel deviceFolderConfigurationLocationOption;
                DocumentTypeViewModel deviceFolderConfigurationDocumentType;
                while (true)
                {
                    var deviceFolderConfigurationOptionArray =
                        FindValidDeviceConfigurations(deviceDictationViewModel,
                            downloadProgressViewModel.SelectedClientId);
                    // This exception is caught in DownloadDictationsAsync and fails the whole run.
                    if (deviceFolderConfigurationOptionArray.Length == 0)
                    {
                        throw new InvalidOperationException(
                            "No valid client configurations found");
                    }

                    // When more than one client fits, the user is asked. The answer is set on the
                    // dictation, so the next pass narrows FindValidDeviceConfigurations to it. No
                    // answer ends with Canceled.
                    if (deviceFolderConfigurationOptionArray.Length != 1)
                    {
                        deviceDictationViewModel.Client =
                            await sink.OnDeviceDictationMissingClientAsync(
                                downloadProgressViewModel, cancellationToken);
                        if (deviceDictationViewModel.Client != null)
                        {
                            continue;
                        }

                        break;
                    }

                    deviceFolderConfigurationOptionViewModel = GetMergedDeviceConfiguration(
                        downloadProgressViewModel.Device,
                        deviceDictationViewModel,
                        deviceFolderConfigurationOptionArray[0].Client);
                    // Values already set on the dictation, from an earlier pass or a prompt, come
                    // before the merged folder configuration.
                    deviceFolderConfigurationOptionClient =
                        deviceDictationViewModel.Client ??
                        deviceFolderConfigurationOptionViewModel.Client;
                    deviceFolderConfigurationUserOption =
                        deviceDictationViewModel.User ??
                        deviceFolderConfigurationOptionViewModel.User;
                    deviceFolderConfigurationLocationOption =
                        deviceDictationViewModel.Location ??
                        deviceFolderConfigurationOptionViewModel.Location;
                    deviceFolderConfigurationDocumentType =
                        deviceDictationViewModel.DocumentType ??
                        deviceFolderConfigurationOptionViewModel.DocumentType;
                    // Missing or prompt-only values fall back to the run's defaults before they
                    // are validated.
                    if (deviceFolderConfigurationOptionClient == null ||
                        deviceFolderConfigurationOptionClient.Id == Uris.PromptForValue)
                    {
                        deviceFolderConfigurationOptionClient =
                            downloadProgressViewModel.DefaultClient;
                    }

                    if (deviceFolderConfigurationUserOption == null ||
                        deviceFolderConfigurationUserOption.Id == Uris.PromptForValue)
                    {
                        deviceFolderConfigurationUserOption =
                            downloadProgressViewModel.DefaultUser;
                    }

                    if (deviceFolderConfigurationDocumentType == null ||
                        deviceFolderConfigurationDocumentType.Id == Uris.PromptForValue)
                    {
                        deviceFolderConfigurationDocumentType =
                            downloadProgressViewModel.DefaultDocumentType;
                    }

                    // A workstation-default location becomes the cached workstation default only
                    // when its client matches the dictation's client. Otherwise it becomes null
                    // and then falls back to the run's default location below.
                    if (deviceFolderConfigurationLocationOption != null &&
                        deviceFolderConfigurationLocationOption.Id == Uris.WorkstationDefault)
                    {
                        var locationDefault = sink.CacheManagementSubsystem
                            .GetWorkstationLocationDefault();
                        var id1 = locationDefault?.Client?.Id;
                        var id2 = deviceFolderConfigurationOptionClient?.Id;
                        deviceFolderConfigurationLocationOption =
                            id1 != null && id2 != null && id1 == id2 ? locationDefault : null;
                    }

                    if (deviceFolderConfigurationLocationOption == null ||
                        deviceFolderConfigurationLocationOption.Id == Uris.PromptForValue)
                    {
                        deviceFolderConfigurationLocationOption =
                            downloadProgressViewModel.DefaultLocation;
                    }

                    // Resolved values are written back to the dictation, so a later pass starts
                    // from them and the download package is built from them.
                    deviceDictationViewModel.Client = deviceFolderConfigurationOptionClient;
                    deviceDictationViewModel.User = deviceFolderConfigurationUserOption;
                    deviceDictationViewModel.Location = deviceFolderConfigurationLocationOption;
                    deviceDictationViewModel.DocumentType = deviceFolderConfigurationDocumentType;
                    // A stat flag already on the dictation is kept; otherwise the merged
                    // configuration's value is used.
                    deviceDictationViewModel.IsStat = deviceDictationViewModel.IsStat ??
                                                      deviceFolderConfigurationOptionViewModel.IsStat;
                    deviceDictationViewModel.PatientID = deviceDictationViewModel.Info.PatientID;
                    if (deviceFolderConfigurationOptionClient == null)
                    {
                        throw new InvalidOperationException(
                            "Dictation does not have a client specified.");
                    }

                    // A null IsActive counts as inactive. The dictation is skipped and the run
                    // records that an inactive client was seen.
                    if (deviceFolderConfigurationOptionClient.IsActive.GetValueOrDefault() !=
                        true)
                    {
                        downloadProgressViewModel.HasInactiveClient = true;
                        return DownloadProgressResult.Skipped;
                    }

                    // User defaults are not accepted for the user (false), while document type and
                    // location accept ClientDefault and UserDefault (true).
                    if (deviceFolderConfigurationUserOption == null ||
                        !VerifyDictationSelection(deviceFolderConfigurationUserOption.Id,
                            deviceFolderConfigurationUserOption.Client,
                            deviceFolderConfigurationOptionClient, false))
                    {
                        deviceDictationViewModel.User =
                            await sink.OnDeviceDictationMissingUserAsync(downloadProgressViewModel,
                                cancellationToken);
                        if (deviceDictationViewModel.User != null)
                        {
                            continue;
                        }

                        return DownloadProgressResult.Canceled;
                    }

                    if (deviceFolderConfigurationDocumentType == null ||
                        !VerifyDictationSelection(deviceFolderConfigurationDocumentType.Id,
                            deviceFolderConfigurationDocumentType.Client,
                            deviceFolderConfigurationOptionClient, true))
                    {
                        deviceDictationViewModel.DocumentType =
                            await sink.OnDeviceDictationMissingDocumentTypeAsync(downloadProgressViewModel,
                                cancellationToken);
                        if (deviceDictationViewModel.DocumentType != null)
                        {
                            continue;
                        }

                        return DownloadProgressResult.Canceled;
                    }

                    // Location is checked last, so reaching Success means client, user and
                    // document type have all passed.
                    if (deviceFolderConfigurationLocationOption != null &&
                        VerifyDictationSelection(deviceFolderConfigurationLocationOption.Id,
                            deviceFolderConfigurationLocationOption.Client,
                            deviceFolderConfigurationOptionClient, true))
                    {
                        return DownloadProgressResult.Success;
                    }

                    deviceDictationViewModel.Location =
                        await sink.OnDeviceDictationMissingLocationAsync(downloadProgressViewModel,
                            cancellationToken);
                    // No location from the prompt ends the loop with Canceled. A location restarts
                    // the loop so it is checked again.
                    if (deviceDictationViewModel.Location == null)
                    {
                        break;
                    }
                }

                return DownloadProgressResult.Canceled;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Archives the raw audio, builds a package in the temp folder, hashes it, moves it into
        /// the download folder with a checksum check, records it in the upload cache, and only then
        /// deletes it from the device. If any earlier step throws, the dictation stays on the
        /// device.
        /// </summary>
        private async Task DownloadDictationFileAsync(string deviceId,
            DeviceDictationDownload dictation, string trackDictation)

        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DownloadDictationFileAsync));

            try
            {
                // The package extension follows the encryption preference.
                var packageExtension = sink.preferences.UseEncryption ? ".enc" : ".zip";
                var name = dictation.Name;
                // Base name pattern: original name without extension, then a local timestamp with
                // seven fractional-second digits, then a new GUID, passed through the path
                // cleanser. The audio file and the package share this base name.
                var baseFileName = FilePathCleanser.AssertNuanceSafe(
                    $"{Path.GetFileNameWithoutExtension(name)}_{DateTimeOffset.Now:yyyyMMdd_HHmmss_fffffff}_{Guid.NewGuid()}");
                var audioFileName = baseFileName + Path.GetExtension(name);
                // The dictation stream is opened twice: once here for the archive copy and again
                // below for the package.
                using (var dictationStream = dictation.GetStream())
                {
                    await sink.ArchiveManagementSubsystem.ArchiveDictationFileAsync(audioFileName,
                        dictationStream);
                }

                var dictationInfo = new Solridex.ShadowSync.Model.DictationInfo
                {
                    Client = dictation.ClientId,
                    User = dictation.UserId,
                    DocumentType = dictation.DocumentTypeId,
                    Location = dictation.LocationId,
                    IsStat = dictation.IsStat,
                    DateDictated = dictation.DateDictated,
                    Patient = dictation.PatientID,
                    SourceMachineName = Environment.MachineName,
                    AudioFilePath = audioFileName
                };
                var packageFileName = baseFileName + packageExtension;
                var tempPackageFilePath =
                    Path.Combine(sink.TempFolderPath, FileOperations.GetRandomFileName(packageExtension));
                var downloadFilePath = Path.Combine(sink.DownloadFolderPath, packageFileName);
                // An existing file at the target path is treated as an error instead of being
                // overwritten.
                if (File.Exists(downloadFilePath))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0,
                        "DownloadDictations File exists: {0}", downloadFilePath);
                    throw new InvalidOperationException("File Exists");
                }

                byte[] hash;
                // The crypto provider is created for the final download path and is disposed after
                // the package is saved and hashed.
                using (var crypto = PackageFiles.CreateCryptoProvider(sink.DeviceUploadEncryptionSink, downloadFilePath))
                {
                    var dictationStream = dictation.GetStream();
                    try
                    {
                        var deviceUploadPackage = new DeviceUploadPackage
                        {
                            DeviceIdentifier = deviceId,
                            IsInternalRecording =
                                false,
                            DictationAudioType = dictation.MediaType,
                            DictationInfo = dictationInfo
                        };
                        PackageFiles.ValidateUploadPackage(deviceUploadPackage);
                        await PackageFiles.SaveDeviceUploadPackageAsync(deviceUploadPackage,
                            dictationStream, tempPackageFilePath, crypto);
                        // The hash is taken from the temp file, so the move can check that the
                        // moved file has the same contents.
                        hash = PackageFiles.ComputeFileHash(tempPackageFilePath, sink.HashAlgorithm);
                    }
                    finally
                    {
                        if (dictationStream != null)
                        {
                            dictationStream.Dispose();
                        }
                    }
                }

                try
                {
                    await PackageFiles.MoveFileWithChecksumAsync(tempPackageFilePath, downloadFilePath,
                        sink.HashAlgorithm, hash);
                }
                catch
                {
                    if (File.Exists(downloadFilePath))
                    {
                        File.Delete(downloadFilePath);
                    }

                    if (File.Exists(tempPackageFilePath))
                    {
                        File.Delete(tempPackageFilePath);
                    }

                    throw;
                }

                // The cache entry points at the packaged file and carries the tracking value, and
                // it is written to disk before the device copy is deleted.
                var dictationInfoCache = ModelFactory.Create(dictationInfo);
                dictationInfoCache.FilePath = downloadFilePath;
                dictationInfoCache.DeviceIdentifier = deviceId;
                dictationInfoCache.IsInternalRecording = false;
                dictationInfoCache.ContentType = dictation.MediaType;
                dictationInfoCache.IsRecordingComplete = true;
                dictationInfoCache.TrackDictation = trackDictation;
                sink.CacheManagementSubsystem.SaveUploadingDictation(dictationInfoCache);
                await sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes
                    .UploadingDictations);
                dictation.Delete();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Public so InitiateFileDownloadsAsync and the other handlers can reuse it. If no run is
        /// active, the sink is called with null and the Repopulate line then throws; the catch
        /// traces this and the field stays null.
        /// </summary>
        public void OnDeviceDownloadsFailed()
        {
            try
            {
                sink.OnDeviceDownloadsFailed(downloadProgressViewModel);
                downloadProgressViewModel.OriginalDevice.Repopulate();
                OnDeviceDownloadsDone();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error on device download: {0}", ex);
            }
        }

        /// <summary>
        /// If the cancel notification or repopulate throws, the failure path runs instead.
        /// </summary>
        public void OnDeviceDownloadsCancelled()
        {
            try
            {
                sink.OnDeviceDownloadsCancelled(downloadProgressViewModel);
                downloadProgressViewModel.OriginalDevice.Repopulate();
                OnDeviceDownloadsDone();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error on device download: {0}", ex);
                OnDeviceDownloadsFailed();
            }
        }

        /// <summary>
        /// On any error the run is reported as failed instead, and that path also clears the field.
        /// </summary>
        private void OnDeviceDownloadsCompleted()
        {
            try
            {
                sink.OnDeviceDownloadsCompleted(downloadProgressViewModel);
                downloadProgressViewModel.OriginalDevice.Repopulate();
                OnDeviceDownloadsDone();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error on device download: {0}", ex);
                OnDeviceDownloadsFailed();
            }
        }

        /// <summary>
        /// Clearing the field lets the next DownloadDictationsAsync call start a new run.
        /// </summary>
        private void OnDeviceDownloadsDone()
        {
            downloadProgressViewModel = null;
        }

        #endregion


        #region ISessionListenerSink

        /// <summary>
        /// Only an active download run is updated with the new user. Otherwise the change is
        /// ignored.
        /// </summary>
        Task ISessionListenerSink.OnSessionChangedAsync(
            UserSessionViewModel authenticatedUser,
            Operation.Operation operation)
        {
            var disposable = downloadProgressViewModel;
            if (disposable != null)
            {
                disposable.CurrentUser = authenticatedUser;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Renewal and verification requests are accepted here without any checks.
        /// </summary>
        Task<bool> ISessionListenerSink.OnRenewSessionTokenAsync(
            UserSessionViewModel session,
            OAuthSessionToken sessionToken, Preferences.Login login,
            CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        Task<bool> ISessionListenerSink.OnVerifyServerSessionAsync(
            OAuthSessionToken sessionToken, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        #endregion

        /// <summary>
        /// Success means the dictation was packaged. Skipped means it was left on the device or
        /// deleted, and the run continues. Canceled ends the run.
        /// </summary>
        private enum DownloadProgressResult
        {
            Success,
            Skipped,
            Canceled
        }

        /// <summary>
        /// Gives device view models a narrow callback that only reports dictation-read failures to
        /// the host sink.
        /// </summary>
        private class DeviceViewModelSink : IDeviceViewModelSink
        {
            private IDeviceManagementSink sink;

            public DeviceViewModelSink(IDeviceManagementSink sink) { this.sink = sink; }

            void IDeviceViewModelSink.OnDictationReadFailed(Exception ex)
            {
                sink.OnDictationReadFailed(ex);
            }
        }
    }
}
