/*
 * Turns the next IsVisibleChanged event of a UI element into an awaitable task, which completes on
 * that event or is cancelled through the token.
 */
using System;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;

namespace Solridex.InSync
{
    static public class ControlExtensions
    {
        static public async Task WhenIsVisibleChangesAsync(this UIElement control, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();
            DependencyPropertyChangedEventHandler h = delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if (e.Property.Name == "IsVisible")
                {
                    tcs.TrySetResult(true);
                }
            };

            // The registration is disposed when the method exits, so a later cancellation no
            // longer touches the finished task.
            using (cancellationToken.Register(() => tcs.TrySetCanceled(), false))
            {
                control.IsVisibleChanged += h;
                try
                {
                    // An already-cancelled token throws here, before any waiting.
                    cancellationToken.ThrowIfCancellationRequested();
                    await tcs.Task;
                    return;
                }
                finally
                {
                    // Unsubscribing in finally removes the handler whether the event fired, the
                    // token was cancelled or an exception occurred.
                    control.IsVisibleChanged -= h;
                }
            }
        }
    }
}
