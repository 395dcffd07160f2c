using System.Windows;
using System.Windows.Controls;

namespace Solridex.InSync.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for CommandButton.xaml
	/// </summary>
	public partial class CommandButton : Button
	{
		/// <summary>
		/// All look and behaviour come from Button and the XAML.
		/// </summary>
		public CommandButton()
		{
			InitializeComponent();

		}
	}
}
