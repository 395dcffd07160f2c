/*
 * A WPF wizard page that shows device configuration progress and publishes button-visibility flags
 * for the hosting wizard to bind to. A new page shows only Cancel. When a progress view model is
 * assigned, the page moves its PropertyChanged subscription from the old model to the new one.
 * When that model reports IsFinished, the page swaps Cancel for Close; the other three flags are
 * never changed after construction.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.DeviceConfiguration.ViewModels;

namespace Solridex.InSync.Windows.DeviceConfiguration
{
    /// <summary>
    /// Interaction logic for ProgressPage.xaml
    /// </summary>
    public partial class ProgressPage : Page
    {
        /// <summary>
        /// Registered with no metadata, so the value starts as null and has no change callback; the
        /// OnPropertyChanged override below reacts when it is set.
        /// </summary>
        public static readonly DependencyProperty ConfigureDeviceProgressViewModelProperty =
            DependencyProperty.Register("ConfigureDeviceProgressViewModel", typeof (ConfigureDeviceProgressViewModel), typeof (ProgressPage));

        /// <summary>
        /// All five flags are registered with a default of false.
        /// </summary>
        public static readonly DependencyProperty IsBackButtonVisibleProperty = DependencyProperty.Register("IsBackButtonVisible", typeof(bool), typeof(ProgressPage) , new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsCloseButtonVisibleProperty = DependencyProperty.Register("IsCloseButtonVisible", typeof(bool), typeof(ProgressPage) , new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsFinishButtonVisibleProperty = DependencyProperty.Register("IsFinishButtonVisible", typeof(bool), typeof(ProgressPage) , new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsNextButtonVisibleProperty = DependencyProperty.Register("IsNextButtonVisible", typeof(bool), typeof(ProgressPage) , new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsCancelButtonVisibleProperty = DependencyProperty.Register("IsCancelButtonVisible", typeof(bool), typeof(ProgressPage) , new UIPropertyMetadata(false));
        
        public ConfigureDeviceProgressViewModel ConfigureDeviceProgressViewModel
        {
            get { return (ConfigureDeviceProgressViewModel)GetValue(ConfigureDeviceProgressViewModelProperty); }
            set { SetValue(ConfigureDeviceProgressViewModelProperty, value); }
        }

        public ProgressPage()
        {
            InitializeComponent();

            // Only Cancel differs from the registered defaults, so a freshly built page offers
            // Cancel and nothing else.
            IsBackButtonVisible = false;
            IsNextButtonVisible = false;
            IsCloseButtonVisible = false;
            IsFinishButtonVisible = false;
            IsCancelButtonVisible = true;
        }

        /// <summary>
        /// WPF calls this override for every dependency property change on the page, so the check
        /// below limits the work to the view model property.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if(e.Property == ConfigureDeviceProgressViewModelProperty)
            {
                // The 'as' casts give null the first time a model is set and when it is cleared,
                // so each side is checked before touching the handler; detaching stops a replaced
                // model from still driving this page's buttons.
                var oldValue = e.OldValue as ConfigureDeviceProgressViewModel;
                if (oldValue != null)
                    oldValue.PropertyChanged -= ConfigureDeviceProgressViewModel_PropertyChanged;

                var newValue = e.NewValue as ConfigureDeviceProgressViewModel;
                if(newValue != null)
                    newValue.PropertyChanged += ConfigureDeviceProgressViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Only the "IsFinished" notification matters here; it reads the page's current model
        /// rather than the sender. A model assigned while already finished leaves Cancel showing
        /// until it raises IsFinished again.
        /// </summary>
        void ConfigureDeviceProgressViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFinished")
            {
                // Close and Cancel are always set as opposites, e.g. IsFinished true gives Close
                // visible and Cancel hidden.
                IsCloseButtonVisible = ConfigureDeviceProgressViewModel.IsFinished;
                IsCancelButtonVisible = !ConfigureDeviceProgressViewModel.IsFinished;
            }
        }

        public bool IsBackButtonVisible
        {
            get { return (bool)GetValue(IsBackButtonVisibleProperty); }
            set { SetValue(IsBackButtonVisibleProperty, value); }
        }

        public bool IsCloseButtonVisible
        {
            get { return (bool)GetValue(IsCloseButtonVisibleProperty); }
            set { SetValue(IsCloseButtonVisibleProperty, value); }
        }

        public bool IsFinishButtonVisible
        {
            get { return (bool)GetValue(IsFinishButtonVisibleProperty); }
            set { SetValue(IsFinishButtonVisibleProperty, value); }
        }

        public bool IsNextButtonVisible
        {
            get { return (bool)GetValue(IsNextButtonVisibleProperty); }
            set { SetValue(IsNextButtonVisibleProperty, value); }
        }

        public bool IsCancelButtonVisible
        {
            get { return (bool)GetValue(IsCancelButtonVisibleProperty); }
            set { SetValue(IsCancelButtonVisibleProperty, value); }
        }

    }
}
