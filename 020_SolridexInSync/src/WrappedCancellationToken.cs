using System;
using System.Threading;

namespace Solridex.InSync
{
    /// <summary>
    /// A cancellation token that is bundled with a callback method
    /// that is invoked when the cancellation token is disposed.
    /// </summary>
    /// <remarks>
    /// An implementation like this allows you to use the mechanics of a <c>using</c>
    /// block and create handy abstractions for convenience. (eg. WaitForWindowToClose).
    /// </remarks>
    public sealed class WrappedCancellationToken : IDisposable
    {
        /// <summary>
        /// disposeAction must be non-null; it is invoked on the first Dispose.
        /// </summary>
        public WrappedCancellationToken(CancellationToken cancellationToken, Action disposeAction)
        {
            this.CancellationToken = cancellationToken;
            this.disposeAction = disposeAction;
        }

        public CancellationToken CancellationToken { get; private set; }

        private Action disposeAction;

        private bool disposedValue;

        public void Dispose()
        {
            // The flag is set only after the action returns, so an action that throws runs again
            // on the next Dispose.
            if (!disposedValue)
            {
                disposeAction.Invoke();
                disposedValue = true;
            }
        }
    }
}
