/*
 * Drives the options page of the device configuration wizard, where the storage location for a
 * folder option is chosen and document types that already have locations are listed. Assigning
 * ConfigureDeviceViewModel selects the device's first folder, adopts its folder option and gathers
 * the client's located document types from that folder's subtree. The option's Location is
 * mirrored both ways: it is turned into a SelectedLocationType, a type choice produces a
 * SelectedLocation, and SelectedLocation is written back onto the option. Setter equality checks
 * end these loops once a value stops changing, and failures inside the cascade go to the sink.
 */
namespace Solridex.InSync.Windows.DeviceConfiguration.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;

	using Solridex.InSync.Common;
	using Solridex.InSync.Sinks;
	using Solridex.InSync.ViewModels;
	using Solridex.InSync.Wpf.Controls;

	public class SelectOptionsPageViewModel : INotifyPropertyChanged
	{
		private readonly ISelectDeviceConfigurationSink sink;
		private readonly Wizard wizard;

		public SelectOptionsPageViewModel(ISelectDeviceConfigurationSink sink, Wizard wizard)
		{
			this.sink = sink;
			this.wizard = wizard;

			// set defaults:
			this.CanFinish = true;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;

			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}

			try
			{
				if (propertyName == "ConfigureDeviceViewModel")
				{
					// Progress is blocked first; the SelectedFolderOption cascade set off below
					// reaches SelectedLocation, which can set CanFinish again.
					this.CanFinish = false;

					if (this.ConfigureDeviceViewModel != null)
					{
						this.ConfigureDeviceViewModel.SelectedFolder = this.ConfigureDeviceViewModel.Device.Folders.FirstOrDefault();

						if (this.ConfigureDeviceViewModel.SelectedFolder != null)
						{
							this.SelectedFolderOption = this.ConfigureDeviceViewModel.SelectedFolderOption;
						}
						else
						{
							this.SelectedFolderOption = null;
						}

						var availableDocumentTypes = new List<DocumentTypeViewModel>();

						// This is a breadth-first walk that starts only from the device's first
						// top-level folder and descends through SubFolders. An option counts only
						// when its client Id matches the session user's client. Nothing removes
						// repeats, so a type used on several folders is added once per use.
						var folderQueue = new Queue<DeviceFolderViewModel>();
						if (this.ConfigureDeviceViewModel.Device.Folders.Any())
						{
							folderQueue.Enqueue(this.ConfigureDeviceViewModel.Device.Folders.FirstOrDefault());
						}

						while (folderQueue.Count != 0)
						{
							DeviceFolderViewModel folder = folderQueue.Dequeue();

							foreach (DeviceFolderConfigurationOptionViewModel option in folder.ConfigurationOptions.Where(i => i.Client.Id == this.ConfigureDeviceViewModel.CurrentSession.User.Client.Id))
							{
								if (option.DocumentType != null && option.DocumentType.Location != null)
								{
									availableDocumentTypes.Add(option.DocumentType);
								}
							}

							foreach (DeviceFolderViewModel subFolder in folder.SubFolders)
							{
								folderQueue.Enqueue(subFolder);
							}
						}

						this.SelectedDocumentTypesWithLocations = availableDocumentTypes;
					}
				}
				else if (propertyName == "SelectedFolderOption")
				{
					// _lastSelectedFolderOption is the previous option saved by the setter;
					// detaching it keeps an old option's Location changes from overwriting
					// SelectedLocation.
					if (this._lastSelectedFolderOption != null)
					{
						this._lastSelectedFolderOption.PropertyChanged -= this.SelectedFolderOption_PropertyChanged;
					}

					if (this.SelectedFolderOption != null)
					{
						this.SelectedFolderOption.PropertyChanged += this.SelectedFolderOption_PropertyChanged;

						// Read into a local first because setting SelectedLocationType clears
						// SelectedLocation, which writes null into this option's Location. The
						// Specific branch then restores the value from this copy.
						LocationViewModel selectedLocation = this.SelectedFolderOption.Location;

						if (selectedLocation == null || selectedLocation.Id == Uris.PromptForValue)
						{
							this.SelectedLocationType = Uris.PromptForValue;
						}
						else if (selectedLocation.Id == Uris.ClientDefault || selectedLocation.Id == Uris.UserDefault)
						{
							// Client defaults and user defaults share one type choice; when the
							// type changes, it is resolved from the cache under UserDefault.
							this.SelectedLocationType = Uris.UserDefault;
						}
						else if (selectedLocation.Id == Uris.WorkstationDefault)
						{
							this.SelectedLocationType = Uris.WorkstationDefault;
						}
						else
						{
							this.SelectedLocationType = Uris.Specific;
							this.SelectedLocation = selectedLocation;
						}
					}
					else
					{
						this.SelectedLocationType = Uris.PromptForValue;
					}
				}
				else if (propertyName == "SelectedLocation")
				{
					if (this.SelectedFolderOption == null)
					{
						this.CanFinish = false;
					}
					else
					{
						this.SelectedFolderOption.Location = this.SelectedLocation;
						// A null location, as the Specific type leaves it until one is picked,
						// keeps the page from finishing.
						this.CanFinish = this.SelectedLocation != null;
					}
				}
				else if (propertyName == "SelectedLocationType")
				{
					// Cleared first so every type change starts from no location. The Specific
					// branch leaves it null, so the location must then be chosen separately.
					this.SelectedLocation = null;

					if (this.SelectedLocationType == Uris.PromptForValue)
					{
						// The prompt choice is a locally built placeholder whose Id is the prompt
						// marker, not a location from the cache.
						this.SelectedLocation = new LocationViewModel()
						{
							Id = Uris.PromptForValue,
							Name = "Prompt for Location"
						};
					}
					else if (this.SelectedLocationType == Uris.UserDefault)
					{
						this.SelectedLocation = this.ConfigureDeviceViewModel.cache.GetLocation(Uris.UserDefault);
					}
					else if (this.SelectedLocationType == Uris.WorkstationDefault)
					{
						this.SelectedLocation = this.ConfigureDeviceViewModel.cache.GetLocation(Uris.WorkstationDefault);
					}
					else if (this.SelectedLocationType == Uris.Specific)
					{
						// do nothing
					}
				}
				else if (propertyName == "SelectedDocumentTypesWithLocations")
				{
					// Stays null until the first gather, then is true only for a non-empty
					// sequence.
					this.HasSelectedDocumentTypesWithLocations = this.SelectedDocumentTypesWithLocations != null && this.SelectedDocumentTypesWithLocations.Count() > 0;
				}
			}
			catch (Exception ex)
			{
				this.sink.OnFailed(this.wizard, ex);
			}
		}

		/// <summary>
		/// Follows edits made directly on the option. Echoes coming back after SelectedLocation
		/// writes the value onto the option stop at the SelectedLocation setter, which ignores an
		/// unchanged reference.
		/// </summary>
		private void SelectedFolderOption_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				if (e.PropertyName == "Location")
				{
					this.SelectedLocation = this.SelectedFolderOption.Location;
				}
			}
			catch (Exception ex)
			{
				this.sink.OnFailed(this.wizard, ex);
			}
		}

		private ConfigureDeviceViewModel _ConfigureDeviceViewModel;
		public ConfigureDeviceViewModel ConfigureDeviceViewModel
		{
			get
			{
				return this._ConfigureDeviceViewModel;
			}

			set
			{
				if (this._ConfigureDeviceViewModel != value)
				{
					this._ConfigureDeviceViewModel = value;
					this.OnPropertyChanged("ConfigureDeviceViewModel");
				}
			}
		}

		private DeviceFolderConfigurationOptionViewModel _SelectedFolderOption;
		public DeviceFolderConfigurationOptionViewModel SelectedFolderOption
		{
			get
			{
				return this._SelectedFolderOption;
			}

			set
			{
				if (this._SelectedFolderOption != value)
				{
					this._lastSelectedFolderOption = this._SelectedFolderOption;
					this._SelectedFolderOption = value;
					this.OnPropertyChanged("SelectedFolderOption");
				}
			}
		}
		private DeviceFolderConfigurationOptionViewModel _lastSelectedFolderOption;

		private IEnumerable<DocumentTypeViewModel> _SelectedDocumentTypesWithLocations;
		public IEnumerable<DocumentTypeViewModel> SelectedDocumentTypesWithLocations
		{
			get
			{
				return this._SelectedDocumentTypesWithLocations;
			}

			set
			{
				if (this._SelectedDocumentTypesWithLocations != value)
				{
					this._SelectedDocumentTypesWithLocations = value;
					this.OnPropertyChanged("SelectedDocumentTypesWithLocations");
				}
			}
		}

		private bool? _HasSelectedDocumentTypesWithLocations;
		public bool? HasSelectedDocumentTypesWithLocations
		{
			get
			{
				return this._HasSelectedDocumentTypesWithLocations;
			}

			set
			{
				if (this._HasSelectedDocumentTypesWithLocations != value)
				{
					this._HasSelectedDocumentTypesWithLocations = value;
					this.OnPropertyChanged("HasSelectedDocumentTypesWithLocations");
				}
			}
		}

		private Uri _SelectedLocationType;
		public Uri SelectedLocationType
		{
			get
			{
				return this._SelectedLocationType;
			}

			set
			{
				if (this._SelectedLocationType != value)
				{
					this._SelectedLocationType = value;
					this.OnPropertyChanged("SelectedLocationType");
				}
			}
		}

		private LocationViewModel _SelectedLocation;
		public LocationViewModel SelectedLocation
		{
			get
			{
				return this._SelectedLocation;
			}

			set
			{
				if (this._SelectedLocation != value)
				{
					this._SelectedLocation = value;
					this.OnPropertyChanged("SelectedLocation");
				}
			}
		}

		private bool _CanFinish;
		public bool CanFinish
		{
			get
			{
				return this._CanFinish;
			}

			set
			{
				if (this._CanFinish != value)
				{
					this._CanFinish = value;
					this.OnPropertyChanged("CanFinish");
				}
			}
		}
	}
}
