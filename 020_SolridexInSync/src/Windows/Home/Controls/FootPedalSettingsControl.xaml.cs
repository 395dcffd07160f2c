/*
 * Exposes a FootPedalSettingsViewModel on a WPF user control as a dependency property. The
 * constructor does nothing beyond loading the markup.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
    /// <summary>
    /// Interaction logic for FootPedalSettingsControl.xaml
    /// </summary>
    public partial class FootPedalSettingsControl : UserControl
    {
        #region ViewModel
        /// <summary>
        /// The registered name must match the ViewModel wrapper property, because XAML and bindings
        /// look the property up by that string.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(FootPedalSettingsViewModel),
                typeof(FootPedalSettingsControl));
        public FootPedalSettingsViewModel ViewModel
        {
            get { return (FootPedalSettingsViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        #endregion
        public FootPedalSettingsControl()
        {
            this.InitializeComponent();
        }
    }
}
