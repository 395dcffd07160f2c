/*
 * View model for choosing a default document type, a default location and favorite items, with
 * change notification for data binding. OnPropertyChanged raises the event and then reacts to
 * three properties. Setting UserSession rebuilds both choice lists from the cache's "none" entries
 * plus the user's available items, and resets both defaults to "none". A default document type
 * that carries its own location forces that location as the default and turns off location
 * editing. Any change to either default sets HasChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.Home.ViewModels
{
	public class MyFavoritesViewModel : INotifyPropertyChanged, IViewModelHasChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		CacheManagementSubsystem cache;

		public MyFavoritesViewModel(CacheManagementSubsystem cache)
		{
			this.cache = cache;
			HasChanged = false;
		}

		/// <summary>
		/// Every setter comes through here, so the branches below run after subscribers have
		/// already seen the new value.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

			// A user-picked location is overwritten whenever the document type has its own. For
			// example, with type location L and a user pick of M, the setter raises
			// DefaultLocation, this branch sets L, and the branch runs again with L. The equality
			// guard in the setter then stops the loop.
			if(propertyName == nameof(DefaultLocation))
			{
				if(DefaultDocumentType != null && DefaultDocumentType.Location != null)
					DefaultLocation = DefaultDocumentType.Location;

				// This is false when no document type is chosen and true only for a type without
				// its own location. It stays null until the first default change.
				CanChangeLocation = DefaultDocumentType != null && DefaultDocumentType.Location == null;
				// This also fires for the resets done by the UserSession branch, not only for user
				// edits.
				HasChanged = true;
			}

			if(propertyName == nameof(DefaultDocumentType))
			{
				if(DefaultDocumentType != null && DefaultDocumentType.Location != null)
					DefaultLocation = DefaultDocumentType.Location;

				CanChangeLocation = DefaultDocumentType != null && DefaultDocumentType.Location == null;
				HasChanged = true;
			}

			if(propertyName == nameof(UserSession))
			{
				List<DocumentTypeViewModel> documentTypes = new List<DocumentTypeViewModel>();
				List<LocationViewModel> locations = new List<LocationViewModel>();

				// The cache supplies the "none" items as real entries, so they can be bound and
				// selected like any other choice.
				DocumentTypeViewModel noneDt = cache.GetDocumentType(Common.Uris.None);
				LocationViewModel noneLoc = cache.GetLocation(Common.Uris.None);

				// Add placeholders for "none" option.
				documentTypes.Add(noneDt);
				locations.Add(noneLoc);

				// With no session, each list holds only its "none" entry.
				if(UserSession != null)
				{
					UserViewModel user = UserSession.User;
					documentTypes.AddRange(user.AvailableDocumentTypes);
					locations.AddRange(user.AvailableLocations);
				}

				// The lists are sorted by Name, so the "none" entry is placed by its name and is
				// not pinned to the top.
				DocumentTypes = new ObservableCollection<DocumentTypeViewModel>(documentTypes.OrderBy(i => i.Name));
				Locations = new ObservableCollection<LocationViewModel>(locations.OrderBy(i => i.Name));

				// The defaults are reset only after the lists are replaced, so the selections are
				// items from the new lists. Each assignment runs its own branch above.
				DefaultDocumentType = noneDt;
				DefaultLocation = noneLoc;
			}
		}

		private bool? _CanChangeLocation;
		public bool? CanChangeLocation
		{
			get { return _CanChangeLocation; }
			set
			{
				if(_CanChangeLocation != value)
				{
					_CanChangeLocation = value;
					OnPropertyChanged("CanChangeLocation");
				}
			}
		}

		private LocationViewModel _DefaultLocation;
		public LocationViewModel DefaultLocation
		{
			get { return _DefaultLocation; }
			set
			{
				// Assigning the current value raises nothing. This is what ends the re-entrant
				// updates from the DefaultLocation branch.
				if(_DefaultLocation != value)
				{
					_DefaultLocation = value;
					OnPropertyChanged("DefaultLocation");
				}
			}
		}

		private ObservableCollection<LocationViewModel> _Locations;
		public ObservableCollection<LocationViewModel> Locations
		{
			get { return _Locations; }
			set
			{
				if(_Locations != value)
				{
					_Locations = value;
					OnPropertyChanged("Locations");
				}
			}
		}

		/// <summary>
		/// The favorite collections are assigned by the owner. No branch in OnPropertyChanged
		/// reacts to them.
		/// </summary>
		private ObservableCollection<SelectableOptionViewModel<LocationViewModel>> _FavoriteLocations;
		public ObservableCollection<SelectableOptionViewModel<LocationViewModel>> FavoriteLocations
		{
			get { return _FavoriteLocations; }
			set
			{
				if(_FavoriteLocations != value)
				{
					_FavoriteLocations = value;
					OnPropertyChanged("FavoriteLocations");
				}
			}
		}
		private DocumentTypeViewModel _DefaultDocumentType;
		public DocumentTypeViewModel DefaultDocumentType
		{
			get { return _DefaultDocumentType; }
			set
			{
				if(_DefaultDocumentType != value)
				{
					_DefaultDocumentType = value;
					OnPropertyChanged("DefaultDocumentType");
				}
			}
		}

		private ObservableCollection<DocumentTypeViewModel> _DocumentTypes;
		public ObservableCollection<DocumentTypeViewModel> DocumentTypes
		{
			get { return _DocumentTypes; }
			set
			{
				if(_DocumentTypes != value)
				{
					_DocumentTypes = value;
					OnPropertyChanged("DocumentTypes");
				}
			}
		}

		private ObservableCollection<SelectableOptionViewModel<DocumentTypeViewModel>> _FavoriteDocumentTypes;
		public ObservableCollection<SelectableOptionViewModel<DocumentTypeViewModel>> FavoriteDocumentTypes
		{
			get { return _FavoriteDocumentTypes; }
			set
			{
				if(_FavoriteDocumentTypes != value)
				{
					_FavoriteDocumentTypes = value;
					OnPropertyChanged("FavoriteDocumentTypes");
				}
			}
		}

		private UserSessionViewModel _UserSession;
		public UserSessionViewModel UserSession
		{
			get { return _UserSession; }
			set
			{
				if(_UserSession != value)
				{
					_UserSession = value;
					OnPropertyChanged("UserSession");
				}
			}
		}

		/// <summary>
		/// This class never creates these commands; the owner must assign them before the bound
		/// controls can act.
		/// </summary>
		private ICommand _SelectAllFavoriteDocumentTypes;
		public ICommand SelectAllFavoriteDocumentTypes
		{
			get { return _SelectAllFavoriteDocumentTypes; }
			set
			{
				if(_SelectAllFavoriteDocumentTypes != value)
				{
					_SelectAllFavoriteDocumentTypes = value;
					OnPropertyChanged("SelectAllFavoriteDocumentTypes");
				}
			}
		}

		private ICommand _DeselectAllFavoriteDocumentTypes;
		public ICommand DeselectAllFavoriteDocumentTypes
		{
			get { return _DeselectAllFavoriteDocumentTypes; }
			set
			{
				if(_DeselectAllFavoriteDocumentTypes != value)
				{
					_DeselectAllFavoriteDocumentTypes = value;
					OnPropertyChanged("DeselectAllFavoriteDocumentTypes");
				}
			}
		}

		private ICommand _SelectAllFavoriteLocations;
		public ICommand SelectAllFavoriteLocations
		{
			get { return _SelectAllFavoriteLocations; }
			set
			{
				if(_SelectAllFavoriteLocations != value)
				{
					_SelectAllFavoriteLocations = value;
					OnPropertyChanged("SelectAllFavoriteLocations");
				}
			}
		}

		private ICommand _DeselectAllFavoriteLocations;
		public ICommand DeselectAllFavoriteLocations
		{
			get { return _DeselectAllFavoriteLocations; }
			set
			{
				if(_DeselectAllFavoriteLocations != value)
				{
					_DeselectAllFavoriteLocations = value;
					OnPropertyChanged("DeselectAllFavoriteLocations");
				}
			}
		}

		/// <summary>
		/// The flag only ever goes from false to true here; clearing it after a save is left to the
		/// caller.
		/// </summary>
		bool _HasChanged;
		public bool HasChanged
		{
			get { return _HasChanged; }
			set
			{
				if(_HasChanged != value)
				{
					_HasChanged = value;
					OnPropertyChanged("HasChanged");
				}
			}
		}
	}
}
