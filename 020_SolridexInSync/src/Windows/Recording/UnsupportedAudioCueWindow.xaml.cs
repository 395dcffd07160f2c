using System.Windows;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Recording
{
    /// <summary>
    /// Tells the user that an audio cue file can't be played, with a link to help.
    /// </summary>
    public partial class UnsupportedAudioCueWindow : Window
    {
        public static readonly DependencyProperty UnsupportedAudioCueViewModelProperty =
            DependencyProperty.Register(nameof(UnsupportedAudioCueViewModel), typeof(UnsupportedAudioCueViewModel), typeof(UnsupportedAudioCueWindow));

        public UnsupportedAudioCueViewModel UnsupportedAudioCueViewModel
        {
            get => (UnsupportedAudioCueViewModel)GetValue(UnsupportedAudioCueViewModelProperty);
            set => SetValue(UnsupportedAudioCueViewModelProperty, value);
        }

        public UnsupportedAudioCueWindow()
        {
            InitializeComponent();
        }
    }
}
