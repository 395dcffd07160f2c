using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Solridex.WpfPatterns.Messages
{
    /// <summary>
    /// Waits for one text message sent by a MessageSender, of this or another process, with the
    /// same application id and message id. The channel is a named pipe made from both ids.
    /// </summary>
    public sealed class MessageListener : IDisposable
    {
        private NamedPipeServerStream pipe;

        /// <summary>
        /// Opens the pipe at once, so a message sent before ReceiveMessageAsync is called still
        /// arrives.
        /// </summary>
        public void Initialize(string applicationId, string messageId)
        {
            this.pipe = new NamedPipeServerStream(
                GetPipeName(applicationId, messageId),
                PipeDirection.In,
                1,
                PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous);
        }

        /// <summary>
        /// Waits for a sender to connect and reads its message to the end.
        /// </summary>
        public async Task<string> ReceiveMessageAsync(CancellationToken cancellationToken)
        {
            await this.pipe.WaitForConnectionAsync(cancellationToken);
            using (var reader = new StreamReader(this.pipe, Encoding.UTF8, false, 1024, true))
            {
                return await reader.ReadToEndAsync();
            }
        }

        public void Dispose()
        {
            this.pipe?.Dispose();
            this.pipe = null;
        }

        internal static string GetPipeName(string applicationId, string messageId)
        {
            return $"{applicationId}.{messageId}";
        }
    }
}
