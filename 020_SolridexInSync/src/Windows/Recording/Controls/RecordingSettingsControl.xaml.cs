/*
 * Exposes one recording settings view model as a dependency property, so a host can bind or assign
 * it; the control does no work of its own beyond loading its layout.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Recording.Controls
{
    /// <summary>
    /// The recording settings, shown both in the recording settings window and on the options
    /// page.
    /// </summary>
    public partial class RecordingSettingsControl : UserControl
    {
        /// <summary>
        /// Defaults to null, so the property reads null until a host assigns or binds a view model.
        /// </summary>
        public static readonly DependencyProperty RecordingSettingsViewModelProperty = DependencyProperty.Register(nameof(RecordingSettingsViewModel), typeof(RecordingSettingsViewModel), typeof(RecordingSettingsControl), new PropertyMetadata(null));

        public RecordingSettingsViewModel RecordingSettingsViewModel
        {
            get => (RecordingSettingsViewModel)GetValue(RecordingSettingsViewModelProperty);
            set => SetValue(RecordingSettingsViewModelProperty, value);
        }

        public RecordingSettingsControl()
        {
            InitializeComponent();
        }
    }
}
