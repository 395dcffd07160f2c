/*
 * Runs an interactive sign-in inside an embedded web browser and implements
 * IAuthorizeChannelWorker over it. AuthorizeAsync starts listening for a response message, sets
 * the view model's Address, which the property-change handler turns into a browser navigation,
 * waits for the first navigation to finish, then races the response against the view model's
 * IsAuthorizeComplete flag. Browser events write IsNavigating, DidNavigate, IsError and
 * IsAuthorizeComplete, the state these waits observe, so the view model must be set before
 * AuthorizeAsync runs. The browser's context menu, printing, and the F5 and Apps keys are
 * disabled.
 */
namespace Solridex.InSync.Windows.Authentication;

using System.ComponentModel;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Navigation;
using ServiceProxy.Channels;
using ViewModels;
using Wpf.Controls;
using WpfPatterns.Messages;

/// <summary>
/// Interaction logic for WebLoginPage.xaml
/// </summary>
public partial class WebLoginPage : Page, IAuthorizeChannelWorker
{
	#region Constants and Data

	public WebLoginViewModel? WebLoginViewModel
	{
		get => (WebLoginViewModel?)GetValue(WebLoginViewModelProperty);
		set => SetValue(WebLoginViewModelProperty, value);
	}

   private TraceSource? traceSource;

   public static readonly DependencyProperty WebLoginViewModelProperty =
      DependencyProperty.Register(
         nameof(WebLoginViewModel),
         typeof(WebLoginViewModel),
         typeof(WebLoginPage),
         new PropertyMetadata(null));

	/// <summary>
	/// Created in the constructor with the browser's context menu and printing turned off, and held
	/// for the page's lifetime.
	/// </summary>
	private WebBrowserHostUIHandler? webBrowserHostUIHandler;

	private WebBrowserErrorHandler? webBrowserErrorHandler;

	#endregion Constants and Data

	#region Construction

	public WebLoginPage()
	{
		InitializeComponent();

      this.traceSource = new TraceSource(GetType().FullName!);

		webBrowserHostUIHandler = new WebBrowserHostUIHandler(browser)
		{
			IsWebBrowserContextMenuEnabled = false,
			IsPrintingEnabled = false,
		};

		webBrowserErrorHandler = new WebBrowserErrorHandler(browser);
		// Navigation failures reported here set IsError, which both waits in AuthorizeAsync turn
		// into an exception.
		webBrowserErrorHandler.NavigateError += WebBrowserErrorHandler_NavigateError;
	}

	#endregion Construction

	#region Private Implementation

	private async Task WaitForLandingPageAsync(Uri authorizeUri, CancellationToken authorizeCancellationToken)
	{
		// The landing-page wait is limited to 60 seconds; the linked source also ends it when the
		// caller's token is cancelled, whichever comes first.
		using var waitCancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(60));
		using var navigateCancellationTokenSource =
			CancellationTokenSource.CreateLinkedTokenSource(authorizeCancellationToken, waitCancellationTokenSource.Token);

		// This Address change is what viewModel_PropertyChanged picks up to navigate the browser.
		WebLoginViewModel!.Address = authorizeUri;

		// DidNavigate is re-checked after every notification, so the loop ends only once it is
		// actually true; if it is already true, no wait happens.
		while (!WebLoginViewModel.DidNavigate)
		{
			await WebLoginViewModel.PropertyChangedAsync(nameof(WebLoginViewModel.DidNavigate), navigateCancellationTokenSource.Token);
		}

