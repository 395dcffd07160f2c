/*
 * Builds the document-type choices for a device configuration wizard page and writes the chosen
 * types back onto the device's folders. Setting ParentFolder starts a chain inside
 * OnPropertyChanged: it feeds SubFolders, SubFolders picks DeviceFolders, DeviceFolders rebuilds
 * SelectableDocumentTypes, and that calls UpdateFolderConfiguration. Each step runs only when a
 * setter sees a new reference, so assigning the same object again does nothing. The offered types
 * come from the nearest folder option up the Parent chain that names a concrete user. The shared
 * ConfigureDeviceViewModel carries both that option and the folder selection that
 * UpdateFolderConfiguration moves through, and exceptions from the chain are handed to the sink
 * with the wizard.
 */
namespace Solridex.InSync.Windows.DeviceConfiguration.ViewModels
{
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;

	using Solridex.InSync.Common;
	using Solridex.InSync.Sinks;
	using Solridex.InSync.ViewModels;
	using Solridex.InSync.Wpf.Controls;

	public class SelectDocumentTypesPageViewModel : INotifyPropertyChanged
	{
		private readonly ISelectDeviceConfigurationSink sink;
		private readonly Wizard wizard;

		public SelectDocumentTypesPageViewModel(ISelectDeviceConfigurationSink sink, Wizard wizard)
		{
			this.sink = sink;
			this.wizard = wizard;

			this.SelectableDocumentTypes = new ObservableCollection<SelectableDocumentTypeViewModel>();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Subscribers are notified before the internal cascade runs, and only the cascade sits
		/// inside the try. An exception thrown by a subscriber therefore reaches the setter's
		/// caller, not the sink.
		/// </summary>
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
					// A new ConfigureDeviceViewModel only blocks progress here; the folder and
					// type lists are not rebuilt until ParentFolder or a later link in the chain
					// changes.
					this.CanProceed = false;
				}
				else if (propertyName == "ParentFolder")
				{
					// _lastParentFolder is the previous value saved by the setter, so the old
					// folder's handler is removed before the new one is attached and a replaced
					// folder stops pushing SubFolders.
					if (this._lastParentFolder != null)
					{
						this._lastParentFolder.PropertyChanged -= this.ParentFolder_PropertyChanged;
					}

					if (this.ParentFolder != null)
					{
						this.ParentFolder.PropertyChanged += this.ParentFolder_PropertyChanged;
						this.SubFolders = this.ParentFolder.SubFolders;
					}
					else
					{
						this.SubFolders = null;
					}
				}
				else if (propertyName == "SubFolders")
				{
					// A parent with no subfolders is treated as a single-folder device: a
					// ParentFolder whose SubFolders is empty yields DeviceFolders holding just
					// that parent.
					if (this.SubFolders == null || this.SubFolders.Count() == 0)
					{
						this.DeviceFolders = this.ParentFolder == null ? null : new ObservableCollection<DeviceFolderViewModel>() { this.ParentFolder };
					}
					else
					{
						this.DeviceFolders = this.SubFolders;
					}
				}
				else if (propertyName == "DeviceFolders")
				{
					// fill out available document types based on folder configurations:
					if (this.ConfigureDeviceViewModel == null || this.ConfigureDeviceViewModel.SelectedFolderOption == null)
					{
						this.SelectableDocumentTypes = new ObservableCollection<SelectableDocumentTypeViewModel>();
						return;
					}
					if (this.DeviceFolders == null)
					{
						this.SelectableDocumentTypes = new ObservableCollection<SelectableDocumentTypeViewModel>();
						return;
					}

					var documentTypes = new ObservableCollection<DocumentTypeViewModel>();

					DeviceFolderConfigurationOptionViewModel folderOption = this.ConfigureDeviceViewModel.SelectedFolderOption;
					UserViewModel user = this.ConfigureDeviceViewModel.CurrentSession.User;
					var sessionClient = user.Client;

					// Walks up the Parent chain until an option names a user other than the prompt
					// placeholder, and uses that user's types. Each step without one falls back to
					// the session user's types, so running off the top leaves the session user's
					// list.
					while (true)
					{
						if (folderOption.User != null && folderOption.User.Id != Uris.PromptForValue)
						{
							documentTypes = folderOption.User.AvailableDocumentTypes;
							break;
						}
						else
						{
							documentTypes = user.AvailableDocumentTypes;
							folderOption = folderOption.Parent;

							if (folderOption == null)
							{
								break;
							}
						}
					}

					// Items are sorted by Name. An item starts selected when any option on any
					// device folder belongs to the session's client, matched by reference or by
					// Id, and already carries a document type with the same Id.
					this.SelectableDocumentTypes = new ObservableCollection<SelectableDocumentTypeViewModel>(
						documentTypes.OrderBy(documentType => documentType.Name).Select(documentType =>
							new SelectableDocumentTypeViewModel()
							{
								DocumentType = documentType,
								IsSelected = this.DeviceFolders.SelectMany(folder => folder.ConfigurationOptions, (folder, option) => new { folder, option })
									.Where(a => a.option.Client == sessionClient || a.option.Client != null && sessionClient != null && a.option.Client.Id == sessionClient.Id)
									.Where(a => a.option.DocumentType != null).Select(a => a.option.DocumentType).Where(k => k.Id == documentType.Id).Any()
							}));
				}
				else if (propertyName == "SelectableDocumentTypes")
				{
					// update folder configurations:
					this.UpdateFolderConfiguration();
				}
			}
			catch (Exception ex)
			{
				this.sink.OnFailed(this.wizard, ex);
			}
		}

		/// <summary>
		/// Follows changes made on the parent folder itself, so replacing its SubFolders collection
		/// re-runs the chain as if SubFolders had been set here.
		/// </summary>
		private void ParentFolder_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				if (e.PropertyName == "SubFolders")
				{
					this.SubFolders = this.ParentFolder.SubFolders;
				}
			}
			catch (Exception ex)
			{
				this.sink.OnFailed(this.wizard, ex);
			}
		}

		/// <summary>
		/// Assigns the selected types to DeviceFolders by position. With 3 folders and 2 selected
		/// types, folders 0 and 1 take those types and their captions, and folder 2 has its type
		/// cleared and its captions reset to its Name. Selecting more types than there are folders
		/// sets the error text and blocks progress without touching any folder.
		/// </summary>
		public void UpdateFolderConfiguration()
		{
			try
			{
				var deviceFolders = this.DeviceFolders;

				if (deviceFolders == null || this.ConfigureDeviceViewModel == null)
				{
					return;
				}

				// The order follows SelectableDocumentTypes, which the DeviceFolders branch builds
				// sorted by name.
				var documentTypes = this.SelectableDocumentTypes.Where(i => i.IsSelected).ToArray();

				if (documentTypes.Length > deviceFolders.Count)
				{
					this.ErrorValidationText = "You selected too many document types for this device.";
					this.CanProceed = false;
					return;
				}
				else
				{
					this.ErrorValidationText = string.Empty;
				}

				for (var i = 0; i < deviceFolders.Count; i++)
				{
					var deviceFolder = deviceFolders[i];
					// Moves the shared selection to each folder in turn so that
					// SelectedFolderOption is read for that folder; after the loop the last folder
					// stays selected.
					this.ConfigureDeviceViewModel.SelectedFolder = deviceFolder;

					var folderOption = this.ConfigureDeviceViewModel.SelectedFolderOption;

					if (folderOption != null)
					{
						if (i < documentTypes.Length)
						{
							folderOption.DocumentType = documentTypes[i].DocumentType;
							deviceFolder.DisplayName = documentTypes[i].DocumentType.ShortName;
							deviceFolder.Description = documentTypes[i].DocumentType.Name;
						}
						else
						{
							folderOption.DocumentType = null;
							deviceFolder.DisplayName = deviceFolder.Name;
							deviceFolder.Description = deviceFolder.Name;
						}
					}
				}

				this.CanProceed = true;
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

		private ObservableCollection<SelectableDocumentTypeViewModel> _SelectableDocumentTypes;
		public ObservableCollection<SelectableDocumentTypeViewModel> SelectableDocumentTypes
		{
			get
			{
				return this._SelectableDocumentTypes;
			}

			set
			{
				if (this._SelectableDocumentTypes != value)
				{
					this._SelectableDocumentTypes = value;
					this.OnPropertyChanged("SelectableDocumentTypes");
				}
			}
		}

		private ObservableCollection<DeviceFolderViewModel> _DeviceFolders;
		public ObservableCollection<DeviceFolderViewModel> DeviceFolders
		{
			get
			{
				return this._DeviceFolders;
			}

			set
			{
				if (this._DeviceFolders != value)
				{
					this._DeviceFolders = value;
					this.OnPropertyChanged("DeviceFolders");
				}
			}
		}

		private DeviceFolderViewModel _ParentFolder;
		public DeviceFolderViewModel ParentFolder
		{
			get
			{
				return this._ParentFolder;
			}

			set
			{
				if (this._ParentFolder != value)
				{
					this._lastParentFolder = this._ParentFolder;
					this._ParentFolder = value;
					this.OnPropertyChanged("ParentFolder");
				}
			}
		}
		private DeviceFolderViewModel _lastParentFolder;

		private ObservableCollection<DeviceFolderViewModel> _SubFolders;
		public ObservableCollection<DeviceFolderViewModel> SubFolders
		{
			get
			{
				return this._SubFolders;
			}

			set
			{
				if (this._SubFolders != value)
				{
					this._SubFolders = value;
					this.OnPropertyChanged("SubFolders");
				}
			}
		}

		private bool _CanProceed;
		public bool CanProceed
		{
			get
			{
				return this._CanProceed;
			}

			set
			{
				if (this._CanProceed != value)
				{
					this._CanProceed = value;
					this.OnPropertyChanged("CanProceed");
				}
			}
		}

		private string _ErrorValidationText;
		public string ErrorValidationText
		{
			get
			{
				return this._ErrorValidationText;
			}
			set
			{
				if (this._ErrorValidationText != value)
				{
					this._ErrorValidationText = value;
					this.OnPropertyChanged("ErrorValidationText");
				}
			}
		}
	}
}
