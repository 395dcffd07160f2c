/*
 * Puts an application icon in the Windows notification area and drives it through three paths: a
 * context menu whose items forward to the owning sink, a left click that opens that menu after the
 * double-click interval unless a double click opens the Home window instead, and balloon
 * notifications. Notifications pass through a first-in, first-out queue. Each ShowNotification
 * call enqueues its notification sink and requests a balloon, and the BalloonTipShown event
 * dequeues it into currentNotification, which later clicks, closes and the Last Message item act
 * on. As a session listener it resets the login-dependent items and the tooltip whenever the
 * session changes. Initialize has to run before notifications are shown, menus are used or Dispose
 * is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using System.Windows.Threading;
using Solridex.InSync.Properties;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Subsystems.SystemTrayManagement
{
	internal class SystemTrayManagementSubsystem : ISessionListenerSink
	{
		/// <summary>
		/// When false, ShowNotification returns without queuing or showing anything; Initialize
		/// sets it to true.
		/// </summary>
		public bool NotificationsEnabled { get; set; }

		private NotifyIcon notifyIcon;
		private ISystemTrayManagementSink sink;
		/// <summary>
		/// Sinks whose balloon has been requested but not yet shown, dequeued one per
		/// BalloonTipShown event, so it relies on each request raising that event once and in
		/// request order.
		/// </summary>
		private Queue<ITrayNotificationSink> notificationQueue;
		/// <summary>
		/// Notification of the balloon most recently shown, null until the first one is shown; it
		/// stays set after the balloon closes, so balloon clicks, closes and the Last Message item
		/// all refer to it.
		/// </summary>
		private ITrayNotificationSink currentNotification;
		private TraceSource traceSource;
		/// <summary>
		/// Holds back the menu after a left click so a second click can turn the gesture into a
		/// double click instead.
		/// </summary>
		private DispatcherTimer mouseClickTimer;
		/// <summary>
		/// Delays handling of a balloon click by 250 ms; a click on the tray icon itself within
		/// that time stops it, cancelling the click action.
		/// </summary>
		private DispatcherTimer balloonClickTimer;

		private ToolStripMenuItem dictationLogMenuItem;
		private ToolStripMenuItem recordNewDictationMenuItem;
		private ToolStripMenuItem exitMenuItem;
		private ToolStripMenuItem homeMenuItem;
		private ToolStripMenuItem optionsMenuItem;
		private ToolStripMenuItem devicesMenuItem;
		private ToolStripMenuItem launchInQuiryMenuItem;
		private ToolStripMenuItem helpMenuItem;
		private ToolStripMenuItem uploadDictationsMenuItem;
		private ToolStripMenuItem downloadDictationsMenuItem;
		private ToolStripMenuItem lastMessageMenuItem;
		private ToolStripMenuItem logoutMenuItem;

		public SystemTrayManagementSubsystem(ISystemTrayManagementSink sink)
		{
			this.sink = sink;
			this.traceSource = new TraceSource(this.GetType().FullName);
			this.notificationQueue = new Queue<ITrayNotificationSink>();
		}

		public void Initialize()
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "Initialize");

			try
			{
				this.notifyIcon = new NotifyIcon();
				this.notifyIcon.Icon = Resources.InSyncIcon;
				this.notifyIcon.Visible = true;
				this.NotificationsEnabled = true;

				this.mouseClickTimer = new DispatcherTimer();
				// Interval equals the system double-click time. For example, with 500 ms, a second
				// click within 500 ms raises MouseDoubleClick, which stops this timer before its
				// tick can open the menu.
				this.mouseClickTimer.Interval = TimeSpan.FromMilliseconds(SystemInformation.DoubleClickTime);
				this.mouseClickTimer.Tick += this.mouseClickTimer_Tick;

				this.balloonClickTimer = new DispatcherTimer();
				this.balloonClickTimer.Interval = TimeSpan.FromMilliseconds(250);
				// Captured on the thread running Initialize, so the balloon tick handler is
				// invoked on that thread's dispatcher.
				var dispatcher = Dispatcher.CurrentDispatcher;
				this.balloonClickTimer.Tick += (sender, e) => dispatcher.Invoke(new EventHandler(this.balloonClickTimer_Tick), DispatcherPriority.Normal, this, EventArgs.Empty);

				this.dictationLogMenuItem = new ToolStripMenuItem
				{
					Text = "Dictation Log"
				};
				this.recordNewDictationMenuItem = new ToolStripMenuItem
				{
					Text = "Record New Dictation",
					Image = Resources.ic_media_record
				};

				this.exitMenuItem = new ToolStripMenuItem
				{
					Text = "Exit",
					Image = Resources.ClosePreviewHH
				};

				this.homeMenuItem = new ToolStripMenuItem
				{
					Text = "Home",
					Image = Resources.Home
				};

				this.devicesMenuItem = new ToolStripMenuItem
				{
					Text = "Devices"
				};

				this.helpMenuItem = new ToolStripMenuItem
				{
					Text = "Help"
				};

				this.launchInQuiryMenuItem = new ToolStripMenuItem()
				{
					Text = "Launch InQuiry"
				};

				this.optionsMenuItem = new ToolStripMenuItem
				{
					Text = "Options"
				};

				// Only the initial state; menu_Opening rereads UploadsAvailable each time the menu
				// opens.
				this.uploadDictationsMenuItem = new ToolStripMenuItem
				{
					Text = "Upload Dictations",
					Enabled = this.sink.UploadsAvailable
				};

				// Stays disabled until the menu first opens and menu_Opening reads
				// DownloadsAvailable.
				this.downloadDictationsMenuItem = new ToolStripMenuItem
				{
					Text = "Download Dictations",
					Enabled = false
				};

				// currentNotification is still null at this point, so this item starts disabled.
				this.lastMessageMenuItem = new ToolStripMenuItem
				{
					Text = "Last Message",
					Enabled = this.currentNotification != null
				};

				this.logoutMenuItem = new ToolStripMenuItem
				{
					Text = "Logout"
				};

				// Must run after every item above exists, since it sets the enabled state of
				// Options, Launch InQuiry, Help and Logout and the tooltip text from the session
				// present at startup.
				this.EnableAuthenticationBasedNotifyIconItems(this.sink.SessionSubsystem.GetCurrentSession());

				ContextMenuStrip menu = new ContextMenuStrip();
				menu.Items.Add(this.recordNewDictationMenuItem);
				menu.Items.Add(this.uploadDictationsMenuItem);
				menu.Items.Add(this.downloadDictationsMenuItem);
				menu.Items.Add(new ToolStripSeparator());
				menu.Items.Add(this.homeMenuItem);
				menu.Items.Add(this.dictationLogMenuItem);
				menu.Items.Add(this.devicesMenuItem);
				menu.Items.Add(this.optionsMenuItem);
				menu.Items.Add(new ToolStripSeparator());
				menu.Items.Add(this.lastMessageMenuItem);
				menu.Items.Add(this.launchInQuiryMenuItem);
				menu.Items.Add(this.helpMenuItem);
				menu.Items.Add(this.logoutMenuItem);
				menu.Items.Add(this.exitMenuItem);
				this.notifyIcon.ContextMenuStrip = menu;

				menu.ItemClicked += this.menu_ItemClicked;
				menu.Opening += this.menu_Opening;
				this.notifyIcon.MouseClick += this.notifyIcon_MouseClick;
				this.notifyIcon.MouseDoubleClick += this.notifyIcon_MouseDoubleClick;
				this.notifyIcon.BalloonTipShown += this.notifyIcon_BalloonTipShown;
				this.notifyIcon.BalloonTipClosed += this.notifyIcon_BalloonTipClosed;
				this.notifyIcon.BalloonTipClicked += this.notifyIcon_BalloonTipClicked;

				// Registered last so session change callbacks only arrive once every menu item
				// exists.
				this.sink.SessionSubsystem.AddListener(this);
			}
			catch (Exception ex)
			{
				// Objects created before the failure stay in place; the sink is told of the
				// exception and then of the failed initialization.
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while initializing the system tray management subsystem: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnInitializationFailed();
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		public void Dispose()
		{
			// Uses notifyIcon directly, so it requires a completed Initialize; hiding the icon
			// keeps it from lingering in the notification area.
			this.notifyIcon.Visible = false;
			this.sink.SessionSubsystem.RemoveListener(this);
		}

		/// <summary>
		/// Reuses whatever title, text and icon were last set on the NotifyIcon and shows them for
		/// 10 seconds; the Last Message item uses this overload to re-show the current
		/// notification.
		/// </summary>
		public void ShowNotification(ITrayNotificationSink sink)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0);

			try
			{
				if (sink == null)
				{
					// Thrown inside the try, so it is caught below and reported through
					// OnDisplayNotificationFailed with a null sink instead of reaching the caller.
					throw new ArgumentNullException(nameof(sink));
				}

				if (this.NotificationsEnabled)
				{
					// Enqueued before the balloon is requested so that BalloonTipShown finds this
					// sink at the front of the queue.
					this.notificationQueue.Enqueue(sink);
					TimeSpan duration = TimeSpan.FromSeconds(10);
					// 10 seconds becomes 10000 ms for ShowBalloonTip.
					this.notifyIcon.ShowBalloonTip((int)duration.TotalMilliseconds);
				}
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnDisplayNotificationFailed(sink);
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		public void ShowNotification(ITrayNotificationSink sink, string title, string text, ToolTipIcon toolTipIcon)
		{
			// Supplies the default 10-second duration.
			this.ShowNotification(sink, title, text, TimeSpan.FromSeconds(10), toolTipIcon);
		}

		public void ShowNotification(ITrayNotificationSink sink, string title, string text, TimeSpan duration, ToolTipIcon toolTipIcon)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0);

			try
			{
				if (sink == null)
				{
					throw new ArgumentNullException(nameof(sink));
				}

				if (this.NotificationsEnabled)
				{
					this.notificationQueue.Enqueue(sink);
					// Title, text and icon are set on the shared NotifyIcon, so they are also what
					// a later single-argument ShowNotification reuses.
					this.notifyIcon.BalloonTipTitle = title;
					this.notifyIcon.BalloonTipText = text;
					this.notifyIcon.BalloonTipIcon = toolTipIcon;
					// TotalMilliseconds is cast to int; for example, 2.5 seconds becomes 2500.
					this.notifyIcon.ShowBalloonTip((int)duration.TotalMilliseconds);
				}
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnDisplayNotificationFailed(sink);
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Builds the tooltip text. For example, a system "Prod", version "1.2" and no display name
		/// give "Prod InSync 1.2\nNot logged in", which is 29 characters and is returned unchanged.
		/// </summary>
		private string GenerateNotifyIconText(string displayName, string system)
		{
			string text = "InSync " + this.sink.Version + "\n" + (displayName ?? "Not logged in");
			string source = (system is null) ? text : $"{system} {text}";
			// Longer text is cut to its first 63 characters; an 80-character result loses its last
			// 17 characters, which can cut off the end of the user name.
			const int maxTooltipToolbarIconLength = 63;
			return (source.Length > maxTooltipToolbarIconLength) ? source.Substring(0, maxTooltipToolbarIconLength) : source;
		}

		/// <summary>
		/// Disables the four session-dependent items first, then re-enables them from the session;
		/// Record, Upload, Download, Home, Dictation Log, Devices, Last Message and Exit are not
		/// touched here.
		/// </summary>
		private void EnableAuthenticationBasedNotifyIconItems(UserSessionViewModel userSession)
		{
			this.optionsMenuItem.Enabled = false;
			this.launchInQuiryMenuItem.Enabled = false;
			this.helpMenuItem.Enabled = false;
			this.logoutMenuItem.Enabled = false;
			string userDisplayName;
			string system;
			// No session: all four items stay disabled and the tooltip reads "Not logged in"
			// without a system prefix.
			if (userSession == null)
			{
				userDisplayName = null;
				system = null;
			}
			else
			{
				this.optionsMenuItem.Enabled = true;
				this.logoutMenuItem.Enabled = true;
				// A session whose Name is null still gets "Not logged in" in the tooltip, although
				// Options and Logout are enabled.
				userDisplayName = userSession.Name;

				// The null-conditional chain yields null when the user, client or support
				// information is missing, which leaves Launch InQuiry and Help disabled and the
				// tooltip without a system prefix.
				var clientSupportInformation = userSession.User?.Client?.ClientSupportInformation;
				if (clientSupportInformation != null)
				{
					this.launchInQuiryMenuItem.Enabled = !string.IsNullOrWhiteSpace(clientSupportInformation.InQuiryURL);
					this.helpMenuItem.Enabled = !string.IsNullOrWhiteSpace(clientSupportInformation.InSyncHelpURL);
					// A blank or whitespace-only system name counts as none, so no prefix is
					// added.
					system = string.IsNullOrWhiteSpace(clientSupportInformation.SystemName) ? null : clientSupportInformation.SystemName;
				}
				else
				{
					system = null;
				}
			}
			try
			{
				// If building or setting the text throws, the tooltip is cleared and the error is
				// only traced, so callers such as Initialize continue.
				this.notifyIcon.Text = this.GenerateNotifyIconText(userDisplayName, system);
			}
			catch (Exception exception)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Unable to set Notify Icon Text {exception}");
				this.notifyIcon.Text = string.Empty;
			}
		}

		#region ISessionListenerSink Members

		/// <summary>
		/// Updates the menu synchronously and returns a completed task; errors are reported to the
		/// sink and not passed back to the session subsystem.
		/// </summary>
		Task ISessionListenerSink.OnSessionChangedAsync(UserSessionViewModel authenticatedUser, Operation.Operation operation)
		{
			try
			{
				this.EnableAuthenticationBasedNotifyIconItems(authenticatedUser);
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating the menu: {0}", ex);
				this.sink.OnException(ex);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// Answers true without any check, so this listener never objects to a token renewal.
		/// </summary>
		Task<bool> ISessionListenerSink.OnRenewSessionTokenAsync(UserSessionViewModel session, OAuthSessionToken sessionToken, Preferences.Login login, System.Threading.CancellationToken cancellationToken)
		{
			return Task.FromResult(true);
		}

		/// <summary>
		/// Answers true without any check, so this listener never fails a server session
		/// verification.
		/// </summary>
		Task<bool> ISessionListenerSink.OnVerifyServerSessionAsync(OAuthSessionToken sessionToken, System.Threading.CancellationToken cancellationToken)
		{
			return Task.FromResult(true);
		}

		#endregion

		/// <summary>
		/// This is an async void event handler. Every awaited sink call sits inside the try, so
		/// failures are traced and reported through OnNavigateMenuFailed rather than escaping.
		/// Clicked items are matched by reference against the fields.
		/// </summary>
		private async void menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "menu_menuItemClicked");

			try
			{
				if (e.ClickedItem == this.homeMenuItem)
				{
					await this.sink.ShowHomeWindowAsync(HomeTabs.Home);
				}
				else if (e.ClickedItem == this.dictationLogMenuItem)
				{
					await this.sink.ShowHomeWindowAsync(HomeTabs.DictationLog);
				}
				else if (e.ClickedItem == this.recordNewDictationMenuItem)
				{
					await this.sink.RecordNewDictationAsync();
				}
				else if (e.ClickedItem == this.exitMenuItem)
				{
					await this.sink.ExitAsync();
				}
				else if (e.ClickedItem == this.optionsMenuItem)
				{
					await this.sink.ShowHomeWindowAsync(HomeTabs.Options);
				}
				else if (e.ClickedItem == this.devicesMenuItem)
				{
					await this.sink.ShowHomeWindowAsync(HomeTabs.ConnectedDevices);
				}
				else if (e.ClickedItem == this.uploadDictationsMenuItem)
				{
					// This call is synchronous and is not awaited, unlike the other actions.
					this.sink.InitiateUploads();
				}
				else if (e.ClickedItem == this.launchInQuiryMenuItem)
				{
					// Reads the URL through a chain with no null checks. The item is enabled only
					// when the URL is non-blank, but if the session or any link is null at click
					// time, the exception goes to the catch below.
					string inQuiryURL = this.sink.SessionSubsystem.GetCurrentSession().User.Client.ClientSupportInformation.InQuiryURL;
					this.sink.OnOpenWeb(inQuiryURL);
				}
				else if (e.ClickedItem == this.helpMenuItem)
				{
					// Opens InSyncHelpURL, the same field that decides the item's enabled state.
					string helpURL = this.sink.SessionSubsystem.GetCurrentSession().User.Client.ClientSupportInformation.InSyncHelpURL;
					this.sink.OnOpenWeb(helpURL);
				}
				else if (e.ClickedItem == this.downloadDictationsMenuItem)
				{
					await this.sink.InitiateDownloadsAsync();
				}
				else if (e.ClickedItem == this.logoutMenuItem)
				{
					await sink.OnLogoutAsync();
				}
				else if (e.ClickedItem == this.lastMessageMenuItem)
				{
					if (this.currentNotification != null)
					{
						// Goes through the one-argument overload, so the same sink is queued again
						// and the balloon shows the NotifyIcon's current title and text, which a
						// later notification may have replaced.
						this.ShowNotification(this.currentNotification);
					}
				}
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while navigating the menu: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnNavigateMenuFailed();
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Runs before each display of the menu, so the Download, Upload and Last Message states
		/// are refreshed every time the menu opens.
		/// </summary>
		private void menu_Opening(object sender, CancelEventArgs e)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "menu_Opening");

			try
			{
				if (this.sink.MenuEnabled)
				{
					this.downloadDictationsMenuItem.Enabled = this.sink.DownloadsAvailable;
					this.uploadDictationsMenuItem.Enabled = this.sink.UploadsAvailable;
					this.lastMessageMenuItem.Enabled = this.currentNotification != null;
				}
				else
				{
					// Cancelling stops the menu from appearing at all while the sink reports the
					// menu as disabled.
					e.Cancel = true;
				}
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while opening the menu: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnDisplayMenuFailed();
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		private void mouseClickTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				// Stopped first so each single click opens the menu only once.
				this.mouseClickTimer.Stop();
				// Opens the context menu the way a right click does, by invoking NotifyIcon's
				// non-public instance method ShowContextMenu through reflection; any exception
				// from the lookup or call is reported as a menu display failure.
				typeof(NotifyIcon).GetMethod("ShowContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.notifyIcon, null);
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying the menu: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnDisplayMenuFailed();
			}
		}

		private async void balloonClickTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				// Stopped first so the click action runs once per started timer.
				this.balloonClickTimer.Stop();
				// Acts on the notification whose balloon was shown most recently.
				await this.currentNotification.OnNotificationClickedAsync();
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while clicking the notification: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnNotificationClickFailed(this.currentNotification);
			}
		}

		private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				if (this.sink.MenuEnabled)
				{
					// A click on the icon cancels any pending balloon click action.
					this.balloonClickTimer.Stop();

					// Only the left button starts the timer. A running timer is not restarted, so
					// the delay counts from the first click.
					if ((e.Button == MouseButtons.Left) && !this.mouseClickTimer.IsEnabled)
					{
						this.mouseClickTimer.Start();
					}
				}
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying the menu: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnDisplayMenuFailed();
			}
		}

		private async void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			try
			{
				if (this.sink.MenuEnabled && (e.Button == MouseButtons.Left))
				{
					// Stopping the pending single-click timer keeps the first click of the double
					// click from also opening the menu.
					this.mouseClickTimer.Stop();
					await this.sink.ShowHomeWindowAsync(HomeTabs.Home);
				}
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying the home screen: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnDisplayHomeWindowFailed();
			}
		}

		private void notifyIcon_BalloonTipShown(object sender, EventArgs e)
		{
			try
			{
				Trace.WriteLine($"notifyIcon_BalloonTipShown, {this.notificationQueue.Count} in queue");
				// Pairs this shown balloon with the oldest queued sink. Dequeue throws on an empty
				// queue, and the catch then reports with the previously current notification.
				this.currentNotification = this.notificationQueue.Dequeue();
				this.currentNotification.OnNotificationShown();
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying the notification: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnDisplayNotificationFailed(this.currentNotification);
			}
		}

		private void notifyIcon_BalloonTipClosed(object sender, EventArgs e)
		{
			try
			{
				Trace.WriteLine($"notifyIcon_BalloonTipClosed, {this.notificationQueue.Count} in queue");

				// A close can arrive before any balloon has been shown; there is nothing to notify
				// then.
				if (this.currentNotification == null)
				{
					Trace.WriteLine($"No current notification to close");
					return;
				}

				this.currentNotification.OnNotificationClosed();
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while closing the notification: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnCloseNotificationFailed(this.currentNotification);
			}
		}

		private void notifyIcon_BalloonTipClicked(object sender, EventArgs e)
		{
			try
			{
				Trace.WriteLine($"notifyIcon_BalloonTipClicked, {this.notificationQueue.Count} in queue");

				// Repeated clicks within 250 ms do not restart the timer, so they lead to a single
				// click action.
				if (!this.balloonClickTimer.IsEnabled)
				{
					this.balloonClickTimer.Start();
				}
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while clicking the notification: {0}", ex);
				this.sink.OnException(ex);
				this.sink.OnNotificationClickFailed(this.currentNotification);
			}
		}
	}
}
