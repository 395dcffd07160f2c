using System.Windows;

namespace Solridex.InSync.Windows.DeviceDictation
{
    /// <summary>
    /// Interaction logic for PromptForLargeDictationDownloadWindow.xaml
    /// </summary>
    public partial class PromptForLargeDictationDownloadWindow : Window
    {
        /// <summary>
        /// View model data dependency property.
        /// </summary>
        public static readonly DependencyProperty PromptForLargeDictationDownloadViewModelProperty =
            DependencyProperty.Register("PromptForLargeDictationDownloadViewModel", typeof(ViewModels.PromptForLargeDictationDownloadViewModel), typeof(PromptForLargeDictationDownloadWindow), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the PromptForLargeDictationDownloadViewModel which is the view model of this instance
        /// </summary>
        public ViewModels.PromptForLargeDictationDownloadViewModel PromptForLargeDictationDownloadViewModel
        {
            // The Grid's DataContext binds to this property through RelativeSource, so the view
            // model must be assigned here. It is null until then, and every binding in the window
            // resolves to nothing.
            get { return (ViewModels.PromptForLargeDictationDownloadViewModel)GetValue(PromptForLargeDictationDownloadViewModelProperty); }
            set { SetValue(PromptForLargeDictationDownloadViewModelProperty, value); }
        }

        public PromptForLargeDictationDownloadWindow()
        {
            InitializeComponent();
        }
    }
}
