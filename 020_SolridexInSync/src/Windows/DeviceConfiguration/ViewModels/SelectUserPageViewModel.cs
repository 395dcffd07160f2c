/*
 * Drives the user page of the device configuration wizard, keeping SelectedUser and the current
 * folder option's User in step. Assigning ConfigureDeviceViewModel adopts its
 * SelectedFolderOption, whose User becomes SelectedUser. A SelectedUser change is written back to
 * the option and decides CanProceed. AlwaysPrompt and the prompt placeholder user drive each
 * other, and the setters' equality checks stop the echoes.
 */
namespace Solridex.InSync.Windows.DeviceConfiguration.ViewModels
{
	using System;
	using System.ComponentModel;

	using Solridex.InSync.Common;
	using Solridex.InSync.Sinks;
	using Solridex.InSync.ViewModels;
	using Solridex.InSync.Wpf.Controls;

	public class SelectUserPageViewModel : INotifyPropertyChanged
	{
		private readonly ISelectDeviceConfigurationSink sink;
		private readonly Wizard wizard;

		/// <summary>
		/// Because _AlwaysPrompt starts as null, setting it to false is a real change. It runs the
		/// AlwaysPrompt branch, which assigns null to the already-null SelectedUser and goes no
		/// further.
		/// </summary>
		public SelectUserPageViewModel(ISelectDeviceConfigurationSink sink, Wizard wizard)
		{
			this.sink = sink;
			this.wizard = wizard;

			// set defaults:
			this.AlwaysPrompt = false;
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
					this.CanProceed = false;

					if (this.ConfigureDeviceViewModel != null)
					{
						this.SelectedFolderOption = this.ConfigureDeviceViewModel.SelectedFolderOption;
					}
					else
					{
						this.SelectedFolderOption = null;
					}

					// Recomputed after the SelectedFolderOption cascade, which may already have
					// set CanProceed through SelectedUser; the final value needs both an option
					// and a user.
					this.CanProceed = this.SelectedFolderOption != null && this.SelectedUser != null;
				}
				else if (propertyName == "AlwaysPrompt")
				{
					// Turning prompting on substitutes a placeholder user carrying the prompt
					// marker Id; turning it off clears the user rather than restoring an earlier
					// one.
					if (this.AlwaysPrompt == true)
					{
						this.SelectedUser = new UserViewModel()
						{
							Id = Uris.PromptForValue,
							Name = new NameViewModel() { DisplayName = "Prompt for User" }
						};
					}
					else
					{
						this.SelectedUser = null;
					}
				}
				else if (propertyName == "SelectedFolderOption")
				{
					// Uses the previous option saved by the setter, so only the current option's
					// User changes reach this page.
					if (this._lastSelectedFolderOption != null)
					{
						this._lastSelectedFolderOption.PropertyChanged -= this.SelectedFolderOption_PropertyChanged;
					}

					if (this.SelectedFolderOption != null)
					{
						this.SelectedFolderOption.PropertyChanged += this.SelectedFolderOption_PropertyChanged;

						this.SelectedUser = this.SelectedFolderOption.User;
					}
					else
					{
						this.SelectedUser = null;
					}
				}
				else if (propertyName == "SelectedUser")
				{
					if (this.SelectedUser != null)
					{
						// This only switches AlwaysPrompt on; picking a concrete user leaves it as
						// it was.
						if (this.SelectedUser.Id == Uris.PromptForValue)
						{
							this.AlwaysPrompt = true;
						}
					}

					if (this.SelectedFolderOption == null)
					{
						this.CanProceed = false;
					}
					else
					{
						// If the option reports this User change, it comes back through
						// SelectedFolderOption_PropertyChanged and stops at the SelectedUser
						// setter, because the reference is unchanged.
						this.SelectedFolderOption.User = this.SelectedUser;
						this.CanProceed = this.SelectedUser != null;
					}
				}
			}
			catch (Exception ex)
			{
				this.sink.OnFailed(this.wizard, ex);
			}
		}

		private void SelectedFolderOption_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				if (e.PropertyName == "User")
				{
					this.SelectedUser = this.SelectedFolderOption.User;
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

		private bool? _AlwaysPrompt;
		public bool? AlwaysPrompt
		{
			get
			{
				return this._AlwaysPrompt;
			}

			set
			{
				if (this._AlwaysPrompt != value)
				{
					this._AlwaysPrompt = value;
					this.OnPropertyChanged("AlwaysPrompt");
				}
			}
		}

		private UserViewModel _SelectedUser;
		public UserViewModel SelectedUser
		{
			get
			{
				return this._SelectedUser;
			}

			set
			{
				if (this._SelectedUser != value)
				{
					this._SelectedUser = value;
					this.OnPropertyChanged("SelectedUser");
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
	}
}
