/*
 * Exposes a FootPedalOperationViewModel on a WPF user control as a dependency property and loads
 * the control's markup in its constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
    /// <summary>
    /// Interaction logic for FootPedalButtonControl.xaml
    /// </summary>
    public partial class FootPedalButtonControl : UserControl
    {
        #region ViewModel
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(FootPedalOperationViewModel),
                typeof(FootPedalButtonControl));
        /// <summary>
        /// WPF bindings set the value through SetValue directly and skip this wrapper, so logic
        /// placed in the setter would not run for bound values.
        /// </summary>
        public FootPedalOperationViewModel ViewModel
        {
            get { return (FootPedalOperationViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        #endregion
        public FootPedalButtonControl()
        {
            this.InitializeComponent();
        }
    }
}
