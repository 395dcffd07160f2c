/*
 * Exposes a MicrophoneConfigurationViewModel on a WPF user control as a dependency property. The
 * constructor only loads the control's markup.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
    /// <summary>
    /// Interaction logic for MicrophoneConfigurationControl.xaml
    /// </summary>
    public partial class MicrophoneConfigurationControl : UserControl
    {
        #region ViewModel
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel",
                typeof(MicrophoneConfigurationViewModel), typeof(MicrophoneConfigurationControl));
        public MicrophoneConfigurationViewModel ViewModel
        {
            get { return (MicrophoneConfigurationViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        #endregion
        /// <summary>
        /// InitializeComponent builds the child elements from the markup, so it has to run before
        /// any code touches them. New constructor logic therefore belongs after this call.
        /// </summary>
        public MicrophoneConfigurationControl()
        {
            this.InitializeComponent();
        }
    }
}
