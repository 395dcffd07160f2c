/*
 * Hosts a PACSFieldViewModel in a WPF window: the caller supplies the view model through a
 * dependency property that XAML bindings can read, and the click handler closes the window. The
 * constructor loads the markup, so named elements exist only after it runs.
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
    /// Interaction logic for PACSFieldWindow.xaml
    /// </summary>
    public partial class PACSFieldWindow : Window
    {
        /// <summary>
        /// Registered without metadata, so an unset property reads as null and setting it triggers
        /// no change callback.
        /// </summary>
        public static readonly DependencyProperty PACSFieldViewModelProperty =
            DependencyProperty.Register(nameof(PACSFieldViewModel), typeof(PACSFieldViewModel), typeof(PACSFieldWindow));

        public PACSFieldViewModel PACSFieldViewModel
        {
            // SetValue rejects values that are not PACSFieldViewModel, so this cast only ever sees
            // that type or null.
            get => (PACSFieldViewModel)GetValue(PACSFieldViewModelProperty);
            set => SetValue(PACSFieldViewModelProperty, value);
        }

        
        public PACSFieldWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sender and event data are ignored, so any control wired to this handler closes the
        /// window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
