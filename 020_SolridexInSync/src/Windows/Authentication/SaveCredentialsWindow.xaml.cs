/*
 * Hosts a SaveCredentialsViewModel in a dependency property and treats closing the window while
 * that view model is unfinished as declining to save. On close, both remember flags are cleared
 * and IsDone is set, so code waiting on the view model sees a final state where nothing is
 * remembered. Any exception raised while doing so is traced, not thrown.
 */
namespace Solridex.InSync.Windows.Authentication;

using ViewModels;

/// <summary>
/// This is a simple window that allows the user to choose whether to save credentials.
/// </summary>
public partial class SaveCredentialsWindow : Window
{
	#region Constants and Data

   private TraceSource? traceSource;

   public static readonly DependencyProperty SaveCredentialsViewModelProperty =
		DependencyProperty.Register(
			nameof(SaveCredentialsViewModel),
			typeof(SaveCredentialsViewModel),
			typeof(SaveCredentialsWindow),
			new PropertyMetadata(null));

	#endregion  Constants and Data

	#region Construction

	public SaveCredentialsWindow()
	{
		InitializeComponent();

		this.traceSource = new TraceSource(GetType().FullName!);
	}

	#endregion Construction

	#region Base Class Overrides

	protected override void OnClosed(EventArgs e)
	{
      base.OnClosed(e);

		this.traceSource!.TraceEvent(TraceEventType.Start, 0, nameof(OnClosed));

		try
      {
         // Only an unfinished view model is changed, so choices already confirmed before closing
         // are kept; a missing view model makes the getter return null, and the resulting
         // exception is caught and traced below.
         if (!SaveCredentialsViewModel.IsDone)
         {
            SaveCredentialsViewModel.ShouldRememberUsername = false;
            SaveCredentialsViewModel.ShouldRememberPassword = false;
            // IsDone is set after both flags are cleared, so anything reacting to IsDone already
            // sees the declined choices.
            SaveCredentialsViewModel.IsDone = true;
         }

      }
      catch (Exception ex)
		{
			this.traceSource!.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(OnClosed)}: {ex}");
		}
		finally
		{
			this.traceSource!.TraceEvent(TraceEventType.Stop, 0);
		}
	}

	#endregion Base Class Overrides

	#region Dependency Properties

	public SaveCredentialsViewModel SaveCredentialsViewModel
	{
		get => (SaveCredentialsViewModel)GetValue(SaveCredentialsViewModelProperty);
		set => SetValue(SaveCredentialsViewModelProperty, value);
	}

	#endregion Dependency Properties
}
