using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Solridex.Core;
using Solridex.InSync.Common;
using Solridex.InSync.Packages;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Subsystems.CacheManagement
{
    /// <summary>
    /// Keeps the clients, users, locations, document types, patients, appointments, schedule
    /// resources, devices, programs and program versions seen so far, keyed by id, and the
    /// dictations that are recording, uploading or archived, keyed by package path. Each kind is
    /// saved to its own file in the cache folder: a cache package (.zip, or .enc when encryption is
    /// on) whose data is an XML list of records. A .lock file stands beside a file while it is
    /// written and is removed once the write is complete, so a lock file found at start marks a file
    /// whose write never finished; that file is dropped rather than read.
    /// </summary>
    public class CacheManagementSubsystem : IPreferencesListenerSink
    {
        private ICacheManagementSink sink;
        private TraceSource traceSource;
        private IEncryptionSinkWithoutSalt encryptionSinkWithoutSalt;
        private CacheSerializer cacheSerializer = new CacheSerializer();
        private bool useEncryption;

        /// <summary>
        /// Saves run one at a time, so two saves of one file never meet at its lock file.
        /// </summary>
        private SemaphoreSlim saveSemaphore = new SemaphoreSlim(1, 1);

        private Dictionary<Uri, ClientViewModel> clients = new Dictionary<Uri, ClientViewModel>();
        private Dictionary<Uri, UserViewModel> users = new Dictionary<Uri, UserViewModel>();
        private Dictionary<Uri, LocationViewModel> locations = new Dictionary<Uri, LocationViewModel>();
        private Dictionary<Uri, DocumentTypeViewModel> documentTypes = new Dictionary<Uri, DocumentTypeViewModel>();
        private Dictionary<Uri, AppointmentViewModel> appointments = new Dictionary<Uri, AppointmentViewModel>();
        private Dictionary<Uri, PatientViewModel> patients = new Dictionary<Uri, PatientViewModel>();
        private Dictionary<Uri, ScheduleResourceViewModel> scheduleResources = new Dictionary<Uri, ScheduleResourceViewModel>();
        private Dictionary<Uri, ProgramViewModel> programs = new Dictionary<Uri, ProgramViewModel>();
        private Dictionary<Uri, ProgramVersionViewModel> programVersions = new Dictionary<Uri, ProgramVersionViewModel>();
        private Dictionary<string, DeviceDataViewModel> devices = new Dictionary<string, DeviceDataViewModel>();
        private Dictionary<string, InSyncDictationInfo> archivedDictations = new Dictionary<string, InSyncDictationInfo>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, InSyncDictationInfo> uploadingDictations = new Dictionary<string, InSyncDictationInfo>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, InSyncDictationInfo> recordingDictations = new Dictionary<string, InSyncDictationInfo>(StringComparer.OrdinalIgnoreCase);

        internal CacheManagementSubsystem(ICacheManagementSink sink)
        {
            this.sink = sink;
            this.traceSource = new TraceSource(GetType().FullName);

            // The cache files are salted with their own file names; the key and vector are the
            // same placeholders the archive uses.
            this.encryptionSinkWithoutSalt = new EncryptionSinkWithoutSalt(
                Password: new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 },
                IV: new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
        }

        #region Startup / Shutdown

        /// <summary>
        /// Loads every cache file saved with the current encryption setting. A file that cannot be
        /// read is reported to the sink and that kind starts empty; the others still load.
        /// </summary>
        public async Task InitializeAsync()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(InitializeAsync));
            try
            {
                useEncryption = sink.UseEncryption;
                Directory.CreateDirectory(sink.CacheFolderPath);

                foreach (CacheTypes cacheType in Enum.GetValues(typeof(CacheTypes)))
                {
                    try
                    {
                        await LoadFromDiskAsync(cacheType);
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while loading the {0} cache: {1}", cacheType, ex);
                        sink.OnException(ex);
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Drops everything held in memory; save first to keep it.
        /// </summary>
        public void Dispose()
        {
            foreach (CacheTypes cacheType in Enum.GetValues(typeof(CacheTypes)))
            {
                Clear(cacheType);
            }
        }

        #endregion Startup / Shutdown

        #region Disk

        /// <summary>
        /// True when a file of this kind exists for the current encryption setting.
        /// </summary>
        public bool CacheExists(CacheTypes cacheType)
        {
            return cacheType.CacheExists(sink.CacheFolderPath, useEncryption);
        }

        public async Task SaveToDiskAsync()
        {
            foreach (CacheTypes cacheType in Enum.GetValues(typeof(CacheTypes)))
            {
                await SaveToDiskAsync(cacheType);
            }
        }

        /// <summary>
        /// Saves what a login brings: its clients, users, locations and document types.
        /// </summary>
        public async Task SaveLoginToDiskAsync()
        {
            await SaveToDiskAsync(CacheTypes.Clients);
            await SaveToDiskAsync(CacheTypes.Users);
            await SaveToDiskAsync(CacheTypes.Locations);
            await SaveToDiskAsync(CacheTypes.DocumentTypes);
        }

        /// <summary>
        /// Rewrites the whole file of this kind. The lock file is held exclusively while the file
        /// is written and deleted after, so a write that does not finish leaves it behind.
        /// </summary>
        public async Task SaveToDiskAsync(CacheTypes cacheType)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "SaveToDiskAsync: {0}", cacheType);
            await saveSemaphore.WaitAsync();
            try
            {
                var filePath = cacheType.GetCacheFilePath(sink.CacheFolderPath, useEncryption);
                var lockFilePath = cacheType.GetCacheLockFilePath(sink.CacheFolderPath);

                using (new FileStream(lockFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                using (var cacheData = new MemoryStream())
                {
                    using (var xmlWriter = XmlWriter.Create(cacheData, new XmlWriterSettings { Async = true, CloseOutput = false }))
                    {
                        xmlWriter.WriteStartElement(cacheType.GetListName(), cacheType.GetNamespace());
                        await WriteRecordsAsync(cacheType, xmlWriter);
                        xmlWriter.WriteEndElement();
                    }

                    cacheData.Position = 0;
                    using (var crypto = encryptionSinkWithoutSalt.CreateCryptoProvider(filePath))
                    {
                        await PackageFiles.SaveCachePackageAsync(new CachePackage { LastUpdate = DateTimeOffset.Now, CacheData = cacheData }, filePath, crypto);
                    }
                }

                File.Delete(lockFilePath);
            }
            finally
            {
                saveSemaphore.Release();
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private async Task LoadFromDiskAsync(CacheTypes cacheType)
        {
            var filePath = cacheType.GetCacheFilePath(sink.CacheFolderPath, useEncryption);
            var lockFilePath = cacheType.GetCacheLockFilePath(sink.CacheFolderPath);

            if (File.Exists(lockFilePath))
            {
                // The last write of this file did not finish, so its content cannot be trusted.
                traceSource.TraceEvent(TraceEventType.Warning, 0, "The {0} cache was not completely written and is discarded.", cacheType);
                File.Delete(filePath);
                File.Delete(lockFilePath);
                return;
            }

            if (!File.Exists(filePath))
            {
                return;
            }

            CachePackage package;
            using (var crypto = encryptionSinkWithoutSalt.CreateCryptoProvider(filePath))
            {
                package = await PackageFiles.LoadCachePackageAsync(filePath, crypto);
            }

            if (package.CacheData == null)
            {
                return;
            }

            using (package.CacheData)
            using (var xmlReader = XmlReader.Create(package.CacheData, new XmlReaderSettings { Async = true }))
            {
                xmlReader.MoveToContent();
                if (xmlReader.IsEmptyElement)
                {
                    return;
                }

                xmlReader.ReadStartElement();
                while (xmlReader.MoveToContent() == XmlNodeType.Element)
                {
                    if (xmlReader.LocalName == cacheType.GetRecordName())
                    {
                        await ReadRecordAsync(cacheType, xmlReader);
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }
            }
        }

        private async Task WriteRecordsAsync(CacheTypes cacheType, XmlWriter xmlWriter)
        {
            switch (cacheType)
            {
                case CacheTypes.Clients: WriteRecords(xmlWriter, cacheType, clients); break;
                case CacheTypes.Users: WriteRecords(xmlWriter, cacheType, users); break;
                case CacheTypes.Locations: WriteRecords(xmlWriter, cacheType, locations); break;
                case CacheTypes.DocumentTypes: WriteRecords(xmlWriter, cacheType, documentTypes); break;
                case CacheTypes.Appointments: WriteRecords(xmlWriter, cacheType, appointments); break;
                case CacheTypes.Patients: WriteRecords(xmlWriter, cacheType, patients); break;
                case CacheTypes.ScheduleResources: WriteRecords(xmlWriter, cacheType, scheduleResources); break;
                case CacheTypes.Programs: WriteRecords(xmlWriter, cacheType, programs); break;
                case CacheTypes.ProgramVersions: WriteRecords(xmlWriter, cacheType, programVersions); break;
                case CacheTypes.Devices: WriteRecords(xmlWriter, cacheType, devices); break;
                case CacheTypes.ArchivedDictations: await WriteDictationsAsync(xmlWriter, cacheType, archivedDictations); break;
                case CacheTypes.UploadingDictations: await WriteDictationsAsync(xmlWriter, cacheType, uploadingDictations); break;
                case CacheTypes.RecordingDictations: await WriteDictationsAsync(xmlWriter, cacheType, recordingDictations); break;
                default: throw new ArgumentOutOfRangeException($"Invalid cache type specified: {cacheType}");
            }
        }

        private async Task ReadRecordAsync(CacheTypes cacheType, XmlReader xmlReader)
        {
            switch (cacheType)
            {
                case CacheTypes.Clients: Save(clients, ReadRecord<ClientViewModel>(xmlReader), i => i.Id); break;
                case CacheTypes.Users: Save(users, ReadRecord<UserViewModel>(xmlReader), i => i.Id); break;
                case CacheTypes.Locations: Save(locations, ReadRecord<LocationViewModel>(xmlReader), i => i.Id); break;
                case CacheTypes.DocumentTypes: Save(documentTypes, ReadRecord<DocumentTypeViewModel>(xmlReader), i => i.Id); break;
                case CacheTypes.Appointments: Save(appointments, ReadRecord<AppointmentViewModel>(xmlReader), i => i.Id); break;
                case CacheTypes.Patients: Save(patients, ReadRecord<PatientViewModel>(xmlReader), i => i.Id); break;
                case CacheTypes.ScheduleResources: Save(scheduleResources, ReadRecord<ScheduleResourceViewModel>(xmlReader), i => i.Id); break;
                case CacheTypes.Programs: Save(programs, ReadRecord<ProgramViewModel>(xmlReader), i => i.Id); break;
                case CacheTypes.ProgramVersions: Save(programVersions, ReadRecord<ProgramVersionViewModel>(xmlReader), i => i.Id); break;
                case CacheTypes.Devices: Save(devices, ReadRecord<DeviceDataViewModel>(xmlReader), i => i.Identifier); break;
                case CacheTypes.ArchivedDictations: Save(archivedDictations, await ReadDictationAsync(xmlReader), i => i.FilePath); break;
                case CacheTypes.UploadingDictations: Save(uploadingDictations, await ReadDictationAsync(xmlReader), i => i.FilePath); break;
                case CacheTypes.RecordingDictations: Save(recordingDictations, await ReadDictationAsync(xmlReader), i => i.FilePath); break;
                default: throw new ArgumentOutOfRangeException($"Invalid cache type specified: {cacheType}");
            }
        }

        private void Clear(CacheTypes cacheType)
        {
            switch (cacheType)
            {
                case CacheTypes.Clients: lock (clients) { clients.Clear(); } break;
                case CacheTypes.Users: lock (users) { users.Clear(); } break;
                case CacheTypes.Locations: lock (locations) { locations.Clear(); } break;
                case CacheTypes.DocumentTypes: lock (documentTypes) { documentTypes.Clear(); } break;
                case CacheTypes.Appointments: lock (appointments) { appointments.Clear(); } break;
                case CacheTypes.Patients: lock (patients) { patients.Clear(); } break;
                case CacheTypes.ScheduleResources: lock (scheduleResources) { scheduleResources.Clear(); } break;
                case CacheTypes.Programs: lock (programs) { programs.Clear(); } break;
                case CacheTypes.ProgramVersions: lock (programVersions) { programVersions.Clear(); } break;
                case CacheTypes.Devices: lock (devices) { devices.Clear(); } break;
                case CacheTypes.ArchivedDictations: lock (archivedDictations) { archivedDictations.Clear(); } break;
                case CacheTypes.UploadingDictations: lock (uploadingDictations) { uploadingDictations.Clear(); } break;
                case CacheTypes.RecordingDictations: lock (recordingDictations) { recordingDictations.Clear(); } break;
            }
        }

        /// <summary>
        /// Each record is written by its own WriteXml inside a record element that is always closed
        /// with a full end tag, because ReadXml cannot read a self-closed record.
        /// </summary>
        private static void WriteRecords<TKey, T>(XmlWriter xmlWriter, CacheTypes cacheType, Dictionary<TKey, T> cache) where T : IXmlSerializable
        {
            foreach (var item in Snapshot(cache))
            {
                xmlWriter.WriteStartElement(cacheType.GetRecordName(), cacheType.GetNamespace());
                item.WriteXml(xmlWriter);
                xmlWriter.WriteFullEndElement();
            }
        }

        /// <summary>
        /// ReadXml stops on the record's end tag, which is then read past.
        /// </summary>
        private static T ReadRecord<T>(XmlReader xmlReader) where T : IXmlSerializable, new()
        {
            var item = new T();
            item.ReadXml(xmlReader);
            xmlReader.Read();
            return item;
        }

        private async Task WriteDictationsAsync(XmlWriter xmlWriter, CacheTypes cacheType, Dictionary<string, InSyncDictationInfo> cache)
        {
            foreach (var item in Snapshot(cache))
            {
                // The serializer closes the record element opened here.
                xmlWriter.WriteStartElement(cacheType.GetRecordName(), cacheType.GetNamespace());
                await ((IXmlSerializer<InSyncDictationInfo>)cacheSerializer).SerializeAsync(item, xmlWriter);
            }
        }

        private async Task<InSyncDictationInfo> ReadDictationAsync(XmlReader xmlReader)
        {
            return await ((IXmlSerializer<InSyncDictationInfo>)cacheSerializer).DeserializeAsync(xmlReader);
        }

        #endregion Disk

        #region Clients, Users, Locations, Document Types

        /// <summary>
        /// Gives the cached client, adding a new one with this id when there is none. A null id
        /// gives null. The same rule holds for every Get taking only an id.
        /// </summary>
        public ClientViewModel GetClient(Uri id)
        {
            return GetOrAdd(clients, id, true, () => new ClientViewModel { Id = id, Name = GetMarkerName(id) });
        }

        /// <summary>
        /// The cached client with this code, in any case, or null.
        /// </summary>
        public ClientViewModel GetClient(string code)
        {
            return Find(clients, i => string.Equals(i.Code, code, StringComparison.OrdinalIgnoreCase));
        }

        public UserViewModel GetUser(Uri id)
        {
            return GetOrAdd(users, id, true, () => new UserViewModel
            {
                Id = id,
                Name = Uris.Contains(id) ? new NameViewModel { FullName = GetMarkerName(id), DisplayName = GetMarkerName(id) } : null
            });
        }

        /// <summary>
        /// The cached user of this client with this user name, in any case, or null.
        /// </summary>
        public UserViewModel GetUser(string userName, Uri clientId)
        {
            return Find(users, i => string.Equals(i.UserName, userName, StringComparison.OrdinalIgnoreCase) && i.Client?.Id == clientId);
        }

        public LocationViewModel GetLocation(Uri id)
        {
            return GetLocation(id, true);
        }

        /// <summary>
        /// With addToCache false, an id that is not cached gives null. The same rule holds for
        /// every Get taking an id and addToCache.
        /// </summary>
        public LocationViewModel GetLocation(Uri id, bool addToCache)
        {
            return GetOrAdd(locations, id, addToCache, () => new LocationViewModel { Id = id, Name = GetMarkerName(id) });
        }

        /// <summary>
        /// The cached location with this numeric location id, or null.
        /// </summary>
        public LocationViewModel GetLocation(int locationId)
        {
            return Find(locations, i => i.LocationID == locationId);
        }

        /// <summary>
        /// The location set as the workstation's default, if it is cached.
        /// </summary>
        public LocationViewModel GetWorkstationLocationDefault()
        {
            return GetLocation(sink.DefaultLocationId, false);
        }

        public DocumentTypeViewModel GetDocumentType(Uri id)
        {
            return GetDocumentType(id, true);
        }

        public DocumentTypeViewModel GetDocumentType(Uri id, bool addToCache)
        {
            return GetOrAdd(documentTypes, id, addToCache, () => new DocumentTypeViewModel { Id = id, Name = GetMarkerName(id) });
        }

        /// <summary>
        /// The cached document type of this client with this short name, in any case, or null.
        /// </summary>
        public DocumentTypeViewModel GetDocumentType(string shortName, Uri clientId)
        {
            return Find(documentTypes, i => string.Equals(i.ShortName, shortName, StringComparison.OrdinalIgnoreCase) && i.Client?.Id == clientId);
        }

        /// <summary>
        /// Caches the session's user and client and everything the user works with.
        /// </summary>
        public void Save(UserSessionViewModel userSession)
        {
            var user = userSession.User;
            if (user == null)
            {
                return;
            }

            Save(users, user, i => i.Id);
            if (user.Client != null)
            {
                Save(clients, user.Client, i => i.Id);
            }
            foreach (var availableUser in user.AvailableUsers ?? Enumerable.Empty<UserViewModel>())
            {
                Save(users, availableUser, i => i.Id);
            }
            foreach (var location in user.AvailableLocations ?? Enumerable.Empty<LocationViewModel>())
            {
                Save(locations, location, i => i.Id);
            }
            foreach (var documentType in user.AvailableDocumentTypes ?? Enumerable.Empty<DocumentTypeViewModel>())
            {
                Save(documentTypes, documentType, i => i.Id);
            }
        }

        #endregion Clients, Users, Locations, Document Types

        #region Patients, Appointments, Schedule Resources

        public PatientViewModel GetPatient(Uri id)
        {
            return GetPatient(id, true);
        }

        public PatientViewModel GetPatient(Uri id, bool addToCache)
        {
            return GetOrAdd(patients, id, addToCache, () => new PatientViewModel { Id = id });
        }

        public AppointmentViewModel GetAppointment(Uri id)
        {
            return GetAppointment(id, true);
        }

        public AppointmentViewModel GetAppointment(Uri id, bool addToCache)
        {
            return GetOrAdd(appointments, id, addToCache, () => new AppointmentViewModel { Id = id });
        }

        public ScheduleResourceViewModel GetScheduleResource(Uri id)
        {
            return GetOrAdd(scheduleResources, id, true, () => new ScheduleResourceViewModel { Id = id });
        }

        public void Save(PatientViewModel patient)
        {
            Save(patients, patient, i => i.Id);
        }

        public void Save(AppointmentViewModel appointment)
        {
            Save(appointments, appointment, i => i.Id);
        }

        public void Save(ScheduleResourceViewModel scheduleResource)
        {
            Save(scheduleResources, scheduleResource, i => i.Id);
        }

        #endregion Patients, Appointments, Schedule Resources

        #region Devices, Programs

        /// <summary>
        /// The cached data of the device with this identifier, or null.
        /// </summary>
        public DeviceDataViewModel GetDevice(string identifier)
        {
            return identifier == null ? null : Find(devices, i => i.Identifier == identifier);
        }

        public void Save(DeviceDataViewModel device)
        {
            Save(devices, device, i => i.Identifier);
        }

        public ProgramViewModel GetProgram(Uri id)
        {
            return GetOrAdd(programs, id, true, () => new ProgramViewModel { Id = id });
        }

        /// <summary>
        /// The cached program with this program number, or null.
        /// </summary>
        public ProgramViewModel GetProgram(int programId)
        {
            return Find(programs, i => i.ProgramId == programId);
        }

        public ProgramVersionViewModel GetProgramVersion(Uri id)
        {
            return GetOrAdd(programVersions, id, true, () => new ProgramVersionViewModel { Id = id });
        }

        /// <summary>
        /// The cached version of this program with this version number, or null.
        /// </summary>
        public ProgramVersionViewModel GetProgramVersion(int programId, string versionNumber)
        {
            return Find(programVersions, i => i.ProgramId == programId && i.VersionNumber == versionNumber);
        }

        public void Save(ProgramViewModel program)
        {
            Save(programs, program, i => i.Id);
        }

        public void Save(ProgramVersionViewModel programVersion)
        {
            Save(programVersions, programVersion, i => i.Id);
        }

        #endregion Devices, Programs

        #region Dictations

        /// <summary>
        /// Dictations of this user, or of every user when user is null. With includeAvailableUsers
        /// the users this user dictates for count too.
        /// </summary>
        public IEnumerable<InSyncDictationInfo> FindRecordingDictations(UserViewModel user, bool includeAvailableUsers)
        {
            return Snapshot(recordingDictations).Where(i => IsForUser(i, user, includeAvailableUsers)).ToList();
        }

        /// <summary>
        /// As FindRecordingDictations, limited to the package at filePath when it is given.
        /// </summary>
        public IEnumerable<InSyncDictationInfo> FindUploadingDictations(UserViewModel user, string filePath, bool includeAvailableUsers)
        {
            return Snapshot(uploadingDictations)
                .Where(i => IsForUser(i, user, includeAvailableUsers) && IsAtPath(i, filePath))
                .ToList();
        }

        /// <summary>
        /// As FindUploadingDictations, limited to those sent from startDate to endDate, both days
        /// included, when given.
        /// </summary>
        public IEnumerable<InSyncDictationInfo> FindArchivedDictations(DateTime? startDate, DateTime? endDate, UserViewModel user, string filePath, bool includeAvailableUsers)
        {
            return Snapshot(archivedDictations)
                .Where(i => IsForUser(i, user, includeAvailableUsers) && IsAtPath(i, filePath))
                .Where(i => startDate == null || (i.DateSent != null && i.DateSent.Value.LocalDateTime.Date >= startDate.Value.Date))
                .Where(i => endDate == null || (i.DateSent != null && i.DateSent.Value.LocalDateTime.Date <= endDate.Value.Date))
                .ToList();
        }

        public InSyncDictationInfo GetArchivedDictation(string filePath)
        {
            return Find(archivedDictations, filePath);
        }

        public InSyncDictationInfo GetUploadingDictation(string filePath)
        {
            return Find(uploadingDictations, filePath);
        }

        public void SaveArchivedDictation(InSyncDictationInfo dictation)
        {
            Save(archivedDictations, dictation, i => i.FilePath);
        }

        public void SaveUploadingDictation(InSyncDictationInfo dictation)
        {
            Save(uploadingDictations, dictation, i => i.FilePath);
        }

        public void SaveRecordingDictation(InSyncDictationInfo dictation)
        {
            Save(recordingDictations, dictation, i => i.FilePath);
        }

        public void DeleteArchiveDictation(InSyncDictationInfo dictation)
        {
            Remove(archivedDictations, dictation.FilePath);
        }

        public void DeleteUploadingDictation(InSyncDictationInfo dictation)
        {
            Remove(uploadingDictations, dictation.FilePath);
        }

        public void DeleteRecordingDictation(InSyncDictationInfo dictation)
        {
            Remove(recordingDictations, dictation.FilePath);
        }

        private static bool IsForUser(InSyncDictationInfo dictation, UserViewModel user, bool includeAvailableUsers)
        {
            if (user == null)
            {
                return true;
            }

            return dictation.User == user.Id
                || (includeAvailableUsers && (user.AvailableUsers?.Any(i => i.Id == dictation.User) ?? false));
        }

        private static bool IsAtPath(InSyncDictationInfo dictation, string filePath)
        {
            return filePath == null || string.Equals(dictation.FilePath, filePath, StringComparison.OrdinalIgnoreCase);
        }

        #endregion Dictations

        #region Cache Helpers

        /// <summary>
        /// Display names of the marker ids that stand for a choice rather than a real record.
        /// </summary>
        private static string GetMarkerName(Uri id)
        {
            if (id == Uris.None) return "None";
            if (id == Uris.UserDefault) return "User Default";
            if (id == Uris.ClientDefault) return "Client Default";
            if (id == Uris.WorkstationDefault) return "Workstation Default";
            if (id == Uris.PromptForValue) return "Prompt for Value";
            if (id == Uris.All) return "All";
            if (id == Uris.Specific) return "Specific";
            return null;
        }

        private static T GetOrAdd<TKey, T>(Dictionary<TKey, T> cache, TKey id, bool addToCache, Func<T> create) where T : class
        {
            if (id == null)
            {
                return null;
            }

            lock (cache)
            {
                if (cache.TryGetValue(id, out var item))
                {
                    return item;
                }
                if (!addToCache)
                {
                    return null;
                }

                item = create();
                cache.Add(id, item);
                return item;
            }
        }

        private static T Find<TKey, T>(Dictionary<TKey, T> cache, TKey id) where T : class
        {
            if (id == null)
            {
                return null;
            }

            lock (cache)
            {
                return cache.TryGetValue(id, out var item) ? item : null;
            }
        }

        private static T Find<TKey, T>(Dictionary<TKey, T> cache, Func<T, bool> predicate) where T : class
        {
            return Snapshot(cache).FirstOrDefault(predicate);
        }

        /// <summary>
        /// A record cached under the same key is updated in place through Clone, so everything
        /// holding it sees the new values; a record without a key is not cached.
        /// </summary>
        private static void Save<TKey, T>(Dictionary<TKey, T> cache, T item, Func<T, TKey> getKey) where T : class, ICacheable
        {
            var id = getKey(item);
            if (id == null)
            {
                return;
            }

            lock (cache)
            {
                if (cache.TryGetValue(id, out var cached))
                {
                    if (!object.ReferenceEquals(cached, item))
                    {
                        cached.Clone(item);
                    }
                }
                else
                {
                    cache.Add(id, item);
                }
            }
        }

        private static void Remove<TKey, T>(Dictionary<TKey, T> cache, TKey id)
        {
            if (id == null)
            {
                return;
            }

            lock (cache)
            {
                cache.Remove(id);
            }
        }

        private static List<T> Snapshot<TKey, T>(Dictionary<TKey, T> cache)
        {
            lock (cache)
            {
                return cache.Values.ToList();
            }
        }

        #endregion Cache Helpers

        #region Preferences Listener Sink Methods

        /// <summary>
        /// Every cache is written again in the new form and the files of the old form are deleted.
        /// A failure is reported to the sink; the files already moved stay moved.
        /// </summary>
        void IPreferencesListenerSink.OnEncryptionPreferencesChanged(bool useEncryption)
        {
            if (this.useEncryption == useEncryption)
            {
                return;
            }

            sink.Dispatcher.InvokeAsync(async () =>
            {
                traceSource.TraceEvent(TraceEventType.Start, 0, "OnEncryptionPreferencesChanged");
                try
                {
                    var oldUseEncryption = this.useEncryption;
                    this.useEncryption = useEncryption;
                    foreach (CacheTypes cacheType in Enum.GetValues(typeof(CacheTypes)))
                    {
                        await SaveToDiskAsync(cacheType);
                        File.Delete(cacheType.GetCacheFilePath(sink.CacheFolderPath, oldUseEncryption));
                    }
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating the cache encryption: {0}", ex);
                    sink.OnException(ex);
                    sink.OnCacheEncryptionUpdateFailed();
                }
                finally
                {
                    traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
            });
        }

        void IPreferencesListenerSink.OnPACSCommunicationPreferencesChanged(PACSSettings pacsSettings)
        {
        }

        void IPreferencesListenerSink.OnFavoritesChanged(Operation.Operation operation)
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

        #endregion Preferences Listener Sink Methods
    }
}
