/*
 * Kinds of cached data, from reference lists such as clients and users to dictation states and
 * program versions, numbered from zero.
 */
namespace Solridex.InSync.Subsystems.CacheManagement
{
    public enum CacheTypes
    {
        Clients,
        Users,
        Locations,
        DocumentTypes,
        Appointments,
        Patients,
        ArchivedDictations,
        UploadingDictations,
        RecordingDictations,
        Devices,
        Programs,
        ProgramVersions,
        ScheduleResources
    }
}
