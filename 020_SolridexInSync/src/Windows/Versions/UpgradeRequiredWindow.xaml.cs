/*
 * Window telling the user that an upgrade is required, bound to an UpgradeProgramViewModel
 * dependency property. Its button handler only closes the window, and any upgrade runs through the
 * view model's command, which raises the view model's Upgrade delegate.
 */
using Solridex.InSync.Windows.Versions.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Solridex.InSync.Windows.Versions
{
    public partial class UpgradeRequiredWindow : Window
    {
        public UpgradeProgramViewModel UpgradeProgramViewModel { get => (UpgradeProgramViewModel)GetValue(UpgradeProgramViewModelProperty); set => SetValue(UpgradeProgramViewModelProperty, value); }
        public static readonly DependencyProperty UpgradeProgramViewModelProperty = DependencyProperty.Register("UpgradeProgramViewModel", typeof(UpgradeProgramViewModel), typeof(UpgradeRequiredWindow), new PropertyMetadata(null));

        public UpgradeRequiredWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
