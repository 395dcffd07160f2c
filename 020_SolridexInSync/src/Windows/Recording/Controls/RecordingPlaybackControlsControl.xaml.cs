/*
 * Code-behind for the playback controls. It only exposes a RecordingController dependency
 * property, so its XAML can bind to a RecordingControllerViewModel supplied from outside.
 */
using Solridex.InSync.Common;
using Solridex.InSync.Windows.Recording.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solridex.InSync.Windows.Recording.Controls
{
	/// <summary>
	/// Interaction logic for RecordingPlaybackControlsControl.xaml
	/// </summary>
	public partial class RecordingPlaybackControlsControl : UserControl
	{
		#region Visual Members

		public RecordingPlaybackControlsControl()
		{
			InitializeComponent();
		}

		#endregion

		/// <summary>
		/// Default is null. Until a parent sets or binds it, every binding that goes through it
		/// resolves to nothing.
		/// </summary>
		public static readonly DependencyProperty RecordingControllerProperty = DependencyProperty.Register("RecordingController", typeof(RecordingControllerViewModel), typeof(RecordingPlaybackControlsControl), new PropertyMetadata(null));
		public RecordingControllerViewModel RecordingController
		{
			get { return (RecordingControllerViewModel)GetValue(RecordingControllerProperty); }
			set { SetValue(RecordingControllerProperty, value); }
		}


	}
}
