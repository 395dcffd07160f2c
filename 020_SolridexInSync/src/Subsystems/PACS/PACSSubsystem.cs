/*
 * Receives PACS requests either as XML files dropped into a watched folder or as text messages on
 * a socket port, turns each into a PACSMessage, and hands it to the registered listeners, which
 * load it only if every one of them agrees. Folder files are collected into a queue ordered by
 * last write time and drained by a single loop inside one operation, while each socket message
 * runs as its own operation through the operation subsystem. Both paths share the isProcessing
 * flag under lockObject, so only one runs at a time, and the same flag and queue make the class
 * report that it is not ready for dictation. Preference changes switch between folder watching and
 * port mode, and a dictation being deactivated restarts the queue. InitializeAsync must run before
 * any handler, because the handlers use the subsystems and dispatcher it stores.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Solridex.Core;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Microsoft.AppCenter.Analytics;

namespace Solridex.InSync.Subsystems.PACS
{
    /// <summary>
    /// Listens to preference changes and dictation life-cycle calls, and notifies
    /// IPACSSubsystemListenerSink observers of incoming messages and failures.
    /// </summary>
    internal class PACSSubsystem : IJobSubsystemListener, IPreferencesListenerSink
    {
        #region Private Fields

        private PreferencesSubsystem preferences;
        private WindowsHookSubsystem windowsHookSubsystem;
        private AnalyticsSubsystem analyticsSubsystem;
        private OperationSubsystem operationSubsystem;
        /// <summary>
        /// Holds the settings taken from preferences at startup and replaced on each PACS
        /// preference change; IsReadyForDictationAsync and OnDictationDeactivatedAsync read
        /// preferences.PACSSettings instead of this copy.
        /// </summary>
        private PACSSettings pacsSettings;
        /// <summary>
        /// Watcher and socket callbacks move their work onto this dispatcher, so folder scans and
        /// queue processing run on the application's dispatcher thread.
        /// </summary>
        private System.Windows.Threading.Dispatcher appDispatcher;
        /// <summary>
        /// The set ignores duplicate listeners; every notification iterates over a ToList snapshot,
        /// so a listener may add or remove listeners during a callback without breaking the loop.
        /// </summary>
        private HashSet<IPACSSubsystemListenerSink> observers = new HashSet<IPACSSubsystemListenerSink>();
        /// <summary>
        /// Holds full paths of pending XML files with the oldest at the head; a file stays at the
        /// head until RemoveXMLFile dequeues it, and this queue is not guarded by lockObject.
        /// </summary>
        private Queue<string> pacsXMLFiles = new Queue<string>();

        private TraceSource traceSource;

        /// <summary>
        /// Stays null in port mode, or when the configured folder is blank or missing.
        /// </summary>
        private FileSystemWatcher PACSWatcher;
        private object lockObject = new object();
        /// <summary>
        /// Is true while the file loop or a socket message is being handled; a second caller that
        /// finds it set returns at once instead of waiting.
        /// </summary>
        private bool isProcessing;

        #endregion Private Fields

        #region Constructors

        public PACSSubsystem()
        {
            traceSource = new TraceSource(GetType().FullName);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Stores the collaborators and subscribes to preferences and socket messages; in XML mode
        /// it also queues and processes the files already in the folder before returning, so
        /// awaiting this can take as long as loading them. Any exception is logged and rethrown to
        /// the caller.
        /// </summary>
        public async Task InitializeAsync(PreferencesSubsystem preferences, WindowsHookSubsystem windowsHookSubsystem, AnalyticsSubsystem analyticsSubsystem, OperationSubsystem operationSubsystem, System.Windows.Threading.Dispatcher appDispatcher)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(InitializeAsync));
            try
            {
                this.preferences = preferences;
                this.windowsHookSubsystem = windowsHookSubsystem;
                this.appDispatcher = appDispatcher;
                this.analyticsSubsystem = analyticsSubsystem;
                pacsSettings = preferences.PACSSettings;
                this.operationSubsystem = operationSubsystem;

                this.preferences.AddListener(this);
                // The socket handler is attached in both modes and filters only on the configured
                // port.
                this.windowsHookSubsystem.SocketMessageReceived += windowsHookSubsystem_SocketMessageReceived;

                if (pacsSettings.PACSCommunicationType == PACSCommunicationTypes.XML)
                {
                    // StartXMLListener queues the existing files before the watcher is enabled, so
                    // the following call processes them at once.
                    StartXMLListener(pacsSettings.PACSFolder);
                    await ProcessXMLFilesAsync();
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(InitializeAsync), e);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0, "Initialize");
            }
        }

        /// <summary>
        /// Detaches from preferences and stops the watcher, which also empties the pending queue.
        /// </summary>
        public void Dispose()
        {
            preferences.RemoveListener(this);
            StopXMLListener();
        }

        #endregion Public Methods

        #region Private Methods

        #region File Watcher

        /// <summary>
        /// Runs on a watcher thread, so queue and processing work is handed to the dispatcher; any
        /// change type other than creation or rename returns at once.
        /// </summary>
        private void PACSWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PACSWatcher_Changed));
            try
            {
                if (e.ChangeType != WatcherChangeTypes.Created && e.ChangeType != WatcherChangeTypes.Renamed)
                {
                    return;
                }

                // Invoke is synchronous, so the folder rescan finishes before processing is
                // scheduled; rescanning the whole folder rather than adding only e.FullPath also
                // picks up any file the watcher missed, and the Contains check stops duplicates.
                appDispatcher.Invoke(() => UpdateXMLFileList(pacsSettings.PACSFolder));
                // ProcessXMLFilesAsync logs its own failures; the empty catch keeps anything else
                // from escaping the dispatcher callback.
                var processFunctionAsync = new Func<Task>(async () =>
                {
                    try
                    {
                        await ProcessXMLFilesAsync();
                    }
                    catch
                    {
                    }
                });
                // The task is not awaited, so the watcher thread returns at once; if a loop is
                // already running, this call returns immediately and the running loop reaches the
                // new file because it rechecks the queue on every pass.
                appDispatcher.InvokeAsync(async () => await processFunctionAsync());
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(PACSWatcher_Changed), ex);
                analyticsSubsystem.TrackException(ex);
                OnPACSMessageFailed();
            }
        }

        #endregion File Watcher

        #region Process and Load

        /// <summary>
        /// Handles a socket message by wrapping it in an operation marked ShouldWaitWhenBusy and
        /// scheduling it on the dispatcher without waiting; the catch here covers only the port
        /// check and scheduling, while parse and load failures are reported inside
        /// ProcessSocketFileAsync.
        /// </summary>
        private void windowsHookSubsystem_SocketMessageReceived(object sender, SocketMessageRecievedEventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(windowsHookSubsystem_SocketMessageReceived));
            try
            {
                // Messages arriving on any other port belong to other subsystems and are ignored.
                if (e.Port != pacsSettings.PACSPort)
                {
                    return;
                }

                var processFunctionAsync = new Func<Task>(async () =>
                {
                    try
                    {
                        var operation = new Operation.Operation
                        {
                            Description = "Receiving PACS File",
                            ShouldWaitWhenBusy = true
                        };
                        await operationSubsystem.ExecuteAsync(operation, async (Operation.Operation op) =>
                        {
                            await ProcessSocketFileAsync(e.Message, op);
                        });
                    }
                    catch
                    {
                    }
                });
                appDispatcher.InvokeAsync(async () => await processFunctionAsync());
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(windowsHookSubsystem_SocketMessageReceived), ex);
                analyticsSubsystem.TrackException(ex);
                OnPACSMessageFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Lists the *.xml files in the top folder, oldest write time first, and appends only those
        /// not already queued. Example: with [a] queued and the folder holding a (10:00) and b
        /// (09:00), b is appended after a and so is handled after a even though it is older.
        /// Directory.GetFiles throws if the folder is missing, and the callers' catch blocks report
        /// that.
        /// </summary>
        private void UpdateXMLFileList(string directoryName)
        {
            var fileDates = Directory.GetFiles(directoryName, "*.xml", SearchOption.TopDirectoryOnly).OrderBy(i => File.GetLastWriteTime(i)).ToList();
            foreach (var fileName in fileDates)
            {
                if (!pacsXMLFiles.Contains(fileName))
                {
                    pacsXMLFiles.Enqueue(fileName);
                }
            }
        }

        /// <summary>
        /// Drains the queue inside one operation: skips heads that are gone, parses the next file,
        /// asks the listeners, loads it if they agree, then deletes it. A failure on one file
        /// deletes that file, notifies the listeners and continues with the next one. The loop ends
        /// when the queue is empty or when a file is held back under the Queue action.
        /// </summary>
        private async Task ProcessXMLFilesAsync()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(ProcessXMLFilesAsync));
            try
            {
                // The check and the set happen in one lock, so only one caller enters; later
                // callers rely on the running loop to reach the files they queued.
                lock (lockObject)
                {
                    if (isProcessing)
                    {
                        return;
                    }

                    isProcessing = true;
                }
                try
                {
                    var operation = new Operation.Operation
                    {
                        Description = "Receiving PACS File",
                        ShouldWaitWhenBusy = true
                    };
                    // If starting the operation throws OperationTransitionException, nothing is
                    // dequeued and the finally below clears the flag, so a later resume can try
                    // again.
                    await operationSubsystem.StartOperationAsync(operation, CancellationToken.None);
                    while (true)
                    {
                        string file = null;
                        while (file == null)
                        {
                            // The operation is completed once the queue is empty (or a queued
                            // file waits, below); an exception from the operation subsystem ends
                            // the loop through the outer catch blocks.
                            if (pacsXMLFiles.Count == 0)
                            {
                                await operationSubsystem.CompleteOperationAsync(operation);
                                return;
                            }
                            // Peek rather than Dequeue: the file stays at the head while it is
                            // handled, which RemoveXMLFile relies on.
                            var tempfile = pacsXMLFiles.Peek();
                            if (tempfile != null && File.Exists(tempfile))
                            {
                                file = tempfile;
                            }
                            else
                            {
                                // A queued file deleted from disk before its turn is dropped
                                // without notifying the listeners.
                                pacsXMLFiles.Dequeue();
                            }
                        }

                        try
                        {
                            var message = await ParsePACSXMLFileAsync(file);
                            // With no listeners the All check is true, so the file counts as
                            // loaded by nobody and is deleted; a null DefaultPACSXmlAction is
                            // treated as Queue.
                            var shouldLoad = await ShouldLoadPacsMessageAsync(message, operation);
                            // Under the Queue action a file that is not loaded stays in the folder
                            // and at the head of the queue, and the operation ends so the open
                            // dictation can be closed; its deactivation resumes the queue.
                            if (!shouldLoad && (pacsSettings.DefaultPACSXmlAction ?? PACSActionTypes.Queue) == PACSActionTypes.Queue)
                            {
                                break;
                            }
                            if (shouldLoad)
                            {
                                await LoadPACSMessageAsync(message, operation);
                            }
                            // Any other file is deleted whether or not the listeners chose to load
                            // it, so it is handled at most once.
                            RemoveXMLFile(file);
                        }
                        catch (Exception ex)
                        {
                            // The failed file is removed from the queue and from disk so it is not
                            // retried, then the listeners are told and the loop moves on.
                            traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(ProcessXMLFilesAsync), ex);
                            analyticsSubsystem.TrackException(ex);
                            RemoveXMLFile(file);
                            OnPACSMessageFailed();
                        }
                    }
                    // Reached only through the break for a file held back under the Queue action.
                    await operationSubsystem.CompleteOperationAsync(operation);
                }
                catch (OperationTransitionException ex)
                {
                    // A transition failure from the operation subsystem is only logged; it is
                    // neither tracked nor reported to listeners.
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(ProcessXMLFilesAsync), ex);
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(ProcessXMLFilesAsync), ex);
                    analyticsSubsystem.TrackException(ex);
                    OnPACSMessageFailed();
                }
                finally
                {
                    lock (lockObject)
                    {
                        // Also runs after the early return on an empty queue, so every way out of
                        // the loop releases the flag.
                        isProcessing = false;
                    }
                }
            }             
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Parses and loads one socket message under the shared flag; a message arriving while a
        /// file batch or another message is in progress is dropped, not queued. Parse and load
        /// errors are logged, tracked and reported to listeners, and are not rethrown.
        /// </summary>
        private async Task ProcessSocketFileAsync(string messageString, Operation.Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(ProcessSocketFileAsync));
            try
            {
                lock (lockObject)
                {
                    if (isProcessing)
                    {
                        return;
                    }

                    isProcessing = true;
                }
                try
                {
                    var message = ParsePACSPortMessage(messageString);
                    var shouldLoad = await ShouldLoadPacsMessageAsync(message, operation);
                    if (shouldLoad)
                    {
                        await LoadPACSMessageAsync(message, operation);
                    }
                }
                finally
                {
                    lock (lockObject)
                    {
                        isProcessing = false;
                    }
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(ProcessSocketFileAsync), ex);
                analyticsSubsystem.TrackException(ex);
                OnPACSMessageFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Starts the check on every listener and waits for all of them; the result is true only if
        /// every answer is true, e.g. [true, false] gives false and an empty set gives true. If any
        /// listener throws, the await throws and the caller's catch handles it.
        /// </summary>
        private async Task<bool> ShouldLoadPacsMessageAsync(PACSMessage message, Operation.Operation operation)
        {
            return (await Task.WhenAll(observers.ToList().Select(i => i.ShouldLoadPACSMessageAsync(message, operation)))).All(i => i);
        }

        /// <summary>
        /// Loads the message into every listener and waits until all of them have finished.
        /// </summary>
        private async Task LoadPACSMessageAsync(PACSMessage message, Operation.Operation operation)
        {
            await Task.WhenAll(observers.ToList().Select(i => i.LoadPACSMessageAsync(message, operation)));
        }

        #endregion Process and Load

        #region XML Listener

        /// <summary>
        /// Does nothing for a blank or missing folder, so neither files nor watcher exist in that
        /// case; otherwise it queues the existing files before enabling events, so files already
        /// present are processed first.
        /// </summary>
        private void StartXMLListener(string pacsFolder)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(StartXMLListener));
            try
            {
                if (string.IsNullOrWhiteSpace(pacsFolder) || !Directory.Exists(pacsFolder))
                {
                    return;
                }

                UpdateXMLFileList(pacsFolder);
                PACSWatcher = new FileSystemWatcher(pacsFolder, "*.xml");
                // Only Created is subscribed; files added while the watcher is off are picked up
                // by the full rescan in UpdateXMLFileList.
                PACSWatcher.Created += PACSWatcher_Changed;
                PACSWatcher.EnableRaisingEvents = true;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Clears the pending queue even when no watcher exists, then turns off events before
        /// detaching the handler so no further callback arrives.
        /// </summary>
        private void StopXMLListener()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(StopXMLListener));
            try
            {
                pacsXMLFiles.Clear();
                if (PACSWatcher == null)
                {
                    return;
                }

                PACSWatcher.EnableRaisingEvents = false;
                PACSWatcher.Created -= PACSWatcher_Changed;
                PACSWatcher = null;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Schedules a queue pass on the dispatcher and returns at once without waiting for it.
        /// </summary>
        private void ResumeXMLFiles()
        {
            Func<Task> processXmlFunctionAsync = new Func<Task>(async () =>
            {
                try
                {
                    await ProcessXMLFilesAsync();
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(processXmlFunctionAsync)}: {ex}");
                }
            });
            appDispatcher.InvokeAsync(async () => await processXmlFunctionAsync());
        }

        #endregion XML Listener

        #region IPACSSubsystemListenerSource

        /// <summary>
        /// Adds a listener to the collection of listeners.
        /// </summary>
        /// <param name="sink">The new listener to add to collection.</param>
        public void AddListener(IPACSSubsystemListenerSink sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "AddListener");
            try
            {
                // HashSet.Add would also reject the duplicate; the explicit check is there so a
                // warning can be traced.
                if (observers.Contains(sink))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
                    return;
                }

                observers.Add(sink);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Removes a listener from a collection of listeners.
        /// </summary>
        /// <param name="sink">The listener to remove from the collection.</param>
        public void RemoveListener(IPACSSubsystemListenerSink sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "RemoveListener");
            try
            {
                // Remove returns false for a listener that is not registered; that case only
                // traces a warning.
                if (!observers.Remove(sink))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void OnPACSMessageFailed()
        {
            // Listeners are called one after another; an exception from one stops the rest from
            // being notified and goes to the caller.
            observers.ToList().ForEach(i => i.PACSMessageFailed());
        }

        private void OnPACSPreferencesChangedFailed()
        {
            // Called when applying PACS preferences fails; like OnPACSMessageFailed, it stops at
            // the first listener that throws.
            observers.ToList().ForEach(i => i.OnPACSPreferencesChangedFailed());
        }

        #endregion IPACSSubsystemListenerSource Members

        #region Server Dictation Listener Sink

        public async Task OnDictationActivatingAsync(RecordedDictationViewModel dictation, Operation.Operation operation, CancellationToken cancellationToken)
        {
            await Task.CompletedTask;
        }

        public async Task OnDictationActivatedAsync(RecordedDictationViewModel dictation)
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Restarts the queue in XML mode; this is the step that processes a file left at the head
        /// under the Queue action once the open dictation is closed.
        /// </summary>
        public async Task OnDictationDeactivatedAsync(RecordedDictationViewModel dictation)
        {
            if (preferences.PACSSettings.PACSCommunicationType == PACSCommunicationTypes.XML)
            {
                ResumeXMLFiles();
            }
            await Task.CompletedTask;
        }

        public async Task OnDictationDeactivatingAsync(RecordedDictationViewModel dictation, Operation.Operation operation)
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Returns false while a file loop or socket message holds the flag, or in XML mode while
        /// any file is queued. Example: after the Queue action leaves one file at the head, the
        /// flag is clear but Count is 1, so this returns false until that file has been handled.
        /// </summary>
        public async Task<bool> IsReadyForDictationAsync()
        {
            await Task.CompletedTask;
            lock (lockObject)
            {
                if (isProcessing)
                {
                    return false;
                }
                if (preferences.PACSSettings.PACSCommunicationType == PACSCommunicationTypes.XML && pacsXMLFiles.Count > 0)
                {
                    return false;
                }
                return true;
            }
        }

        public async Task OnReadyForDictationAsync()
        {
            await Task.CompletedTask;
        }

        #endregion Server Dictation Listener Sink

        #region Preferences

        /// <summary>
        /// A null communication type is treated as Port; port mode stops the watcher and empties
        /// the queue, and XML mode starts a watcher on the new folder and schedules a queue pass.
        /// Failures are tracked and reported through OnPACSPreferencesChangedFailed, not rethrown.
        /// </summary>
        void IPreferencesListenerSink.OnPACSCommunicationPreferencesChanged(PACSSettings pacsSettings)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(IPreferencesListenerSink.OnPACSCommunicationPreferencesChanged));
            try
            {
                this.pacsSettings = pacsSettings;
                if (pacsSettings.PACSCommunicationType.GetValueOrDefault(PACSCommunicationTypes.Port) == PACSCommunicationTypes.Port)
                {
                    StopXMLListener();
                }
                else
                {
                    StartXMLListener(pacsSettings.PACSFolder);
                    ResumeXMLFiles();
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(IPreferencesListenerSink.OnPACSCommunicationPreferencesChanged), e);
                analyticsSubsystem.TrackException(e);
                OnPACSPreferencesChangedFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// PACS handling does not react to encryption, recording, security, microphone or favorites
        /// changes.
        /// </summary>
        void IPreferencesListenerSink.OnEncryptionPreferencesChanged(bool useEncryption)
        {
        }

        void IPreferencesListenerSink.OnRecordingPreferencesChanged(RecordingPreferencesViewModel recordingPreferences)
        {
        }

        void IPreferencesListenerSink.OnSecurityPreferencesChanged(bool enableSaveDictation)
        {
        }

        void IPreferencesListenerSink.OnMicrophoneSettingsChanged(PowerMicSettings powerMicSettings, MicrophoneSettings microphoneSettings)
        {
        }

        void IPreferencesListenerSink.OnFavoritesChanged(Operation.Operation operation)
        {
        }

        #endregion Preferences

        #region Parse Message

        /// <summary>
        /// A file missing at the start throws FileNotFoundException, which the loop treats as a
        /// failed file. An IOException, such as a file another process still holds open, is retried
        /// up to 10 times at 500 ms intervals, about 5 s in all; a null result or an XML error is
        /// not retried.
        /// </summary>
        private async Task<PACSMessage> ParsePACSXMLFileAsync(string fileName)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, fileName: {1}", nameof(ParsePACSXMLFileAsync), fileName);
            try
            {
                if (!File.Exists(fileName))
                {
                    throw new FileNotFoundException("PACS file does not exist");
                }

                int readAttempts = 0;
                int maxReadAttempts = 10;
                while (readAttempts < maxReadAttempts)
                {
                    try
                    {
                        using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                        using (var xmlReader = XmlReader.Create(fileStream, new XmlReaderSettings() { Async = true }))
                        {
                            // The serializer is built from the current settings on every attempt,
                            // so a settings change between attempts is picked up.
                            IXmlSerializer<PACSData> xmlSerializer = new PACSDataSerializer(pacsSettings);
                            var result = await xmlSerializer.DeserializeAsync(xmlReader);
                            if (result == null)
                            {
                                throw new InvalidOperationException("PACS dictation data is null");
                            }
                            return new PACSMessage
                            {
                                PACSCommunicationType = PACSCommunicationTypes.XML,
                                FileName = fileName,
                                Data = result
                            };
                        }
                    }
                    catch (IOException)
                    {
                        readAttempts++;
                        // The delay is awaited so the calling thread, which is the dispatcher
                        // thread when this runs from a dispatcher-scheduled callback, is not blocked.
                        await Task.Delay(500);
                    }
                }
                // Reached only after all 10 attempts end in IOException.
                throw new InvalidOperationException(string.Format("Could not access File: {0}", fileName));
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Extract field based on a delimiter from the message and remove all leading and trailing double quotes
        /// and remove extracted field from the message
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="delimiter">Delimiter for field</param>
        /// <returns>Extracted field</returns>
        private string ExtractFieldFromMessage(ref string message, string delimiter)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(ExtractFieldFromMessage));
            try
            {
                string field;
                int extractStart, extractEnd, messageStart;

                // The quoted form applies only when the message begins with a quote; a quote
                // further on stays part of the field. Delimiters are single characters, which the
                // +1 and +2 offsets assume.
                if (message.StartsWith("\""))
                {
                    extractStart = 1; // Skip quote
                    // Example: "\"ab\"|rest" with "|" gives quoteDelimPos 3, extractEnd 2 and
                    // messageStart 5, so the field is "ab" and the message becomes "rest".
                    var quoteDelimPos = message.IndexOf("\"" + delimiter, 1);
                    extractEnd = quoteDelimPos - 1;    // Skip ending quote
                    messageStart = quoteDelimPos + 2;  // Skip both quotes and delimiter

                    if (quoteDelimPos == -1) // No closing quote, no delimiter
                    {
                        // Example: "\"ab\"" has no quote followed by the delimiter, ends with a
                        // quote and yields "ab"; "\"ab" yields "ab" as well.
                        if (message.EndsWith("\""))
                        {
                            field = message.Substring(extractStart, message.Length - extractStart - 1);
                        }
                        else
                        {
                            field = message.Substring(extractStart);
                        }
                        message = string.Empty;
                    }
                    else if (quoteDelimPos == 1) // Empty field
                    {
                        field = string.Empty;
                        // A delimiter at the very end leaves nothing after it, so the message is
                        // emptied rather than substringed past its end.
                        if (messageStart > message.Length - 1)
                        {
                            message = string.Empty; // End of message
                        }
                        else
                        {
                            message = message.Substring(messageStart);
                        }
                    }
                    else // Valid field
                    {
                        field = message.Substring(extractStart, extractEnd - extractStart + 1);
                        if (messageStart > message.Length - 1)
                        {
                            message = string.Empty; // End of message
                        }
                        else
                        {
                            message = message.Substring(messageStart);
                        }
                    }
                }
                else
                {
                    extractStart = 0;
                    // Example: "abc|de" gives delimPos 3, field "abc" and message "de"; "|x" gives
                    // an empty field and "x"; an empty message gives an empty field and stays
                    // empty.
                    var delimPos = message.IndexOf(delimiter);
                    extractEnd = delimPos - 1;
                    messageStart = delimPos + 1;

                    if (delimPos == -1) // No field or delimiter
                    {
                        field = message;
                        message = string.Empty;
                    }
                    else if (delimPos == 0) // Empty field
                    {
                        field = string.Empty;
                        if (messageStart > message.Length - 1)
                        {
                            message = string.Empty; // End of message
                        }
                        else
                        {
                            message = message.Substring(messageStart);
                        }
                    }
                    else // Valid field
                    {
                        field = message.Substring(extractStart, extractEnd - extractStart + 1);
                        if (messageStart > message.Length - 1)
                        {
                            message = string.Empty; // End of message
                        }
                        else
                        {
                            message = message.Substring(messageStart);
                        }
                    }

                }

                return field;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Parses a port message into the user name, patient ID, order number and UserField4, with
        /// missing fields coming out as empty strings. Example: "GET /jdoe%20x|123|A1,B,C HTTP/1.1"
        /// unescapes to "jdoe x|123|A1,B,C", giving user "jdoe", patient "123", order "A1" and
        /// UserField4 "B^C".
        /// </summary>
        private PACSMessage ParsePACSPortMessage(string message)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "ParsePACSPortMessage, message: {0}", message);
            try
            {
                string cleanMessage;
                int messageStart, messageEnd;
                // The GET check ignores case; start index 5 skips "GET " and the next character,
                // and the text runs up to the next space or the end of the message, e.g. "GET
                // /a|b" yields "a|b".
                if (message.ToUpper().StartsWith("GET "))
                {
                    if (message.Length > 5)
                    {
                        messageStart = 5;
                        messageEnd = message.IndexOf(" ", 5) - 1;
                        // IndexOf returned -1, so there is no trailing space and the rest of the
                        // message is taken.
                        if (messageEnd == -2)
                        {
                            messageEnd = message.Length - 1;
                        }
                        cleanMessage = Uri.UnescapeDataString(message.Substring(messageStart, messageEnd - messageStart + 1));
                    }
                    else
                    {
                        // A bare "GET /" carries no data, so every field comes out empty.
                        cleanMessage = string.Empty;
                    }
                }
                else
                {
                    cleanMessage = message;
                }
                var messageSegments = ExtractFieldFromMessage(ref cleanMessage, "|");
                // Only the first space-separated word of the first segment is kept, and it is cut
                // to 8 characters.
                var userNameField = ExtractFieldFromMessage(ref messageSegments, " ").Trim();
                if (userNameField.Length > 8)
                {
                    userNameField = userNameField.Substring(0, 8);
                }
                var patientIDField = ExtractFieldFromMessage(ref cleanMessage, "|").Trim();
                var orderAndFileField = ExtractFieldFromMessage(ref cleanMessage, "|");
                var orderNumber = ExtractFieldFromMessage(ref orderAndFileField, ",").Trim();
                // The text after the first comma is kept, with its remaining commas replaced by
                // carets.
                var userField4 = orderAndFileField.Replace(",", "^").Trim();

                return new PACSMessage
                {
                    PACSCommunicationType = PACSCommunicationTypes.Port,
                    FileName = null,
                    Data = new PACSData
                    {
                        UserName = userNameField,
                        PatientID = patientIDField,
                        OrderNumber = orderNumber,
                        UserField4 = userField4
                    }
                };
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion Parse Message

        #region File Helpers

        /// <summary>
        /// Dequeues the head without comparing it to the file argument, so callers must pass the
        /// file they peeked; the file on disk is deleted only if it still exists.
        /// </summary>
        private void RemoveXMLFile(string file)
        {
            pacsXMLFiles.Dequeue();
            if (File.Exists(file)) // Remove old dictation
            {
                File.Delete(file);
            }
        }

        #endregion File Helpers
    }
    #endregion Private Methods
}
