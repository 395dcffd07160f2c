/*
 * Checks MessageListener and MessageSender. A message sent for an app id must reach the listener
 * initialized with that id and not a listener with another id. A send to an id nobody listens on
 * must not succeed and ends with cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Solridex.WpfPatterns.Messages;
using Xunit;

namespace Solridex.Support.Tests
{
    public class MessageTests
    {
        [Fact]
        public async Task MessageArrivesAtTheListenerOfTheSameAppIdOnly()
        {
            var appId = Guid.NewGuid().ToString("N");
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20)))
            using (var listener = new MessageListener())
            using (var otherListener = new MessageListener())
            {
                listener.Initialize(appId, "login");
                otherListener.Initialize(Guid.NewGuid().ToString("N"), "login");
                // Both receives start before the send so the message cannot arrive before anyone
                // waits for it.
                var received = listener.ReceiveMessageAsync(timeout.Token);
                var otherReceived = otherListener.ReceiveMessageAsync(timeout.Token);

                using (var sender = new MessageSender())
                {
                    sender.Initialize(appId, "login");
                    await sender.SendMessageAsync("insync://login?code=1", timeout.Token);
                }

                Assert.Equal("insync://login?code=1", await received);
                // The 200 ms wait gives a wrongly routed message time to arrive before the other
                // listener is checked.
                await Task.Delay(200);
                Assert.False(otherReceived.IsCompleted);
            }
        }

        [Fact]
        public async Task SendingToAnAppIdNobodyListensToDoesNotArrive()
        {
            using (var listener = new MessageListener())
            using (var sender = new MessageSender())
            using (var shortWait = new CancellationTokenSource(TimeSpan.FromMilliseconds(500)))
            {
                listener.Initialize(Guid.NewGuid().ToString("N"), "login");
                var received = listener.ReceiveMessageAsync(CancellationToken.None);
                sender.Initialize(Guid.NewGuid().ToString("N"), "login");

                // With no listener for its id the send does not succeed; it ends in cancellation
                // once the 500 ms token fires, and the unrelated listener receives nothing.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => sender.SendMessageAsync("x", shortWait.Token));
                Assert.False(received.IsCompleted);
            }
        }
    }
}
