/*
 * Exposes a MicrophoneSettingsViewModel on a WPF user control as a dependency property and loads
 * the control's markup in its constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
    /// <summary>
    /// Interaction logic for MicrophoneSettingsControl.xaml
    /// </summary>
    public partial class MicrophoneSettingsControl : UserControl
    {
        #region ViewModel
        /// <summary>
        /// Static and readonly, so the registration runs once per type while each control instance
        /// keeps its own value in the property system.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel",
                typeof(MicrophoneSettingsViewModel), typeof(MicrophoneSettingsControl));
        public MicrophoneSettingsViewModel ViewModel
        {
            get { return (MicrophoneSettingsViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        #endregion
        public MicrophoneSettingsControl()
        {
            this.InitializeComponent();
        }
    }
}
