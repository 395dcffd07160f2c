using System.Threading;
using System.Threading.Tasks;
using System.Windows.Navigation;

namespace Solridex.InSync
{
    static public class NavigationServiceExtensions
    {
        /// <summary>
        /// Navigates to the content and completes once it has been navigated to and loaded. A
        /// failed navigation faults the task; the token cancels the wait.
        /// </summary>
        static public async Task NavigateAsync(this NavigationService navigationService, object content, CancellationToken cancellationToken)
        {
            await NavigationAsync(navigationService, () => navigationService.Navigate(content), cancellationToken);
        }

        /// <summary>
        /// Goes back to the previous entry of the journal and completes once it has been
        /// navigated to and loaded.
        /// </summary>
        static public async Task GoBackAsync(this NavigationService navigationService, CancellationToken cancellationToken)
        {
            await NavigationAsync(navigationService, navigationService.GoBack, cancellationToken);
        }

        static private async Task NavigationAsync(NavigationService navigationService, System.Action navigate, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();
            NavigatedEventHandler navigated = (sender, e) =>
            {
                // The new content is loaded after Navigated, so the wait ends on its Loaded; the
                // page's own code then finds its controls loaded.
                if (e.Content is FrameworkElement element && !element.IsLoaded)
                {
                    RoutedEventHandler loaded = null;
                    loaded = (s, a) =>
                    {
                        element.Loaded -= loaded;
                        tcs.TrySetResult(true);
                    };
                    element.Loaded += loaded;
                }
                else
                {
                    tcs.TrySetResult(true);
                }
            };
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
