using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Solridex.DataFlow;
using Solridex.InSync.ViewModels;
using Solridex.WpfPatterns;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    /// <summary>
    /// View Model for my account view.
    /// </summary>
    public class MyAccountInformationViewModel : INotifyPropertyChanged, IViewModelHasChanged, ICanBeDone
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when something is subscribed, so the setters work before a view
        /// binds. The name string must match the property exactly, or the binding never refreshes.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the failure of email change.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="tryAgain">whether to try again.</param>
        public void SetFailure(string errorMessage, bool tryAgain)
        {
            // Cleared before the message is set, so the spinner is already hidden when the error
            // appears.
            IsProcessing = false;

            if (tryAgain)
            {
                // A null errorMessage concatenates as empty, so the text becomes only the retry
                // sentence.
                ErrorMessage = errorMessage + " Please try to enter email again.";
            }
            else
            {
                // No retry hint is added. A null errorMessage leaves ErrorMessage null.
                ErrorMessage = errorMessage;
            }
        }

        private Uri _Id;
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public Uri Id
        {
            get
            {
                return _Id;
            }

            set
            {
                // Uri overloads equality, so an equal address in a new Uri instance raises no
                // notification.
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }


        private String _Email;
        /// <summary>
        /// Gets or sets the email to display.
        /// </summary>
        public String Email
        {
            get { return _Email; }

            set
            {
                // String != compares by value, so assigning identical text raises no notification.
                // Null and empty count as different.
                if (_Email != value)
                {
                    _Email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        private string _NewEmail;
        /// <summary>
        /// Gets or sets the email to change to.
        /// </summary>
        public string NewEmail
        {
            get
            {
                return _NewEmail;
            }

            set
            {
                if (_NewEmail != value)
                {
                    _NewEmail = value;
                    OnPropertyChanged("NewEmail");
                }
            }
        }

        private string _VerifyEmail;
        /// <summary>
        /// Gets or sets the email to verify.
        /// </summary>
        public string VerifyEmail
        {
            get
            {
                return _VerifyEmail;
            }

            set
            {
                if (_VerifyEmail != value)
                {
                    _VerifyEmail = value;
                    OnPropertyChanged("VerifyEmail");
                }
            }
        }

        /// <summary>
        /// Variable to store the maximum length of email.
        /// </summary>
        private int? _MaxEmailLength;

        /// <summary>
        /// If Property changed, refresh UI. (MaximumLength)
        /// </summary>
        public int? MaxEmailLength
        {
            get { return _MaxEmailLength; }

            set
            {
                if (_MaxEmailLength != value)
                {
                    _MaxEmailLength = value;
                    OnPropertyChanged("MaxEmailLength");
                }
            }
        }

        private bool? _EmailValid;
        /// <summary>
        /// Gets or sets if the email is valid.
        /// </summary>
        public bool? EmailValid
        {
            get
            {
                return _EmailValid;
            }

            set
            {
                // Null, true and false are three distinct values here. Going from null to false
                // notifies the view even though neither is true.
                if (_EmailValid != value)
                {
                    _EmailValid = value;
                    OnPropertyChanged("EmailValid");
                }
            }
        }

        private bool? _IsEmailNotVerified;
        /// <summary>
        /// Gets or sets if the email is not verified.
        /// </summary>
        public bool? IsEmailNotVerified
        {
            get
            {
                return _IsEmailNotVerified;
            }

            set
            {
                // Same tri-state rule as EmailValid. Null is neither verified nor unverified.
                if (_IsEmailNotVerified != value)
                {
                    _IsEmailNotVerified = value;
                    OnPropertyChanged("IsEmailNotVerified");
                }
            }
        }


        private string _EmailVerificationStatus;
        /// <summary>
        /// Gets or sets if the email is verified and display message.
        /// </summary>
        public string EmailVerificationStatus
        {
            get
            {
                return _EmailVerificationStatus;
            }

            set
            {
                if (_EmailVerificationStatus != value)
                {
                    _EmailVerificationStatus = value;
                    OnPropertyChanged("EmailVerificationStatus");
                }
            }
        }

        private UserSessionViewModel _UserSession;
        /// <summary>
        /// Gets or sets the user session.
        /// </summary>
        public UserSessionViewModel UserSession
        {
            get
            {
                return _UserSession;
            }

            set
            {
                // Compared with !=, so a different instance raises a notification even if its
                // contents match.
                if (_UserSession != value)
                {
                    _UserSession = value;
                    OnPropertyChanged("UserSession");
                }
            }
        }

        private bool _ShowResendVerification;
        /// <summary>
        /// Gets or sets whether resend verification link button will be visible.
        /// </summary>
        public bool ShowResendVerification
        {
            get
            {
                return _ShowResendVerification;
            }

            set
            {
                if (_ShowResendVerification != value)
                {
                    _ShowResendVerification = value;
                    OnPropertyChanged("ShowResendVerification");
                }
            }
        }



        private System.Windows.Input.ICommand _UpdateEmail;
        /// <summary>
        /// Gets or sets update email.
        /// </summary>
        public System.Windows.Input.ICommand UpdateEmail
        {
            get
            {
                return _UpdateEmail;
            }

            set
            {
                // ICommand is an interface, so this compares references. Assigning a new command
                // object always notifies, even if it does the same thing.
                if (_UpdateEmail != value)
                {
                    _UpdateEmail = value;
                    OnPropertyChanged("UpdateEmail");
                }
            }
        }


        private System.Windows.Input.ICommand _ResendVerificationEmail;
        /// <summary>
        /// Gets or sets resend verification email.
        /// </summary>
        public System.Windows.Input.ICommand ResendVerificationEmail
        {
            get
            {
                return _ResendVerificationEmail;
            }

            set
            {
                if (_ResendVerificationEmail != value)
                {
                    _ResendVerificationEmail = value;
                    OnPropertyChanged("ResendVerificationEmail");
                }
            }
        }

        private System.Windows.Input.ICommand _CancelUpdateEmail;
        /// <summary>
        /// Gets or sets cancel update.
        /// </summary>
        public System.Windows.Input.ICommand CancelUpdateEmail
        {
            get
            {
                return _CancelUpdateEmail;
            }

            set
            {
                if (_CancelUpdateEmail != value)
                {
                    _CancelUpdateEmail = value;
                    OnPropertyChanged("CancelUpdateEmail");
                }
            }
        }

        /// <summary>
        /// Unlike EmailUpdateSucceeded, this flag can be null, and null notifies differently from
        /// false.
        /// </summary>
        private bool? _CanUpdateEmail;
        /// <summary>
        /// Gets or sets whether can update email or not.
        /// </summary>
        public bool? CanUpdateEmail
        {
            get
            {
                return _CanUpdateEmail;
            }

            set
            {
                if (_CanUpdateEmail != value)
                {
                    _CanUpdateEmail = value;
                    OnPropertyChanged("CanUpdateEmail");
                }
            }
        }

        private Boolean _EmailUpdateSucceeded;
        /// <summary>
        /// Gets or sets whether update email has succeeded.
        /// </summary>
        public Boolean EmailUpdateSucceeded
        {
            get
            {
                return _EmailUpdateSucceeded;
            }

            set
            {
                // Assigning the same value twice raises only one notification. A view that reacts
                // to each success attempt must not rely on repeated sets.
                if (_EmailUpdateSucceeded != value)
                {
                    _EmailUpdateSucceeded = value;
                    OnPropertyChanged("EmailUpdateSucceeded");
                }
            }
        }


        Source<MyAccountInformationViewModel> selfSource = new Source<MyAccountInformationViewModel>();

        private Boolean _IsDone;
        /// <summary>
        /// Gets or sets whether to close the window.
        /// </summary>
        public Boolean IsDone
        {
            get
            {
                return _IsDone;
            }

            set
            {
                // Only the change from false to true, or back, is announced. Setting true again
                // raises nothing.
                if (_IsDone != value)
                {
                    _IsDone = value;
                    OnPropertyChanged("IsDone");
                }
            }
        }

        private bool? _IsProcessing;
        /// <summary>
        /// Gets or sets whether to show the loading spinner.
        /// </summary>
        public bool? IsProcessing
        {
            get
            {
                return _IsProcessing;
            }

            set
            {
                // SetFailure always sets this to false. Any other value, including null, becomes
                // false there and notifies the view.
                if (_IsProcessing != value)
                {
                    _IsProcessing = value;
                    OnPropertyChanged("IsProcessing");
                }
            }
        }

        private bool _HasChanged;
        /// <summary>
        /// Gets or sets whether the data has been altered in the UI.
        /// </summary>

        public bool HasChanged
        {
            get
            {
                return _HasChanged;
            }

            set
            {
                // Only a real change is announced, so setting it repeatedly while editing raises
                // one notification.
                if (_HasChanged != value)
                {
                    _HasChanged = value;
                    OnPropertyChanged("HasChanged");
                }
            }
        }


        private string _ErrorMessage;
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }

            set
            {
                // Replacing a message with identical text raises no notification, so the view
                // keeps showing the same message.
                if (_ErrorMessage != value)
                {
                    _ErrorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }
    }
}
