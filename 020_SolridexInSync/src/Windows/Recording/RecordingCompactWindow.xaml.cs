using System.Windows;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Recording
{
    /// <summary>
    /// The compact recording screen: the playback and recording controls of the recording controller in
    /// a small window that can be docked to a screen edge.
    /// </summary>
    public partial class RecordingCompactWindow : Window
    {
        public static readonly DependencyProperty RecordingControllerViewModelProperty =
            DependencyProperty.Register(nameof(RecordingControllerViewModel), typeof(RecordingControllerViewModel), typeof(RecordingCompactWindow));

        public RecordingControllerViewModel RecordingControllerViewModel
        {
            get => (RecordingControllerViewModel)GetValue(RecordingControllerViewModelProperty);
            set => SetValue(RecordingControllerViewModelProperty, value);
        }

        public RecordingCompactWindow()
        {
            InitializeComponent();
        }
    }
}
