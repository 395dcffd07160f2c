/*
 * Keeps a change-password form's inner grid visible or collapsed to match the control's own
 * visibility, with Hidden treated as Collapsed. It also copies each of its three password boxes
 * into the bound AuthenticationViewModel as the user types. The view model arrives through the
 * AuthenticationViewModel dependency property. Each copy triggers the view model's credential
 * check.
 */
using System.Windows.Controls;
using System.Windows;

namespace Solridex.InSync.Windows.Authentication.Controls
{
    /// <summary>
    /// Interaction logic for ChangePasswordControl.xaml
    /// </summary>
    public partial class ChangePasswordControl : UserControl
    {
        public ChangePasswordControl ()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the visibility on to the grid. If the
        /// visibility is set to hidden, the control is treated
        /// as collapsed.
        /// </summary>
        protected override void OnPropertyChanged (DependencyPropertyChangedEventArgs e)
        {
            // The base call runs first so normal dependency-property handling completes before the
            // grid is adjusted.
            base.OnPropertyChanged(e);

            //
            // ON VISIBILITY PROPERTY CHANGED...
            //

            if (e.Property == UIElement.VisibilityProperty)
            {
                //
                // Default to Collapsed...
                //
                Visibility EffectiveVisibility = Visibility.Collapsed;

                //
                // Extract the new/proposed visibility...
                //
                if (e.NewValue != null)
                {
                    // A null new value keeps the Collapsed default.
                    EffectiveVisibility = (Visibility)e.NewValue;
                }

                //
                // Force Hidden to Collapsed (hiding doesn't make
                // sense for our UI controls...
                //
                if (EffectiveVisibility == Visibility.Hidden)
                {
                    // Collapsing the grid rather than the control means a Hidden control keeps its
                    // own Visibility, while the grid's content stops taking layout space.
                    EffectiveVisibility = Visibility.Collapsed;
                }

                //
                // Set the visibility...
                //
                this.ChangePasswordGrid.Visibility = EffectiveVisibility;
            }
        }
        /// <summary>
        /// Registered with a null default and no change callback, so assigning a view model does
        /// not push text already typed into the boxes.
        /// </summary>
        public static readonly DependencyProperty AuthenticationViewModelProperty =
             DependencyProperty.Register("AuthenticationViewModel", typeof(ViewModels.AuthenticationViewModel), typeof(ChangePasswordControl), new PropertyMetadata(null));
        public ViewModels.AuthenticationViewModel AuthenticationViewModel
        {
            get
            {
                return (ViewModels.AuthenticationViewModel)this.GetValue(ChangePasswordControl.AuthenticationViewModelProperty);
            }
            set
            {
                this.SetValue(ChangePasswordControl.AuthenticationViewModelProperty, value);
            }
        }
        #region Event Handlers
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Keystrokes made before a view model is bound are dropped here and are not copied
            // later unless the box changes again.
            if (AuthenticationViewModel == null) return;
            // The view model's Password setter re-runs its credential check, which can flip
            // UserCredentialsValid and PasswordCredentialsValid.
            AuthenticationViewModel.Password = this.currentPassword.SecurePassword;

        }
        private void NewPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (AuthenticationViewModel == null) return;
            // Feeds the second half of the check; PasswordCredentialsValid needs both this and
            // VerifyPassword to be non-empty.
            AuthenticationViewModel.NewPassword = this.newPassword.SecurePassword;
        }
        private void VerifyPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (AuthenticationViewModel == null) return;
            // Only presence is tested downstream; this value is never compared with NewPassword
            // here.
            AuthenticationViewModel.VerifyPassword = this.verifyPassword.SecurePassword;
        }

        #endregion
    }
}
