using System.Threading;
using System.Threading.Tasks;
using System.Windows.Navigation;

namespace Solridex.InSync
{
    static public class NavigationServiceExtensions
    {
        /// <summary>
        /// Navigates to the content and completes once it has been navigated to. A failed
        /// navigation faults the task; the token cancels the wait.
        /// </summary>
        static public async Task NavigateAsync(this NavigationService navigationService, object content, CancellationToken cancellationToken)
        {
            await NavigationAsync(navigationService, () => navigationService.Navigate(content), cancellationToken);
        }

        /// <summary>
        /// Goes back to the previous entry of the journal and completes once it has been
        /// navigated to.
        /// </summary>
        static public async Task GoBackAsync(this NavigationService navigationService, CancellationToken cancellationToken)
        {
            await NavigationAsync(navigationService, navigationService.GoBack, cancellationToken);
        }

        static private async Task NavigationAsync(NavigationService navigationService, System.Action navigate, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();
            NavigatedEventHandler navigated = (sender, e) => tcs.TrySetResult(true);
            NavigationFailedEventHandler failed = (sender, e) =>
            {
                e.Handled = true;
                tcs.TrySetException(e.Exception);
            };

            using (cancellationToken.Register(() => tcs.TrySetCanceled(), false))
            {
                navigationService.Navigated += navigated;
                navigationService.NavigationFailed += failed;
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    navigate();
                    await tcs.Task;
                }
                finally
                {
                    navigationService.Navigated -= navigated;
                    navigationService.NavigationFailed -= failed;
                }
            }
        }
    }
}
