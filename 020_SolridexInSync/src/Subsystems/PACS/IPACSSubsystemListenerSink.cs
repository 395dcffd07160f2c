/*
 * Declares an internal contract for incoming PACS messages: a yes/no check on whether to load,
 * then the load, plus synchronous failure callbacks.
 */
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Operation;

namespace Solridex.InSync.Subsystems.PACS
{
    internal interface IPACSSubsystemListenerSink
    {
        Task<bool> ShouldLoadPACSMessageAsync(PACSMessage message, Operation.Operation operation);
        Task LoadPACSMessageAsync(PACSMessage message, Operation.Operation operation);
        void PACSMessageFailed();
        void OnPACSPreferencesChangedFailed();
    }
}
