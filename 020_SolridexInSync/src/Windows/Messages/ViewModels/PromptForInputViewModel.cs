/*
 * Backs the input prompt by holding the title, the header and the typed text. It derives HasInput
 * from that text, and setters raise PropertyChanged only on real changes. OnPropertyChanged also
 * recomputes HasInput whenever Input changes, and that raises its own notification.
 */
using Solridex.InSync.Common;
using System;
using System.ComponentModel;

namespace Solridex.InSync.Windows.Messages.ViewModels
{
	public class PromptForInputViewModel : INotifyPropertyChanged
	{
		#region Visual Members

		private string _Title;
		private string _HeaderText;
		private string _Input;
		/// <summary>
		/// Starts as null, meaning not yet evaluated, and becomes true or false only after Input
		/// first changes.
		/// </summary>
		private bool? _HasInput = null;
		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
			// Runs after subscribers have heard about Input. For example, "  " gives HasInput
			// false and "abc" gives true. Setting HasInput calls back into this method with
			// "HasInput", which does not match, so the recursion ends there.
			if (propertyName == "Input")
			{
				HasInput = !String.IsNullOrWhiteSpace(Input);
			}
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



		public string Input
		{
			get { return _Input; }
			set
			{
				if (_Input != value)
				{
					_Input = value;
					OnPropertyChanged("Input");
				}
			}
		}


		public bool? HasInput
		{
			get { return _HasInput; }
			set
			{
				if (_HasInput != value)
				{
					_HasInput = value;
					OnPropertyChanged("HasInput");
				}
			}
		}




		#endregion
	}
}
