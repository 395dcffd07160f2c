/*
 * Shows an OptionsViewModel in a WPF window that asks about saving options. The view model lives
 * in WPF's property system rather than in a field, so XAML can bind to it and it can be set before
 * or after the window is shown. A click handler closes the window.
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
    /// Interaction logic for SaveOptionsPromptWindow.xaml
    /// </summary>
    public partial class SaveOptionsPromptWindow : Window
    {
        /// <summary>
        /// With no metadata given, the value defaults to null until a caller assigns it.
        /// </summary>
        public static readonly DependencyProperty OptionsViewModelProperty =
            DependencyProperty.Register(nameof(OptionsViewModel), typeof(OptionsViewModel), typeof(SaveOptionsPromptWindow));

        public OptionsViewModel OptionsViewModel
        {
            // Returns null when nothing has been assigned, so bindings need to tolerate a missing
            // view model.
            get => (OptionsViewModel)GetValue(OptionsViewModelProperty);
            set => SetValue(OptionsViewModelProperty, value);
        }

        
        public SaveOptionsPromptWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window closes the same way whichever button raised the event.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
