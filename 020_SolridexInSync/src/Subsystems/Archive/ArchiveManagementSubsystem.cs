/*
 * Keeps a cache of archived dictation packages in step with files on disk, and moves new packages
 * and dictation audio into folders named by date. On start it rebuilds the cache from the archive
 * folder only if no cache exists yet. New packages are re-encrypted into a temp file and then
 * moved into place with a checksum, and the cache is written to disk before that move. Purge
 * methods delete date-named folders and cache entries older than a cutoff. The update methods ask
 * the service proxy for each dictation's transcription ID and status. A single cancellation token
 * source is shared across calls so that a new update run cancels the previous one.
 */
namespace Solridex.InSync.Subsystems.Archive {
    using Solridex.Encryption;
    using Solridex.InSync.Common;
    using Solridex.InSync.Packages;
    using Solridex.InSync.ServiceProxy.Data;
    using Solridex.InSync.Subsystems.CacheManagement;
    using Solridex.InSync.ViewModels;
    using Solridex.ShadowSync.Model;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class ArchiveManagementSubsystem {

        /// <summary>
        /// A format for dictation folder containing date component.
        /// </summary>
        private const string DictationFolderDateFormat = "yyyy-MM-dd";

        /// <summary>
        /// Trace source named after the runtime type, so every Start/Stop pair and error below
        /// appears under this class's full name.
        /// </summary>
        private TraceSource traceSource;
        /// <summary>
        /// Supplies all outside dependencies: folder paths, the cache, preferences, analytics, the
        /// service proxy, the hash algorithm and the device upload encryption sink.
        /// </summary>
        private IArchiveManagementSink sink;
        /// <summary>
        /// Used only by ArchiveDictationFileAsync to encrypt raw dictation audio; packages use the
        /// sink's DeviceUploadEncryptionSink instead.
        /// </summary>
        private IEncryptionSinkWithoutSalt encryptionSinkWithoutSalt;
        /// <summary>
        /// Holds the source for the update run in progress; null when no run is active or after
        /// Dispose, and replaced on each new public UpdateArchivedDictationsAsync call.
        /// </summary>
        private CancellationTokenSource updateArchivedDictationsCancellationTokenSource;

        /// <summary>
        /// Stores the sink and builds the trace source and the fixed-key encryption sink; it
        /// touches no files and no cache, so InitializeAsync must be called separately.
        /// </summary>
        public ArchiveManagementSubsystem(IArchiveManagementSink sink) {

            this.sink = sink;

            this.traceSource = new TraceSource(this.GetType().FullName);

            // Password and IV are fixed byte arrays built here, so every dictation file written by
            // this instance is encrypted with the same values.
            this.encryptionSinkWithoutSalt = new EncryptionSinkWithoutSalt(
                Password: new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 },
                IV: new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
        }

        /// <summary>
        /// Rebuilds the archived-dictations cache from disk only when the cache does not yet exist,
        /// so later calls on a populated cache cost one existence check.
        /// </summary>
        public async Task InitializeAsync() {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(InitializeAsync)}");

            try {

                if (!sink.CacheManagementSubsystem.CacheExists(CacheTypes.ArchivedDictations)) {

                    await AddArchiveToCacheAsync();
                }
            }
            catch (Exception ex) {

                // Any failure is logged and sent to analytics, then rethrown unchanged so the
                // caller sees the original exception.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error initializing archive subsystem: {0}", ex);

                sink.AnalyticsSubsystem.TrackException(ex);

                throw;
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Cancels an update run in progress so its next token check throws
        /// OperationCanceledException; setting the field to null makes a second Dispose call do
        /// nothing.
        /// </summary>
        public void Dispose() {

            if (updateArchivedDictationsCancellationTokenSource != null) {
                updateArchivedDictationsCancellationTokenSource.Cancel();
                updateArchivedDictationsCancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Walks every file under the archive folder, including subfolders, opens each one that has
        /// a package extension, and turns its contents into a cache entry; the cache is flushed to
        /// disk once, after all files are done.
        /// </summary>
        private async Task AddArchiveToCacheAsync() {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(AddArchiveToCacheAsync)}");

            try {

                // GetFiles with AllDirectories returns the whole tree at once, so date folders at
                // any depth are included; a missing archive folder throws here and InitializeAsync
                // rethrows it.
                var dictationPackageFiles = Directory.GetFiles(sink.ArchiveFolderPath, "*", SearchOption.AllDirectories);

                foreach (var archiveFilePath in dictationPackageFiles) {

                    // Files with other extensions are skipped rather than parsed, so stray files
                    // in the archive tree do not stop the rebuild.
                    if (archiveFilePath.HasValidFileExtensionForPackage() == true) {

                        DeviceUploadPackage devicePackage;

                        using (var crypto = FileOperations.CreateCryptoProvider(sink.DeviceUploadEncryptionSink, archiveFilePath)) {

                            // The package is read with a crypto provider created for this exact
                            // path; if any single package fails to load, the exception leaves the
                            // loop and no entries reach disk.
                            devicePackage = await FileOperations.LoadDeviceUploadPackageAsync(archiveFilePath, crypto);
                        }

                        // Dictation fields come from the package's embedded info; the
                        // package-level fields below then override or fill in what that info
                        // lacks.
                        var archiveDictationInfo = ModelFactory.Create(devicePackage.DictationInfo);
                        archiveDictationInfo.ReceiptCode = devicePackage.ReceiptCode;
                        archiveDictationInfo.DateSent = devicePackage.DateSent;
                        archiveDictationInfo.FilePath = archiveFilePath;
                        archiveDictationInfo.PatientID = devicePackage.PatientUri;
                        archiveDictationInfo.TranscriptionUri = devicePackage.TranscriptionUri;
                        archiveDictationInfo.DictationFileUri = devicePackage.DictationFileUri;
                        archiveDictationInfo.DictationUri = devicePackage.DictationUri;
                        archiveDictationInfo.DeviceIdentifier = devicePackage.DeviceIdentifier;
                        archiveDictationInfo.IsInternalRecording = devicePackage.IsInternalRecording;
                        // Anything found in the archive is treated as a finished recording.
                        archiveDictationInfo.IsRecordingComplete = true;

                        sink.CacheManagementSubsystem.SaveArchivedDictation(archiveDictationInfo);
                    }
                }

                // One disk write after the loop instead of one per file; SaveArchivedDictation
                // above only changes the in-memory cache.
                await sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes.ArchivedDictations);
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Builds a file name for the package from cached user, patient, location, appointment and
        /// document type records plus the custom name preferences, then hands off to
        /// SaveDictationPackageAsync; returns the final archive path.
        /// </summary>
        public async Task<string> ArchiveDictationPackageAsync(InSyncDictationInfo archiveDictationInfo, string dictationFilePath) {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(ArchiveDictationPackageAsync)}");

            try {

                // Lookup data to generate a file name for the dictation package.
                var user = archiveDictationInfo.User.Map(i => sink.CacheManagementSubsystem.GetUser(i));
                // Each related record is resolved through Map on the dictation's own field, so a
                // dictation that lacks a field passes that lookup's result on to the name
                // generator.
                var patient = archiveDictationInfo.PatientID.Map(i => sink.CacheManagementSubsystem.GetPatient(i));
                var location = archiveDictationInfo.Location.Map(i => sink.CacheManagementSubsystem.GetLocation(i));
                var appt = archiveDictationInfo.Appointment.Map(i => sink.CacheManagementSubsystem.GetAppointment(i));
                var type = archiveDictationInfo.DocumentType.Map(i => sink.CacheManagementSubsystem.GetDocumentType(i));

                var isCustom = sink.PreferencesSubsystem.UseCustomUploadFileName;
                var settingList = sink.PreferencesSubsystem.CustomUploadFileNameList;
                var desiredText = sink.PreferencesSubsystem.CustomUploadFileNameTextOptionText;
                // The generator reports its failure through the out parameter rather than
                // throwing.
                var packageFileName = Helpers.GeneratePackageFileName(isCustom, settingList, desiredText, archiveDictationInfo, appt, patient, user, type, location, out var ex);

                // A name-generation error is only traced; the returned name is still used, so
                // archiving goes on even when the custom name could not be built.
                if (ex != null) {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Error generating file name: {0}", ex);
                }

                return await SaveDictationPackageAsync(archiveDictationInfo, dictationFilePath, packageFileName);
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Copies the upload package to a temp file, writes a new package for the archive from the
        /// dictation's current fields plus the original audio stream, moves it into a dated archive
        /// folder, and deletes the original upload only after the move succeeds.
        /// </summary>
        private async Task<string> SaveDictationPackageAsync(InSyncDictationInfo archiveDictationInfo, String uploadFilePath, string saveBaseFileName) {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(SaveDictationPackageAsync)}");

            try {

                // Folder name uses today's local date, so packages archived on the same day share
                // a folder that the purge methods can later parse back into a date.
                var today = DateTime.Today.ToString(DictationFolderDateFormat);
                var saveFolderPath = Path.Combine(sink.ArchiveFolderPath, today);

                // insure the save folder path exists.
                Directory.CreateDirectory(saveFolderPath);

                // insure the save file name is unique.
                string saveFileName;
                // The suffix starts empty so the first candidate is the bare base name.
                var dupeSuffix = string.Empty;
                uint dupeCount = 0;
                string saveFilePath;
                // Tries names until one does not exist; with base "Report" and extension ".pkg" it
                // tries "Report.pkg", then "Report 1.pkg", "Report 2.pkg", and so on. The counter
                // and suffix are advanced after each candidate is built, so the suffix used is
                // always one behind the count.
                do {
                    saveFileName = saveBaseFileName + dupeSuffix + Path.GetExtension(uploadFilePath);
                    saveFilePath = Path.Combine(saveFolderPath, saveFileName);

                    dupeCount += 1;

                    dupeSuffix = " " + dupeCount.ToString();

                } while (File.Exists(saveFilePath) == true);

                // Update dictation's file path to the newly generated file name.
                archiveDictationInfo.FilePath = saveFilePath;

                // The temp name takes its extension from the new FilePath, which matches the
                // upload's extension because the save name was built from it.
                var saveTempPackageName = Path.Combine(sink.TempFolderPath, FileOperations.GetRandomFileName(Path.GetExtension(archiveDictationInfo.FilePath)));

                // Everything below reads from this hashed temp copy rather than from
                // uploadFilePath; the copy is deleted in the finally block whatever the outcome.
                var uploadTempPackageName = await uploadFilePath.MakeTemporaryCopyAsync(targetDirectoryPath: sink.TempFolderPath, hashAlgorithm: sink.HashAlgorithm);
                try {

                    var shadowSyncDictationInfo = ModelFactory.Create(archiveDictationInfo);
                    byte[] checksum;
                    // Both providers are created for the original upload path and the final save
                    // path, even though the bytes are read from and written to temp files.
                    using (var uploadCrypto = FileOperations.CreateCryptoProvider(sink.DeviceUploadEncryptionSink, uploadFilePath)) 
                    using (var saveCrypto = FileOperations.CreateCryptoProvider(sink.DeviceUploadEncryptionSink, saveFilePath)) {

                        // Only DictationAudioType is taken from the original package; every other
                        // field of the new package comes from archiveDictationInfo.
                        var uploadPackage = await FileOperations.LoadDeviceUploadPackageAsync(uploadTempPackageName, uploadCrypto);

                        // The callback receives the decrypted audio stream, and the new package is
                        // written while that stream is open.
                        await FileOperations.LoadDictationStreamAsync(uploadTempPackageName, uploadCrypto, async stream => {

                            var savePackage = new DeviceUploadPackage {
                                DateSent = archiveDictationInfo.DateSent,
                                DeviceIdentifier = archiveDictationInfo.DeviceIdentifier,
                                DictationFileUri = archiveDictationInfo.DictationFileUri,
                                DictationUri = archiveDictationInfo.DictationUri,
                                PatientUri = archiveDictationInfo.PatientID,
                                ReceiptCode = archiveDictationInfo.ReceiptCode,
                                TranscriptionUri = archiveDictationInfo.TranscriptionUri,
                                IsInternalRecording = archiveDictationInfo.IsInternalRecording,
                                DictationInfo = shadowSyncDictationInfo,
                                DictationAudioType = uploadPackage.DictationAudioType
                            };

                            // Validation runs before anything is written, so an invalid package
                            // throws before the temp save file exists.
                            FileOperations.ValidateUploadPackage(savePackage);

                            await FileOperations.SaveDeviceUploadPackageAsync(savePackage, stream, saveTempPackageName, saveCrypto);
                        });
                        // Hash of the finished temp file, checked by MoveFileWithChecksumAsync
                        // when the file is moved into place.
                        checksum = saveTempPackageName.ComputeFileHash(sink.HashAlgorithm);
                    }

                    // The cache entry, with its new FilePath, is saved and flushed to disk before
                    // the file is moved into the archive folder.
                    sink.CacheManagementSubsystem.SaveArchivedDictation(archiveDictationInfo);

                    await sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes.ArchivedDictations);

                    try {

                        // On any failure both a partial destination file and the temp package are
                        // removed and the exception is rethrown, so the original upload is left in
                        // place.
                        await saveTempPackageName.MoveFileWithChecksumAsync(saveFilePath, hashAlgorithm: sink.HashAlgorithm, checksum: checksum);
                    }
                    catch {

                        if (File.Exists(saveFilePath) == true) {
                            File.Delete(saveFilePath);
                        }
                        if (File.Exists(saveTempPackageName) == true) {
                            File.Delete(saveTempPackageName);
                        }
                        throw;
                    }

                    // Reached only after a successful move, so the upload is deleted only once the
                    // archived copy exists.
                    File.Delete(uploadFilePath);
                }
                finally {

                    if (File.Exists(uploadTempPackageName) == true) {
                        File.Delete(uploadTempPackageName);
                    }
                }

                // FilePath was set to the unique save path above, so this is where the package now
                // lives.
                return archiveDictationInfo.FilePath;
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Encrypts a dictation stream into the dated dictations folder as
        /// "&lt;audioFileName&gt;.enc", first writing a temp file and then moving it into place
        /// with a checksum; an existing file with the same name is replaced.
        /// </summary>
        public async Task ArchiveDictationFileAsync(string audioFileName, Stream dictationStream) {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"ArchiveDictationFile: {audioFileName}");

            try {

                const string dictationExtension = ".enc";
                // Temp file gets a random name with the same extension, so the write can fail
                // without touching the destination.
                var tempdictationFilePath = Path.Combine(sink.TempFolderPath, FileOperations.GetRandomFileName(dictationExtension));
                // insure target folder exists.
                var today = DateTime.Today.ToString(DictationFolderDateFormat);
                var folderPath = Path.Combine(sink.DictationsFolderPath, today);
                var dictationFilePath = Path.Combine(folderPath, audioFileName + dictationExtension);

                Directory.CreateDirectory(folderPath);

                // save dictation file to disk.
                using (var crypto = FileOperations.CreateCryptoProvider(encryptionSinkWithoutSalt, dictationFilePath)) {

                    await FileOperations.SaveDictationAsync(dictationStream, tempdictationFilePath, crypto);
                }

                // Hash taken after the provider is disposed, so it covers the fully written temp
                // file.
                var tempFileHash = tempdictationFilePath.ComputeFileHash(sink.HashAlgorithm);

                // Deleting first lets a re-archived dictation with the same name overwrite the
                // earlier one; if the move then fails, the old file is already gone.
                if (File.Exists(dictationFilePath) == true) {
                    File.Delete(dictationFilePath);
                }

                try {

                    await tempdictationFilePath.MoveFileWithChecksumAsync(dictationFilePath, hashAlgorithm: sink.HashAlgorithm, checksum: tempFileHash);
                }
                catch {

                    if (File.Exists(dictationFilePath) == true) {
                        File.Delete(dictationFilePath);
                    }
                    if (File.Exists(tempdictationFilePath) == true) {
                        File.Delete(tempdictationFilePath);
                    }
                    throw;
                }
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Deletes whole date-named folders under the archive folder whose date is on or before
        /// endDate; with a null endDate it deletes every date-named folder. Folders whose names do
        /// not parse as the folder date format are left alone.
        /// </summary>
        private void DeleteDictationPackages(DateTime? endDate) {

            // GetValueOrDefault logs DateTime.MinValue when endDate is null.
            traceSource.TraceEvent(TraceEventType.Start, 0, "Delete Dictations, EndDate: {0}", endDate.GetValueOrDefault());

            try {

                string[] dictationFolders = Directory.GetDirectories(sink.ArchiveFolderPath);

                foreach (var currentFolder in dictationFolders) {

                    // Only top-level folders are checked, and their names must match the date
                    // format exactly.
                    if (DateTime.TryParseExact(Path.GetFileName(currentFolder),
                                               DictationFolderDateFormat,
                                               CultureInfo.CurrentUICulture,
                                               DateTimeStyles.None,
                                               out var folderDate)) {

                        if (endDate.HasValue) {

                            // Compares dates only, so a folder named for the cutoff day is deleted
                            // whatever the time part of endDate.
                            if (endDate.Value.Date >= folderDate.Date) {
                                Directory.Delete(currentFolder, true);
                            }
                        }
                        else {
                            Directory.Delete(currentFolder, true);
                        }
                    }
                }
            }
            catch (Exception ex) {

                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while deleting dictations: {0}", ex);

                sink.AnalyticsSubsystem.TrackException(ex);

                throw new InvalidOperationException("An error occurred while deleting dictations", ex);
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Removes cache entries found by FindArchivedDictations with endDate as the upper bound
        /// and no other filter, then flushes the cache once; it deletes no files.
        /// </summary>
        private async Task DeleteDictationLogAsync(DateTime? endDate) {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(DeleteDictationLogAsync)}, EndDate: {endDate.GetValueOrDefault()}");

            try {

                // Arguments follow the same order as in SearchDictations: start date, end date,
                // user, file path, then the flag.
                IEnumerable<InSyncDictationInfo> archivedDictations = sink.CacheManagementSubsystem.FindArchivedDictations(null, endDate, null, null, false);

                foreach (var currentDictation in archivedDictations) {

                    // Entries are removed one at a time in memory; the disk write happens once
                    // after the loop.
                    sink.CacheManagementSubsystem.DeleteArchiveDictation(currentDictation);
                }

                await sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes.ArchivedDictations);
            }
            catch (Exception ex) {

                traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(DeleteDictationLogAsync)}: {ex}");

                sink.AnalyticsSubsystem.TrackException(ex);

                throw new InvalidOperationException("An error occurred while deleting dictations", ex);
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Deletes date-named folders under the dictations folder, not the archive folder, that are
        /// on or before endDate, using the same date rules as DeleteDictationPackages.
        /// </summary>
        private void DeleteDictationFiles(DateTime endDate) {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(DeleteDictationFiles)}");

            try {

                string[] dictationFolders = Directory.GetDirectories(sink.DictationsFolderPath);

                foreach (var currentFolder in dictationFolders) {

                    if (DateTime.TryParseExact(Path.GetFileName(currentFolder), DictationFolderDateFormat, CultureInfo.CurrentUICulture, DateTimeStyles.None, out var folderDate)) {

                        if (endDate.Date >= folderDate.Date) {

                            Directory.Delete(currentFolder, true);
                        }
                    }
                }
            }
            catch (Exception ex) {

                traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(DeleteDictationFiles)}: {ex}");

                sink.AnalyticsSubsystem.TrackException(ex);
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Runs up to three separate purges, each with its own retention in days; a value of zero
        /// or less skips that purge. For example, 30 sets the cutoff to 30 days before now, so a
        /// folder named for 30 days ago is deleted and one for 29 days ago is kept.
        /// </summary>
        public async Task PurgeArchiveAsync(Int32 daysToRetainDictationPackages, Int32 daysToRetainDictationLog, Int32 daysToRetainDictationFiles) {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(PurgeArchiveAsync)}");

            try {

                if (daysToRetainDictationPackages > 0) {

                    // Only the date part of this cutoff matters to the folder purges, since they
                    // compare .Date values.
                    var endDate = DateTime.Now.AddDays(-1 * daysToRetainDictationPackages); // purges from the beginning of time to the endDate

                    DeleteDictationPackages(endDate);
                }

                if (daysToRetainDictationLog > 0) {

                    var endDate = DateTime.Now.AddDays(-1 * daysToRetainDictationLog); // purges from the beginning of time to the endDate

                    await DeleteDictationLogAsync(endDate);
                }

                // This is the only purge of the dictations folder; the parameterless overload
                // never calls it.
                if (daysToRetainDictationFiles > 0) {

                    var endDate = DateTime.Now.AddDays(-1 * daysToRetainDictationFiles); // purges from the beginning of time to the endDate

                    DeleteDictationFiles(endDate);
                }
            }
            catch (Exception ex) {

                traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(PurgeArchiveAsync)}: {ex}");

                sink.AnalyticsSubsystem.TrackException(ex);
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Purges all date-named archive folders and then the cache entries, passing null bounds;
        /// dictation audio files are left alone, and failures reach the caller as the
        /// InvalidOperationException thrown by the helpers.
        /// </summary>
        public async Task PurgeArchiveAsync() {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(PurgeArchiveAsync)}");

            try {

                DeleteDictationPackages(null);

                await DeleteDictationLogAsync(null);
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Collects the distinct user identifiers from the archived dictations the cache returns
        /// and resolves each one to a view model through GetUser, one lookup per distinct user.
        /// </summary>
        public IEnumerable<UserViewModel> GetArchiveDictationUsers() {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(GetArchiveDictationUsers)}");

            try {

                var users = new List<UserViewModel>();

                // Distinct runs on the identifiers before the lookups, so a user with many
                // dictations is fetched only once.
                var userUris = sink.CacheManagementSubsystem.FindArchivedDictations(null, null, null, null, false).Select(i => i.User).Distinct();

                foreach (var userUri in userUris) {

                    users.Add(sink.CacheManagementSubsystem.GetUser(userUri));
                }

                return users;
            }
            catch (Exception ex) {

                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while searching dictations: {0}", ex);

                sink.AnalyticsSubsystem.TrackException(ex);

                throw new InvalidOperationException("An error occurred while deleting dictations", ex);
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Passes the filters straight to the cache; a start date after the end date returns an
        /// empty result without querying the cache, while other combinations, including all nulls,
        /// are left to FindArchivedDictations.
        /// </summary>
        public IEnumerable<InSyncDictationInfo> SearchDictations(DateTime? startDate, DateTime? endDate, UserViewModel user, string filePath) {

            traceSource.TraceEvent(TraceEventType.Start, 0, "Search Dictations");

            try {

                if (startDate.HasValue && endDate.HasValue && startDate.Value > endDate.Value) {

                    // For example, a start one day after the end returns an empty sequence rather
                    // than an error.
                    return Enumerable.Empty<InSyncDictationInfo>();
                }

                IEnumerable<InSyncDictationInfo> archivedDictations = sink.CacheManagementSubsystem.FindArchivedDictations(startDate, endDate, user, filePath, false);

                return archivedDictations;
            }
            catch (Exception ex) {

                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while searching dictations: {0}", ex);

                throw new InvalidOperationException("An error occurred while searching dictations", ex);
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Cancels any update run still in progress, starts a new cancellation source, and passes a
        /// list copy of the input to the private overload, so a newer call always supersedes an
        /// older one.
        /// </summary>
        public async Task<List<InSyncDictationInfo>> UpdateArchivedDictationsAsync(ISessionToken sessionToken, Uri workflowSearchURL, IEnumerable<InSyncDictationInfo> archivedDictations) {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(UpdateArchivedDictationsAsync)}");

            try {

                if (sessionToken == null) {
                    throw new InvalidOperationException($"{nameof(sessionToken)} is null");
                }

                // The old source is cancelled but not disposed; the older run sees cancellation at
                // its next token check.
                if (this.updateArchivedDictationsCancellationTokenSource != null) {

                    this.updateArchivedDictationsCancellationTokenSource.Cancel();
                    this.updateArchivedDictationsCancellationTokenSource = null;
                }
                this.updateArchivedDictationsCancellationTokenSource = new CancellationTokenSource();
                var transcriptionCancellationToken = this.updateArchivedDictationsCancellationTokenSource.Token;

                // ToList takes a snapshot here; a null archivedDictations throws from ToList
                // before the private overload's null check can run.
                var updateDictationsTask = UpdateArchivedDictationsAsync(archivedDictations.ToList(), sessionToken, workflowSearchURL, transcriptionCancellationToken);
                return await updateDictationsTask;
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Updates each dictation in turn and returns a list with one entry per input: the updated
        /// dictation, or the original if its update failed. The cache is flushed once at the end.
        /// </summary>
        private async Task<List<InSyncDictationInfo>> UpdateArchivedDictationsAsync(List<InSyncDictationInfo> archivedDictations, ISessionToken sessionToken, Uri workflowSearchURL, CancellationToken transcriptionCancellationToken) {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(UpdateArchivedDictationsAsync)}");

            try {

                if (sessionToken == null) {
                    throw new InvalidOperationException($"{nameof(sessionToken)} is null");
                }

                if (workflowSearchURL == null) {
                    throw new InvalidOperationException("workflowSearchUri is null");
                }

                // A run cancelled before it starts throws here, before any dictation is touched.
                transcriptionCancellationToken.ThrowIfCancellationRequested();

                var updatedDictations = new List<InSyncDictationInfo>();

                if (archivedDictations != null) {

                    foreach (var dictation in archivedDictations) {

                        try {

                            var updatedDictation = await UpdateArchivedDictationAsync(dictation, workflowSearchURL, sessionToken, transcriptionCancellationToken);

                            updatedDictations.Add(updatedDictation);
                        }
                        catch (OperationCanceledException) {
                            throw;
                        }
                        catch (Exception ex) {

                            traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(UpdateArchivedDictationsAsync)}: {ex}");

                            updatedDictations.Add(dictation);
                        }
                    }

                    await sink.CacheManagementSubsystem.SaveToDiskAsync(CacheTypes.ArchivedDictations);
                }

                return updatedDictations;
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Updates one dictation: if its cached data is no longer valid it is rebuilt from the
        /// package file on disk, then its transcription ID and status are refreshed from the
        /// service and it is saved back into the in-memory cache.
        /// </summary>
        private async Task<InSyncDictationInfo> UpdateArchivedDictationAsync(InSyncDictationInfo currentDictation, Uri workflowSearchUri, ISessionToken sessionToken, CancellationToken cancellationToken) {
            
            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(UpdateArchivedDictationAsync)}");

            try {

                InSyncDictationInfo updateItem;

                // When the cached entry is invalid, a new item is built from the package and the
                // in-memory entry is replaced; any status or transcription data it held is
                // dropped.
                if (!currentDictation.IsArchiveValid()) {

                    var currentDictationFilePath = currentDictation.FilePath;

                    DeviceUploadPackage deviceUploadPackage;
                    using (var crypto = FileOperations.CreateCryptoProvider(sink.DeviceUploadEncryptionSink, currentDictationFilePath)) {

                        deviceUploadPackage = await FileOperations.LoadDeviceUploadPackageAsync(currentDictationFilePath, crypto);
                    }

                    var packageDictationInfo = deviceUploadPackage.DictationInfo;

                    updateItem = ModelFactory.Create(packageDictationInfo);
                    updateItem.FilePath = currentDictationFilePath;

                    updateItem.DeviceIdentifier = deviceUploadPackage.DeviceIdentifier;
                    updateItem.DictationUri = deviceUploadPackage.DictationUri;
                    updateItem.DictationFileUri = deviceUploadPackage.DictationFileUri;
                    updateItem.TranscriptionUri = deviceUploadPackage.TranscriptionUri;
                    updateItem.ContentType = deviceUploadPackage.DictationAudioType;

                    updateItem.PatientID = deviceUploadPackage.PatientUri;
                    updateItem.IsInternalRecording = deviceUploadPackage.IsInternalRecording;
                    updateItem.DateSent = deviceUploadPackage.DateSent;

                    // These are cleared because the package does not carry them; TranscriptionID
                    // stays null until GetTranscriptionIdAsync fetches it again.
                    updateItem.Deleted = null;
                    updateItem.IsPrimary = null;
                    updateItem.DateStatusUpdated = null;
                    updateItem.TranscriptionID = null;

                    updateItem.IsRecordingComplete = true;
                }
                else {
                    updateItem = currentDictation;
                }

                // Set on every update, whether or not the service calls below change anything.
                updateItem.DateStatusUpdated = DateTimeOffset.Now;

                // Any status other than Transcribed, including a blank one, is reset to in
                // transcription, so only a confirmed transcription survives an update.
                if (string.IsNullOrWhiteSpace(updateItem.DictationStatus) || updateItem.DictationStatus.GetValue() != DictationStatuses.Transcribed) {

                    updateItem.DictationStatus = DictationStatuses.InTransciption.GetDisplayName();
                }

                // The ID lookup must run first, because GetTranscriptionStatusAsync returns early
                // when TranscriptionID is null.
                await GetTranscriptionIdAsync(updateItem, sessionToken, cancellationToken);

                await GetTranscriptionStatusAsync(updateItem, workflowSearchUri, sessionToken, cancellationToken);

                // Saved only in memory; the caller's SaveToDiskAsync after the loop writes it to
                // disk.
                sink.CacheManagementSubsystem.SaveArchivedDictation(updateItem);

                return updateItem;
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Fetches and stores the transcription ID; it makes no service call when the ID is already
        /// known or there is no transcription URI, so repeated updates call the service only until
        /// the ID is found.
        /// </summary>
        private async Task GetTranscriptionIdAsync(InSyncDictationInfo currentDictation, ISessionToken sessionToken, CancellationToken cancellationToken) {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(GetTranscriptionIdAsync)}");

            try {

                if (currentDictation.TranscriptionID != null || currentDictation.TranscriptionUri == null) {
                    return;
                }

                var getTranscriptionResult = await sink.ServiceProxy.GetTranscriptionAsync(sessionToken, currentDictation.TranscriptionUri, cancellationToken);

                // A null result leaves the ID unset, so a later update tries again.
                if (getTranscriptionResult == null)
                    return;

                currentDictation.TranscriptionID = getTranscriptionResult.Data.Id;
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Marks the dictation as transcribed when a workflow search by transcription ID returns
        /// any entry flagged as transcribed; it leaves the status unchanged when it is already
        /// transcribed, when the search URI or ID is missing, or when the search finds nothing.
        /// </summary>
        private async Task GetTranscriptionStatusAsync(InSyncDictationInfo currentDictation, Uri workflowSearchUri, ISessionToken sessionToken, CancellationToken cancellationToken) {

            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(GetTranscriptionStatusAsync)}");

            try {

                // DictationStatus is never blank here when called from
                // UpdateArchivedDictationAsync, which sets it before this call.
                if (currentDictation.DictationStatus.GetValue() == DictationStatuses.Transcribed) {
                    return;
                }

                if (workflowSearchUri == null) {
                    return;
                }

                if (currentDictation.TranscriptionID == null) {
                    return;
                }

                var workflowSearch = new WorkflowSearch {
                    TID = currentDictation.TranscriptionID
                };

                var workflowSearchResult = await sink.ServiceProxy.PostWorkflowSearchAsync(sessionToken, workflowSearchUri, workflowSearch, cancellationToken);

                if (workflowSearchResult == null || workflowSearchResult.Count() == 0) {
                    return;
                }

                // One transcribed entry is enough; a mix of transcribed and untranscribed results
                // still marks the dictation as transcribed.
                if (workflowSearchResult.Any(i => i.IsTranscribed == true)) {

                    currentDictation.DictationStatus = DictationStatuses.Transcribed.GetDisplayName();
                }
            }
            finally {

                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
