/*
 * Holds a schedule settings view model in a dependency property so the window's layout can bind to
 * it; the code-behind adds nothing else.
 */
using System.Windows;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Recording
{
    /// <summary>
    /// The schedule settings: sort order, the dictation statuses and the resources shown.
    /// </summary>
    public partial class ScheduleSettingsWindow : Window
    {
        public static readonly DependencyProperty ScheduleSettingsViewModelProperty =
            DependencyProperty.Register(nameof(ScheduleSettingsViewModel), typeof(ScheduleSettingsViewModel), typeof(ScheduleSettingsWindow));

        public ScheduleSettingsViewModel ScheduleSettingsViewModel
        {
            // Reads through GetValue, so a value set by a binding is returned as well as one
            // assigned directly; while unset it is null.
            get => (ScheduleSettingsViewModel)GetValue(ScheduleSettingsViewModelProperty);
            set => SetValue(ScheduleSettingsViewModelProperty, value);
        }

        public ScheduleSettingsWindow()
        {
            InitializeComponent();
        }
    }
}
