using System.ComponentModel;
using System.Windows;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Recording
{
    /// <summary>
    /// Shows a transcription document: the browser shows the view model's TranscriptionStream
    /// whenever it is set.
    /// </summary>
    public partial class ViewTranscriptionWindow : Window
    {
        public static readonly DependencyProperty ViewTranscriptionViewModelProperty =
            DependencyProperty.Register(nameof(ViewTranscriptionViewModel), typeof(ViewTranscriptionViewModel), typeof(ViewTranscriptionWindow));

        public ViewTranscriptionViewModel ViewTranscriptionViewModel
        {
            get => (ViewTranscriptionViewModel)GetValue(ViewTranscriptionViewModelProperty);
            set => SetValue(ViewTranscriptionViewModelProperty, value);
        }

        public ViewTranscriptionWindow()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ViewTranscriptionViewModelProperty)
            {
                if (e.OldValue is ViewTranscriptionViewModel oldViewModel)
                {
                    oldViewModel.PropertyChanged -= ViewTranscriptionViewModel_PropertyChanged;
                }
                if (e.NewValue is ViewTranscriptionViewModel newViewModel)
                {
                    newViewModel.PropertyChanged += ViewTranscriptionViewModel_PropertyChanged;
                }
                ShowDocument();
            }
        }

        private void ViewTranscriptionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewTranscriptionViewModel.TranscriptionStream))
            {
                ShowDocument();
            }
        }

        private void ShowDocument()
        {
            if (ViewTranscriptionViewModel?.TranscriptionStream is System.IO.Stream stream)
            {
                webBrowser.NavigateToStream(stream);
            }
        }
    }
}