		// DidNavigate is set even when navigation failed, so IsError is what separates a failed
		// landing page from a loaded one.
		if (WebLoginViewModel.IsError)
		{
			throw new InvalidOperationException("Error occurred while waiting for landing page");
		}
	}

	/// <summary>
	/// No timeout applies here; the wait ends when IsAuthorizeComplete becomes true, set by
	/// Browser_Navigated after an error or by AuthorizeAsync once a response arrives, or when the
	/// caller cancels.
	/// </summary>
	private async Task WaitForAuthorizationCompleteAsync(CancellationToken authorizeCancellationToken)
	{
		while (!WebLoginViewModel!.IsAuthorizeComplete)
		{
			await WebLoginViewModel.PropertyChangedAsync(nameof(WebLoginViewModel.IsAuthorizeComplete), authorizeCancellationToken);
		}

		if (WebLoginViewModel.IsError)
		{
			throw new InvalidOperationException("Error occurred while waiting for authorization to complete");
		}
	}

	private async Task<Uri> WaitForResponseAsync(string applicationId, string messageId, CancellationToken cancellationToken)
	{
		using var listener = new MessageListener();
		listener.Initialize(applicationId, messageId);
		// The listener is disposed once the message arrives or the wait fails; a message that
		// isn't an absolute URI makes the Uri constructor throw.
		return new Uri(await listener.ReceiveMessageAsync(cancellationToken));
	}

	#endregion Private Implementation

	#region IAuthorizeChannelWorker Implementation
	/// <inheritdoc/>
	public async Task<Uri> AuthorizeAsync(Uri authorizeUri, string authorizationId, CancellationToken cancellationToken)
	{
		if (WebLoginViewModel == null)
		{
			throw new InvalidOperationException($"{nameof(WebLoginViewModel)} is null");
		}

		// The listener is initialized before any navigation starts, so a reply sent while the page
		// is still loading can be received.
		var responseTask = WaitForResponseAsync(WebLoginViewModel!.ApplicationId, authorizationId, cancellationToken);

		await WaitForLandingPageAsync(authorizeUri, cancellationToken);

		var authorizationCompletedTask = WaitForAuthorizationCompleteAsync(cancellationToken);

		// When the response wins, IsAuthorizeComplete is set to end the completion wait, and that
		// task is awaited so an IsError seen there still surfaces as an exception even though a
		// response arrived.
		if (await Task.WhenAny(responseTask, authorizationCompletedTask) == responseTask)
		{
			WebLoginViewModel.IsAuthorizeComplete = true;
			var response = await responseTask;
			await authorizationCompletedTask;
			return response;
		}

		// Completion came first without a response: awaiting it rethrows an error-caused failure,
		// and if it finished cleanly the call still fails because no response URI was received.
		await authorizationCompletedTask;
		throw new InvalidOperationException("Authorization Failed");
	}

	#endregion IAuthorizeChannelWorker Implementation

	#region Event Handlers

	/// <summary>
	/// Moves the PropertyChanged subscription from the old view model to the new one, so only the
	/// current view model drives navigation, and navigates at once in case the new one already has
	/// an Address.
	/// </summary>
	protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
   {
      base.OnPropertyChanged(e);

      if (e.Property == WebLoginViewModelProperty)
      {
         if (e.OldValue is WebLoginViewModel oldWebLoginViewModel)
         {
            oldWebLoginViewModel.PropertyChanged -= viewModel_PropertyChanged;
         }

         if (e.NewValue is WebLoginViewModel newWebLoginViewModel)
         {
            newWebLoginViewModel.PropertyChanged += viewModel_PropertyChanged;
            UpdateBrowserFromViewModel();
         }
      }
   }

   private void viewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
   {
      // Only Address changes drive the browser; every other view-model property is ignored here.
      if (e.PropertyName == nameof(WebLoginViewModel.Address))
      {
			this.traceSource!.TraceEvent(TraceEventType.Start, 0, nameof(viewModel_PropertyChanged));

			try
         {
            UpdateBrowserFromViewModel();
         }
         catch (Exception ex)
			{
				this.traceSource!.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(viewModel_PropertyChanged)}: {ex}");
			}
			finally
			{
				this.traceSource!.TraceEvent(TraceEventType.Stop, 0);
			}
		}
   }

   private void UpdateBrowserFromViewModel()
   {
		this.traceSource!.TraceEvent(TraceEventType.Start, 0, nameof(UpdateBrowserFromViewModel));

		try
      {
         // Navigation is skipped while the browser isn't loaded, when there is no address, or when
         // the browser already shows that address, so setting the same Address again doesn't
         // reload the page.
         if (browser?.IsLoaded == true &&
             WebLoginViewModel?.Address is not null &&
             browser.Source != WebLoginViewModel.Address
            )
         {
            browser.Navigate(WebLoginViewModel.Address.ToString());
         }
      }
		finally
		{
			this.traceSource!.TraceEvent(TraceEventType.Stop, 0);
		}
   }

	private void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
	{
		this.traceSource!.TraceEvent(TraceEventType.Start, 0, nameof(Browser_Navigating));

		try
		{
			this.traceSource!.TraceEvent(TraceEventType.Information, 0, $"Navigating to: {e.Uri}");
			// IsNavigating stays true until Browser_Navigated clears it.
			WebLoginViewModel!.IsNavigating = true;
		}
		catch (Exception ex)
		{
			this.traceSource!.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(Browser_Navigating)}: {ex}");
		}
		finally
		{
			this.traceSource!.TraceEvent(TraceEventType.Stop, 0);
		}
	}

	private void Browser_Navigated(object sender, NavigationEventArgs e)
	{
		this.traceSource!.TraceEvent(TraceEventType.Start, 0, nameof(Browser_Navigated));

		try
		{
			this.traceSource!.TraceEvent(TraceEventType.Information, 0, $"Navigated to: {e.Uri}");
			WebLoginViewModel!.IsNavigating = false;
			// DidNavigate is the flag WaitForLandingPageAsync waits on.
			WebLoginViewModel.DidNavigate = true;
			// After a flagged error, IsAuthorizeComplete is also set so
			// WaitForAuthorizationCompleteAsync ends and throws instead of waiting only on the
			// caller's token.
			if (WebLoginViewModel.IsError)
			{
				WebLoginViewModel.IsAuthorizeComplete = true;
			}
		}
		catch (Exception ex)
		{
			this.traceSource!.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(Browser_Navigated)}: {ex}");
		}
		finally
		{
			this.traceSource!.TraceEvent(TraceEventType.Stop, 0);
		}
	}

	private void WebBrowserErrorHandler_NavigateError(object? sender, NavigationErrorEventArgs e)
	{
		this.traceSource!.TraceEvent(TraceEventType.Start, 0, nameof(WebBrowserErrorHandler_NavigateError));

		try
		{
			this.traceSource!.TraceEvent(TraceEventType.Information, 0, $"An error occurred while navigating to {e.Url}: {e.StatusCode}");
			// Browser_Navigated reads this flag to end the authorization wait, and both waits in
			// AuthorizeAsync check it to throw.
			WebLoginViewModel!.IsError = true;
		}
		catch (Exception ex)
		{
			this.traceSource!.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(WebBrowserErrorHandler_NavigateError)}: {ex}");
		}
		finally
		{
			this.traceSource!.TraceEvent(TraceEventType.Stop, 0);
		}
	}

	private void Browser_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		this.traceSource!.TraceEvent(TraceEventType.Start, 0, nameof(Browser_PreviewKeyDown));

		try
		{
			// Apps opens a context menu and F5 reloads the page, so both are swallowed; every
			// other key is passed through unhandled.
			switch (e.Key)
			{
				case Key.Apps:
				case Key.F5:
					e.Handled = true;
					break;
				default:
					e.Handled = false;
					break;
			}
		}
		catch (Exception ex)
		{
			this.traceSource!.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(Browser_PreviewKeyDown)}: {ex}");
		}
		finally
		{
			this.traceSource!.TraceEvent(TraceEventType.Stop, 0);
		}
	}

	#endregion Event Handlers
}
