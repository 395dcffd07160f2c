using System.Windows;
using System.Windows.Input;

namespace Solridex.InSync.Windows.DeviceDictation
{
    /// <summary>
    /// Interaction logic for PromptForUserWindow.xaml
    /// </summary>
    public partial class PromptForUserWindow : Window
    {
        /// <summary>
        /// View model data dependency property.
        /// </summary>
        public static readonly DependencyProperty PromptForUserViewModelProperty =
            DependencyProperty.Register("PromptForUserViewModel", typeof(ViewModels.PromptForUserViewModel), typeof(PromptForUserWindow), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the PromptForUserViewModel which is the view model of this instance
        /// </summary>
        public ViewModels.PromptForUserViewModel PromptForUserViewModel
        {
            get { return (ViewModels.PromptForUserViewModel)GetValue(PromptForUserViewModelProperty); }
            set { SetValue(PromptForUserViewModelProperty, value); }
        }

        public PromptForUserWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Double-clicking anywhere in the list box acts as pressing OK.
        /// </summary>
        private void comboUser_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // This is skipped while no view model is assigned. CanExecute is tested because
            // Execute alone would run even while OK is disabled.
            if (PromptForUserViewModel != null
                && PromptForUserViewModel.Apply.CanExecute(null))
            {
                PromptForUserViewModel.Apply.Execute(null);
            }
        }
    }
}
