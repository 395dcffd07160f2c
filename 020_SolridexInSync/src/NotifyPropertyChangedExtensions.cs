using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Solridex.WpfPatterns;

namespace Solridex.InSync
{
    static public class NotifyPropertyChangedExtensions
    {
        /// <summary>
        /// Completes on the next change notification for the named property (or for all
        /// properties), or is cancelled by the token.
        /// </summary>
        static public async Task PropertyChangedAsync(this INotifyPropertyChanged source, string propertyName, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();
            PropertyChangedEventHandler h = delegate (object sender, PropertyChangedEventArgs e)
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
                {
                    tcs.TrySetResult(true);
                }
            };

            using (cancellationToken.Register(() => tcs.TrySetCanceled(), false))
            {
                source.PropertyChanged += h;
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await tcs.Task;
                }
                finally
                {
                    source.PropertyChanged -= h;
                }
            }
        }

        /// <summary>
        /// Completes once IsDone is true, at once when it already is, or is cancelled by the
        /// token.
        /// </summary>
        static public async Task WaitUntilDoneAsync(this ICanBeDone target, CancellationToken cancellationToken)
        {
            while (!target.IsDone)
            {
                await target.PropertyChangedAsync(nameof(ICanBeDone.IsDone), cancellationToken);
            }
        }
    }
}
