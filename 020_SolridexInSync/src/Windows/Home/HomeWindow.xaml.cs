using System.Windows;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home
{
    /// <summary>
    /// The home window: its tabs (home, dictation log, connected devices, options and record) show
    /// the parts of the home controller view model.
    /// </summary>
    public partial class HomeWindow : Window
    {
        public static readonly DependencyProperty HomeControllerViewModelProperty =
            DependencyProperty.Register(nameof(HomeControllerViewModel), typeof(HomeControllerViewModel), typeof(HomeWindow));

        public HomeControllerViewModel HomeControllerViewModel
        {
            get => (HomeControllerViewModel)GetValue(HomeControllerViewModelProperty);
            set => SetValue(HomeControllerViewModelProperty, value);
        }

        public HomeWindow()
        {
            InitializeComponent();
        }
    }
}
