/*
 * Describes a connected source of dictations: its identity and drives, a folder tree to browse,
 * access to each dictation's file and size, deletion, and its registration and legacy settings.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Solridex.InSync.Devices
{
    /// <summary>
    /// A recorder, or the workstation, that dictations are downloaded from.
    /// </summary>
    public interface IDevice
    {
        String Id { get; }
        String Name { get; }
        IEnumerable<String> DriveLetters { get; }
        /// <summary>
        /// Null when the device reports no type.
        /// </summary>
        int? TypeId { get; }
        bool HasDictations { get; }
        IFolder RootFolder { get; }
        bool IsLegacyConfigured { get; }
        bool CanExplore { get; }
        bool IsRegistered { get; }
        /// <summary>
        /// The only settable member; the legacy folder settings are set through IFolder.
        /// </summary>
        String LegacyUser { get; set; }

        Stream GetDictationFile(IDictationInfo dictationInfo);
        long GetDictationSize(IDictationInfo dictationInfo);
        void DeleteDictation(IDictationInfo dictationInfo);
        void SaveSettings();
        void RegisterDevice();
        void Repopulate();
    }
}
