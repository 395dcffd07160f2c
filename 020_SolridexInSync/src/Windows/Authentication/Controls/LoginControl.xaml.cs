/*
 * Hosts the login form and hands the typed password to the bound AuthenticationViewModel as a
 * SecureString. WPF's PasswordBox does not expose its password as a bindable property, so the
 * value is pushed from code.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Authentication.ViewModels;

namespace Solridex.InSync.Windows.Authentication.Controls
{
    /// <summary>
    /// Interaction logic for LoginControl.xaml
    /// </summary>
    public partial class LoginControl : UserControl
    {
        /// <summary>
        /// Registered without default metadata, so the value is null until the host sets or binds
        /// it.
        /// </summary>
        public static readonly DependencyProperty AuthenticationViewModelProperty =
            DependencyProperty.Register("AuthenticationViewModel",
            typeof(AuthenticationViewModel),
            typeof(LoginControl));

        public AuthenticationViewModel AuthenticationViewModel
        {
            get { return (AuthenticationViewModel)this.GetValue(AuthenticationViewModelProperty); }
            set { this.SetValue(AuthenticationViewModelProperty, value); }
        }

        public LoginControl()
        {
            InitializeComponent();
        }

        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Typing before a view model is attached is ignored rather than throwing.
            if (this.AuthenticationViewModel == null)
            {
                return;
            }

            // Replaces the view model's password on every change, so it always reflects the box's
            // current contents.
            this.AuthenticationViewModel.Password = this.textBoxPassword.SecurePassword;
        }
    }
}
