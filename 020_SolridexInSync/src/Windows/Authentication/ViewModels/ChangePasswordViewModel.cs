/*
 * Extends the authentication form state with change-password commands and availability flags. It
 * overrides OnPropertyChanged so that CanChangePassword is recomputed whenever
 * PasswordCredentialsValid or IsProcessing change. Because the base method runs first, the
 * credential check has already updated the flags before the switch reads them. The commands and
 * CanCancel are only stored and announced; callers assign them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Solridex.InSync.Windows.Authentication.ViewModels
{
    public class ChangePasswordViewModel : AuthenticationViewModel, WpfPatterns.ICanBeDone, INotifyPropertyChanged
    {
        private ICommand _ChangePassword;
        private ICommand _Cancel;
        private Nullable<bool> _CanCancel;
        private Nullable<bool> _CanChangePassword;
        private bool _PasswordChangeSucceeded = false;

        private bool _IsDone = false;

        public ChangePasswordViewModel()
        {
            // The base constructor already made this false. Its first assignment set
            // PasswordCredentialsValid to false, which reached the override below and moved
            // CanChangePassword from null to false, so this assignment is a no-op.
            this.CanChangePassword = false;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // Must come first: it raises the event and runs CheckCredentials, whose flag changes
            // re-enter this method.
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case "PasswordCredentialsValid":
                    // A command is available only when the password fields are complete and no
                    // operation is running. For example, valid true with IsProcessing true gives
                    // false; a null flag counts as false for validity and as not processing.
                    this.CanChangePassword = PasswordCredentialsValid.GetValueOrDefault(false) &&
                        !this.IsProcessing.GetValueOrDefault(false);
                    break;

                case "IsProcessing":
                    this.CanChangePassword = PasswordCredentialsValid.GetValueOrDefault(false) &&
                        !this.IsProcessing.GetValueOrDefault(false);
                    break;

                default:
                    break;
            }
        }

        public ICommand ChangePassword
        {
            get { return _ChangePassword; }
            set
            {
                if (_ChangePassword != value)
                {
                    _ChangePassword = value;
                    this.OnPropertyChanged("ChangePassword");
                }
            }
        }

        public ICommand Cancel
        {
            get { return _Cancel; }
            set
            {
                if (_Cancel != value)
                {
                    _Cancel = value;
                    this.OnPropertyChanged("Cancel");
                }
            }
        }

        /// <summary>
        /// Not derived from other state; it stays null until a caller sets it.
        /// </summary>
        public Nullable<bool> CanCancel
        {
            get { return _CanCancel; }
            set
            {
                if (_CanCancel != value)
                {
                    _CanCancel = value;
                    this.OnPropertyChanged("CanCancel");
                }
            }
        }

        public Nullable<bool> CanChangePassword
        {
            get { return _CanChangePassword; }
            set
            {
                if (_CanChangePassword != value)
                {
                    _CanChangePassword = value;
                    this.OnPropertyChanged("CanChangePassword");
                }
            }
        }

        public bool PasswordChangeSucceeded
        {
            get { return _PasswordChangeSucceeded; }
            set
            {
                if (_PasswordChangeSucceeded != value)
                {
                    _PasswordChangeSucceeded = value;
                    this.OnPropertyChanged("PasswordChangeSucceeded");
                }
            }
        }

        /// <summary>
        /// Set only from outside; nothing in this class marks itself done, unlike LoginViewModel.
        /// </summary>
        public bool IsDone
        {
            get { return _IsDone; }
            set
            {
                if (_IsDone != value)
                {
                    _IsDone = value;
                    this.OnPropertyChanged("IsDone");
                }
            }
        }
    }
}
