/*
 * Shows a notice about an unverified email address, backed by a MyAccountInformationViewModel that
 * is supplied through a dependency property. No close handler is defined here, so any closing
 * behaviour comes from the markup or the view model.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Packages;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Wpf.Controls;

namespace Solridex.InSync.Windows.Home
{
    /// <summary>
    /// Interaction logic for UnverifiedEmailNotificationWindow.xaml
    /// </summary>
    public partial class UnverifiedEmailNotificationWindow : Window
    {
        /// <summary>
        /// Registered without metadata, so the view model is null until assigned.
        /// </summary>
        public static readonly DependencyProperty MyAccountInformationViewModelProperty =
        DependencyProperty.Register(nameof(MyAccountInformationViewModel), typeof(MyAccountInformationViewModel), typeof(UnverifiedEmailNotificationWindow));

        public MyAccountInformationViewModel MyAccountInformationViewModel
        {
            // Returns null if no caller has set the view model.
            get => (MyAccountInformationViewModel)GetValue(MyAccountInformationViewModelProperty);
            set => SetValue(MyAccountInformationViewModelProperty, value);
        }
        /// <summary>
        /// Only loads the markup; the view model must be assigned separately.
        /// </summary>
        public UnverifiedEmailNotificationWindow()
        {
            this.InitializeComponent();
        }
    }
}
