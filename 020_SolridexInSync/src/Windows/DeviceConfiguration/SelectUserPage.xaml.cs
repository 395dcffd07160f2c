/*
 * Code-behind for a WPF wizard page that exposes its navigation state as dependency properties for
 * the hosting window to bind to. By default this page shows Next and hides Finish. When a view
 * model is assigned, the page subscribes to its PropertyChanged event, copies its CanProceed into
 * the page, and keeps the two in step as the view model reports changes. Replacing the view model
 * detaches the handler from the old one first.
 */
using Solridex.InSync.Windows.DeviceConfiguration.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Solridex.InSync.Windows.DeviceConfiguration
{
    /// <summary>
    /// Interaction logic for SelectUserPage.xaml
    /// </summary>
    public partial class SelectUserPage : Page
    {
        /// <summary>
        /// Holding the view model in a dependency property lets a binding set it, and routes each
        /// assignment through OnPropertyChanged, where the subscription is managed.
        /// </summary>
        public static readonly DependencyProperty SelectUserPageViewModelProperty =
            DependencyProperty.Register("SelectUserPageViewModel", typeof(SelectUserPageViewModel), typeof(SelectUserPage));

        public SelectUserPageViewModel SelectUserPageViewModel
        {
            get { return (SelectUserPageViewModel)GetValue(SelectUserPageViewModelProperty); }
            set { SetValue(SelectUserPageViewModelProperty, value); }
        }

        public static readonly DependencyProperty CanProceedProperty =
            DependencyProperty.Register("CanProceed", typeof(bool), typeof(SelectUserPage), new UIPropertyMetadata(false));

        /// <summary>
        /// Next starts visible and Finish hidden, the opposite of the options page.
        /// </summary>
        public static readonly DependencyProperty IsNextButtonVisibleProperty =
            DependencyProperty.Register("IsNextButtonVisible", typeof(bool), typeof(SelectUserPage), new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsFinishButtonVisibleProperty =
            DependencyProperty.Register("IsFinishButtonVisible", typeof(bool), typeof(SelectUserPage), new UIPropertyMetadata(false));


        public SelectUserPage()
        {
            InitializeComponent();
        }


        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The old view model is unsubscribed before the new one is subscribed, so only the
            // current view model drives CanProceed. Setting the view model to null resets
            // CanProceed to false.
            if (e.Property == SelectUserPageViewModelProperty)
            {
                SelectUserPageViewModel? oldViewModel = (SelectUserPageViewModel?)e.OldValue;
                if (oldViewModel != null) oldViewModel.PropertyChanged -= SelectUserPageViewModel_PropertyChanged;

                SelectUserPageViewModel? newViewModel = (SelectUserPageViewModel?)e.NewValue;
                if (newViewModel != null)
                {
                    newViewModel.PropertyChanged += SelectUserPageViewModel_PropertyChanged;
                    // Copies the current value immediately, since the handler only sees later
                    // changes.
                    CanProceed = SelectUserPageViewModel!.CanProceed;
                }
                else CanProceed = false;
            }
        }

        private void SelectUserPageViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Matches the literal property name; other property changes on the view model are
            // ignored.
            if (e.PropertyName == "CanProceed") CanProceed = SelectUserPageViewModel.CanProceed;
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
    }
}
