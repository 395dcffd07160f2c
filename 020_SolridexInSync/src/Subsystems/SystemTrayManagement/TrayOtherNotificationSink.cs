/*
 * Six ITrayNotificationSink implementations give each tray balloon its click behaviour, and their
 * shown and closed callbacks are empty in all six. The upload-in-progress and uploads-completed
 * sinks hold the App and, when clicked, open the Home window on the Dictation Log tab. The other
 * four finish the click at once with an already completed task.
 */
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Home;

namespace Solridex.InSync.Subsystems.SystemTrayManagement
{
	internal class UploadingTrayNotificationSink : ITrayNotificationSink
	{
		private App app;

		public UploadingTrayNotificationSink(App app)
		{
			this.app = app;
		}

		public void OnNotificationShown()
		{
		}

		public void OnNotificationClosed()
		{
		}

		public async Task OnNotificationClickedAsync()
		{
			// Any exception from opening the window is swallowed here, so the tray subsystem's
			// click failure reporting never sees it.
			try
			{
				await this.app.DisplayHomeWindowAsync(HomeTabs.DictationLog);
			}
			catch { }
		}
	}

	internal class DownloadingDictationsTrayNotificationSink : ITrayNotificationSink
	{
		public void OnNotificationShown()
		{
		}

		public void OnNotificationClosed()
		{
		}

		public Task OnNotificationClickedAsync()
		{
			// Task.FromResult(0) is already completed, so awaiting this click returns immediately
			// with no action.
			return Task.FromResult(0);
		}
	}

	internal class CancelledDownloadingDictationsTrayNotificationSink : ITrayNotificationSink
	{
		public void OnNotificationShown()
		{
		}

		public void OnNotificationClosed()
		{
		}

		public Task OnNotificationClickedAsync()
		{
			return Task.FromResult(0);
		}
	}

	internal class DownloadingDictationsFailedTrayNotificationSink : ITrayNotificationSink
	{
		public void OnNotificationShown()
		{
		}

		public void OnNotificationClosed()
		{
		}

		public Task OnNotificationClickedAsync()
		{
			return Task.FromResult(0);
		}
	}

	internal class UploadsCompletedTrayNotificationSink : ITrayNotificationSink
	{
		private App app;

		public UploadsCompletedTrayNotificationSink(App app)
		{
			this.app = app;
		}

		public void OnNotificationShown()
		{
		}

		public void OnNotificationClosed()
		{
		}

		public async Task OnNotificationClickedAsync()
		{
			try
			{
				await this.app.DisplayHomeWindowAsync(HomeTabs.DictationLog);
			}
			catch { }
		}
	}

	internal class UploadsFailedTrayNotificationSink : ITrayNotificationSink
	{
		public void OnNotificationShown()
		{
		}

		public void OnNotificationClosed()
		{
		}

		public Task OnNotificationClickedAsync()
		{
			return Task.FromResult(0);
		}
	}
}
