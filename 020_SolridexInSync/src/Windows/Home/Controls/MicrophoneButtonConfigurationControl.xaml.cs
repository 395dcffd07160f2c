/*
 * Exposes a MicrophoneButtonConfigurationViewModel on a WPF user control as a dependency property
 * and loads the markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
    /// <summary>
    /// Interaction logic for MicrophoneButtonConfigurationControl.xaml
    /// </summary>
    public partial class MicrophoneButtonConfigurationControl : UserControl
    {
        #region ViewModel
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel",
                typeof(MicrophoneButtonConfigurationViewModel),
                typeof(MicrophoneButtonConfigurationControl));
        public MicrophoneButtonConfigurationViewModel ViewModel
        {
            // The cast matches the type given at registration, and the property system checks that
            // type on every SetValue, so the cast cannot fail for a stored value.
            get { return (MicrophoneButtonConfigurationViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        #endregion
        public MicrophoneButtonConfigurationControl()
        {
            this.InitializeComponent();
        }
    }
}
