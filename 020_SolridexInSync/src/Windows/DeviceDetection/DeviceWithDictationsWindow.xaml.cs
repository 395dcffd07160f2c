/*
 * A WPF window that holds a DeviceDetectedViewModel in a dependency property so its XAML can bind
 * to it; it has no other logic.
 */
using System.Windows;
using Solridex.InSync.Windows.DeviceDetection.ViewModels;

namespace Solridex.InSync.Windows.DeviceDetection
{
    public partial class DeviceWithDictationsWindow : Window
    {
        /// <summary>
        /// Registered without a default or change callback, so bindings see null until a caller
        /// assigns a model.
        /// </summary>
        public static readonly DependencyProperty DeviceDetectedViewModelProperty =
          DependencyProperty.Register("DeviceDetectedViewModel", typeof(DeviceDetectedViewModel), typeof(DeviceWithDictationsWindow));

        public DeviceDetectedViewModel DeviceDetectedViewModel
        {
            get { return (DeviceDetectedViewModel)GetValue(DeviceDetectedViewModelProperty); }
            set { SetValue(DeviceDetectedViewModelProperty, value); }
        }

        public DeviceWithDictationsWindow()
        {
            InitializeComponent();
        }
    }
}
