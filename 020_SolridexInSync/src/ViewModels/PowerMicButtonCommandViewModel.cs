/*
 * Holds a microphone button value and its display name, and raises PropertyChanged when either
 * setter stores a different value.
 */
namespace Solridex.InSync.ViewModels
{
	using Solridex.InSync.Subsystems.MicrophoneManagement;
	using System.ComponentModel;

	public class PowerMicButtonCommandViewModel : INotifyPropertyChanged
	{
		#region Fields

		private MicrophoneButton _Value;

		private string _DisplayName;

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Methods

		private void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local first, so a subscriber removed after the null check
			// cannot make the call fail.
			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region Properties

		public MicrophoneButton Value
		{
			get => _Value;

			set
			{
				if (_Value != value)
				{
					_Value = value;
					OnPropertyChanged("Value");
				}
			}
		}

		public string DisplayName
		{
			get => _DisplayName;

			set
			{
				if (_DisplayName != value)
				{
					_DisplayName = value;
					OnPropertyChanged("DisplayName");
				}
			}
		}

		#endregion
	}
}
