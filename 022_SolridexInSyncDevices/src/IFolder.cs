using System;
using System.Collections.Generic;

namespace Solridex.InSync.Devices
{
    /// <summary>
    /// A folder of a device, with its subfolders, its dictations and the settings of the legacy
    /// software.
    /// </summary>
    public interface IFolder
    {
        String Name { get; }
        String DisplayName { get; }
        IEnumerable<IFolder> Folders { get; }
        IEnumerable<IDictationInfo> Dictations { get; }
        String LegacyDocumentType { get; set; }
        int? LegacyLocation { get; set; }
        bool? IsStat { get; }
        bool HasLegacyConfiguration { get; }
    }
}
