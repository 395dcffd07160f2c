/*
 * Code-behind for a window that asks the user for text. A caller supplies a
 * PromptForInputViewModel for the XAML to bind to, and the OK handler only closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Common;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.InSync.Windows.Messages.ViewModels;

namespace Solridex.InSync.Windows.Messages
{
	/// <summary>
	/// Interaction logic for PromptForInputWindow.xaml
	/// </summary>
	public partial class PromptForInputWindow : Window
	{
		public PromptForInputWindow()
		{
			InitializeComponent();
		}

		#region Dependency Properties

		/// <summary>
		/// Null by default. The typed text and its HasInput flag live on this view model, so they
		/// stay readable after the window has closed.
		/// </summary>
		public static readonly DependencyProperty PromptForInputViewModelProperty = DependencyProperty.Register("PromptForInputViewModel", typeof(PromptForInputViewModel), typeof(PromptForInputWindow), new PropertyMetadata(null));
		public PromptForInputViewModel PromptForInputViewModel
		{
			get { return (PromptForInputViewModel)GetValue(PromptForInputViewModelProperty); }
			set { SetValue(PromptForInputViewModelProperty, value); }
		}

		#endregion

		/// <summary>
		/// DialogResult is not set, so ShowDialog returns false even after OK; the outcome has to
		/// be read from the view model.
		/// </summary>
		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
