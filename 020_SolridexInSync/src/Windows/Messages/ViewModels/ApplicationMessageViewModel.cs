/*
 * Holds the strings and the nullable shutdown flag that a message window binds to. Every setter
 * stores a value only when it differs from the current one and then raises PropertyChanged with
 * that property's name. Bound controls therefore refresh on real changes, and reassigning an equal
 * value raises nothing. ShutDown is only stored here and is not read by this class.
 */
using Solridex.InSync.Common;
using System.ComponentModel;

namespace Solridex.InSync.Windows.Messages.ViewModels
{
	public class ApplicationMessageViewModel : INotifyPropertyChanged
	{
		#region Visual Members

		private string _Title;
		private string _HeaderText;
		private string _VersionNumber;
		private string _Message;
		private string _CommandLink;
		private string _CommandNote;
		private string _ButtonCaption;
		/// <summary>
		/// Nullable, so "not set" (null) stays distinct from an explicit false.
		/// </summary>
		private bool? _ShutDown;
		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The string passed must match the property name exactly, because WPF bindings match on
		/// it. The null check skips raising the event when nobody is subscribed.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The title
		/// </summary>
		public string Title
		{
			get
			{
				return _Title;
			}
			set
			{
				// String inequality compares by value, so assigning an equal string with different
				// identity raises no notification.
				if (_Title != value)
				{
					_Title = value;
					OnPropertyChanged("Title");
				}
			}
		}

		public string HeaderText
		{
			get
			{
				return _HeaderText;
			}
			set
			{
				if (_HeaderText != value)
				{
					_HeaderText = value;
					OnPropertyChanged("HeaderText");
				}
			}
		}

		public string VersionNumber
		{
			get
			{
				return _VersionNumber;
			}
			set
			{
				if (_VersionNumber != value)
				{
					_VersionNumber = value;
					OnPropertyChanged("VersionNumber");
				}
			}
		}

		public string Message
		{
			get
			{
				return _Message;
			}
			set
			{
				if (_Message != value)
				{
					_Message = value;
					OnPropertyChanged("Message");
				}
			}
		}

		public string CommandLink
		{
			get
			{
				return _CommandLink;
			}
			set
			{
				if (_CommandLink != value)
				{
					_CommandLink = value;
					OnPropertyChanged("CommandLink");
				}
			}
		}

		public string CommandNote
		{
			get
			{
				return _CommandNote;
			}
			set
			{
				if (_CommandNote != value)
				{
					_CommandNote = value;
					OnPropertyChanged("CommandNote");
				}
			}
		}

		public string ButtonCaption
		{
			get
			{
				return _ButtonCaption;
			}
			set
			{
				if (_ButtonCaption != value)
				{
					_ButtonCaption = value;
					OnPropertyChanged("ButtonCaption");
				}
			}
		}


		public bool? ShutDown
		{
			get
			{
				return _ShutDown;
			}
			set
			{
				// Lifted comparison on bool?: changing from null to false counts as a change,
				// while null to null does not.
				if (_ShutDown != value)
				{
					_ShutDown = value;
					OnPropertyChanged("ShutDown");
				}
			}
		}


		#endregion
	}
}
