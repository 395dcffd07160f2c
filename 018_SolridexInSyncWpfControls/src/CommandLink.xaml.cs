/*
 * Button that carries two extra bindable strings, Link and Note, both null by default, for its
 * template to display.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solridex.InSync.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for CommandLink.xaml
	/// </summary>
	public partial class CommandLink : Button
	{
		public CommandLink()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Registered as dependency properties so they can be bound and styled.
		/// </summary>
		public static readonly DependencyProperty LinkProperty = DependencyProperty.Register(
			"Link",
			typeof(string),
			typeof(CommandLink),
			new UIPropertyMetadata(null));

		public string Link
		{
			get { return (string)GetValue(LinkProperty); }
			set { SetValue(LinkProperty, value); }
		}

		public static readonly DependencyProperty NoteProperty = DependencyProperty.Register(
			"Note",
			typeof(string),
			typeof(CommandLink),
			new UIPropertyMetadata(null));

		public string Note
		{
			get { return (string)GetValue(NoteProperty); }
			set { SetValue(NoteProperty, value); }
		}
	}
}
