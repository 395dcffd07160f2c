/*
 * Code-behind for a WPF wizard page that exposes its navigation state (whether the user can
 * proceed or finish, and whether the Next and Finish buttons show) as dependency properties, so
 * the hosting window can bind to them. When a view model is assigned, the page subscribes to its
 * PropertyChanged event and copies the view model's CanFinish into its own. It then keeps the two
 * in step as the view model reports changes. Replacing the view model detaches the handler from
 * the old one before attaching it to the new one.
 */
using Solridex.InSync.Windows.DeviceConfiguration.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Solridex.InSync.Windows.DeviceConfiguration
{
    /// <summary>
    /// Interaction logic for SelectOptionsPage.xaml
    /// </summary>
    public partial class SelectOptionsPage : Page
    {
        /// <summary>
        /// Holding the view model in a dependency property lets it be set by binding, and routes
        /// every assignment through OnPropertyChanged, where the subscription is managed.
        /// </summary>
        public static readonly DependencyProperty SelectOptionsPageViewModelProperty =
            DependencyProperty.Register("SelectOptionsPageViewModel", typeof(SelectOptionsPageViewModel), typeof(SelectOptionsPage));

        public SelectOptionsPageViewModel SelectOptionsPageViewModel
        {
            get { return (SelectOptionsPageViewModel)GetValue(SelectOptionsPageViewModelProperty); }
            set { SetValue(SelectOptionsPageViewModelProperty, value); }
        }

        public static readonly DependencyProperty CanProceedProperty =
            DependencyProperty.Register("CanProceed", typeof(bool), typeof(SelectOptionsPage), new UIPropertyMetadata(false));

        public static readonly DependencyProperty CanFinishProperty =
            DependencyProperty.Register("CanFinish", typeof(bool), typeof(SelectOptionsPage), new UIPropertyMetadata(false));

        /// <summary>
        /// With these defaults this page hides Next and shows Finish.
        /// </summary>
        public static readonly DependencyProperty IsNextButtonVisibleProperty =
            DependencyProperty.Register("IsNextButtonVisible", typeof(bool), typeof(SelectOptionsPage), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsFinishButtonVisibleProperty =
            DependencyProperty.Register("IsFinishButtonVisible", typeof(bool), typeof(SelectOptionsPage), new UIPropertyMetadata(true));

        public SelectOptionsPage()
        {
            InitializeComponent();
            // Sets a local value equal to the registered default; a local value takes precedence
            // over style or inherited values, so Finish shows regardless of those.
            IsFinishButtonVisible = true;
        }


        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only view model swaps are handled here. Detaching the old view model first stops a
            // replaced instance from still pushing CanFinish into this page. Clearing the view
            // model to null forces CanFinish back to false.
            if (e.Property == SelectOptionsPageViewModelProperty)
            {
                SelectOptionsPageViewModel? oldViewModel = (SelectOptionsPageViewModel?)e.OldValue;
                if (oldViewModel != null) oldViewModel.PropertyChanged -= SelectOptionsPageViewModel_PropertyChanged;

                SelectOptionsPageViewModel? newViewModel = (SelectOptionsPageViewModel?)e.NewValue;
                if (newViewModel != null)
                {
                    newViewModel.PropertyChanged += SelectOptionsPageViewModel_PropertyChanged;
                    // Seeds CanFinish at once, because the handler below only reacts to later
                    // changes.
                    CanFinish = SelectOptionsPageViewModel!.CanFinish;
                }
                else CanFinish = false;
            }
        }

        private void SelectOptionsPageViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Matches the literal property name, so renaming CanFinish on the view model would
            // silently stop these updates.
            if (e.PropertyName == "CanFinish") CanFinish = SelectOptionsPageViewModel.CanFinish;
        }

        public bool CanProceed
        {
            get { return (bool)GetValue(CanProceedProperty); }
            set { SetValue(CanProceedProperty, value); }
        }

        public bool CanFinish
        {
            get { return (bool)GetValue(CanFinishProperty); }
            set { SetValue(CanFinishProperty, value); }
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
