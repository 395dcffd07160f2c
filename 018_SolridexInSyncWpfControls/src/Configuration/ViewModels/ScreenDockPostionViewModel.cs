using System;
using System.ComponentModel;

namespace Solridex.InSync.Wpf.Configuration.ViewModels
{
	/// <summary>
	/// One choice of screen dock position: the text shown and the position it stands for.
	/// </summary>
	public class ScreenDockPostionViewModel : INotifyPropertyChanged
	{
		private string _Name;
		private Enum _Value;

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				if (_Name != value)
				{
					_Name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public Enum Value
		{
			get
			{
				return _Value;
			}
			set
			{
				if (!Equals(_Value, value))
				{
					_Value = value;
					OnPropertyChanged("Value");
				}
			}
		}
	}
}
