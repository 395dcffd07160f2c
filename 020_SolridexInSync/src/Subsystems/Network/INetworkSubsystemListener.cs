/*
 * Declares a single synchronous callback that receives the new internet status.
 */
using Solridex.InSync.Common;

namespace Solridex.InSync.Subsystems.Network
{
    public interface INetworkSubsystemListener
    {
        void NetworkStatusChanged(InternetStatus status);
    }
}
