/*
 * Shows saved credentials in a list bound through a SelectCredentialsViewModel dependency
 * property, and on load moves keyboard focus into that list. Focus goes to the previously selected
 * credentials when the view model has one, otherwise to the first item. Failures in the async load
 * handler are traced rather than raised, since an async void handler has no caller to receive
 * them.
 */
namespace Solridex.InSync.Windows.Authentication;

using ViewModels;

/// <summary>
/// This page allows the user to select saved credentials.
/// </summary>
public partial class SelectCredentialsPage : Page
{
	#region Constants and Data

   private TraceSource? traceSource;

	public static readonly DependencyProperty SelectCredentialsViewModelProperty =
		DependencyProperty.Register(
			nameof(SelectCredentialsViewModel),
			typeof(SelectCredentialsViewModel),
			typeof(SelectCredentialsPage),
			new PropertyMetadata(null));

	#endregion  Constants and Data

	#region Construction

	public SelectCredentialsPage()
	{
		InitializeComponent();

		this.traceSource = new TraceSource(GetType().FullName!);
	}

	#endregion Construction

	#region Dependency Properties

	public SelectCredentialsViewModel SelectCredentialsViewModel
	{
		get => (SelectCredentialsViewModel)GetValue(SelectCredentialsViewModelProperty);
		set => SetValue(SelectCredentialsViewModelProperty, value);
	}

	#endregion Dependency Properties

	#region Event Handlers

	private async void Page_Loaded(object sender, RoutedEventArgs e)
	{
		this.traceSource!.TraceEvent(TraceEventType.Start, 0, nameof(Page_Loaded));

		try
		{
			// Focus is requested through the dispatcher and awaited, so the list box already holds
			// focus before one of its items is focused.
			await this.Dispatcher.InvokeAsync(
				() => credentialsListBox.Focus());

			// If no view model was set, this line throws and the catch below traces it; the list
			// box itself has already been focused by then.
			var savedLoginCredentialsViewModel = SelectCredentialsViewModel.SelectedLoginCredentials;
			if (savedLoginCredentialsViewModel != null)
			{
				await credentialsListBox.SetFocusToItemAsync(savedLoginCredentialsViewModel);
			}
			else
			{
				await credentialsListBox.SetFocusToFirstItemAsync();
			}
		}
		catch (Exception ex)
		{
			this.traceSource!.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(Page_Loaded)}: {ex}");
		}
		finally
		{
			this.traceSource!.TraceEvent(TraceEventType.Stop, 0);
		}
	}
	#endregion Event Handlers
}
