/*
 * A WPF wizard page for choosing document types that mirrors its view model's CanProceed into its
 * own CanProceed property and forwards each checkbox toggle to the model's
 * UpdateFolderConfiguration. Next starts visible and Finish hidden; nothing here changes them
 * afterwards.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.DeviceConfiguration.ViewModels;

namespace Solridex.InSync.Windows.DeviceConfiguration
{
    /// <summary>
    /// Interaction logic for SelectDocumentTypesPage.xaml
    /// </summary>
    public partial class SelectDocumentTypesPage : Page
    {
        public static readonly DependencyProperty SelectDocumentTypesPageViewModelProperty =
        DependencyProperty.Register("SelectDocumentTypesPageViewModel", typeof(SelectDocumentTypesPageViewModel), typeof(SelectDocumentTypesPage));
        /// <summary>
        /// CanProceed stays false until a model is assigned, so the page cannot advance without
        /// one.
        /// </summary>
        public static readonly DependencyProperty CanProceedProperty = DependencyProperty.Register("CanProceed", typeof(bool), typeof(SelectDocumentTypesPage), new UIPropertyMetadata(false)); 
        public static readonly DependencyProperty IsNextButtonVisibleProperty = DependencyProperty.Register("IsNextButtonVisible", typeof(bool), typeof(SelectDocumentTypesPage) , new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsFinishButtonVisibleProperty = DependencyProperty.Register("IsFinishButtonVisible", typeof(bool), typeof(SelectDocumentTypesPage) , new UIPropertyMetadata(false));
        public SelectDocumentTypesPageViewModel SelectDocumentTypesPageViewModel
        {
            get { return (SelectDocumentTypesPageViewModel)GetValue(SelectDocumentTypesPageViewModelProperty); }
            set { SetValue(SelectDocumentTypesPageViewModelProperty, value); }
        }

        public SelectDocumentTypesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On a model change the subscription moves to the new model and its CanProceed is copied
        /// at once, because a model that can already proceed raises no event to report it.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == SelectDocumentTypesPageViewModelProperty)
            {
                var oldValue = e.OldValue as SelectDocumentTypesPageViewModel;
                if (oldValue != null)
                    oldValue.PropertyChanged -= SelectDocumentTypesPageViewModel_PropertyChanged;

                var newValue = e.NewValue as SelectDocumentTypesPageViewModel;
                if (newValue != null)
                {
                    newValue.PropertyChanged += SelectDocumentTypesPageViewModel_PropertyChanged;
                    // By the time this runs the property already returns newValue, so this reads
                    // the newly assigned model.
                    CanProceed = SelectDocumentTypesPageViewModel.CanProceed;
                }
                else
                {
                    // Clearing the model resets CanProceed to false rather than keeping the old
                    // model's answer.
                    CanProceed = false;
                }
            }
        }

        /// <summary>
        /// Any property name other than "CanProceed" is ignored.
        /// </summary>
        void SelectDocumentTypesPageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanProceed")
            {
                CanProceed = SelectDocumentTypesPageViewModel.CanProceed;
            }
        }

        public bool CanProceed
        {
            get { return (bool)GetValue(CanProceedProperty); }
            set { SetValue(CanProceedProperty, value); }
        }

        public bool IsNextButtonVisible
        {
            get { return (bool)GetValue(IsNextButtonVisibleProperty); }
            set { SetValue(IsNextButtonVisibleProperty, value); }
        }

        public bool IsFinishButtonVisible
        {
            get { return (bool)GetValue(IsFinishButtonVisibleProperty); }
            set { SetValue(IsFinishButtonVisibleProperty, value); }
        }
        /// <summary>
        /// Checking and unchecking both call the same update; a model must be assigned before any
        /// box is toggled, since the call goes through the property without a null check.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SelectDocumentTypesPageViewModel.UpdateFolderConfiguration();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectDocumentTypesPageViewModel.UpdateFolderConfiguration();
        }
    }
}
