using System.Windows;
using System.Windows.Input;

namespace Solridex.InSync.Windows.DeviceDictation
{
    /// <summary>
    /// Interaction logic for PromptForLocationWindow.xaml
    /// </summary>
    public partial class PromptForLocationWindow : Window
    {
        /// <summary>
        /// View model data dependency property.
        /// </summary>
        public static readonly DependencyProperty PromptForLocationViewModelProperty =
            DependencyProperty.Register("PromptForLocationViewModel", typeof(ViewModels.PromptForLocationViewModel), typeof(PromptForLocationWindow), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the PromptForLocationViewModel which is the view model of this instance
        /// </summary>
        public ViewModels.PromptForLocationViewModel PromptForLocationViewModel
        {
            get { return (ViewModels.PromptForLocationViewModel)GetValue(PromptForLocationViewModelProperty); }
            set { SetValue(PromptForLocationViewModelProperty, value); }
        }

        public PromptForLocationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised for a double-click anywhere on the list box, not only on an item, and acts like
        /// pressing OK.
        /// </summary>
        private void listLocations_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ICommand.Execute does not consult CanExecute, so it is checked here. Otherwise a
            // double-click would apply while OK is disabled.
            if (PromptForLocationViewModel != null
                && PromptForLocationViewModel.Apply.CanExecute(null))
            {
                PromptForLocationViewModel.Apply.Execute(null);
            }
        }
    }
}
