/*
 * Shows the view model's XPS stream in the document viewer and keeps it current. When the view
 * model property changes, the window moves its PropertyChanged subscription from the old view
 * model to the new one and shows the document at once. After that, each change of
 * TranscriptionStream shows it again. ShowDocument registers the stream as a read-only package in
 * PackageStore under one fixed address, replacing the earlier package, and gives the viewer its
 * fixed document sequence.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Xps.Packaging;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Recording
{
    /// <summary>
    /// Shows a transcription document: the document viewer shows the view model's
    /// TranscriptionStream, an XPS package, whenever it is set.
    /// </summary>
    public partial class ViewTranscriptionWindow : Window
    {
        /// <summary>
        /// The address the shown package is kept under, so the document's parts can be read from it.
        /// </summary>
        private static readonly Uri PackageUri = new Uri("memorystream://transcription.xps");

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
                    // Without unsubscribing, a replaced view model would keep calling ShowDocument
                    // on this window.
                    oldViewModel.PropertyChanged -= ViewTranscriptionViewModel_PropertyChanged;
                }
                if (e.NewValue is ViewTranscriptionViewModel newViewModel)
                {
                    newViewModel.PropertyChanged += ViewTranscriptionViewModel_PropertyChanged;
                }
                // Called here too because the new view model may already hold a stream before any
                // change event fires.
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
            // A null view model or a null stream leaves whatever document the viewer already
            // shows.
            if (ViewTranscriptionViewModel?.TranscriptionStream is Stream stream)
            {
                // PackageStore holds one package per address, so the earlier one is removed before
                // the new one is added under the same address.
                PackageStore.RemovePackage(PackageUri);
                var package = Package.Open(stream, FileMode.Open, FileAccess.Read);
                PackageStore.AddPackage(PackageUri, package);
                // The XpsDocument is given the address, so the package must be registered before
                // this line.
                documentViewer.Document = new XpsDocument(package, CompressionOption.NotCompressed, PackageUri.AbsoluteUri).GetFixedDocumentSequence();
            }
        }
    }
}
