/*
 * Keeps the application's user and workstation preferences in memory, persists them to an XML
 * file, and reports selected changes to registered listeners. InitializeAsync must run first. It
 * applies hard-coded defaults, overlays the file if one exists (or writes a new one), ensures a
 * workstation identifier, reads the run-on-startup flag from the registry, and starts watching the
 * file's folder so outside edits are reloaded on the sink's dispatcher. Every property setter
 * except RunOnStartup, and each Add, Update and Remove method, changes a field and then calls
 * OnSettingChanged, which rewrites the whole file through a temporary file and File.Replace.
 * PreferencesModel is the on-disk shape; LoadPreferencesFromDiskAsync and
 * SerializePreferencesAsync map the fields to and from it.
 */
using Solridex.Core;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Wpf.Configuration.ViewModels;
using Solridex.ShadowSync.Model.Serializers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Solridex.InSync.Subsystems.Preferences
{
    /// <summary>
    /// Holds two groups of state. Fields prefixed m_ have no public setter and change only through
    /// dedicated methods, while fields prefixed _ back the public properties.
    /// SerializePreferencesAsync writes both groups out together. No member takes a lock; reloads
    /// triggered by the file watcher are marshalled onto sink.Dispatcher before they touch any
    /// field.
    /// </summary>
    public class PreferencesSubsystem
    {
        /// <summary>
        /// Being a HashSet, it holds the same listener object at most once. Notifications enumerate
        /// a ToList snapshot, so a listener may add or remove listeners during a callback.
        /// </summary>
        private HashSet<IPreferencesListenerSink> observers = new HashSet<IPreferencesListenerSink>();
        /// <summary>
        /// Supplies file paths, registry locations, the audio cue folder and the dispatcher, and
        /// receives exception and failure notifications. Every method that uses it dereferences it
        /// without a null check.
        /// </summary>
        private IPreferencesSink sink;
        /// <summary>
        /// Named after the full type name, so its switch and listeners are configured under that
        /// name in application configuration.
        /// </summary>
        private TraceSource traceSource;
        /// <summary>
        /// A single serializer is reused for both load and save and is cast to
        /// IXmlSerializer&lt;PreferencesModel&gt; at each use.
        /// </summary>
        private PreferencesSerializer serializer = new PreferencesSerializer();
        /// <summary>
        /// Created in InitializeAsync after the first load. It is null before that, which is why
        /// Dispose checks it.
        /// </summary>
        private FileSystemWatcher PreferencesWatcher;

        /// <summary>
        /// Only stores the sink and creates the trace source; no file or registry access happens
        /// here. Until InitializeAsync runs, the dictionaries that LoadDefaultSettings creates
        /// (schedule resources, favorites, hidden appointments and the rest) are null, so the
        /// methods that use them fail.
        /// </summary>
        public PreferencesSubsystem(IPreferencesSink sink)
        {
            traceSource = new TraceSource(GetType().FullName);
            this.sink = sink;
        }

        /// <summary>
        /// Defaults are applied before the file is read, so values the file lacks, and fields the
        /// loader does not assign, already hold something usable. The workstation identifier check
        /// comes after loading so that an identifier from the file is kept. Any exception in the
        /// outer block goes to sink.OnException and sink.OnInitializeFailed instead of being
        /// thrown, so an awaiting caller sees this method complete normally.
        /// </summary>
        public async Task InitializeAsync()
        {

            traceSource.TraceEvent(TraceEventType.Start, 0, "Initialize");
            try
            {
                // Resets the defaulted fields and creates the per-user dictionaries; every later
                // step relies on those dictionaries being non-null.
                LoadDefaultSettings();
                // With no file yet, the else branch writes the defaults and so creates the file.
                if (File.Exists(sink.PreferencesFilePath))
                {
                    try
                    {
                        await LoadPreferencesFromDiskAsync();
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error,
                            0,
                            "An error occurred while loading preferences: {0}", ex);
                        // A file that exists but cannot be read or parsed is reported and then
                        // overwritten with the in-memory state. Fields that
                        // LoadPreferencesFromDiskAsync assigned before it threw keep their loaded
                        // values, so what gets saved can mix loaded and default values.
                        sink.OnException(ex);
                        sink.OnPreferencesDiskLoadFailed();
                        // If this save also fails after its retries, the exception lands in the
                        // outer catch below and initialization is reported as failed.
                        await SavePreferencesToDiskAsync();
                    }
                }
                else
                {
                    await SavePreferencesToDiskAsync();
                }

                // An identifier is generated only when the file did not supply one. Assigning
                // through the property rather than the field calls OnPropertyChanged and so saves
                // at once. The value is a fixed prefix, the machine name, the date text and a new
                // GUID joined by dots, so two runs on one machine still differ by the GUID.
                if (string.IsNullOrWhiteSpace(WorkstationIdentifier))
                {
                    string dateString = DateTimeOffset.Now.ToAtomDateString();
                    WorkstationIdentifier = string.Format("InSyncWorkstation.{0}.{1}.{2}",
                        Environment.MachineName, dateString, Guid.NewGuid());
                }

                // Sets the field directly and bypasses the RunOnStartup setter, so reading the
                // registry neither writes it back nor saves the file.
                LoadPreferencesFromRegistry();

                // Watches the whole folder that holds the preferences file; the handler narrows
                // events down to that one path.
                PreferencesWatcher = new FileSystemWatcher(Path.GetDirectoryName(sink.PreferencesFilePath));
                PreferencesWatcher.Changed += PreferencesWatcher_Changed;
                // Events start only here, so the initial load and the saves above cannot trigger a
                // reload.
                PreferencesWatcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error,
                    0,
                    "An error occurred while initializing the preferences subsystem: {0}",
                    ex);
                sink.OnException(ex);
                sink.OnInitializeFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Detaches the change handler so later edits to the file no longer cause reloads, then
        /// writes the current state one last time. Being async void, it may return to the caller
        /// before that final write finishes, and the caller has no task to wait on.
        /// </summary>
        public async void Dispose()
        {
            if (PreferencesWatcher != null)
            {
                PreferencesWatcher.Changed -= PreferencesWatcher_Changed;
            }
            await SavePreferencesToDiskAsync();
        }

        /// <summary>
        /// FileSystemWatcher raises this on a thread-pool thread, so the reload is pushed onto
        /// sink.Dispatcher before any field is touched. Both paths are lower-cased before
        /// comparing, so the file matches regardless of letter case, and events for other files in
        /// the folder are ignored.
        /// </summary>
        private void PreferencesWatcher_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            try
            {
                if (e.FullPath.ToLower() == sink.PreferencesFilePath.ToLower())
                {
                    // The async lambda becomes an async void delegate, so Invoke returns once the
                    // load reaches its first pending await, not when loading ends. Load failures
                    // are only traced; the sink is not told, and fields assigned before the
                    // failure keep their new values.
                    sink.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(async () =>
                    {
                        try
                        {
                             await LoadPreferencesFromDiskAsync();
                        }
                        catch (Exception ex)
                        {
                            this.traceSource.TraceEvent(TraceEventType.Error,
                                0, $"Preferences watcher failed to load from disk: {ex}");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Covers failures of the comparison or of Invoke itself, such as a null path from
                // the sink; they are traced and swallowed.
                this.traceSource.TraceEvent(TraceEventType.Error,
                   9, "Preference change error: {0}", ex);
            }
        }

        #region Observer methods
        /// <summary>
        /// A listener that is already registered is skipped with a warning instead of an exception.
        /// A newly added listener receives only later changes; current values are not replayed to
        /// it.
        /// </summary>
        public void AddListener(IPreferencesListenerSink sink)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "AddListener");
            try
            {
                if (observers.Contains(sink))
                {
                    this.traceSource.TraceEvent(TraceEventType.Warning, 0,
                        "Cannot add listener. It is already in queue.");
                    return;
                }
                observers.Add(sink);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Remove returns false for an unknown listener, which is logged as a warning; nothing is
        /// thrown.
        /// </summary>
        public void RemoveListener(IPreferencesListenerSink sink)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "RemoveListener");
            try
            {
                if (!observers.Remove(sink))
                {
                    this.traceSource.TraceEvent(TraceEventType.Warning, 0,
                        "Cannot remove listener. It does not exist in queue.");
                }
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        /// <summary>
        /// Each notifier iterates a copy of the listener set, so a callback that calls AddListener
        /// or RemoveListener does not disturb the loop. A listener that throws stops the remaining
        /// listeners from being called, and the exception travels back to whatever triggered the
        /// change.
        /// </summary>
        private void OnRecordingPreferencesChanged(RecordingPreferencesViewModel recordingPreferences)
        {
            observers.ToList().ForEach(i => i.OnRecordingPreferencesChanged(recordingPreferences));
        }

        /// <summary>
        /// Raised from OnPropertyChanged when the PACSSettings property is assigned a value that
        /// compares unequal to the old one.
        /// </summary>
        private void OnPACSCommunicationPreferencesChanged(PACSSettings pacsSettings)
        {
            observers.ToList().ForEach(i => i.OnPACSCommunicationPreferencesChanged(pacsSettings));
        }

        /// <summary>
        /// Carries the new EnableSaveDictation value and is raised only through that property's
        /// setter.
        /// </summary>
        private void OnSecurityPreferencesChanged(bool enableSaveDictation)
        {
            observers.ToList().ForEach(i => i.OnSecurityPreferencesChanged(enableSaveDictation));
        }

        /// <summary>
        /// Carries the new UseEncryption value and is raised only through that property's setter.
        /// </summary>
        private void OnEncryptionPreferencesChanged(bool useEncryption)
        {
            observers.ToList().ForEach(i => i.OnEncryptionPreferencesChanged(useEncryption));
        }

        /// <summary>
        /// Both settings objects are passed together even when only one of the two properties
        /// changed, so a listener always receives the current pair.
        /// </summary>
        private void OnMicrophoneSettingsChanged(PowerMicSettings powerMicSettings,
            MicrophoneSettings microphoneSettings)
        {
            observers.ToList().ForEach(i => i.OnMicrophoneSettingsChanged(powerMicSettings, microphoneSettings));
        }

        /// <summary>
        /// Raised by UpdateFavorites only when at least one of its maps changed, before the save is
        /// started; the operation argument is passed through unchanged.
        /// </summary>
        private void OnFavoritesChanged(Operation.Operation operation)
        {
            observers.ToList().ForEach(i => i.OnFavoritesChanged(operation));
        }
        #endregion

        /// <summary>
        /// A device already in the set leaves the set unchanged, but the file is still saved. On
        /// failure, the error is traced and given to sink.OnException. It is then replaced by an
        /// InvalidOperationException that carries only a message, not the original exception; the
        /// other methods below with this catch block behave the same way.
        /// </summary>
        public void AddIgnoredDevice(string deviceId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "AddIgnoredDevice: {0}", deviceId);

            try
            {
                if (!m_IgnoredDevices.Contains(deviceId))
                {
                    m_IgnoredDevices.Add(deviceId);
                }

                OnSettingChanged();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while ignoring a device: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while ignoring a device.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Removing an id that is not in the set is not an error, and the file is still saved. A
        /// null id is simply not found, because HashSet&lt;string&gt; accepts null in Contains.
        /// </summary>
        public void RemoveIgnoredDevice(string deviceId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "RemoveIgnoredDevice: {0}", deviceId);

            try
            {
                if (m_IgnoredDevices.Contains(deviceId))
                {
                    m_IgnoredDevices.Remove(deviceId);
                }

                OnSettingChanged();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while removing an ignored device: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while removing an ignored device.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Returns null both for a null id and for an id with no remembered login; the null check
        /// is needed because Dictionary.TryGetValue throws on a null key. The Login returned is the
        /// stored object itself, so changes made to it alter the remembered entry without saving.
        /// </summary>
        public Login GetRememberedLogin(Uri userId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "GetRememberedLogin: {0}", userId);

            try
            {
                Login login;

                if (userId != null && m_RememberedLogins.TryGetValue(userId, out login))
                {
                    return login;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while retreiving a login: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while retreiving a login.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Replaces or inserts the login under its UserId, evicting the entry with the earliest
        /// LastLogin when a new user arrives while more than ten are stored. Example: with 11
        /// entries and an unknown user, the oldest is removed (10) and the new one is added (11).
        /// With 10 entries nothing is evicted and the count also becomes 11, so at most 11 logins
        /// are kept. A null login throws NullReferenceException in the trace call, before the try
        /// block.
        /// </summary>
        public void UpdateRememberedLogin(Login login)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "UpdateRememberedLogin: " + login.UserName);

            try
            {
                // A login without a UserId cannot be a dictionary key, so it is dropped silently
                // and nothing is saved.
                if (login.UserId is null)
                {
                    return;
                }

                // Removing first lets the Add below serve both new and existing users, since
                // Dictionary.Add throws on a duplicate key; an existing user never causes an
                // eviction.
                if (m_RememberedLogins.ContainsKey(login.UserId))
                {
                    m_RememberedLogins.Remove(login.UserId);
                }
                else if (m_RememberedLogins.Count > 10)
                {
                    // Ascending order by LastLogin puts the oldest login first; ties fall back to
                    // dictionary enumeration order.
                    var itemWithMinLastLogin = m_RememberedLogins
                        .OrderBy(i => i.Value.LastLogin)
                        .FirstOrDefault();

                    m_RememberedLogins.Remove(itemWithMinLastLogin.Key);
                }

                m_RememberedLogins.Add(login.UserId, login);

                OnSettingChanged();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred while remembering a login: {0}", ex));
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while remembering a login.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// A null id returns without saving. An unknown id is not an error and still triggers a
        /// save.
        /// </summary>
        public void RemoveRememberedLogin(Uri userId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0} {1}", "RemoveRememberedLogin", userId));

            try
            {
                if (userId is null)
                {
                    return;
                }

                if (m_RememberedLogins.ContainsKey(userId))
                {
                    m_RememberedLogins.Remove(userId);
                }

                OnSettingChanged();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred while removing a remembered login: {0}", ex));
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while removing a remembered login.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Records whether a schedule resource is selected, overwriting any earlier choice for the
        /// same id. A null id is ignored, and only a non-null id leads to a save.
        /// </summary>
        public void AddScheduleResource(Uri resourceId, bool isSelected)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "AddScheduleResource");

            try
            {
                if (resourceId != null)
                {
                    if (m_ScheduleResources.ContainsKey(resourceId))
                    {
                        m_ScheduleResources[resourceId] = isSelected;
                    }
                    else
                    {
                        m_ScheduleResources.Add(resourceId, isSelected);
                    }

                    OnSettingChanged();
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while remembering a schedule resource: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while remembering a schedule resource.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Each non-null list or id replaces the stored value for that user, and a null argument
        /// leaves that part untouched, so callers can update any subset of the four maps. The lists
        /// are stored as the same objects the caller passed, not as copies. Listeners are told
        /// before the save starts, and nothing is notified or saved when all four favorites
        /// arguments are null.
        /// </summary>
        public void UpdateFavorites(Uri userId, List<UserFavorite> favoriteDocumentTypes,
            List<UserFavorite> favoriteLocations, Uri defaultDocumentTypeId, Uri defaultLocationId,
            Operation.Operation operation)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "UpdateFavorites");

            try
            {
                if (userId is null)
                {
                    return;
                }

                // Set by any of the four branches; if it stays false, there is nothing to notify
                // or save.
                bool didChange = false;

                if (favoriteDocumentTypes != null)
                {
                    didChange = true;
                    if (m_FavoriteDocumentTypes.ContainsKey(userId))
                    {
                        m_FavoriteDocumentTypes[userId] = favoriteDocumentTypes;
                    }
                    else
                    {
                        m_FavoriteDocumentTypes.Add(userId, favoriteDocumentTypes);
                    }
                }

                if (favoriteLocations != null)
                {
                    didChange = true;
                    if (m_FavoriteLocations.ContainsKey(userId))
                    {
                        m_FavoriteLocations[userId] = favoriteLocations;
                    }
                    else
                    {
                        m_FavoriteLocations.Add(userId, favoriteLocations);
                    }




                }

                if (defaultDocumentTypeId != null)
                {
                    didChange = true;
                    if (m_DefaultDocumentTypes.ContainsKey(userId))
                    {
                        m_DefaultDocumentTypes[userId] = defaultDocumentTypeId;
                    }
                    else
                    {
                        m_DefaultDocumentTypes.Add(userId, defaultDocumentTypeId);
                    }
                }


                if (defaultLocationId != null)
                {
                    didChange = true;
                    if (m_DefaultLocations.ContainsKey(userId))
                    {
                        m_DefaultLocations[userId] = defaultLocationId;
                    }
                    else
                    {
                        m_DefaultLocations.Add(userId, defaultLocationId);
                    }
                }

                if (!didChange)
                {
                    return;
                }

                OnFavoritesChanged(operation);
                OnSettingChanged();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0,
                    $"Exception in {nameof(UpdateFavorites)}: {ex}");
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while updating favorites.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Adds or removes one appointment in the user's hidden set, depending on isHidden.
        /// Example: with {A} stored, (A, false) removes A and leaves an empty set in the map; (B,
        /// true) gives {A, B}; (A, true) changes nothing but still saves. A null user or
        /// appointment id is ignored without saving.
        /// </summary>
        public void UpdateHiddenAppointment(Uri userId, Uri appointmentId, bool isHidden)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "UpdateHiddenAppointments");

            try
            {
                if (userId != null && appointmentId != null)
                {
                    HashSet<Uri> hiddenAppts;

                    if (m_HiddenAppointments.ContainsKey(userId))
                    {
                        hiddenAppts = m_HiddenAppointments[userId];
                    }
                    else
                    {
                        hiddenAppts = new HashSet<Uri>();
                    }

                    // Uri overloads ==, so this matches by Uri value rather than object identity;
                    // it scans the set linearly.
                    var isAlreadyHidden = hiddenAppts.Any(i => i == appointmentId);

                    if (isAlreadyHidden)
                    {
                        if (!isHidden)
                        {
                            hiddenAppts.Remove(appointmentId);
                        }

                    }
                    else
                    {
                        if (isHidden)
                        {
                            hiddenAppts.Add(appointmentId);
                        }
                    }

                    // This write-back is what stores a newly created set; for an existing set it
                    // reassigns the same object.
                    m_HiddenAppointments[userId] = hiddenAppts;

                    OnSettingChanged();
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating favorite document types: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while updating favorite document types.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Inserts or updates the selected flag for a dictation status type. An enum key cannot be
        /// null, so no guard is needed, and the file is saved on every call.
        /// </summary>
        public void AddScheduleDictationStatusType(DictationStatusTypes statusType, bool isSelected)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "AddScheduleDictationStatus");

            try
            {
                if (m_ScheduleDictationStatusTypes.ContainsKey(statusType))
                {
                    m_ScheduleDictationStatusTypes[statusType] = isSelected;
                }
                else
                {
                    m_ScheduleDictationStatusTypes.Add(statusType, isSelected);
                }
                OnSettingChanged();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while remembering a dictation status: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while remembering a dictation status.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Returns null when nothing is recorded, so callers can tell "never chosen" apart from an
        /// explicit false. A null resourceId makes ContainsKey throw ArgumentNullException, which
        /// surfaces as the wrapped InvalidOperationException.
        /// </summary>
        public bool? GetScheduleResource(Uri resourceId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "GetScheduleResource");

            try
            {
                if (m_ScheduleResources.ContainsKey(resourceId))
                {
                    return m_ScheduleResources[resourceId];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while getting a resource: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while getting a resource.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Gives the same three-way result as GetScheduleResource: true, false, or null when the
        /// status type was never recorded.
        /// </summary>
        public bool? GetScheduleDictationStatusType(DictationStatusTypes statusType)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "GetScheduleDictationStatusType");

            try
            {
                if (m_ScheduleDictationStatusTypes.ContainsKey(statusType))
                {
                    return m_ScheduleDictationStatusTypes[statusType];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while getting a dictation status: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while getting a dictation status.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Returns the stored list object itself, so a caller that changes it alters the in-memory
        /// preferences without saving. An unknown user gets an empty sequence, and a null userId
        /// ends in the wrapped InvalidOperationException.
        /// </summary>
        public IEnumerable<UserFavorite> GetFavoriteDocumentTypes(Uri userId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "GetFavoriteDocumentTypes");

            try
            {
                if (m_FavoriteDocumentTypes.ContainsKey(userId))
                {
                    return m_FavoriteDocumentTypes[userId];
                }
                else
                {
                    return Enumerable.Empty<UserFavorite>();
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while getting favorite document types: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while getting favorite document types.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Follows the same lookup rules as GetFavoriteDocumentTypes, but over the favorite
        /// locations map.
        /// </summary>
        public IEnumerable<UserFavorite> GetFavoriteLocations(Uri userId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "GetFavoriteLocations");

            try
            {
                if (m_FavoriteLocations.ContainsKey(userId))
                {
                    return m_FavoriteLocations[userId];
                }
                else
                {
                    return Enumerable.Empty<UserFavorite>();
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while getting favorite locations: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while getting favorite locations.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Unlike the favorites getters, an unknown user yields null rather than an empty sequence,
        /// so callers must check for null. The set returned is the live stored HashSet.
        /// </summary>
        public IEnumerable<Uri> GetHiddenAppointments(Uri userId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "GetHiddenAppointments");

            try
            {
                if (m_HiddenAppointments.ContainsKey(userId))
                {
                    return m_HiddenAppointments[userId];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while getting hidden appointments: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while getting hidden appointments.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Returns null when the user has no default document type; a null userId ends in the
        /// wrapped InvalidOperationException.
        /// </summary>
        public Uri GetDefaultDocumentType(Uri userId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "GetDefaultDocumentType");

            try
            {
                if (m_DefaultDocumentTypes.ContainsKey(userId))
                {
                    return m_DefaultDocumentTypes[userId];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while getting default document type: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while getting default document type.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Follows the same rules as GetDefaultDocumentType, but over the default locations map.
        /// </summary>
        public Uri GetDefaultLocation(Uri userId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "GetDefaultLocation");

            try
            {
                if (m_DefaultLocations.ContainsKey(userId))
                {
                    return m_DefaultLocations[userId];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while getting default location: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while getting default location.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Eleven function keys, F1 to F11. A new list is built on each call, so callers may change
        /// it freely. GetRecordingPreferences uses this list to decide which stored hot keys can be
        /// shown.
        /// </summary>
        public List<Keys> GetSupportedHotKeys()
        {
            return new List<Keys> { Keys.F1, Keys.F2, Keys.F3, Keys.F4, Keys.F5, Keys.F6, Keys.F7, Keys.F8, Keys.F9, Keys.F10, Keys.F11 };
        }

        /// <summary>
        /// Builds a fresh view model from the current recording fields on each call, with twelve
        /// hot key choices: a None entry whose Value is null, then F1 to F11. Each stored hot key
        /// is mapped to one of those exact option objects, so a selector bound to SupportedHotKeys
        /// finds the selected item in its own list.
        /// </summary>
        public RecordingPreferencesViewModel GetRecordingPreferences()
        {
            List<HotKeyViewModel> supportedHotKeys = new List<HotKeyViewModel>();
            supportedHotKeys.Add(new HotKeyViewModel() { Name = "None", Value = null });
            foreach (var hotKey in GetSupportedHotKeys())
            {
                supportedHotKeys.Add(new HotKeyViewModel() { Name = hotKey.ToString(), Value = hotKey });
            }

            // Offers three dock positions in a fixed order, with display text taken from
            // ToDisplayText.
            var screenDocks = new List<ScreenDockPostionViewModel>
            {
                new ScreenDockPostionViewModel
                {
                    Name = ScreenDockPosition.None.ToDisplayText(),
                    Value = ScreenDockPosition.None
                },

                new ScreenDockPostionViewModel
                {
                    Name = ScreenDockPosition.Bottom.ToDisplayText(),
                    Value = ScreenDockPosition.Bottom
                },

                new ScreenDockPostionViewModel
                {
                    Name = ScreenDockPosition.Top.ToDisplayText(),
                    Value = ScreenDockPosition.Top
                }
            };

            // The None option is also the fallback for any stored key that matches no option.
            // Example: a stored RecordHotKey of F2 maps to the F2 option, while a stored F12 would
            // show as None.
            var hotKeyViewModelNone = supportedHotKeys.Where(i => i.Value == null).FirstOrDefault();

            return new RecordingPreferencesViewModel
            {
                EnableUploadValidation = m_EnableUploadValidation,
                UseGlobalRecordingKeys = m_UseGlobalRecordingKeys,
                RecordScreenAlwaysOnTop = m_RecordScreenAlwaysOnTop,
                CompactRecordingScreenDockPosition = m_CompactRecordingScreenDockPosition,
                SecondsToFastForward = m_SecondsToFastForward,
                SecondsToRewind = m_SecondsToRewind,
                SecondsToRewindOnPlayback = m_SecondsToRewindOnPlayback,
                OnHoldNotificationDays = m_OnHoldNotificationDays,
                IsSearchDisabled = m_IsSearchDisabled,
                AutoSearchOnNewDictation = m_AutoSearchOnNewDictation,
                PlayAfterRewind = m_PlayAfterRewind,
                RecordHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.RecordHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                PlayHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.PlayHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                RewindHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.RewindHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                FastForwardHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.FastForwardHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                PauseHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.PauseHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                RecordingModeHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.RecordingModeHotKey).FirstOrDefault()  ?? hotKeyViewModelNone,
                CompleteHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.CompleteHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                RecordingWindowHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.RecordingWindowHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                NewDictationHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.NewDictationHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                PlaceOnHoldHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.PlaceOnHoldHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                StatHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.StatHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                ToEndHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.ToEndHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                ToStartHotKey = supportedHotKeys.Where(i => i.Value == m_RecordingHotKeys.ToStartHotKey).FirstOrDefault() ?? hotKeyViewModelNone,
                SupportedHotKeys = new System.Collections.ObjectModel.ObservableCollection<HotKeyViewModel>(supportedHotKeys),
                ScreenDockPositions = new System.Collections.ObjectModel.ObservableCollection<ScreenDockPostionViewModel>(screenDocks),
                UseAudioCues = m_RecordingSounds.UseAudioCues,
                BeginningFilePath = m_RecordingSounds.BeginningFilePath,
                EndFilePath = m_RecordingSounds.EndFilePath,
                FastForwardFilePath = m_RecordingSounds.FastForwardFilePath,
                RewindFilePath = m_RecordingSounds.RewindFilePath,
                NewDictationFilePath = m_RecordingSounds.NewDictationFilePath,
                CompletedFilePath = m_RecordingSounds.CompletedFilePath,
                StartRecordingFilePath = m_RecordingSounds.StartRecordingFilePath,
                StopRecordingFilePath = m_RecordingSounds.StopRecordingFilePath,
                UseClientLocationCodeOnArtifactSearch = m_useClientLocationCodeOnArtifactSearch
            };
        }

        /// <summary>
        /// Copies a view model back into the fields; GetValueOrDefault turns each null flag or
        /// number into false or 0. Hot keys are read from each option's Value, so choosing None
        /// stores null. Every hot key property must be non-null, as GetRecordingPreferences
        /// ensures; a null one throws NullReferenceException, which nothing here catches. The save
        /// starts before listeners are notified, the reverse of the order in UpdateFavorites.
        /// </summary>
        public void SetRecordingPreferences(RecordingPreferencesViewModel recordingPreferences)
        {
            m_EnableUploadValidation = recordingPreferences.EnableUploadValidation.GetValueOrDefault();
            m_UseGlobalRecordingKeys = recordingPreferences.UseGlobalRecordingKeys.GetValueOrDefault();
            m_RecordScreenAlwaysOnTop = recordingPreferences.RecordScreenAlwaysOnTop.GetValueOrDefault();
            m_CompactRecordingScreenDockPosition = recordingPreferences.CompactRecordingScreenDockPosition;
            m_SecondsToFastForward = recordingPreferences.SecondsToFastForward.GetValueOrDefault();
            m_SecondsToRewind = recordingPreferences.SecondsToRewind.GetValueOrDefault();
            m_SecondsToRewindOnPlayback = recordingPreferences.SecondsToRewindOnPlayback.GetValueOrDefault();
            m_OnHoldNotificationDays = recordingPreferences.OnHoldNotificationDays.GetValueOrDefault();
            m_PlayAfterRewind = recordingPreferences.PlayAfterRewind.GetValueOrDefault();
            m_IsSearchDisabled = recordingPreferences.IsSearchDisabled;
            m_AutoSearchOnNewDictation = recordingPreferences.AutoSearchOnNewDictation.GetValueOrDefault();
            m_useClientLocationCodeOnArtifactSearch = recordingPreferences.UseClientLocationCodeOnArtifactSearch.GetValueOrDefault();

            m_RecordingHotKeys.RecordHotKey = recordingPreferences.RecordHotKey.Value;
            m_RecordingHotKeys.PlayHotKey = recordingPreferences.PlayHotKey.Value;
            m_RecordingHotKeys.RewindHotKey = recordingPreferences.RewindHotKey.Value;
            m_RecordingHotKeys.FastForwardHotKey = recordingPreferences.FastForwardHotKey.Value;
            m_RecordingHotKeys.PauseHotKey = recordingPreferences.PauseHotKey.Value;
            m_RecordingHotKeys.RecordingModeHotKey = recordingPreferences.RecordingModeHotKey.Value;
            m_RecordingHotKeys.CompleteHotKey = recordingPreferences.CompleteHotKey.Value;
            m_RecordingHotKeys.RecordingWindowHotKey = recordingPreferences.RecordingWindowHotKey.Value;
            m_RecordingHotKeys.NewDictationHotKey = recordingPreferences.NewDictationHotKey.Value;
            m_RecordingHotKeys.PlaceOnHoldHotKey = recordingPreferences.PlaceOnHoldHotKey.Value;
            m_RecordingHotKeys.StatHotKey = recordingPreferences.StatHotKey.Value;
            m_RecordingHotKeys.ToEndHotKey = recordingPreferences.ToEndHotKey.Value;
            m_RecordingHotKeys.ToStartHotKey = recordingPreferences.ToStartHotKey.Value;

            // Sound file paths are stored as given, including null or empty ones; no file
            // existence check is made.
            m_RecordingSounds.UseAudioCues = recordingPreferences.UseAudioCues.GetValueOrDefault();
            m_RecordingSounds.BeginningFilePath = recordingPreferences.BeginningFilePath;
            m_RecordingSounds.EndFilePath = recordingPreferences.EndFilePath;
            m_RecordingSounds.FastForwardFilePath = recordingPreferences.FastForwardFilePath;
            m_RecordingSounds.RewindFilePath = recordingPreferences.RewindFilePath;
            m_RecordingSounds.NewDictationFilePath = recordingPreferences.NewDictationFilePath;
            m_RecordingSounds.CompletedFilePath = recordingPreferences.CompletedFilePath;
            m_RecordingSounds.StartRecordingFilePath = recordingPreferences.StartRecordingFilePath;
            m_RecordingSounds.StopRecordingFilePath = recordingPreferences.StopRecordingFilePath;

            // Saves and notifies even when no value differs from before.
            OnSettingChanged();
            OnRecordingPreferencesChanged(recordingPreferences);
        }

        /// <summary>
        /// Returns the dictionary's live Values view rather than a copy. Later changes show through
        /// it, and enumerating it while UpdateRememberedLogin or RemoveRememberedLogin runs makes
        /// the enumerator throw InvalidOperationException. Nothing here reports to the sink; only
        /// the start and stop are traced.
        /// </summary>
        public IEnumerable<Login> GetRememberedLogins()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetRememberedLogins");

            try
            {
                return m_RememberedLogins.Values;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Traces the lookup result. A null id returns false, because HashSet&lt;string&gt; allows
        /// null lookups.
        /// </summary>
        public bool HasIgnoredDevice(string deviceId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "HasIgnoredDevice: {0}", deviceId);

            try
            {
                bool result = this.m_IgnoredDevices.Contains(deviceId);

                this.traceSource.TraceEvent(TraceEventType.Information, 0, "Result: {0}", result);

                return result;
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while searching for the ignored device: {0}", ex);
                sink.OnException(ex);
                throw new InvalidOperationException("An error occurred while searching for the ignored device.");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Unlike the other collections, these two are created here and are not reset by
        /// LoadDefaultSettings. They therefore exist before InitializeAsync runs and stay empty
        /// until a file is loaded.
        /// </summary>
        private HashSet<string> m_IgnoredDevices = new HashSet<string>();
        private Dictionary<Uri, Login> m_RememberedLogins = new Dictionary<Uri, Login>();


        //Remove migrate code at some point, migrates Record to Toggle Record, Added in InSync 6.9
        [Obsolete("Remove migrate code at some point, migrates Record to Toggle Record, Added in InSync 6.9")]
        private PowerMicSettings MigratePowerMicRecordToRecordToggle(PowerMicSettings powerMicSettings)
        {
            // A missing settings block stays null, so the caller can fall back to
            // GetDefaultPowerMicSettings. Otherwise a new object is built in which only the
            // properties listed below are set: each button passes through MigrateButton, and
            // AutoSearchOnScan is copied.
            if (powerMicSettings == null)
            {
                return null;
            }

            return new PowerMicSettings
            {
                DictateButton = MigrateButton(powerMicSettings.DictateButton),
                TabBackwardButton = MigrateButton(powerMicSettings.TabBackwardButton),
                TabForwardButton = MigrateButton(powerMicSettings.TabForwardButton),
                RewindButton = MigrateButton(powerMicSettings.RewindButton),
                FastForwardButton = MigrateButton(powerMicSettings.FastForwardButton),
                PlayButton = MigrateButton(powerMicSettings.PlayButton),
                CustomLeftButton = MigrateButton(powerMicSettings.CustomLeftButton),
                CustomRightButton = MigrateButton(powerMicSettings.CustomRightButton),
                TranscribeButton = MigrateButton(powerMicSettings.TranscribeButton),
                SelectButton = MigrateButton(powerMicSettings.SelectButton),
                AutoSearchOnScan = powerMicSettings.AutoSearchOnScan,
            };
        }

        /// <summary>
        /// Maps the Record and Play assignments to their toggle forms; every other value, including
        /// null, is returned unchanged. ToggleRecord and TogglePlay map to themselves, so rerunning
        /// this on settings that are already converted, as every load does, changes nothing.
        /// </summary>
        private static MicrophoneButton? MigrateButton(MicrophoneButton? current)
        {
            switch (current)
            {
                case MicrophoneButton.Record:
                    return MicrophoneButton.ToggleRecord;
                case MicrophoneButton.Play:
                    return MicrophoneButton.TogglePlay;
                default:
                    return current;
            }
        }

        /// <summary>
        /// Writes the hard-coded defaults into the fields and creates empty per-user dictionaries.
        /// Examples: an upload limit of 50, 14 days for both retention settings, 5 seconds for each
        /// skip length, 3 on-hold notification days, and encryption on. Some fields are not
        /// assigned here, such as the microphone and foot pedal settings, the tracking identifier,
        /// the last upload date and several recording flags. These keep their C# defaults (null,
        /// false, 0, DateTime.MinValue) until a file is loaded, and those defaults are what a first
        /// save writes.
        /// </summary>
        private void LoadDefaultSettings()
        {
            _UploadLimit = 50;
            _DaysToRetainDictations = 14;
            _DaysToRetainDictationLog = 14;
            
            _HomeScreenDimensions = Rect.Empty;
            _CompactRecordingScreenDimensions = Rect.Empty;

            _UseCompactRecordingWindow = false;
            m_SecondsToRewind = 5;
            m_SecondsToFastForward = 5;
            m_SecondsToRewindOnPlayback = 5;
            m_PlayAfterRewind = false;
            m_OnHoldNotificationDays = 3;
            m_IsSearchDisabled = false;
            m_AutoSearchOnNewDictation = false;
            m_RecordingHotKeys = GetDefaultRecordingHotKeys();
            // Reads sink.AudioCuesFolderPath, so the sink must be ready before InitializeAsync
            // runs.
            m_RecordingSounds = GetDefaultAudioCues();
            _HideAvailableUpgrades = false;
            _UseEncryption = true;
            _EnableSaveDictation = false;
            _UseCustomUploadFileName = false;
            // An empty sequence rather than null, because SerializePreferencesAsync calls ToList
            // on this field.
            _CustomUploadFileNameList = Enumerable.Empty<FileNamingOptions>();
            _CurrentScheduleSort = ScheduleSort.StartTime;
            m_ScheduleDictationStatusTypes = new Dictionary<DictationStatusTypes, bool>();
            m_ScheduleResources = new Dictionary<Uri, bool>();
            m_FavoriteDocumentTypes = new Dictionary<Uri, List<UserFavorite>>();
            m_FavoriteLocations = new Dictionary<Uri, List<UserFavorite>>();
            m_HiddenAppointments = new Dictionary<Uri, HashSet<Uri>>();
            m_DefaultDocumentTypes = new Dictionary<Uri, Uri>();
            m_DefaultLocations = new Dictionary<Uri, Uri>();
            _ShowHiddenAppointments = false;
            _PowerMicSettings = GetDefaultPowerMicSettings();
            _PACSSettings = GetDefaultPACSSettings();
            _DictationLogGridSettings = GetDefaultDictationLogGridSettings();
            m_useClientLocationCodeOnArtifactSearch = false;
        }

        /// <summary>
        /// Seven actions get F2 to F8 and the recording window gets F11; the remaining five have no
        /// key. Every assigned key is within GetSupportedHotKeys, so each one appears as a real
        /// choice in GetRecordingPreferences. A new object is returned on each call, so changing it
        /// does not affect later defaults.
        /// </summary>
        public RecordingHotKeys GetDefaultRecordingHotKeys()
        {
            return new RecordingHotKeys
            {
                RecordHotKey = Keys.F2,
                PlayHotKey = Keys.F3,
                RewindHotKey = Keys.F4,
                FastForwardHotKey = Keys.F5,
                PauseHotKey = Keys.F6,
                RecordingModeHotKey = Keys.F7,
                CompleteHotKey = Keys.F8,
                RecordingWindowHotKey = Keys.F11,
                NewDictationHotKey = null,
                PlaceOnHoldHotKey = null,
                StatHotKey = null,
                ToEndHotKey = null,
                ToStartHotKey = null
            };
        }

        /// <summary>
        /// Audio cues start disabled. The paths point at sound files inside
        /// sink.AudioCuesFolderPath: the beginning and end cues share one file, and the start and
        /// stop recording cues are left unset. Path.Combine throws if that folder path is null, and
        /// that exception ends up in InitializeAsync's catch.
        /// </summary>
        public RecordingSounds GetDefaultAudioCues()
        {
            return new RecordingSounds
            {
                UseAudioCues = false,
                BeginningFilePath = Path.Combine(this.sink.AudioCuesFolderPath, "Ding.wav"),
                EndFilePath = Path.Combine(this.sink.AudioCuesFolderPath, "Ding.wav"),
                FastForwardFilePath = Path.Combine(this.sink.AudioCuesFolderPath, "Windows Ringin.wav"),
                RewindFilePath = Path.Combine(this.sink.AudioCuesFolderPath, "Windows Balloon.wav"),
                NewDictationFilePath = Path.Combine(this.sink.AudioCuesFolderPath, "tada.wav"),
                CompletedFilePath = Path.Combine(this.sink.AudioCuesFolderPath, "chimes.wav"),
                StartRecordingFilePath = null,
                StopRecordingFilePath = null
            };
        }

        /// <summary>
        /// The default button layout already uses the toggle forms that MigrateButton produces, so
        /// defaults never need migrating.
        /// </summary>
        private PowerMicSettings GetDefaultPowerMicSettings()
        {
            return new PowerMicSettings
            {
                DictateButton = MicrophoneButton.ToggleRecord,
                PlayButton = MicrophoneButton.TogglePlay,
                FastForwardButton = MicrophoneButton.FastFoward,
                RewindButton = MicrophoneButton.Rewind,
                TabBackwardButton = MicrophoneButton.JumpToStart,
                TabForwardButton = MicrophoneButton.JumpToEnd,
                CustomLeftButton = MicrophoneButton.RecordingWindow,
                CustomRightButton = MicrophoneButton.RecordMode,
                TranscribeButton = MicrophoneButton.Complete,
                SelectButton = MicrophoneButton.Stat,
                AutoSearchOnScan = false
            };
        }

        /// <summary>
        /// The file is opened with FileShare.None, so the open fails with IOException while another
        /// handle is open. That failure is retried up to 25 times with a 500 ms pause, about 12.5
        /// seconds of blocked thread, before a FileLoadException is thrown. Other exceptions, such
        /// as malformed XML or a duplicate key in ToDictionary, leave the loop at once. Fields are
        /// assigned one by one as the model is read, so a failure part-way leaves the earlier
        /// fields already replaced.
        /// </summary>
        private async Task LoadPreferencesFromDiskAsync()
        {
            if (sink.PreferencesFilePath == null)
            {
                throw new InvalidOperationException("Preferences Path not specified.");
            }

            if (!File.Exists(sink.PreferencesFilePath))
            {
                throw new InvalidOperationException("Preferences file does not exist.");
            }

            bool loaded = false;
            int tries = 0;
            while (!loaded && tries < 25)
            {
                try
                {
                    // While this stream is open, a concurrent save's File.Replace on the same path
                    // fails with IOException and falls into that save's retry loop.
                    using (var xmlDataStream = new System.IO.FileStream(sink.PreferencesFilePath,
                        System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None))
                    using (var xmlReader = XmlReader.Create(xmlDataStream, new XmlReaderSettings { Async = true }))
                    {
                        var model = await ((Solridex.Core.IXmlSerializer<PreferencesModel>)serializer).DeserializeAsync(xmlReader);

                        m_IsSearchDisabled = model.IsSearchDisabled;
                        m_AutoSearchOnNewDictation = model.AutoSearchOnNewDictation;
                        m_PlayAfterRewind = model.PlayAfterRewind;
                        _CompactRecordingScreenDimensions = WindowDimensions.ToRect(model.CompactRecordingScreenDimensions);
                        // Nullable values missing from the file fall back to the same defaults
                        // LoadDefaultSettings uses, such as the StartTime sort here.
                        _CurrentScheduleSort = model.CurrentScheduleSort ?? ScheduleSort.StartTime;
                        _CustomUploadFileNameList = model.CustomUploadFileNameList ?? new List<FileNamingOptions>();
                        _CustomUploadFileNameTextOptionText = model.CustomUploadFileNameTextOptionText;
                        _DaysToRetainDictationLog = model.DaysToRetainDictationLog;
                        _DaysToRetainDictations = model.DaysToRetainDictations;
                        // Entries with a null UserId are skipped, because they cannot be
                        // dictionary keys. Two entries with the same UserId make ToDictionary
                        // throw ArgumentException, which is not retried. A missing list becomes an
                        // empty dictionary, keeping the non-null state the Update and Get methods
                        // rely on.
                        m_DefaultDocumentTypes = model.DefaultDocumentTypes?
                            .Where(i => i.UserId != null)
                            .ToDictionary(i => i.UserId, i => i.DocumentTypeId)
                                           ?? new Dictionary<Uri, Uri>();
                        m_DefaultLocations = model.DefaultLocations?
                            .Where(i => i.UserId != null)
                            .ToDictionary(i => i.UserId, i => i.LocationId)
                                           ?? new Dictionary<Uri, Uri>();
                        _DefaultWorkstationClientId = model.DefaultWorkstationClientId;
                        _DefaultWorkstationLocationId = model.DefaultWorkstationLocationId;
                        _EnableSaveDictation = model.EnableSaveDictation;
                        m_FavoriteDocumentTypes = model.FavoriteDocumentTypes?
                            .Where(i => i.UserId != null)
                            .ToDictionary(i => i.UserId, i => i.Favorites)
                                                  ?? new Dictionary<Uri, List<UserFavorite>>();
                        m_FavoriteLocations = model.FavoriteLocations?
                            .Where(i => i.UserId != null)
                            .ToDictionary(i => i.UserId, i => i.Favorites)
                                              ?? new Dictionary<Uri, List<UserFavorite>>();
                        _FootPedalSettings = model.FootPedalSettings;
                        // Stored button settings always pass through MigrateButton; only a missing
                        // block falls back to the defaults.
                        _PowerMicSettings = MigratePowerMicRecordToRecordToggle(model.PowerMicSettings) ?? GetDefaultPowerMicSettings();
                        _MicrophoneSettings = model.MicrophoneSettings ?? new MicrophoneSettings();
                        // Each user's appointment list is copied into a new HashSet, so duplicate
                        // ids in the file collapse to one. A null Appointments list makes the
                        // HashSet constructor throw.
                        m_HiddenAppointments = model.HiddenAppointments?
                            .Where(i => i.UserId != null)
                            .ToDictionary(i => i.UserId, i => new HashSet<Uri>(i.Appointments))
                                               ?? new Dictionary<Uri, HashSet<Uri>>();
                        _HideAvailableUpgrades = model.HideAvailableUpgrades;
                        _HomeScreenDimensions = WindowDimensions.ToRect(model.HomeScreenDimensions);
                        // A missing IgnoredDevices list becomes an empty set, and duplicate ids
                        // collapse into one entry.
                        m_IgnoredDevices = new HashSet<string>(model.IgnoredDevices ?? new List<string>());
                        _LastRecordingMode = model.LastRecordingMode ?? RecordingMode.Append;
                        _LastUploadDate = model.LastUploadDate;
                        _LastUserId = model.LastUserId;
                        // Logins are keyed by their own UserId. The eviction in
                        // UpdateRememberedLogin runs only on later updates, so a file holding more
                        // than eleven logins keeps all of them after loading.
                        m_RememberedLogins = model.Logins?
                            .Where(i => i.UserId != null)
                            .ToDictionary(i => i.UserId, i => i)
                                             ?? new Dictionary<Uri, Login>();
                        m_OnHoldNotificationDays = model.OnHoldNotificationDays;
                        m_RecordingHotKeys = model.RecordingHotKeys ?? GetDefaultRecordingHotKeys();
                        m_RecordingSounds = model.RecordingSounds ?? GetDefaultAudioCues();
                        m_RecordScreenAlwaysOnTop = model.RecordScreenAlwaysOnTop;
                        m_CompactRecordingScreenDockPosition = model.CompactRecordingScreenDockPosition.GetValueOrDefault();
                        // Entries whose status type is null are dropped; the rest are keyed by the
                        // enum value.
                        m_ScheduleDictationStatusTypes = model.ScheduleDictationStatusTypes?
                            .Where(i => i.DictationStatusType != null)
                            .ToDictionary(i => i.DictationStatusType.Value, i => i.IsSelected)
                                                         ?? new Dictionary<DictationStatusTypes, bool>();
                        m_ScheduleResources = model.ScheduleResources?
                            .Where(i => i.ResourceId != null)
                            .ToDictionary(i => i.ResourceId, i => i.IsSelected)
                                              ?? new Dictionary<Uri, bool>();
                        m_SecondsToFastForward = model.SecondsToFastForward;
                        m_SecondsToRewind = model.SecondsToRewind;
                        m_SecondsToRewindOnPlayback = model.SecondsToRewindOnPlayback;
                        _ShowHiddenAppointments = model.ShowHiddenAppointments;
                        _SuppressPromptToConfigure = model.SuppressPromptToConfigure;
                        _ShowHomeWindowOnStartup = model.ShowHomeWindowOnStartup;
                        _HomeWindowState = model.HomeWindowState.GetValueOrDefault();
                        _TrackingIdentifier = model.TrackingIdentifier;
                        _UploadLimit = model.UploadLimit;
                        _UseCompactRecordingWindow = model.UseCompactRecordingWindow;
                        _UseCustomUploadFileName = model.UseCustomUploadFileName;
                        _UseEncryption = model.UseEncryption;
                        m_EnableUploadValidation = model.EnableUploadValidation;
                        m_UseGlobalRecordingKeys = model.UseGlobalRecordingKeys;
                        // Assigned to the field directly, so loading an identifier does not
                        // trigger a save. InitializeAsync generates one afterwards only if this is
                        // blank.
                        _WorkstationIdentifier = model.WorkstationIdentifier;
                        _DictationLogGridSettings = model.DictationLogGridSettings ?? GetDefaultDictationLogGridSettings();
                        m_useClientLocationCodeOnArtifactSearch = model.UseClientLocationCodeOnArtifactSearch;

                        // Two file layouts are accepted. When a PACSSettings block exists, it is
                        // used as stored, and a missing DefaultPACSPortAction is filled from
                        // DefaultPACSAction or, failing that, Prompt. Otherwise the defaults are
                        // taken and the flat PACS values on the model are copied in. The next save
                        // writes them back as a PACSSettings block, so later loads take the first
                        // branch.
                        if (model.PACSSettings != null)
                        {
                            var settings = model.PACSSettings;
                            if (!settings.DefaultPACSPortAction.HasValue)
                            {
                                settings.DefaultPACSPortAction = settings.DefaultPACSAction ?? PACSActionTypes.Prompt;
                            }
                            _PACSSettings = settings;
                        }
                        else
                        {
                            var settings = GetDefaultPACSSettings();
                            settings.DefaultPACSPortAction = model.DefaultPACSAction ?? PACSActionTypes.Prompt;
                            settings.PACSCommunicationType = model.PACSCommunicationType ?? PACSCommunicationTypes.Port;
                            settings.PACSFolder = model.PACSFolder;
                            settings.PACSPort = model.PACSPort;
                            settings.ClosePACSPort = model.ClosePACSPort;
                            settings.UseUserForUndefinedPACSMessage = model.UseUserForUndefinedPACSMessage;
                            _PACSSettings = settings;
                        }
                    }

                    // Reached only when the whole model has been read and mapped without an
                    // exception.
                    loaded = true;
                }
                catch (System.IO.IOException)
                {
                    // Blocks the current thread, which is the dispatcher thread when the file
                    // watcher triggered this reload.
                    System.Threading.Thread.Sleep(500);
                }
                tries++;
            }

            // FileLoadException derives from IOException, so callers that catch IOException also
            // catch this final failure.
            if (!loaded)
            {
                throw new System.IO.FileLoadException(string.Format("Could not load preferences"));
            }
        }

        /// <summary>
        /// By default, four message fields map to named values, and communication uses a port with
        /// number 0. DefaultPACSAction is left null while the port and XML actions get Prompt and
        /// Queue, so code that reads DefaultPACSPortAction gets a value without consulting
        /// DefaultPACSAction.
        /// </summary>
        private PACSSettings GetDefaultPACSSettings()
        {
            var fieldMappingList = new List<PACSMessageFieldMapping>();
            fieldMappingList.Add(
                new PACSMessageFieldMapping
                {
                    Field = PACSMessageField.PatientID,
                    Value = "PatientID"
                });
            fieldMappingList.Add(
                new PACSMessageFieldMapping
                {
                    Field = PACSMessageField.UserName,
                    Value = "Account"
                });
            fieldMappingList.Add(
                new PACSMessageFieldMapping
                {
                    Field = PACSMessageField.UserField4,
                    Value = "AccessionNumber"
                });
            fieldMappingList.Add(
                new PACSMessageFieldMapping
                {
                    Field = PACSMessageField.OrderNumber,
                    Value = "OrderNumber"
                });

            return new PACSSettings
            {
                PACSCommunicationType = PACSCommunicationTypes.Port,
                PACSPort = 0,
                PACSFolder = null,
                DefaultPACSAction = null,
                DefaultPACSPortAction = PACSActionTypes.Prompt,
                DefaultPACSXmlAction = PACSActionTypes.Queue,
                ClosePACSPort = false,
                UseUserForUndefinedPACSMessage = false,
                FieldMappings = fieldMappingList
            };
        }

        /// <summary>
        /// Thirteen columns in display order, each with only its Id set, sorted by DateSent with
        /// the newest first. A loaded file replaces this layout only when it contains grid
        /// settings.
        /// </summary>
        private DataGridSettings GetDefaultDictationLogGridSettings()
        {
            var columns = new List<DataGridColumnSettings>();
            foreach (var columnId in new string[]
            {
                "Client", "Dictator", "DocumentType", "Location", "DateDictated", "DateSent", "ReceiptCode",
                "DictationStatus", "TranscriptionID", "PatientCode", "PatientFullName", "AccountNumber", "OrderNumber"
            })
            {
                var column = new DataGridColumnSettings
                {
                    Id = columnId
                };

                columns.Add(column);
            }

            return new DataGridSettings
            {
                Columns = columns,
                SortColumnId = "DateSent",
                IsSortDescending = true
            };
        }

        /// <summary>
        /// Serializes to a sibling file whose extension is changed to tmp, for example prefs.xml to
        /// prefs.tmp. It then swaps that file in with File.Replace, or with File.Move when no file
        /// exists yet, and the null backup path means no backup copy is kept. Any IOException, such
        /// as a locked temp file, is retried up to 25 times with 500 ms pauses before a
        /// FileLoadException; other exceptions escape on the first try. FileMode.Create truncates
        /// any temp file left by an earlier attempt.
        /// </summary>
        private async Task SavePreferencesToDiskAsync()
        {
            bool saved = false;
            int tries = 0;

            while (!saved && tries < 25)
            {
                try
                {
                    var permanentPath = sink.PreferencesFilePath;
                    var temporaryPath = Path.ChangeExtension(permanentPath, "tmp");

                    // write to a temporary file because File.Replace() is atomic.
                    using (var xmlDataStream = new System.IO.FileStream(
                        temporaryPath, System.IO.FileMode.Create,
                        System.IO.FileAccess.ReadWrite, System.IO.FileShare.None))
                    using (var xmlWriter = XmlWriter.Create(xmlDataStream, new XmlWriterSettings { Indent = true, Async = true }))
                    {
                        // The using blocks close the writer and the stream before the replace, so
                        // the temp file is no longer held open when File.Replace moves it.
                        await SerializePreferencesAsync(xmlWriter);
                    }

                    if (File.Exists(permanentPath))
                    {
                        File.Replace(temporaryPath, permanentPath, null);
                    }
                    else
                    {
                        // File.Move throws IOException if the target appeared after the Exists
                        // check; the next retry then takes the Replace path.
                        File.Move(temporaryPath, permanentPath);
                    }

                    saved = true;
                }
                catch (System.IO.IOException)
                {
                    System.Threading.Thread.Sleep(500);
                }

                tries++;
            }

            if (!saved)
            {
                throw new System.IO.FileLoadException(string.Format("Could not save preferences"));
            }
        }

        /// <summary>
        /// Run-on-startup counts as on only when the registry value, after trimming, equals the
        /// running assembly's path exactly, letter case included. A missing value, or one naming
        /// another copy of the program, reads as off.
        /// </summary>
        private void LoadPreferencesFromRegistry()
        {
            var filePath = Assembly.GetExecutingAssembly().Location;
            var key = new RegistryKey(sink.PreferencesRunAtStartupRegistryKeyType, sink.PreferencesRunOnStartupRegistryPath);
            var result = key.GetValue(sink.PreferencesRunOnStartupRegistryKey);
            _RunOnStartup = result != null && result.Trim() == filePath.Trim();
        }

        /// <summary>
        /// Maps every persisted field onto a new PreferencesModel. _RunOnStartup is not among them,
        /// because the registry holds that setting. The per-user dictionaries become lists of
        /// user-and-value pairs, the reverse of the mapping in LoadPreferencesFromDiskAsync, and
        /// logins with a null key or value are left out. No end element is written in this method.
        /// </summary>
        private async Task SerializePreferencesAsync(XmlWriter xmlWriter)
        {
            var model = new PreferencesModel
            {
                IsSearchDisabled = m_IsSearchDisabled,
                AutoSearchOnNewDictation = m_AutoSearchOnNewDictation,
                PlayAfterRewind = m_PlayAfterRewind,
                CompactRecordingScreenDimensions = WindowDimensions.FromRect(_CompactRecordingScreenDimensions),
                CurrentScheduleSort = _CurrentScheduleSort,
                CustomUploadFileNameList = _CustomUploadFileNameList.ToList(),
                CustomUploadFileNameTextOptionText = _CustomUploadFileNameTextOptionText,
                DaysToRetainDictationLog = _DaysToRetainDictationLog,
                DaysToRetainDictations = _DaysToRetainDictations,
                DefaultDocumentTypes = m_DefaultDocumentTypes?
                    .Select(i => new UserDefaultDocumentType { UserId = i.Key, DocumentTypeId = i.Value })
                    .ToList(),
                DefaultLocations = m_DefaultLocations?
                    .Select(i => new UserDefaultLocation { UserId = i.Key, LocationId = i.Value })
                    .ToList(),
                DefaultWorkstationClientId = _DefaultWorkstationClientId,
                DefaultWorkstationLocationId = _DefaultWorkstationLocationId,
                EnableSaveDictation = _EnableSaveDictation,
                FavoriteDocumentTypes = m_FavoriteDocumentTypes?
                    .Select(i => new UserFavorites { UserId = i.Key, Favorites = i.Value })
                    .ToList(),
                FavoriteLocations = m_FavoriteLocations?
                    .Select(i => new UserFavorites { UserId = i.Key, Favorites = i.Value })
                    .ToList(),
                FootPedalSettings = _FootPedalSettings,
                PowerMicSettings = _PowerMicSettings,
                MicrophoneSettings = _MicrophoneSettings,
                HiddenAppointments = m_HiddenAppointments?
                    .Select(i => new UserHiddenAppointments { UserId = i.Key, Appointments = i.Value })
                    .ToList(),
                HideAvailableUpgrades = _HideAvailableUpgrades,
                HomeScreenDimensions = WindowDimensions.FromRect(_HomeScreenDimensions),
                IgnoredDevices = m_IgnoredDevices?.ToList(),
                LastRecordingMode = _LastRecordingMode,
                LastUploadDate = _LastUploadDate,
                LastUserId = _LastUserId,
                Logins = m_RememberedLogins?
                    .Where(i => i.Key != null && i.Value != null)
                    .Select(i => i.Value)
                    .ToList(),
                OnHoldNotificationDays = m_OnHoldNotificationDays,
                RecordingHotKeys = m_RecordingHotKeys,
                RecordingSounds = m_RecordingSounds,
                RecordScreenAlwaysOnTop = m_RecordScreenAlwaysOnTop,
                CompactRecordingScreenDockPosition = m_CompactRecordingScreenDockPosition,
                ScheduleDictationStatusTypes = m_ScheduleDictationStatusTypes?
                    .Select(i => new ScheduleDictationStatusType { DictationStatusType = i.Key, IsSelected = i.Value })
                    .ToList(),
                ScheduleResources = m_ScheduleResources?
                    .Select(i => new UserScheduleResource { ResourceId = i.Key, IsSelected = i.Value })
                    .ToList(),
                SecondsToFastForward = m_SecondsToFastForward,
                SecondsToRewind = m_SecondsToRewind,
                SecondsToRewindOnPlayback = m_SecondsToRewindOnPlayback,
                ShowHiddenAppointments = _ShowHiddenAppointments,
                SuppressPromptToConfigure = _SuppressPromptToConfigure,
                ShowHomeWindowOnStartup = _ShowHomeWindowOnStartup,
                HomeWindowState = _HomeWindowState,
                TrackingIdentifier = _TrackingIdentifier,
                UploadLimit = _UploadLimit,
                UseCompactRecordingWindow = _UseCompactRecordingWindow,
                UseCustomUploadFileName = _UseCustomUploadFileName,
                UseEncryption = _UseEncryption,
                EnableUploadValidation = m_EnableUploadValidation ,
                UseGlobalRecordingKeys = m_UseGlobalRecordingKeys,
                WorkstationIdentifier = _WorkstationIdentifier ,
                PACSSettings = _PACSSettings,
                DictationLogGridSettings = _DictationLogGridSettings,
                UseClientLocationCodeOnArtifactSearch = m_useClientLocationCodeOnArtifactSearch
        };

            // nameof yields the final identifier, so the root element is named Preferences; the
            // serializer writes the model's content inside it.
            xmlWriter.WriteStartElement(nameof(Preferences));
            await ((Solridex.Core.IXmlSerializer<PreferencesModel>)serializer).SerializeAsync(model, xmlWriter);
        }
        /// <summary>
        /// Routes a changed property to its side effect. RunOnStartup is pushed to the registry
        /// through sink.SetRunOnStartup and returns without saving the file. If that call throws
        /// InvalidOperationException, Win32Exception or ArgumentException, the field is flipped
        /// back to the value held before the setter ran, and a new InvalidOperationException
        /// wrapping the cause leaves the setter. Any other exception type leaves the field at its
        /// new value.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "Application preference changed: " + propertyName);

            if (propertyName == nameof(RunOnStartup))
            {
                try
                {
                    sink.SetRunOnStartup(_RunOnStartup);
                }
                catch (InvalidOperationException info)
                {
                    _RunOnStartup = !_RunOnStartup;

                    throw new InvalidOperationException("Registry update failed because of an invalid Operation Exception", info);
                }
                catch (System.ComponentModel.Win32Exception info)
                {
                    _RunOnStartup = !_RunOnStartup;

                    throw new InvalidOperationException("Registry update failed because of a Win32 Exception", info);
                }
                catch (ArgumentException info)
                {
                    _RunOnStartup = !_RunOnStartup;

                    throw new InvalidOperationException("Registry update failed because of an Invalid Argument Exception", info);
                }
                return;
            }
            else if (propertyName == nameof(UseEncryption))
            {
                OnEncryptionPreferencesChanged(this.UseEncryption);
            }
            else if (propertyName == nameof(EnableSaveDictation))
            {
                OnSecurityPreferencesChanged(this.EnableSaveDictation);
            }
            else if (propertyName == nameof(PACSSettings))
            {
                OnPACSCommunicationPreferencesChanged(this.PACSSettings);
            }
            else if (propertyName == nameof(PowerMicSettings) ||
                     propertyName == nameof(MicrophoneSettings))
            {
                OnMicrophoneSettingsChanged(this.PowerMicSettings, this.MicrophoneSettings);
            }
            // Reached by every property except RunOnStartup, including those with no listener,
            // such as UploadLimit.
            OnSettingChanged();
        }

        /// <summary>
        /// A fire-and-forget save: being async void, it lets callers continue without waiting. A
        /// failure, including the FileLoadException after all retries, is only traced, so none of
        /// the mutating methods can report a failed save to their caller.
        /// </summary>
        private async void OnSettingChanged()
        {
            try
            {
                await SavePreferencesToDiskAsync();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                       $"Exception in {nameof(OnSettingChanged)}: {ex}");
            }
        }

        /// <summary>
        /// False until a real upload date is recorded, because a DateTime field that was never set
        /// holds DateTime.MinValue.
        /// </summary>
        public bool HasUploaded => _LastUploadDate > DateTime.MinValue;

        /// <summary>
        /// Like every property below, the setter does nothing when the new value compares equal to
        /// the stored one. Otherwise it stores the value and calls OnPropertyChanged, which, except
        /// for RunOnStartup, saves the file.
        /// </summary>
        public string WorkstationIdentifier
        {
            get => _WorkstationIdentifier;
            set
            {
                if (this._WorkstationIdentifier != value)
                {
                    this._WorkstationIdentifier = value;
                    OnPropertyChanged(nameof(WorkstationIdentifier));
                }
            }
        }

        /// <summary>
        /// LoadDefaultSettings sets this to 50; any int is accepted, since there is no range check.
        /// </summary>
        public int UploadLimit
        {
            get => _UploadLimit;
            set
            {
                if (this._UploadLimit != value)
                {
                    this._UploadLimit = value;
                    OnPropertyChanged(nameof(UploadLimit));
                }
            }
        }

        public System.Windows.WindowState HomeWindowState
        {
            get => _HomeWindowState;
            set
            {
                if (this._HomeWindowState != value)
                {
                    this._HomeWindowState = value;
                    OnPropertyChanged(nameof(HomeWindowState));
                }
            }
        }

        /// <summary>
        /// Drives HasUploaded, and the file keeps this value across restarts.
        /// </summary>
        public DateTime LastUploadDate
        {
            get => _LastUploadDate;
            set
            {
                if (this._LastUploadDate != value)
                {
                    this._LastUploadDate = value;
                    OnPropertyChanged(nameof(LastUploadDate));
                }
            }
        }

        public bool SuppressPromptToConfigure
        {
            get => _SuppressPromptToConfigure;
            set
            {
                if (_SuppressPromptToConfigure != value)
                {
                    _SuppressPromptToConfigure = value;
                    OnPropertyChanged(nameof(SuppressPromptToConfigure));
                }
            }
        }

        public int DaysToRetainDictations
        {
            get => _DaysToRetainDictations;
            set
            {
                if (this._DaysToRetainDictations != value)
                {
                    this._DaysToRetainDictations = value;
                    OnPropertyChanged(nameof(DaysToRetainDictations));
                }
            }
        }

        public int DaysToRetainDictationLog
        {
            get => _DaysToRetainDictationLog;
            set
            {
                if (this._DaysToRetainDictationLog != value)
                {
                    this._DaysToRetainDictationLog = value;
                    OnPropertyChanged(nameof(DaysToRetainDictationLog));
                }
            }
        }

        public Uri DefaultWorkstationClientId
        {
            get => _DefaultWorkstationClientId;
            set
            {
                if (this._DefaultWorkstationClientId != value)
                {
                    this._DefaultWorkstationClientId = value;
                    OnPropertyChanged(nameof(DefaultWorkstationClientId));
                }
            }
        }

        public Uri DefaultWorkstationLocationId
        {
            get => _DefaultWorkstationLocationId;
            set
            {
                if (this._DefaultWorkstationLocationId != value)
                {
                    this._DefaultWorkstationLocationId = value;
                    OnPropertyChanged(nameof(DefaultWorkstationLocationId));
                }
            }
        }

        /// <summary>
        /// A nullable Rect that defaults to Rect.Empty rather than null; it is converted through
        /// WindowDimensions on save and load.
        /// </summary>
        public Rect? HomeScreenDimensions
        {
            get => _HomeScreenDimensions;
            set
            {
                if (this._HomeScreenDimensions != value)
                {
                    this._HomeScreenDimensions = value;
                    OnPropertyChanged(nameof(HomeScreenDimensions));
                }
            }
        }

        public Rect? CompactRecordingScreenDimensions
        {
            get => _CompactRecordingScreenDimensions;
            set
            {
                if (this._CompactRecordingScreenDimensions != value)
                {
                    this._CompactRecordingScreenDimensions = value;
                    OnPropertyChanged(nameof(CompactRecordingScreenDimensions));
                }
            }
        }

        /// <summary>
        /// Besides saving, a change calls OnEncryptionPreferencesChanged so listeners receive the
        /// new flag; the default is true.
        /// </summary>
        public bool UseEncryption
        {
            get => _UseEncryption;
            set
            {
                if (this._UseEncryption != value)
                {
                    this._UseEncryption = value;
                    OnPropertyChanged(nameof(UseEncryption));
                }
            }
        }

        /// <summary>
        /// A change notifies listeners through OnSecurityPreferencesChanged; the default is false.
        /// </summary>
        public bool EnableSaveDictation
        {
            get => _EnableSaveDictation;
            set
            {
                if (this._EnableSaveDictation != value)
                {
                    this._EnableSaveDictation = value;
                    OnPropertyChanged(nameof(EnableSaveDictation));
                }
            }
        }

        public bool UseCustomUploadFileName
        {
            get => _UseCustomUploadFileName;
            set
            {
                if (this._UseCustomUploadFileName != value)
                {
                    this._UseCustomUploadFileName = value;
                    OnPropertyChanged(nameof(UseCustomUploadFileName));
                }
            }
        }

        public string CustomUploadFileNameTextOptionText
        {
            get => _CustomUploadFileNameTextOptionText;
            set
            {
                if (this._CustomUploadFileNameTextOptionText != value)
                {
                    this._CustomUploadFileNameTextOptionText = value;
                    OnPropertyChanged(nameof(CustomUploadFileNameTextOptionText));
                }
            }
        }

        /// <summary>
        /// Stored as given. SerializePreferencesAsync calls ToList on it during every save, so
        /// assigning null makes each later save throw, and OnSettingChanged only traces that.
        /// </summary>
        public IEnumerable<FileNamingOptions> CustomUploadFileNameList
        {
            get => _CustomUploadFileNameList;
            set
            {
                if (this._CustomUploadFileNameList != value)
                {
                    this._CustomUploadFileNameList = value;
                    OnPropertyChanged(nameof(CustomUploadFileNameList));
                }
            }
        }

        public bool UseCompactRecordingWindow
        {
            get => _UseCompactRecordingWindow;
            set
            {
                if (this._UseCompactRecordingWindow != value)
                {
                    this._UseCompactRecordingWindow = value;
                    OnPropertyChanged(nameof(UseCompactRecordingWindow));
                }
            }
        }

        /// <summary>
        /// The only property whose change is not written to the preferences file. OnPropertyChanged
        /// sends it to the registry through the sink and may throw InvalidOperationException out of
        /// this setter after restoring the old value.
        /// </summary>
        public bool RunOnStartup
        {
            get => _RunOnStartup;
            set
            {
                if (this._RunOnStartup != value)
                {
                    this._RunOnStartup = value;
                    OnPropertyChanged(nameof(RunOnStartup));
                }
            }
        }

        public bool ShowHomeWindowOnStartup
        {
            get => _ShowHomeWindowOnStartup;
            set
            {
                if (_ShowHomeWindowOnStartup != value)
                {
                    _ShowHomeWindowOnStartup = value;
                    OnPropertyChanged(nameof(ShowHomeWindowOnStartup));
                }
            }
        }

        public bool HideAvailableUpgrades
        {
            get => _HideAvailableUpgrades;
            set
            {
                if (this._HideAvailableUpgrades != value)
                {
                    this._HideAvailableUpgrades = value;
                    OnPropertyChanged(nameof(HideAvailableUpgrades));
                }
            }
        }

        /// <summary>
        /// A plain persisted value; setting it does not touch the remembered logins map.
        /// </summary>
        public Uri LastUserId
        {
            get => _LastUserId;
            set
            {
                if (this._LastUserId != value)
                {
                    this._LastUserId = value;
                    OnPropertyChanged(nameof(LastUserId));
                }
            }
        }

        public ScheduleSort CurrentScheduleSort
        {
            get => _CurrentScheduleSort;
            set
            {
                if (this._CurrentScheduleSort != value)
                {
                    this._CurrentScheduleSort = value;
                    OnPropertyChanged(nameof(CurrentScheduleSort));
                }
            }
        }

        public bool ShowHiddenAppointments
        {
            get => _ShowHiddenAppointments;
            set
            {
                if (this._ShowHiddenAppointments != value)
                {
                    this._ShowHiddenAppointments = value;
                    OnPropertyChanged(nameof(ShowHiddenAppointments));
                }
            }
        }

        public RecordingMode LastRecordingMode
        {
            get => _LastRecordingMode;
            set
            {
                if (this._LastRecordingMode != value)
                {
                    this._LastRecordingMode = value;
                    OnPropertyChanged(nameof(LastRecordingMode));
                }
            }
        }

        public string TrackingIdentifier
        {
            get => _TrackingIdentifier;
            set
            {
                if (this._TrackingIdentifier != value)
                {
                    this._TrackingIdentifier = value;
                    OnPropertyChanged(nameof(TrackingIdentifier));
                }
            }
        }

        /// <summary>
        /// A change calls OnMicrophoneSettingsChanged with this value and MicrophoneSettings
        /// together. On load, the value passes through the button migration first.
        /// </summary>
        public PowerMicSettings PowerMicSettings
        {
            get => _PowerMicSettings;
            set
            {
                if (this._PowerMicSettings != value)
                {
                    this._PowerMicSettings = value;
                    OnPropertyChanged(nameof(PowerMicSettings));
                }
            }
        }

        /// <summary>
        /// LoadDefaultSettings does not set this, so it is null until a file loads; the loader
        /// replaces a missing value with a new MicrophoneSettings.
        /// </summary>
        public MicrophoneSettings MicrophoneSettings
        {
            get => _MicrophoneSettings;
            set
            {
                if (this._MicrophoneSettings != value)
                {
                    this._MicrophoneSettings = value;
                    OnPropertyChanged(nameof(MicrophoneSettings));
                }
            }
        }

        /// <summary>
        /// Has no default and no listener: it is null until a file provides it, and a change only
        /// triggers a save.
        /// </summary>
        public FootPedalSettings FootPedalSettings
        {
            get => _FootPedalSettings;
            set
            {
                if (this._FootPedalSettings != value)
                {
                    this._FootPedalSettings = value;
                    OnPropertyChanged(nameof(FootPedalSettings));
                }
            }
        }

        /// <summary>
        /// A change notifies listeners via OnPACSCommunicationPreferencesChanged; a load may
        /// rebuild this value from flat fields, as LoadPreferencesFromDiskAsync shows.
        /// </summary>
        public PACSSettings PACSSettings
        {
            get => _PACSSettings;
            set
            {
                if (this._PACSSettings != value)
                {
                    this._PACSSettings = value;
                    OnPropertyChanged(nameof(PACSSettings));
                }
            }
        }

        /// <summary>
        /// Defaults to the thirteen-column layout from GetDefaultDictationLogGridSettings.
        /// </summary>
        public DataGridSettings DictationLogGridSettings
        {
            get => _DictationLogGridSettings;
            set
            {
                if (_DictationLogGridSettings != value)
                {
                    _DictationLogGridSettings = value;
                    OnPropertyChanged(nameof(DictationLogGridSettings));
                }
            }
        }

        // FIELDS //

        private bool m_EnableUploadValidation;
        /// <summary>
        /// Recording options with no public property; they change only through
        /// SetRecordingPreferences or a file load and are read through GetRecordingPreferences.
        /// </summary>
        private bool m_UseGlobalRecordingKeys;
        private bool m_RecordScreenAlwaysOnTop;
        private int m_SecondsToRewind;
        private int m_SecondsToFastForward;
        private int m_SecondsToRewindOnPlayback;
        private int m_OnHoldNotificationDays;
        private bool m_IsSearchDisabled;
        private ScreenDockPosition m_CompactRecordingScreenDockPosition;
        private bool m_AutoSearchOnNewDictation;
        private bool m_PlayAfterRewind;
        private bool m_useClientLocationCodeOnArtifactSearch;
        /// <summary>
        /// Defaults and loads replace both objects wholesale, while SetRecordingPreferences changes
        /// them in place.
        /// </summary>
        private RecordingHotKeys m_RecordingHotKeys;
        private RecordingSounds m_RecordingSounds;
        /// <summary>
        /// Per-user maps keyed by the user's Uri, except the dictation status map, which is keyed
        /// by enum. LoadDefaultSettings and every successful load replace them with non-null
        /// dictionaries, and the Get and Update methods rely on that.
        /// </summary>
        private Dictionary<Uri, bool> m_ScheduleResources;
        private Dictionary<DictationStatusTypes, bool> m_ScheduleDictationStatusTypes;
        private Dictionary<Uri, List<UserFavorite>> m_FavoriteDocumentTypes;
        private Dictionary<Uri, List<UserFavorite>> m_FavoriteLocations;
        private Dictionary<Uri, HashSet<Uri>> m_HiddenAppointments;
        private Dictionary<Uri, Uri> m_DefaultDocumentTypes;
        private Dictionary<Uri, Uri> m_DefaultLocations;

        /// <summary>
        /// Backing fields for the public properties. Assigning them directly, as the loader and
        /// LoadPreferencesFromRegistry do, skips OnPropertyChanged and so skips both saves and
        /// notifications.
        /// </summary>
        private string _WorkstationIdentifier;
        private int _UploadLimit;
        private System.Windows.WindowState _HomeWindowState;
        private DateTime _LastUploadDate;
        private bool _SuppressPromptToConfigure;
        private int _DaysToRetainDictations;
        private int _DaysToRetainDictationLog;
        private Uri _DefaultWorkstationClientId;
        private Uri _DefaultWorkstationLocationId;
        private Rect? _HomeScreenDimensions = Rect.Empty;
        private Rect? _CompactRecordingScreenDimensions;
        private bool _UseEncryption;
        private bool _EnableSaveDictation;
        private bool _UseCustomUploadFileName;
        private string _CustomUploadFileNameTextOptionText;
        private IEnumerable<FileNamingOptions> _CustomUploadFileNameList;
        private bool _UseCompactRecordingWindow;
        /// <summary>
        /// Mirrors the registry value read during InitializeAsync and is never written to the
        /// preferences file.
        /// </summary>
        private bool _RunOnStartup;
        private bool _ShowHomeWindowOnStartup;
        private bool _HideAvailableUpgrades;
        private Uri _LastUserId;
        private ScheduleSort _CurrentScheduleSort;
        private bool _ShowHiddenAppointments;
        private RecordingMode _LastRecordingMode;
        private string _TrackingIdentifier;
        private PowerMicSettings _PowerMicSettings;
        private MicrophoneSettings _MicrophoneSettings;
        private FootPedalSettings _FootPedalSettings;
        private PACSSettings _PACSSettings;
        private DataGridSettings _DictationLogGridSettings;
    }
}
