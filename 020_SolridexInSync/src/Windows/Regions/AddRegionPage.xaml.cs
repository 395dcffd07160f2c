/*
 * Gives the page an add-region view model as a dependency property for its layout to bind; the
 * page has no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Regions.ViewModels;

namespace Solridex.InSync.Windows.Regions
{
    /// <summary>
    /// Adding a region, as a page of the login window.
    /// </summary>
    public partial class AddRegionPage : Page
    {
        public AddRegionViewModel AddRegionViewModel { get => (AddRegionViewModel)GetValue(AddRegionViewModelProperty); set => SetValue(AddRegionViewModelProperty, value); }

        /// <summary>
        /// The registered name must equal the property name for bindings and GetValue to meet; the
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty AddRegionViewModelProperty = DependencyProperty.Register("AddRegionViewModel", typeof(AddRegionViewModel), typeof(AddRegionPage), new PropertyMetadata(null));

        public AddRegionPage()
        {
            InitializeComponent();
        }
    }
}
