/*
 * Hosts a web browser that shows an HTML template for the bound view model, using the model's
 * template address and authorization header. When a model is attached, the control subscribes to
 * its changes. A new address or header triggers a load, and the browser's Navigated event records
 * the outcome. Load progress goes back into the model's loading, loaded and error flags.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Recording.Controls
{
    /// <summary>
    /// Interaction logic for HTMLTemplateControl.xaml
    /// </summary>
    public partial class HTMLTemplateControl : UserControl
    {
        /// <summary>
        /// Defaults to null. Changes are handled in the OnPropertyChanged override below rather
        /// than in a metadata callback.
        /// </summary>
        public static readonly DependencyProperty ViewTemplateViewModelProperty = DependencyProperty.Register(nameof(ViewTemplateViewModel), typeof(ViewTemplateViewModel), typeof(HTMLTemplateControl), new PropertyMetadata(null));
        public ViewTemplateViewModel ViewTemplateViewModel
        {
            get => (ViewTemplateViewModel)this.GetValue(ViewTemplateViewModelProperty);
            set => this.SetValue(ViewTemplateViewModelProperty, value);
        }

        public HTMLTemplateControl()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Moves the change subscription from the old model to the new one. It then forces a fresh
        /// load, because a model arriving with IsLoaded true would otherwise keep the browser
        /// collapsed.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ViewTemplateViewModelProperty)
            {
                if (e.OldValue is ViewTemplateViewModel oldViewTemplateViewModel)
                {
                    oldViewTemplateViewModel.PropertyChanged -= this.ViewTemplateViewModel_PropertyChanged;
                }
                if (e.NewValue is ViewTemplateViewModel newViewTemplateViewModel)
                {
                    newViewTemplateViewModel.PropertyChanged += this.ViewTemplateViewModel_PropertyChanged;
                    this.ViewTemplateViewModel.IsLoaded = false;
                    this.LoadTemplate();
                }
            }
        }

        /// <summary>
        /// Only the header and address changes matter here. The model raises the address change
        /// before it resets its own flags, so IsLoaded is cleared here first or LoadTemplate would
        /// see the old true value and skip navigation.
        /// </summary>
        private void ViewTemplateViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(this.ViewTemplateViewModel.AuthorizationHeader)
                    || e.PropertyName == nameof(this.ViewTemplateViewModel.TemplateFileUri)
                )
                {
                    if (e.PropertyName == nameof(this.ViewTemplateViewModel.TemplateFileUri))
                    {
                        this.ViewTemplateViewModel.IsLoaded = false;
                    }
                    this.LoadTemplate();
                }
            }
            catch
            {
                this.ViewTemplateViewModel.IsError = true;
                this.ViewTemplateViewModel.IsLoading = false;
            }
        }

        /// <summary>
        /// Navigates only when a model, an address and a header are all present and IsLoaded is not
        /// true; a null IsLoaded counts as not loaded. The header string is sent as the request's
        /// additional headers. Any failed condition, including a template already loaded, collapses
        /// the browser.
        /// </summary>
        private void LoadTemplate()
        {
            if (this.ViewTemplateViewModel is ViewTemplateViewModel viewTemplateViewModel
                    && viewTemplateViewModel.TemplateFileUri is Uri templateFileUri
                    && viewTemplateViewModel.AuthorizationHeader is string authorizationHeader
                    && !viewTemplateViewModel.IsLoaded.GetValueOrDefault()
            )
            {
                viewTemplateViewModel.IsError = false;
                viewTemplateViewModel.IsLoading = true;
                this.webBrowser.Visibility = Visibility.Visible;                
                this.webBrowser.Navigate(templateFileUri, null, null, authorizationHeader);
            }
            else
            {
                this.webBrowser.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The document title is read late-bound through COM. A title containing both "HTTP" and
        /// "Error" is treated as an error page. Either way loading ends and the model is marked
        /// loaded. Any exception while reading the title, such as a missing title, sets IsError
        /// instead.
        /// </summary>
        private void webBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            try
            {
                dynamic htmlDocument = webBrowser.Document;
                string title = (string)htmlDocument.IHTMLDocument2_title;
                if (title.Contains("HTTP") && title.Contains("Error"))
                {
                    this.webBrowser.Visibility = Visibility.Collapsed;
                    this.ViewTemplateViewModel.IsError = true;
                }
                this.ViewTemplateViewModel.IsLoading = false;
                this.ViewTemplateViewModel.IsLoaded = true;
            }
            catch
            {
                this.ViewTemplateViewModel.IsError = true;
                this.ViewTemplateViewModel.IsLoading = false;
            }
        }
    }
}
