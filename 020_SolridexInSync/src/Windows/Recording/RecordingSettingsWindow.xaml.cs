/*
 * Shows the recording settings view model in a window of its own; the window only stores the view
 * model in a dependency property for its layout to bind.
 */
using System.Windows;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Recording
{
    /// <summary>
    /// The recording settings in a window of their own.
    /// </summary>
    public partial class RecordingSettingsWindow : Window
    {
        /// <summary>
        /// Registered without metadata, so the default is null until a view model is assigned.
        /// </summary>
        public static readonly DependencyProperty RecordingSettingsViewModelProperty =
            DependencyProperty.Register(nameof(RecordingSettingsViewModel), typeof(RecordingSettingsViewModel), typeof(RecordingSettingsWindow));

        public RecordingSettingsViewModel RecordingSettingsViewModel
        {
            get => (RecordingSettingsViewModel)GetValue(RecordingSettingsViewModelProperty);
            set => SetValue(RecordingSettingsViewModelProperty, value);
        }

        public RecordingSettingsWindow()
        {
            InitializeComponent();
        }
    }
}
