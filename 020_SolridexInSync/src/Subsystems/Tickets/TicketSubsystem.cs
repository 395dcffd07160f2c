/*
 * Sends a dictation to support as a ticket. A ticket carrying the contact details and comment is
 * created first, and the service's reply supplies the link under which attachments are added. The
 * dictation file is attached first, followed by up to three trace log files taken from an
 * InSyncTraceListener on this trace source. Each attachment is a two-step exchange: attachment
 * metadata is posted to obtain an upload link, and then the file's bytes are uploaded there. A
 * non-success reply at any step throws, and the single catch in SendDictationToSupportAsync
 * reports the failure to the sink.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Tickets.ViewModels;

namespace Solridex.InSync.Subsystems.Tickets
{
	internal class TicketSubsystem
	{
		private ITicketSubsystemSink sink;
		private TraceSource traceSource;

		/// <summary>
		/// The dictation is sent as raw binary, while log files use text/plain.
		/// </summary>
		private const string DICTATION_CONTENT_TYPE = "application/octet-stream";

		//Logfile/ Plain text
		private const string LOG_CONTENT_TYPE = "text/plain";

		public TicketSubsystem(ITicketSubsystemSink sink)
		{
			this.sink = sink;
			this.traceSource = new TraceSource(this.GetType().FullName);
		}
		/// <summary>
		/// Does nothing besides tracing; the subsystem keeps no state to set up.
		/// </summary>
		public void Initialize()
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "Initialize");

			try
			{

			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}
		public void Dispose()
		{
		}

		public async Task SendDictationToSupportAsync(UserSessionViewModel userSession, string dictationPath, ContactViewModel contactViewModel, Uri ticketsURL)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "SendDictationToSupportAsync");
			try
			{
				this.sink.OnSendDictationToSupportStarted();
				// Writes buffered trace output to the listeners before the ticket work begins.
				this.traceSource.Flush(); // Flush in case the next step crashes.
				// No token can ever be cancelled, so every step runs to completion or failure.
				CancellationToken cancellationToken = CancellationToken.None;

				Uri userId = userSession.User.Id;
				IUserSessionToken sessionToken = userSession.SessionToken;

				int applicationID = this.sink.ApplicationID;
				// Only listeners on this trace source are searched. If no InSyncTraceListener is
				// attached, all three log paths are null and no logs are attached.
				InSyncTraceListener inSyncTrace = this.traceSource.Listeners.OfType<InSyncTraceListener>().FirstOrDefault();
				string logFilePath = inSyncTrace?.CurrentTraceFilePath;
				string backupLogFilePath = inSyncTrace?.BackupTraceFilePath;
				string backupBackupLogFilePath = inSyncTrace?.BackupBackupTraceFilePath;

				// The ticket must exist first because its response supplies the attachments link.
				ServiceResponseTicketData ticket = await this.AddTicketAsync(
					ticketsURL,
					applicationID,
					userId,
					contactViewModel.Email,
					contactViewModel.PhoneNumber,
					contactViewModel.Comment,
					sessionToken,
					cancellationToken);

				Uri attachmentsURL = ticket.AttachmentsLink;
				// The dictation has no existence check. A missing file makes the upload throw,
				// which fails the whole send after the ticket has already been created.
				await this.AddTicketAttachmentAsync(attachmentsURL, dictationPath, DICTATION_CONTENT_TYPE, sessionToken, cancellationToken);

				// Log files are optional: each is attached only when its path is known and the
				// file exists, in the order current, backup, then the older backup.
				if ((logFilePath != null) && File.Exists(logFilePath))
				{
					await this.AddTicketAttachmentAsync(attachmentsURL, logFilePath, LOG_CONTENT_TYPE, sessionToken, cancellationToken);
				}

				if ((backupLogFilePath != null) && File.Exists(backupLogFilePath))
				{
					await this.AddTicketAttachmentAsync(attachmentsURL, backupLogFilePath, LOG_CONTENT_TYPE, sessionToken, cancellationToken);
				}

				if ((backupBackupLogFilePath != null) && File.Exists(backupBackupLogFilePath))
				{
					await this.AddTicketAttachmentAsync(attachmentsURL, backupBackupLogFilePath, LOG_CONTENT_TYPE, sessionToken, cancellationToken);
				}

				// Completion is reported only after every attachment has uploaded; a failure on
				// any file skips the remaining ones.
				this.sink.OnSendDictationToSupportCompleted();
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(SendDictationToSupportAsync), ex);
				this.sink.OnException(ex);
				this.sink.OnSendDictationToSupportFailed();
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		private async Task<ServiceResponseTicketData> AddTicketAsync(
			Uri ticketsURL,
			int applicationId,
			Uri userId,
			string email,
			string phoneNumber,
			string comments,
			ISessionToken sessionToken,
			CancellationToken cancellationToken)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "AddTicketAsync");

			try
			{
				// A null comment is replaced, so the service receives "Sending dictation to
				// support: No Comment".
				Container<ServiceResponseTicketData> container = await this.sink.serviceProxy.PostTicketAsync(
					sessionToken,
					ticketsURL,
					applicationId,
					userId,
					email,
					phoneNumber,
					$"Sending dictation to support: {comments ?? "No Comment"}",
					cancellationToken);
				// Any status other than Success becomes an InvalidOperationException for the
				// caller to report.
				switch (container.Status)
				{
					case ContainerStatus.Success:
						return container.Data;
					default:
						throw new InvalidOperationException("Add Ticket Failed");
				}
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		private async Task AddTicketAttachmentAsync(
			Uri attachmentsUri,
			string filename,
			string contentType,
			ISessionToken sessionToken,
			CancellationToken cancellationToken)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "AddTicketAttachmentAsync");

			try
			{
				// Only the file name, without its directory, is sent as the caption; for example,
				// "logs\trace.log" gives "trace.log". The full path is still used to read the
				// file.
				string fileName = Path.GetFileName(filename);
				Uri attachmentUri = await this.PostTicketAttachmentAsync(
					attachmentsUri,
					fileName,
					sessionToken,
					cancellationToken);

				// Uploads to the edit-media link returned by the post, so the post must succeed
				// before the upload can begin.
				await this.UploadTicketAttachmentAsync(attachmentUri, filename, contentType, sessionToken);
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		private async Task<Uri> PostTicketAttachmentAsync(
			Uri attachmentsLink,
			string fileCaption,
			ISessionToken sessionToken,
			CancellationToken cancellationToken)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "PostTicketAttachmentAsync");

			try
			{
				Container<ServiceResponseTicketAttachmentData> container = await this.sink.serviceProxy.PostTicketAttachmentAsync(
					sessionToken,
					attachmentsLink,
					fileCaption,
					cancellationToken);
				switch (container.Status)
				{
					case ContainerStatus.Success:
						// The EditMediaLink in the reply is the address the file content is
						// uploaded to.
						return container.Data.EditMediaLink;
					default:
						throw new InvalidOperationException("Post Ticket Attachment Failed");
				}
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}
		private async Task UploadTicketAttachmentAsync(
			Uri uploadLink,
			string fileName,
			string contentType,
			ISessionToken sessionToken)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "UploadTicketAttachmentAsync");

			try
			{
				// FileShare.ReadWrite allows opening a file that another handle still has open for
				// writing, such as a trace log that is being written.
				using (var sourceStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					// We need to make a copy of the original stream because, as a memory leak prevention measure, WCF will dispose of the original stream once it uploads it.
					//
					// We need to use a new using statement block to dispose of the copy ourselves since the parent one doesn't dispose it and WCF will not have touched it.
					using (var uploadStream = await sourceStream.ToMemoryStreamAsync())
					{
						bool uploadSucceeded = await this.sink.serviceProxy.UploadTicketAttachmentAsync(
							sessionToken,
							uploadLink,
							contentType,
							uploadStream);
						// A false reply from the proxy is turned into an exception, so the upload
						// fails the same way as a failed post.
						if (!uploadSucceeded)
						{
							throw new InvalidOperationException("Ticket Upload Failed");
						}
					}
				}
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}
	}
}
