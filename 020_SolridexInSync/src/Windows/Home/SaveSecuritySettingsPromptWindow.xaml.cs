/*
 * Shows a SecuritySettingsViewModel in a WPF window that asks about saving security settings. A
 * caller assigns the view model through a dependency property, bindings in the markup read it from
 * there, and a click handler closes the window. The window holds no other state, and the
 * constructor only loads the markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Packages;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Wpf.Controls;
using Solridex.InSync.Wpf.ValueConverters;

namespace Solridex.InSync.Windows.Home
{
    /// <summary>
    /// Interaction logic for SaveSecuritySettingsPromptWindow.xaml
    /// </summary>
    public partial class SaveSecuritySettingsPromptWindow : Window
    {
        /// <summary>
        /// No default value or change callback is registered, so the property starts as null and
        /// assignments have no side effects here.
        /// </summary>
        public static readonly DependencyProperty SecuritySettingsViewModelProperty =
            DependencyProperty.Register(nameof(SecuritySettingsViewModel), typeof(SecuritySettingsViewModel), typeof(SaveSecuritySettingsPromptWindow));

        public SecuritySettingsViewModel SecuritySettingsViewModel
        {
            // Reading before any assignment yields null rather than a new view model.
            get => (SecuritySettingsViewModel)GetValue(SecuritySettingsViewModelProperty);
            set => SetValue(SecuritySettingsViewModelProperty, value);
        }


        public SaveSecuritySettingsPromptWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler does not check which control was clicked before closing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
