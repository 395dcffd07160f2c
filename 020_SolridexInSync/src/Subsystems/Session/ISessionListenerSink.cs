/*
 * Declares session callbacks: OAuth token renewal and server verification, each cancellable and
 * returning success as bool, plus a notice that the session changed.
 */
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Subsystems.Session
{
    public interface ISessionListenerSink
    {
        Task<bool> OnRenewSessionTokenAsync(UserSessionViewModel session, OAuthSessionToken sessionToken, Login login, CancellationToken cancellationToken);
        Task<bool> OnVerifyServerSessionAsync(OAuthSessionToken sessionToken, CancellationToken cancellationToken);
        
        #pragma warning disable CS0618 // Type or member is obsolete
        Task OnSessionChangedAsync(UserSessionViewModel session, Operation.Operation operation);
        #pragma warning restore CS0618 // Type or member is obsolete
    }
}
