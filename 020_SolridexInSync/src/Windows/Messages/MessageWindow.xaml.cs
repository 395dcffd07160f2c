/*
 * Code-behind for a message window that takes an ApplicationMessageViewModel through a dependency
 * property for its XAML bindings and closes when its button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Common;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.InSync.Windows.Messages.ViewModels;

namespace Solridex.InSync.Windows.Messages
{
	/// <summary>
	/// Interaction logic for MessageWindow.xaml
	/// </summary>
	public partial class MessageWindow : Window
	{
		public MessageWindow()
		{
			InitializeComponent();
		}

		#region Dependency Properties

		/// <summary>
		/// Same name and type as the property on ApplicationMessageWindow, but registered with
		/// MessageWindow as owner, so the two registrations do not clash.
		/// </summary>
		public static readonly DependencyProperty ApplicationMessageViewModelProperty = DependencyProperty.Register("ApplicationMessageViewModel", typeof(ApplicationMessageViewModel), typeof(MessageWindow), new PropertyMetadata(null));
		public ApplicationMessageViewModel ApplicationMessageViewModel
		{
			get { return (ApplicationMessageViewModel)GetValue(ApplicationMessageViewModelProperty); }
			set { SetValue(ApplicationMessageViewModelProperty, value); }
		}

		#endregion

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
