/*
 * Names the two PACS communication kinds; Port is the default zero value.
 */
namespace Solridex.InSync.Subsystems.Preferences
{
    public enum PACSCommunicationTypes
    {
        Port,
        XML
    }
}
