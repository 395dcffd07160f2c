using System;

namespace Solridex.InSync.Devices
{
    /// <summary>
    /// One dictation held by a device.
    /// </summary>
    public interface IDictationInfo
    {
        String Name { get; }
        String MediaType { get; }
        String DocumentType { get; }
        Boolean IsStat { get; }
        DateTimeOffset? DictationDate { get; }
        String PatientID { get; }

        IDictationInfo Clone();
    }
}
