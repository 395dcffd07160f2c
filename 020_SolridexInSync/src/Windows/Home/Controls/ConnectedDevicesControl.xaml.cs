/*
 * Hosts a ConnectedDevicesViewModel on a WPF user control through a dependency property, so the
 * value lives in the WPF property system rather than in a plain field. The constructor only loads
 * the control's markup.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
    /// <summary>
    /// Interaction logic for ConnectedDevicesControl.xaml
    /// </summary>
    public partial class ConnectedDevicesControl : UserControl
    {
        #region ConnectedDevicesViewModel
        /// <summary>
        /// Registered without metadata, so the default value is null and no callback runs when the
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty ConnectedDevicesViewModelProperty =
            DependencyProperty.Register("ConnectedDevicesViewModel",
                typeof(ConnectedDevicesViewModel), typeof(ConnectedDevicesControl));
        public ConnectedDevicesViewModel ConnectedDevicesViewModel
        {
            get { return (ConnectedDevicesViewModel)GetValue(ConnectedDevicesViewModelProperty); }
            set { SetValue(ConnectedDevicesViewModelProperty, value); }
        }
        #endregion
        public ConnectedDevicesControl()
        {
            this.InitializeComponent();
        }
    }
}
