/*
 * Hosts the manage-logins UI and carries its ManageLoginsViewModel as a dependency property that
 * the XAML can bind against.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
    /// <summary>
    /// Interaction logic for ManageLoginsControl.xaml
    /// </summary>
    public partial class ManageLoginsControl : UserControl
    {
        /// <summary>
        /// Registered without default metadata, so the property is null until the host assigns it.
        /// </summary>
        public static readonly DependencyProperty ManageLoginsViewModelProperty =
            DependencyProperty.Register("ManageLoginsViewModel",
            typeof(ManageLoginsViewModel),
            typeof(ManageLoginsControl));

        public ManageLoginsViewModel ManageLoginsViewModel
        {
            get { return (ManageLoginsViewModel)this.GetValue(ManageLoginsViewModelProperty); }
            set { this.SetValue(ManageLoginsViewModelProperty, value); }
        }

        public ManageLoginsControl()
        {
            this.InitializeComponent();
        }
    }
}
