using System.Windows;

namespace Solridex.InSync.Windows.Recording
{
    /// <summary>
    /// Asks what to do with an unfinished recording; each choice runs its command on the view model.
    /// </summary>
    public partial class RecordingCommandsWindow : Window
    {
        public static readonly DependencyProperty RecordingCommandsViewModelProperty =
            DependencyProperty.Register(nameof(RecordingCommandsViewModel), typeof(RecordingCommandsViewModel), typeof(RecordingCommandsWindow));

        public RecordingCommandsViewModel RecordingCommandsViewModel
        {
            get => (RecordingCommandsViewModel)GetValue(RecordingCommandsViewModelProperty);
            set => SetValue(RecordingCommandsViewModelProperty, value);
        }

        public RecordingCommandsWindow()
        {
            InitializeComponent();
        }
    }
}
