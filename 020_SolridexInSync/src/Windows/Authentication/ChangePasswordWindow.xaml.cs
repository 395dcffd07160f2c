/*
 * Code-behind for a WPF window that exposes its view model as a bindable dependency property and
 * focuses the current-password box on load.
 */
using System.Windows;
using Solridex.InSync.Windows.Authentication.ViewModels;

namespace Solridex.InSync.Windows.Authentication
{
    public partial class ChangePasswordWindow
    {
        public ChangePasswordViewModel ChangePasswordViewModel
        {
            get => (ChangePasswordViewModel)GetValue(ChangePasswordViewModelProperty);
            set => SetValue(ChangePasswordViewModelProperty, value);
        }

        /// <summary>
        /// The default is null, so the getter returns null until a view model is assigned.
        /// </summary>
        public static readonly DependencyProperty ChangePasswordViewModelProperty =
            DependencyProperty.Register("ChangePasswordViewModel", typeof(ChangePasswordViewModel),
                typeof(ChangePasswordWindow), new PropertyMetadata(null));

        public ChangePasswordWindow()
        {
            InitializeComponent();
        }

        void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Focus is set here rather than in the constructor, because the element must be loaded
            // to accept focus.
            PasswordControl.currentPassword.Focus();
        }

    }
}
