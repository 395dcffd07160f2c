/*
 * Bindable data for the upgrade windows: the program, its current and latest versions, a nullable
 * flag for hiding available upgrades, and the upgrade command. Running the command calls
 * DoUpgrade, which invokes the Upgrade delegate with this view model as the sender, so the upgrade
 * itself is done by whatever is attached to Upgrade. Setters raise PropertyChanged only when the
 * value changes.
 */
using System;
using System.ComponentModel;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.Versions.ViewModels
{
	public class UpgradeProgramViewModel : INotifyPropertyChanged
	{
		public UpgradeProgramViewModel()
		{
			// The command is created in the constructor so that bindings find it at once; it keeps
			// a reference back to this view model.
			UpgradeProgram = new UpgradeCommand(this);
		}

		public EventHandler Upgrade;

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

        private void OnUpgrade()
        {
            // With no handler attached to Upgrade, invoking the command has no effect.
            Upgrade?.Invoke(this, EventArgs.Empty);
        }

        #region Property Commands

        /// <summary>
        /// A private nested command, so the only way to start an upgrade from outside is through
        /// the UpgradeProgram property or DoUpgrade.
        /// </summary>
        private class UpgradeCommand : System.Windows.Input.ICommand
        {
            private UpgradeProgramViewModel viewModel;

            public UpgradeCommand(UpgradeProgramViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

            public bool CanExecute(object parameter)
            {
                // The command is always enabled; it has no state that could disable it.
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void OnCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            public void Execute(object parameter)
            {
                viewModel.DoUpgrade();
            }
        }

        #endregion

        public void DoUpgrade()
        {
            OnUpgrade();
        }

        #region Properties

        private ProgramViewModel _Program;

		public ProgramViewModel Program
		{
			get
			{
				return _Program;
			}
			set
			{
				if (_Program != value)
				{
					_Program = value;
					OnPropertyChanged("Program");
				}
			}
		}

		private ProgramVersionViewModel _CurrentVersion;

		public ProgramVersionViewModel CurrentVersion
		{
			get
			{
				return _CurrentVersion;
			}
			set
			{
				if (_CurrentVersion != value)
				{
					_CurrentVersion = value;
					OnPropertyChanged("CurrentVersion");
				}
			}
		}

		private ProgramVersionViewModel _LatestVersion;

		public ProgramVersionViewModel LatestVersion
		{
			get
			{
				return _LatestVersion;
			}
			set
			{
				if (_LatestVersion != value)
				{
					_LatestVersion = value;
					OnPropertyChanged("LatestVersion");
				}
			}
		}

		/// <summary>
		/// Nullable, so "not set" can be told apart from an explicit true or false.
		/// </summary>
		private bool? _HideAvailableUpgrades;

		public bool? HideAvailableUpgrades
		{
			get
			{
				return _HideAvailableUpgrades;
			}
			set
			{
				if (_HideAvailableUpgrades != value)
				{
					_HideAvailableUpgrades = value;
					OnPropertyChanged("HideAvailableUpgrades");
				}
			}
		}

		private System.Windows.Input.ICommand _UpgradeProgram;

		public System.Windows.Input.ICommand UpgradeProgram
		{
			get
			{
				return _UpgradeProgram;
			}
			set
			{
				if (_UpgradeProgram != value)
				{
					_UpgradeProgram = value;
					OnPropertyChanged("UpgradeProgram");
				}
			}
		}

		#endregion
	}
}
