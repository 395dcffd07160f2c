/*
 * Exposes a HomeViewModel on a WPF user control as a dependency property. The constructor only
 * loads the control's markup.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
    /// <summary>
    /// Interaction logic for HomeControl.xaml
    /// </summary>
    public partial class HomeControl : UserControl
    {
        #region HomeViewModel
        public static readonly DependencyProperty HomeViewModelProperty =
            DependencyProperty.Register("HomeViewModel",
                typeof(HomeViewModel), typeof(HomeControl));
        /// <summary>
        /// Reads return null until a value is set, because the registration gives no default.
        /// </summary>
        public HomeViewModel HomeViewModel
        {
            get { return (HomeViewModel)GetValue(HomeViewModelProperty); }
            set { SetValue(HomeViewModelProperty, value); }
        }
        #endregion

        public HomeControl()
        {
            this.InitializeComponent();
        }
    }
}
