/*
 * Maps each cache type to the names it uses in XML records and lists, in display text and on disk,
 * and maps a cache file path back to its type. Every mapping except GetNamespace throws
 * ArgumentOutOfRangeException for a value outside the thirteen members it lists, while
 * GetNamespace falls back to a shared namespace. The path helpers build the data file name from
 * GetFileName plus an extension chosen by the encryption flag, and the lock file name from
 * GetFileName plus ".lock".
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Solridex.InSync.Subsystems.CacheManagement
{
    public static class CacheTypeExtensions
    {
        /// <summary>
        /// Singular element name for one record of the type; for example, Patients gives "Patient".
        /// ScheduleResources is the exception and returns the plural "ScheduleResources", the same
        /// string GetListName returns.
        /// </summary>
        public static string GetRecordName(this CacheTypes cacheType)
        {
            switch (cacheType)
            {
                case CacheTypes.Clients:
                    return "Client";
                case CacheTypes.Users:
                    return "User";
                case CacheTypes.Locations:
                    return "Location";
                case CacheTypes.DocumentTypes:
                    return "DocumentType";
                case CacheTypes.Appointments:
                    return "Appointment";
                case CacheTypes.Patients:
                    return "Patient";
                case CacheTypes.ArchivedDictations:
                    return "ArchivedDictation";
                case CacheTypes.UploadingDictations:
                    return "UploadingDictation";
                case CacheTypes.RecordingDictations:
                    return "RecordingDictation";
                case CacheTypes.Devices:
                    return "Device";
                case CacheTypes.Programs:
                    return "Program";
                case CacheTypes.ProgramVersions:
                    return "ProgramVersion";
                case CacheTypes.ScheduleResources:
                    return "ScheduleResources";
                default:
                    throw new ArgumentOutOfRangeException($"Invalid cache type specified: {cacheType}");
            }
        }

        /// <summary>
        /// Plural name of the element that wraps a list of records; each result equals the enum
        /// member's own name.
        /// </summary>
        public static string GetListName(this CacheTypes cacheType)
        {
            switch (cacheType)
            {
                case CacheTypes.Clients:
                    return "Clients";
                case CacheTypes.Users:
                    return "Users";
                case CacheTypes.Locations:
                    return "Locations";
                case CacheTypes.DocumentTypes:
                    return "DocumentTypes";
                case CacheTypes.Appointments:
                    return "Appointments";
                case CacheTypes.Patients:
                    return "Patients";
                case CacheTypes.ArchivedDictations:
                    return "ArchivedDictations";
                case CacheTypes.UploadingDictations:
                    return "UploadingDictations";
                case CacheTypes.RecordingDictations:
                    return "RecordingDictations";
                case CacheTypes.Devices:
                    return "Devices";
                case CacheTypes.Programs:
                    return "Programs";
                case CacheTypes.ProgramVersions:
                    return "ProgramVersions";
                case CacheTypes.ScheduleResources:
                    return "ScheduleResources";
                default:
                    throw new ArgumentOutOfRangeException($"Invalid cache type specified: {cacheType}");
            }
        }

        /// <summary>
        /// Only Users gets its own XML namespace; every other value, including one not defined in
        /// the enum, gets the common namespace without throwing.
        /// </summary>
        public static string GetNamespace(this CacheTypes cacheType)
        {
            switch (cacheType)
            {
                case CacheTypes.Users:
                    return "http://solridex.com/ShadowSync/InSync/Users/v1";
                default:
                    return "http://solridex.com/InSync";
            }
        }

        /// <summary>
        /// Human-readable name with spaces between words, such as "Document Types"; single-word
        /// members map to their own names.
        /// </summary>
        public static string GetDisplayName(this CacheTypes cacheType)
        {
            switch (cacheType)
            {
                case CacheTypes.Clients:
                    return "Clients";
                case CacheTypes.Users:
                    return "Users";
                case CacheTypes.Locations:
                    return "Locations";
                case CacheTypes.DocumentTypes:
                    return "Document Types";
                case CacheTypes.Appointments:
                    return "Appointments";
                case CacheTypes.Patients:
                    return "Patients";
                case CacheTypes.ArchivedDictations:
                    return "Archived Dictations";
                case CacheTypes.UploadingDictations:
                    return "Uploading Dictations";
                case CacheTypes.RecordingDictations:
                    return "Recording Dictations";
                case CacheTypes.Devices:
                    return "Devices";
                case CacheTypes.Programs:
                    return "Programs";
                case CacheTypes.ProgramVersions:
                    return "Program Versions";
                case CacheTypes.ScheduleResources:
                    return "Schedule Resources";
                default:
                    throw new ArgumentOutOfRangeException($"Invalid cache type specified: {cacheType}");
            }
        }

        /// <summary>
        /// Base file name without extension. Each result equals GetListName's and is the string
        /// GetCacheType matches, so all three must stay in step when a type is added.
        /// </summary>
        public static string GetFileName(this CacheTypes cacheType)
        {
            switch (cacheType)
            {
                case CacheTypes.Clients:
                    return "Clients";
                case CacheTypes.Users:
                    return "Users";
                case CacheTypes.Locations:
                    return "Locations";
                case CacheTypes.DocumentTypes:
                    return "DocumentTypes";
                case CacheTypes.Appointments:
                    return "Appointments";
                case CacheTypes.Patients:
                    return "Patients";
                case CacheTypes.ArchivedDictations:
                    return "ArchivedDictations";
                case CacheTypes.UploadingDictations:
                    return "UploadingDictations";
                case CacheTypes.RecordingDictations:
                    return "RecordingDictations";
                case CacheTypes.Devices:
                    return "Devices";
                case CacheTypes.Programs:
                    return "Programs";
                case CacheTypes.ProgramVersions:
                    return "ProgramVersions";
                case CacheTypes.ScheduleResources:
                    return "ScheduleResources";
                default:
                    throw new ArgumentOutOfRangeException($"Invalid cache type specified: {cacheType}");
            }
        }

        /// <summary>
        /// Inverse of GetFileName: strips the directory and the last extension, then matches
        /// case-sensitively. A path ending in "Patients.enc" gives Patients. A name like
        /// "Patients.enc.bak" leaves "Patients.enc" and throws, as does a differently cased name
        /// such as "patients.zip". A null path makes GetFileNameWithoutExtension return null, which
        /// also reaches the throwing default.
        /// </summary>
        public static CacheTypes GetCacheType(this string filePath)
        {
            switch (Path.GetFileNameWithoutExtension(filePath))
            {
                case "Clients":
                    return CacheTypes.Clients;
                case "Users":
                    return CacheTypes.Users;
                case "Locations":
                    return CacheTypes.Locations;
                case "DocumentTypes":
                    return CacheTypes.DocumentTypes;
                case "Appointments":
                    return CacheTypes.Appointments;
                case "Patients":
                    return CacheTypes.Patients;
                case "ArchivedDictations":
                    return CacheTypes.ArchivedDictations;
                case "UploadingDictations":
                    return CacheTypes.UploadingDictations;
                case "RecordingDictations":
                    return CacheTypes.RecordingDictations;
                case "Devices":
                    return CacheTypes.Devices;
                case "Programs":
                    return CacheTypes.Programs;
                case "ProgramVersions":
                    return CacheTypes.ProgramVersions;
                case "ScheduleResources":
                    return CacheTypes.ScheduleResources;
                default:
                    throw new ArgumentOutOfRangeException($"Unknown CacheType: {Path.GetFileNameWithoutExtension(filePath)}");
            }
        }

        public static string GetCacheFilePath(this CacheTypes cacheType, string cacheFolder, bool useEncryption)
        {
            // Encrypted caches use ".enc" and plain ones ".zip", so a type has two possible files;
            // for example, DocumentTypes in folder "cache" with useEncryption true gives
            // "DocumentTypes.enc" inside that folder.
            var extension = useEncryption ? ".enc" : ".zip";
            return Path.Combine(cacheFolder, GetFileName(cacheType) + extension);
        }

        public static bool CacheExists(this CacheTypes cacheType, string cacheFolder, bool useEncryption)
        {
            // Checks only the file for the given encryption setting; with useEncryption true, an
            // existing ".zip" file for the type is not seen.
            return File.Exists(GetCacheFilePath(cacheType, cacheFolder, useEncryption));
        }

        public static string GetCacheLockFilePath(this CacheTypes cacheType, string cacheFolder)
        {
            // The lock file name does not depend on encryption, so both variants of a cache share
            // one lock file, such as "Clients.lock".
            return Path.Combine(cacheFolder, GetFileName(cacheType) + ".lock");
        }
    }
}
