/*
 * Lets the user update their email address through a MyAccountInformationViewModel held in a
 * dependency property. The window keeps no other state, and no close handler is defined here.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Packages;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Wpf.Controls;

namespace Solridex.InSync.Windows.Home
{
    /// <summary>
    /// Interaction logic for UpdateEmailWindow.xaml
    /// </summary>
    public partial class UpdateEmailWindow : Window
    {
        /// <summary>
        /// With no metadata registered, the default is null and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty MyAccountInformationViewModelProperty =
        DependencyProperty.Register(nameof(MyAccountInformationViewModel), typeof(MyAccountInformationViewModel), typeof(UpdateEmailWindow));

        public MyAccountInformationViewModel MyAccountInformationViewModel
        {
            // Reads null until a caller assigns the view model.
            get => (MyAccountInformationViewModel)GetValue(MyAccountInformationViewModelProperty);
            set => SetValue(MyAccountInformationViewModelProperty, value);
        }
        /// <summary>
        /// Loads the markup only; the caller supplies the view model.
        /// </summary>
        public UpdateEmailWindow()
        {
            this.InitializeComponent();
        }
    }
}
