using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Solridex.WpfPatterns.Messages
{
    /// <summary>
    /// Sends one text message to the MessageListener with the same application id and message
    /// id, in this or another process.
    /// </summary>
    public sealed class MessageSender : IDisposable
    {
        private NamedPipeClientStream pipe;

        public void Initialize(string applicationId, string messageId)
        {
            this.pipe = new NamedPipeClientStream(
                ".",
                MessageListener.GetPipeName(applicationId, messageId),
                PipeDirection.Out,
                PipeOptions.Asynchronous);
        }

        /// <summary>
        /// Waits until the listener is there, then writes the message; the listener reads it to
        /// the end once this sender is disposed.
        /// </summary>
        public async Task SendMessageAsync(string message, CancellationToken cancellationToken)
        {
            await this.pipe.ConnectAsync(cancellationToken);
            var bytes = Encoding.UTF8.GetBytes(message);
            await this.pipe.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
            await this.pipe.FlushAsync(cancellationToken);
        }

        public void Dispose()
        {
            this.pipe?.Dispose();
            this.pipe = null;
        }
    }
}
