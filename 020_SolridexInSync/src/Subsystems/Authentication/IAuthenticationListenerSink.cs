/*
 * Defines the awaitable callback that authentication listeners receive on each login and logout
 * (null user on logout), and the combinable login option flags.
 */
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.ViewModels;
using System;
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.Authentication
{
    public interface IAuthenticationListenerSink
    {
        Task OnAuthenticationChangedAsync(UserSessionViewModel authenticatedUser, Operation.Operation operation);
    }

    [Flags()]
    public enum LoginOptions : uint
    {
        None = 0,
        AttemptAutoLogin = (1 << 0),
        CanChangeClient = (1 << 1),
    }
}
