/*
 * Holds the contact form's input and works out whether it can be submitted. Setters raise
 * PropertyChanged through OnPropertyChanged, which recomputes CanSubmit after Email or PhoneNumber
 * changes. A change to CanSubmit then makes the SubmitCommand raise CanExecuteChanged so that
 * bound buttons update. Running the command calls OnSubmit, which invokes the Submitted delegate.
 */
using System;
using System.ComponentModel;
using Solridex.InSync.Windows.Tickets.Commands;

namespace Solridex.InSync.Windows.Tickets.ViewModels
{
	public class ContactViewModel : INotifyPropertyChanged
	{
		public ContactViewModel()
		{			
			// The command is created here so it exists before any property change reaches the
			// CanExecuteChanged call below.
			Submit = new SubmitCommand(this);
		}

		public EventHandler Submitted;

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

			if (propertyName == nameof(Email))
			{
				// Either field alone is enough. For example, Email "  " with PhoneNumber "12345"
				// gives true, while both blank or null gives false.
				CanSubmit = IsValidEmail() || IsValidPhoneNumber();
			}
			else if (propertyName == nameof(PhoneNumber))
			{
				CanSubmit = IsValidEmail() || IsValidPhoneNumber();
			}
            else if (propertyName == nameof(CanSubmit))
            {
                // CanSubmit changes only when its value differs, so the command notifies bindings
                // only on real transitions.
                Submit.OnCanExecuteChanged();
            }
		}

        public void OnSubmit()
        {
            // Submitted is a public delegate field; with nothing attached, submitting does
            // nothing.
            Submitted?.Invoke(this, EventArgs.Empty);
        }

        #region Helper Methods

        private bool IsValidEmail()
        {
            return !string.IsNullOrWhiteSpace(Email);
        }

        private bool IsValidPhoneNumber()
        {
            return !string.IsNullOrWhiteSpace(PhoneNumber);
        }

        #endregion

        #region Properties

        private string _Email;

		public string Email
		{
			get
			{
				return _Email;
			}
            set
            {
                if (_Email != value)
                {
                    _Email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }
        }

        private string _PhoneNumber;

		public string PhoneNumber
		{
			get
			{
				return _PhoneNumber;
			}
            set
            {
                if (_PhoneNumber != value)
                {
                    _PhoneNumber = value;
                    OnPropertyChanged(nameof(PhoneNumber));
                }
            }
		}

		private string _Comment;

		public string Comment
		{
			get
			{
				return _Comment;
			}
            set
            {
                if (_Comment != value)
                {
                    _Comment = value;
                    OnPropertyChanged(nameof(Comment));
                }
            }
        }

		/// <summary>
		/// Null until Email or PhoneNumber first changes, and then always true or false.
		/// </summary>
		private bool? _CanSubmit;

		public bool? CanSubmit
		{
			get
			{
				return _CanSubmit;
			}
			set
			{
				if (_CanSubmit != value)
				{
					_CanSubmit = value;
					OnPropertyChanged(nameof(CanSubmit));
				}
			}
		}

		private SubmitCommand _Submit;

		public SubmitCommand Submit
		{
			get
			{
				return _Submit;
			}
			set
			{
				if (_Submit != value)
				{
					_Submit = value;
					OnPropertyChanged(nameof(Submit));
				}
			}
		}

        #endregion
    }
}
