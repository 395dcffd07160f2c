/*
 * Contact form window that exposes a ContactViewModel dependency property for bindings. Its click
 * handler only closes the window; submitting is left to the view model's command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Solridex.InSync.Windows.Tickets.ViewModels;

namespace Solridex.InSync.Windows.Tickets
{
    public partial class ContactWindow : Window
    {
        public ContactViewModel ContactViewModel { get => (ContactViewModel)GetValue(ContactViewModelProperty); set => SetValue(ContactViewModelProperty, value); }

        public static readonly DependencyProperty ContactViewModelProperty = DependencyProperty.Register("ContactViewModel", typeof(ContactViewModel), typeof(ContactWindow), new PropertyMetadata(null));

        public ContactWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the window without reading the form or invoking Submitted.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
