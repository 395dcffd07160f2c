/*
 * Uploads encrypted dictation packages found in the upload folder to a remote service, then
 * archives each one after it is sent. InitializeAsync seeds the uploading cache from the folder
 * when no cache exists, subscribes to session and network changes, and starts a five-minute timer.
 * The timer, network changes and outside callers all lead to InitiateUploads, which queues
 * UploadDictationsAsync on the sink's dispatcher. That method adds newly found paths to the shared
 * uploadingDictations queue, allows one loop at a time through isUploading under uploadLock, and
 * sends each path through UploadPackageAsync. Registered observers are told of progress, per-file
 * status, start, failure and completion throughout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

using Solridex.Encryption;
using Solridex.InSync.Packages;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.ShadowSync.Model;

using Solridex.InSync.ViewModels;
using Solridex.InSync.Common;

namespace Solridex.InSync.Subsystems.UploadManagement
{
    /// <summary>
    /// Also registered with the network subsystem as a listener during InitializeAsync, so Dispose
    /// must be called to detach it, the timer handler and the session handler.
    /// </summary>
    public class UploadManagementSubsystem : IDisposable, INetworkSubsystemListener
    {
        #region "Fields"

        /// <summary>
        /// Supplies every collaborator used here: cache, preferences, network, session hook,
        /// service proxy, archive, analytics, dispatcher, folder paths and upload encryption.
        /// </summary>
        private IUploadManagementSink sink;
        private TraceSource traceSource;
        /// <summary>
        /// True only while the per-file loop in UploadDictationsAsync runs; it is read and written
        /// under uploadLock so that two overlapping runs cannot both enter the loop.
        /// </summary>
        private Boolean isUploading;
        private Object uploadLock;
        /// <summary>
        /// Set to true at initialization and then mirrors session change events; while it is false,
        /// InitiateUploads does nothing.
        /// </summary>
        private Boolean isActiveSession;
        /// <summary>
        /// Last status pushed by the network subsystem; only Unavailable blocks automated uploads,
        /// and direct InitiateUploads calls do not check it.
        /// </summary>
        private InternetStatus networkStatus;
        /// <summary>
        /// Full paths queued for the running or next loop. Paths are added before the loop starts
        /// and each is removed once processed, so a folder scan skips any path already present;
        /// being a set, a path added twice is held once.
        /// </summary>
        private HashSet<String> uploadingDictations;
        /// <summary>
        /// Created here but configured and started only in InitializeAsync.
        /// </summary>
        private DispatcherTimer uploadTimer;
        /// <summary>
        /// Each notification method copies this set with ToList before iterating, so an observer
        /// that adds or removes listeners inside its callback does not invalidate the enumeration.
        /// </summary>
        private HashSet<IUploadListenerSink> observers = new HashSet<IUploadListenerSink>();

        #endregion // "Fields"


        #region "Constructors, Destructors"

        /// <summary>
        /// Only allocates state; nothing is subscribed and no upload starts until InitializeAsync
        /// is awaited.
        /// </summary>
        public UploadManagementSubsystem(IUploadManagementSink sink)
        {
            this.sink = sink;
            // Named after the runtime type's full name, so trace configuration for a subclass uses
            // the subclass name.
            this.traceSource = new TraceSource(this.GetType().FullName);
            this.uploadLock = new Object();
            this.uploadingDictations = new HashSet<String>();
            this.uploadTimer = new DispatcherTimer();
        }

        #endregion // "Constructors, Destructors"


        #region "Methods"

        /// <summary>
        /// Must complete before automatic uploads can happen; it ends by starting the first run, so
        /// packages left in the folder are sent without waiting five minutes for the first tick.
        /// </summary>
        public async Task InitializeAsync()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "InitializeAsync");
            try
            {
                // Initialize Upload Cache
                if (!this.sink.CacheManagementSubsystem.CacheExists(CacheTypes.UploadingDictations))
                {
                    // Seeds the cache only the first time; an existing cache is used as it stands
                    // and the folder is not rescanned into it here.
                    await PackageFiles.AddPackagesToCacheAsync(this.sink.CacheManagementSubsystem, this.sink.UploadFolderPath, this.sink.DeviceUploadEncryptionSink, CacheTypes.UploadingDictations);
                }

                // Listen for Windows events
                this.isActiveSession = true;
                this.sink.WindowsHookSubsystem.SessionChanged += WindowsHookSubSystem_SessionChanged;

                // Listen for Network Events
                this.networkStatus = this.sink.NetworkSubsystem.NetworkStatus;
                this.sink.NetworkSubsystem.AddListener(this);

                // Start Upload timer
                this.uploadTimer.Interval = TimeSpan.FromMinutes(5);
                // A DispatcherTimer raises Tick on the dispatcher of the thread that created it,
                // which is the thread that ran the constructor.
                this.uploadTimer.Tick += UploadTimer_Tick;
                this.uploadTimer.Start();

                // Start uploads as needed
                this.InitiateUploads();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error while initializing upload subsystem: {0}", ex);
                // Rethrown after tracing so the caller sees that initialization failed.
                throw;
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Reverses the subscriptions made in InitializeAsync; a run already queued on the
        /// dispatcher is not stopped by this.
        /// </summary>
        public void Dispose()
        {
            this.uploadTimer.Stop();
            this.uploadTimer.Tick -= UploadTimer_Tick;

            this.sink.WindowsHookSubsystem.SessionChanged -= WindowsHookSubSystem_SessionChanged;
            this.sink.NetworkSubsystem.RemoveListener(this);
        }

        #endregion // "Methods"


        #region "IUploadManagementSubsystem implementation"

        /// <summary>
        /// A listener already present is rejected with a warning, so each listener receives every
        /// notification once.
        /// </summary>
        public void AddListener(IUploadListenerSink sink)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "AddListener");
            try
            {
                if (this.observers.Contains(sink))
                {
                    this.traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
                    return;
                }
                
                this.observers.Add(sink);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public void RemoveListener(IUploadListenerSink sink)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "RemoveListener");
            try
            {
                // Remove returns false for a listener that was never added; that case only traces
                // a warning and throws nothing.
                if (!this.observers.Remove(sink))
                {
                    this.traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
                    return;
                }
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The preference values are read once so every observer gets the same snapshot, but
        /// FilesWaitingToUpload and IsUploading sit inside the lambda and are evaluated again for
        /// each observer, rescanning the folder each time.
        /// </summary>
        private async Task OnUploadProgressChangedAsync()
        {
            DateTime lastUpload = this.sink.PreferencesSubsystem.LastUploadDate;
            Boolean hasUploaded = this.sink.PreferencesSubsystem.HasUploaded;

            // Task.WhenAll starts every observer callback and, once all finish, rethrows if any of
            // them faulted.
            await Task.WhenAll(this.observers.ToList().Select(i => i.OnUploadProgressChangedAsync(this.FilesWaitingToUpload, lastUpload, hasUploaded, this.IsUploading)));
        }

        /// <summary>
        /// archiveFileName stays null when only the status changed and the package was not moved to
        /// the archive.
        /// </summary>
        private async Task OnUploadFileStatusChangedAsync(String uploadFileName, String archiveFileName = null)
        {
            await Task.WhenAll(this.observers.ToList().Select(i => i.OnUploadFileStatusChangedAsync(uploadFileName, archiveFileName)));
        }

        /// <summary>
        /// Runs observers one after another on the calling thread; an exception from one propagates
        /// and the observers after it are not called.
        /// </summary>
        private void OnUploadsStarted()
        {
            this.observers.ToList().ForEach(i => i.OnUploadsStarted());
        }

        private void OnUploadsFailed()
        {
            this.observers.ToList().ForEach(i => i.OnUploadsFailed());
        }

        /// <summary>
        /// Called once per run after isUploading is cleared; failed paths are upload-folder paths
        /// while uploaded entries are archive paths.
        /// </summary>
        private async Task OnUploadsCompletedAsync(List<String> failedDictations, List<String> uploadedDictations, Boolean hasInactiveClient, Boolean hasConnectionError, Boolean displayDictationLog, Boolean printDictationLog)
        {
            await Task.WhenAll(this.observers.ToList().Select(i => i.OnUploadsCompletedAsync(failedDictations, uploadedDictations, hasInactiveClient, hasConnectionError, displayDictationLog, printDictationLog)));
        }

        private async Task OnUploadCompletedAsync(String trackDictation)
        {
            await Task.WhenAll(this.observers.ToList().Select(i => i.OnUploadCompletedAsync(trackDictation)));
        }

        #endregion // "IUploadManagementSubsystem implementation"


        #region "Event Handlers"

        private void WindowsHookSubSystem_SessionChanged(Object sender, SessionChangedEventArgs e)
        {
            // A later InitiateUploads call checks this value, so an inactive session stops new
            // runs but not a loop already in progress.
            this.isActiveSession = e.IsCurrentSessionActive;
        }

        /// <summary>
        /// Any exception is traced and swallowed so a failed check never escapes into the
        /// dispatcher's message loop.
        /// </summary>
        private void UploadTimer_Tick(Object sender, EventArgs e)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "UploadTimer_Tick");
            try
            {
                this.InitiateAutomatedUploads();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(UploadTimer_Tick), ex);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        #endregion // "Event Handlers"


        #region "Properties"

        /// <summary>
        /// Counts valid package files on disk at each read, including those queued or in progress,
        /// since uploadingDictations is not consulted; a missing folder yields 0.
        /// </summary>
        public Int32 FilesWaitingToUpload
        {
            get
            {
                String directory = this.sink.UploadFolderPath;
                if (Directory.Exists(directory))
                {
                    return Directory.GetFiles(directory, "*").Where(i => PackageFiles.HasValidFileExtensionForPackage(i)).Count();
                }

                return 0;
            }
        }


        public Boolean IsUploading
        {
            get
            {
                // Taking the same lock as the writers keeps this read consistent with the
                // check-and-set in UploadDictationsAsync.
                lock (this.uploadLock)
                {
                    return this.isUploading;
                }
            }
        }

        #endregion // "Properties"


        #region "Private Methods"

        /// <summary>
        /// Skips the run when the network is unavailable or a loop is running. The IsUploading
        /// check here is only a shortcut, because the lock is released before InitiateUploads; the
        /// binding check is the one inside UploadDictationsAsync.
        /// </summary>
        private void InitiateAutomatedUploads()
        {
            if (this.networkStatus == InternetStatus.Unavailable)
            {
                return;
            }

            if (this.IsUploading)
            {
                return;
            }

            this.InitiateUploads();
        }

        #endregion // "Private Methods"


        #region "Public Methods"

        /// <summary>
        /// Returns at once: the run is queued on the sink's dispatcher and not awaited, so callers
        /// learn of its outcome only through observer notifications.
        /// </summary>
        public void InitiateUploads()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "InitiateUploads");
            try
            {
                if (!this.isActiveSession)
                {
                    this.traceSource.TraceEvent(TraceEventType.Information, 0, "Must be active session to upload");
                    return;
                }

                // Catches everything because the dispatched task is never awaited, so an exception
                // would otherwise go unobserved instead of being traced.
                Func<Task> uploadFunctionAsync = async () => {
                    try
                    {
                        await this.UploadDictationsAsync();
                    }
                    catch (Exception ex)
                    {
                        this.traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(uploadFunctionAsync), ex);
                    }
                };

                // Running on the dispatcher thread lets the run's awaits resume there, so
                // observers and uploadingDictations are touched from that thread.
                this.sink.Dispatcher.InvokeAsync(async () => { await uploadFunctionAsync(); } );
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(InitiateUploads), ex);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Queues the new paths, marks each cached dictation that matches one of them as Queued in
        /// file-path order, saves the cache once, then reports progress. Example: new paths {a, b}
        /// with cache entries for a and c set only a to Queued; b is still queued but gets no
        /// status change.
        /// </summary>
        private async Task AppendDictationsToUploadProgressAsync(List<String> uploads)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "AppendDictationsToUploadProgressAsync");
            try
            {
                uploads.ForEach(i => this.uploadingDictations.Add(i));

                // FilePath is compared with the new paths using ordinal string equality, so the
                // two must match exactly in case and form.
                foreach (InSyncDictationInfo uploadDictation in this.FindDictations(null, null).OrderBy(i => i.FilePath))
                {
                    if (uploads.Any(i => i == uploadDictation.FilePath))
                    {
                        await SetUploadingStatusAsync(uploadDictation, DictationStatuses.Queued);
                    }
                }

                // One save covers all the status changes above, because SetUploadingStatusAsync
                // updates the cache only in memory.
                await this.sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes.UploadingDictations);

                await this.OnUploadProgressChangedAsync();
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Runs one upload pass. The outer finally always reports progress, even on early return,
        /// and the inner catch turns any error that escapes the loop setup or the loop into
        /// analytics tracking plus an OnUploadsFailed notification. Per-package errors do not reach
        /// that catch; they are recorded and the loop moves on to the next path.
        /// </summary>
        private async Task UploadDictationsAsync()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(UploadDictationsAsync));
            try
            {
                try
                {
                    // A missing upload folder makes GetFiles throw, which lands in the catch below
                    // and raises OnUploadsFailed.
                    List<String> dictationPaths = Directory.GetFiles(this.sink.UploadFolderPath, "*")
                        .Where(s =>
                        {
                            // Make sure file has correct file extension and is not in uploadingDictations queue
                            if (!PackageFiles.HasValidFileExtensionForPackage(s))
                            {
                                return false;
                            }

                            if (this.uploadingDictations.Any(t => t == s))
                            {
                                return false;
                            }

                            return true;
                        })
                        .OrderBy(j => j)
                        .ToList();

                    // Exit if there is nothing to do
                    if (dictationPaths.Count == 0)
                    {
                        // No new paths means no run and no started or completed notifications;
                        // only the final progress notification fires.
                        this.traceSource.TraceEvent(TraceEventType.Information, 0, "No dictations to upload");
                    }
                    else
                    {
                        // Paths are queued before the lock is taken, so when a second call finds a
                        // run already in progress, its paths are already in the shared queue and
                        // that run's loop picks them up.
                        await this.AppendDictationsToUploadProgressAsync(dictationPaths);

                        // None means the uploads started here cannot be cancelled.
                        CancellationToken cancellationToken = CancellationToken.None;
                        // These flags build up over all packages in the run and are reported once
                        // in OnUploadsCompletedAsync; a single inactive-client package, for
                        // example, sets hasInactiveClient for the whole run.
                        Boolean hasInactiveClient = false;
                        Boolean hasConnectionError = false;
                        Boolean displayDictationLog = false;
                        Boolean printDictationLog = false;

                        List<String> failedDictations = new List<String>();
                        List<String> uploadedDictations = new List<String>();

                        lock (this.uploadLock)
                        {
                            if (this.isUploading)
                            {
                                // Another loop holds the flag and will drain the paths just
                                // queued; this call ends after the outer finally sends progress.
                                return;
                            }

                            this.isUploading = true;
                        }

                        try
                        {
                            this.OnUploadsStarted();

                            // The head of the queue is read again after every removal, so the loop
                            // ends only when the queue is empty, including paths added while it
                            // runs.
                            String currentPackagePath = this.uploadingDictations.FirstOrDefault();
                            while (currentPackagePath != null)
                            {
                                // A path whose file no longer exists is dropped without being
                                // counted as either failed or uploaded.
                                if (!File.Exists(currentPackagePath))
                                {
                                    this.uploadingDictations.Remove(currentPackagePath);

                                    currentPackagePath = this.uploadingDictations.FirstOrDefault();
                                    continue;
                                }

                                InSyncDictationInfo currentUpload;
                                try
                                {
                                    // The cached entry is used unless IsUploadValid rejects it, in
                                    // which case the entry is rebuilt by reading the package file
                                    // itself.
                                    currentUpload = this.sink.CacheManagementSubsystem.GetUploadingDictation(currentPackagePath);
                                    if (!currentUpload.IsUploadValid())
                                    {
                                        currentUpload = await this.GetCurrentUploadFromPackageAsync(currentPackagePath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A package that cannot be read is counted as failed and
                                    // removed; its status is not changed because no dictation info
                                    // is available.
                                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(UploadDictationsAsync), ex);
                                    failedDictations.Add(currentPackagePath);

                                    this.uploadingDictations.Remove(currentPackagePath);
                                    currentPackagePath = this.uploadingDictations.FirstOrDefault();

                                    await this.OnUploadProgressChangedAsync();
                                    continue;
                                }

                                Boolean uploadSucceeded = false;
                                UploadPackageResult uploadPackageResult = null;
                                // The inner catches record the kind of failure in the run flags
                                // and the package's cached status, then rethrow. The outer catch
                                // traces the failure and sets uploadSucceeded to false, so one bad
                                // package never stops the loop. If SetUploadingStatusAsync itself
                                // throws inside an inner catch, that exception reaches the outer
                                // catch instead.
                                try
                                {
                                    try
                                    {
                                        uploadPackageResult = await this.UploadPackageAsync(currentUpload, cancellationToken);
                                        if (uploadPackageResult.DisplayDictationLog)
                                        {
                                            displayDictationLog = true;
                                        }
                                        if (uploadPackageResult.PrintDictationLog)
                                        {
                                            printDictationLog = true;
                                        }

                                        uploadSucceeded = true;
                                    }
                                    catch (ClientInactiveException) { hasInactiveClient = true; await this.SetUploadingStatusAsync(currentUpload, DictationStatuses.InactiveClient); throw; }
                                    catch (UploadConnectionException) { hasConnectionError = true; await this.SetUploadingStatusAsync(currentUpload, DictationStatuses.ConnectionError); throw; }
                                    catch (Exception) { await this.SetUploadingStatusAsync(currentUpload, DictationStatuses.UploadError); throw; }
                                }
                                catch (Exception ex)
                                {
                                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(UploadDictationsAsync), ex);
                                    uploadSucceeded = false;
                                }

                                if (uploadSucceeded)
                                {
                                    // The archive path is recorded, not the original upload-folder
                                    // path, which no longer holds a cache entry.
                                    uploadedDictations.Add(uploadPackageResult.ArchivePath);
                                    await this.OnUploadCompletedAsync(currentUpload.TrackDictation);
                                }
                                else
                                {
                                    failedDictations.Add(currentPackagePath);
                                }

                                // Saved after every package so that statuses recorded so far
                                // persist even if a later step in the run fails.
                                await this.sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes.UploadingDictations);

                                // Removed only after processing and saving, so a concurrent scan
                                // cannot queue the same path again while it is in flight.
                                this.uploadingDictations.Remove(currentPackagePath);
                                currentPackagePath = this.uploadingDictations.FirstOrDefault();

                                await this.OnUploadProgressChangedAsync();
                            }
                        }
                        finally
                        {
                            // Cleared in finally so an exception thrown inside the loop cannot
                            // leave isUploading stuck at true and block every later run.
                            lock (this.uploadLock)
                            {
                                this.isUploading = false;
                            }
                        }

                        // Raised after the flag is cleared, so an observer that checks IsUploading
                        // during this callback sees false.
                        await this.OnUploadsCompletedAsync(failedDictations, uploadedDictations, hasInactiveClient, hasConnectionError, displayDictationLog, printDictationLog);
                    }
                }
                catch (Exception ex)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(UploadDictationsAsync), ex);
                    // Only errors that escape the per-package handling get here, such as a folder
                    // scan, cache save or observer callback that throws.
                    sink.AnalyticsSubsystem.TrackException(ex);
                    this.OnUploadsFailed();
                }
            }
            finally
            {
                // Sent on every exit path, including the early return when another loop holds the
                // flag.
                await this.OnUploadProgressChangedAsync();

                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Marks the package Uploading, requires an active client, fetches the device, creates the
        /// server dictation record when no file URI exists yet, streams the decrypted audio,
        /// archives a copy, and removes the cache entry. Connection failures throw
        /// UploadConnectionException, an inactive client throws ClientInactiveException, and other
        /// failures throw InvalidOperationException; the caller maps each to a status.
        /// </summary>
        private async Task<UploadPackageResult> UploadPackageAsync(InSyncDictationInfo currentUpload, CancellationToken cancellationToken)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(UploadPackageAsync));
            try
            {
                UploadPackageResult uploadPackageResult = new UploadPackageResult();
                await this.SetUploadingStatusAsync(currentUpload, DictationStatuses.Uploading);
                await this.sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes.UploadingDictations);

                await this.OnUploadProgressChangedAsync();

                // Any client whose IsActive is not true stops the package before any service call
                // is made.
                if (this.sink.CacheManagementSubsystem.GetClient(currentUpload.Client).IsActive != true)
                {
                    throw new ClientInactiveException("Client is inactive");
                }

                Container<ServiceResponseDeviceData> deviceContainer = await this.sink.ServiceProxy.GetDeviceAsync(null, currentUpload.DeviceIdentifier, false, false, cancellationToken);
                ServiceResponseDeviceData device;
                // Only Success continues. ConnectionFailure becomes UploadConnectionException so
                // the run is flagged as a connection error; NotFound, Failure and any other status
                // become InvalidOperationException, which the caller records as UploadError.
                switch (deviceContainer.Status)
                {
                    case ContainerStatus.Success:
                        device = deviceContainer.Data;
                        // The cast reaches the device's dictation-log settings; either flag turns
                        // on the matching run-wide flag in the caller.
                        if (((ServiceResponseData<Device>)device).Data.ShowsDictationLog == true)
                        {
                            uploadPackageResult.DisplayDictationLog = true;
                        }
                        if (((ServiceResponseData<Device>)device).Data.PrintsDictationLog == true)
                        {
                            uploadPackageResult.PrintDictationLog = true;
                        }

                        break;
                    case ContainerStatus.NotFound:
                    case ContainerStatus.Failure:
                    default: throw new InvalidOperationException("Get Device Failed");
                    case ContainerStatus.ConnectionFailure: throw new UploadConnectionException("GetDevice Connection Failure");
                }

                // Add dictation if file URI is null
                if (currentUpload.DictationFileUri == null)
                {
                    // The returned URIs are saved to cache and disk straight away, so if the audio
                    // upload below fails, a later attempt sees DictationFileUri set and skips
                    // creating the record again.
                    DictationInfo dictation = ModelFactory.Create(currentUpload);
                    Container<ServiceResponseDictationData> dictationContainer = await this.sink.ServiceProxy.PostDictationAsync(device.DeviceSessionToken, device.DictationsUri, dictation, cancellationToken);
                    switch (dictationContainer.Status)
                    {
                        case ContainerStatus.Success:
                            {
                                ServiceResponseDictationData postDictation = dictationContainer.Data;
                                DictationInfo dictationItem = postDictation.DictationInfo;
                                currentUpload.Id = dictationItem.Id;
                                currentUpload.Location = dictationItem.Location;
                                currentUpload.DictationUri = postDictation.CreatedUri;
                                currentUpload.DictationFileUri = postDictation.EditMediaLink;
                                currentUpload.TranscriptionUri = postDictation.TranscriptionLink;
                                currentUpload.ReceiptCode = dictationItem.ReceiptCode;

                                this.sink.CacheManagementSubsystem.SaveUploadingDictation(currentUpload);
                                await this.sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes.UploadingDictations);
                            }
                            break;

                        case ContainerStatus.NotFound:
                        case ContainerStatus.Failure:
                        default: throw new InvalidOperationException("Post Device Failed");
                        case ContainerStatus.ConnectionFailure: throw new UploadConnectionException("Post Device Connection Failure");
                    }
                }

                // The provider is built from the package's path and disposed once the stream has
                // been sent.
                using (CryptoProvider crypto = PackageFiles.CreateCryptoProvider(this.sink.DeviceUploadEncryptionSink, currentUpload.FilePath))
                {
                    // The callback receives the package's audio stream; a false result from the
                    // service becomes InvalidOperationException and the package is recorded as
                    // UploadError.
                    await PackageFiles.LoadDictationStreamAsync(
                        currentUpload.FilePath,
                        crypto,
                        async (stream) =>
                        {
                            Uri dictationFileUri = currentUpload.DictationFileUri;
                            String dictionationAudioType = currentUpload.ContentType;

                            Boolean uploadSuccess = await this.sink.ServiceProxy.UploadDictationAsync(device.DeviceSessionToken, dictationFileUri, dictionationAudioType, stream, cancellationToken);
                            if (!uploadSuccess)
                            {
                                throw new InvalidOperationException("Upload Dictation Failed");
                            }
                        });
                }

                InSyncDictationInfo archiveDictationInfo = new InSyncDictationInfo();
                // The archive record is a clone, so the fields changed below do not alter
                // currentUpload, which is still needed for deleting the cache entry.
                archiveDictationInfo.Clone(currentUpload);
                // A missing DateDictated falls back to the current time, so the receipt code below
                // is always computed.
                DateTimeOffset dateDictated = archiveDictationInfo.DateDictated ?? DateTimeOffset.Now;
                archiveDictationInfo.DateSent = DateTimeOffset.Now;
                archiveDictationInfo.DictationStatus = DictationStatuses.InTransciption.GetDisplayName();
                // Day of year followed by whole seconds since midnight, with no separator or
                // padding: dictated on 1 February at 00:02:05 gives DayOfYear 32 and 125 seconds,
                // so "32125". It replaces the code returned by the service in the archive copy
                // only.
                archiveDictationInfo.ReceiptCode = (dateDictated.DayOfYear.ToString() + Math.Truncate(dateDictated.TimeOfDay.TotalSeconds).ToString());
                String archiveDictationPath = await this.sink.ArchiveManagement.ArchiveDictationPackageAsync(archiveDictationInfo, currentUpload.FilePath);
                // A null result fails the package after its audio was already sent; the cache
                // entry and its saved file URI stay in place for the next run.
                if (archiveDictationPath == null)
                {
                    throw new InvalidOperationException("Archive Package Failed");
                }
                uploadPackageResult.ArchivePath = archiveDictationPath;
                await this.OnUploadFileStatusChangedAsync(currentUpload.FilePath, archiveDictationInfo.FilePath);
                // Set only after archiving succeeds, so a failed package never moves
                // LastUploadDate.
                this.sink.PreferencesSubsystem.LastUploadDate = DateTime.Now;
                // Deleting the entry and saving keep a completed package from being rebuilt from
                // the cache on a later run.
                this.sink.CacheManagementSubsystem.DeleteUploadingDictation(currentUpload);
                await this.sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes.UploadingDictations);

                return uploadPackageResult;
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Passes the file path to the cache search as given. Errors are traced, sent to analytics,
        /// and rethrown wrapped in InvalidOperationException with the original as the inner
        /// exception.
        /// </summary>
        public IEnumerable<InSyncDictationInfo> FindDictations(UserViewModel user, String filePath)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(FindDictations));
            try
            {
                return this.sink.CacheManagementSubsystem.FindUploadingDictations(null, filePath, false);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(FindDictations), ex);
                sink.AnalyticsSubsystem.TrackException(ex);
                throw new InvalidOperationException("An error occurred while searching dictations", ex);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion // "Public Methods"


        #region "INetworkSubsystemListener implementation"

        /// <summary>
        /// Stores the new status first, so that a change to any status other than Unavailable
        /// starts a run at once instead of waiting for the next timer tick.
        /// </summary>
        void INetworkSubsystemListener.NetworkStatusChanged(InternetStatus status)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "NetworkStatusChanged");
            try
            {
                this.networkStatus = status;
                this.InitiateAutomatedUploads();
            }
            catch (Exception ex)
            {
                // Swallowed so a failure here never propagates back into the network subsystem's
                // notification.
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(INetworkSubsystemListener.NetworkStatusChanged), ex);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion // "INetworkSubsystemListener implementation"


        #region "Private Methods"

        /// <summary>
        /// Updates the cache only in memory and notifies observers without an archive name; callers
        /// save the cache to disk when they need the change to persist.
        /// </summary>
        private async Task SetUploadingStatusAsync(InSyncDictationInfo dictationInfo, DictationStatuses dictationStatus)
        {
            dictationInfo.DictationStatus = dictationStatus.GetDisplayName();
            this.sink.CacheManagementSubsystem.SaveUploadingDictation(dictationInfo);
            await this.OnUploadFileStatusChangedAsync(dictationInfo.FilePath, null);
        }

        private async Task<InSyncDictationInfo> GetCurrentUploadFromPackageAsync(String currentPackagePath)
        {
            // Make a temporary copy to avoid file access collisions
            String tempPackageName = await PackageFiles.MakeTemporaryCopyAsync(currentPackagePath, this.sink.TempFolderPath, this.sink.HashAlgorithm);
            try
            {
                DeviceUploadPackage package;
                // The provider is built from the original package path while the data is read from
                // the temporary copy.
                using (CryptoProvider crypto = PackageFiles.CreateCryptoProvider(this.sink.DeviceUploadEncryptionSink, currentPackagePath))
                {
                    package = await PackageFiles.LoadDeviceUploadPackageAsync(tempPackageName, crypto);
                }

                InSyncDictationInfo currentUpload = ModelFactory.Create(package.DictationInfo);
                // The original path is kept, not the temporary copy's, because the queue removal,
                // upload and archive steps all work from it.
                currentUpload.FilePath = currentPackagePath;

                currentUpload.DeviceIdentifier = package.DeviceIdentifier;
                currentUpload.DictationUri = package.DictationUri;
                currentUpload.DictationFileUri = package.DictationFileUri;
                currentUpload.TranscriptionUri = package.TranscriptionUri;
                currentUpload.ContentType = package.DictationAudioType;
                currentUpload.PatientID = package.PatientUri;
                currentUpload.IsInternalRecording = package.IsInternalRecording;

                // These fields are cleared and the recording is marked complete, so the rebuilt
                // entry does not carry values from the package's stored dictation info.
                currentUpload.Deleted = null;
                currentUpload.IsPrimary = null;
                currentUpload.DictationSource = null;
                currentUpload.DateSent = null;
                currentUpload.DateStatusUpdated = null;
                currentUpload.TranscriptionID = null;
                currentUpload.IsRecordingComplete = true;

                return currentUpload;
            }
            finally
            {
                // The temporary copy is deleted whether loading succeeds or throws; if the copy
                // itself fails, the try is never entered and nothing is deleted.
                if (File.Exists(tempPackageName))
                {
                    File.Delete(tempPackageName);
                }
            }
        }

        #endregion // "Private Methods"
    }
}
