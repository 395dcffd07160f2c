/*
 * Code-behind for the add-region window, which only adds an AddRegionViewModel dependency property
 * so that bindings can reach the view model; the property stays null until a caller assigns it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Solridex.InSync.Windows.Regions.ViewModels;

namespace Solridex.InSync.Windows.Regions
{
    public partial class AddRegionWindow : Window
    {
        public AddRegionViewModel AddRegionViewModel { get => (AddRegionViewModel)GetValue(AddRegionViewModelProperty); set => SetValue(AddRegionViewModelProperty, value); }

        public static readonly DependencyProperty AddRegionViewModelProperty = DependencyProperty.Register("AddRegionViewModel", typeof(AddRegionViewModel), typeof(AddRegionWindow), new PropertyMetadata(null));

        public AddRegionWindow()
        {
            InitializeComponent();
        }
    }
}
