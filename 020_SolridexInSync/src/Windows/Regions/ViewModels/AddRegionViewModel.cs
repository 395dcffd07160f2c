/*
 * Bindable state for adding a region: an identifier, a name, an address, the resulting
 * ServerViewModel, add and cancel commands, and a done flag. Each setter compares the new value
 * with the stored one and raises PropertyChanged with the property's name only when they differ,
 * so assigning the same value again is silent. The commands are assigned from outside; nothing
 * here creates or runs them.
 */
using System.ComponentModel;
using System.Windows.Input;
using Solridex.InSync.ViewModels;
using Solridex.WpfPatterns;

namespace Solridex.InSync.Windows.Regions.ViewModels
{
    /// <summary>
    /// Implementing ICanBeDone lets this view model be passed as the target of
    /// WindowExtensions.ShowDialogAsync, which waits for it to be done and then closes the dialog.
    /// </summary>
    public class AddRegionViewModel : INotifyPropertyChanged, ICanBeDone
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and the call is skipped.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Properties

		private bool _IsDone;

		/// <summary>
		/// IsDone marks the add operation as finished; changing it raises PropertyChanged like the
		/// other properties.
		/// </summary>
		public bool IsDone
		{
			get
			{
				return _IsDone;
			}
			set
			{
				if (_IsDone != value)
				{
					_IsDone = value;
					OnPropertyChanged("IsDone");
				}
			}
		}

        private string _Id;

        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // String inequality compares contents, so assigning an equal string held in a
                // different instance raises no notification.
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private string _Name;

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

        private string _Address;

        public string Address
        {
            get
            {
                return _Address;
            }
            set
            {
                if (_Address != value)
                {
                    _Address = value;
                    OnPropertyChanged("Address");
                }
            }
        }
        private ServerViewModel _Server;

        /// <summary>
        /// Server holds the region's server view model; how it is filled depends on the code that
        /// assigns it.
        /// </summary>
        public ServerViewModel Server
        {
            get
            {
                return _Server;
            }
            set
            {
                if (_Server != value)
                {
                    _Server = value;
                    OnPropertyChanged("Server");
                }
            }
        }

        private ICommand _AddCommand;

        /// <summary>
        /// AddCommand and CancelCommand only store what the caller supplies. They stay null until
        /// assigned, and a binding to them receives a notification when they change.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return _AddCommand;
            }
            set
            {
                if (_AddCommand != value)
                {
                    _AddCommand = value;
                    OnPropertyChanged("AddCommand");
                }
            }
        }

        private ICommand _CancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                return _CancelCommand;
            }
            set
            {
                if (_CancelCommand != value)
                {
                    _CancelCommand = value;
                    OnPropertyChanged("CancelCommand");
                }
            }
        }
        #endregion
    }
}
