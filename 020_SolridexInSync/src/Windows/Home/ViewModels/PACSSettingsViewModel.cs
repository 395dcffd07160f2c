/*
 * Holds the bindable PACS settings: port, folder, action choices for the port and XML routes,
 * communication type, the field mapping list and the commands that edit it. It exposes HasChanged
 * through IViewModelHasChanged, which OptionsViewModel combines with its other pages. This class
 * never writes HasChanged itself, so the value stays false until code outside sets it. Setters
 * raise PropertyChanged only when the value really changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.WpfPatterns;

namespace Solridex.InSync.Windows.Home.ViewModels
{
	public class PACSSettingsViewModel : INotifyPropertyChanged, IViewModelHasChanged
	{

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}


		private int? _PACSPort;
		/// <summary>
		/// Nullable settings start null and are compared with object.Equals, so going from null to
		/// a value notifies, while null to null does not.
		/// </summary>
		public int? PACSPort
		{
			get { return this._PACSPort; }
			set { if (!object.Equals(this._PACSPort, value)) { this._PACSPort = value; OnPropertyChanged("PACSPort"); } }
		}

		private bool? _ClosePACSPort;
		public bool? ClosePACSPort
		{
			get { return this._ClosePACSPort; }
			set { if (!object.Equals(this._ClosePACSPort, value)) { this._ClosePACSPort = value; OnPropertyChanged("ClosePACSPort"); } }
		}

		private string _PACSFolder;
		public string PACSFolder
		{
			get { return this._PACSFolder; }
			set { if (this._PACSFolder != value) { this._PACSFolder = value; OnPropertyChanged("PACSFolder"); } }
		}

		private bool _HasChanged;
		/// <summary>
		/// Unlike OptionsViewModel.HasChanged, this is not nullable, so it reads false rather than
		/// null before any write. The OptionsViewModel flow reads it through the HasChanged
		/// property name.
		/// </summary>
		public bool HasChanged
		{
			get { return this._HasChanged; }
			set { if (this._HasChanged != value) { this._HasChanged = value; OnPropertyChanged("HasChanged"); } }
		}

		private System.Windows.Input.ICommand _SelectPACSFolder;
		/// <summary>
		/// Commands are assigned from outside and compared by reference, so bindings update only
		/// when a different command object is set.
		/// </summary>
		public System.Windows.Input.ICommand SelectPACSFolder
		{
			get { return this._SelectPACSFolder; }
			set { if (!object.ReferenceEquals(this._SelectPACSFolder, value)) { this._SelectPACSFolder = value; OnPropertyChanged("SelectPACSFolder"); } }
		}

		private ObservableCollection<SelectableOptionViewModel<PACSActionTypes>> _PACSPortActionList;
		/// <summary>
		/// The port and XML action lists use the same option type. Each list has its own selection
		/// property, and that property holds the chosen enum value rather than the option wrapper.
		/// </summary>
		public ObservableCollection<SelectableOptionViewModel<PACSActionTypes>> PACSPortActionList
		{
			get { return this._PACSPortActionList; }
			set { if (!object.ReferenceEquals(this._PACSPortActionList, value)) { this._PACSPortActionList = value; OnPropertyChanged("PACSPortActionList"); } }
		}

		private PACSActionTypes? _SelectedPACSPortAction;
		public PACSActionTypes? SelectedPACSPortAction
		{
			get { return this._SelectedPACSPortAction; }
			set { if (!object.Equals(this._SelectedPACSPortAction, value)) { this._SelectedPACSPortAction = value; OnPropertyChanged("SelectedPACSPortAction"); } }
		}

		private ObservableCollection<SelectableOptionViewModel<PACSActionTypes>> _PACSXmlActionList;
		public ObservableCollection<SelectableOptionViewModel<PACSActionTypes>> PACSXmlActionList
		{
			get { return this._PACSXmlActionList; }
			set { if (!object.ReferenceEquals(this._PACSXmlActionList, value)) { this._PACSXmlActionList = value; OnPropertyChanged("PACSXmlActionList"); } }
		}

		private PACSActionTypes? _SelectedPACSXmlAction;
		public PACSActionTypes? SelectedPACSXmlAction
		{
			get { return this._SelectedPACSXmlAction; }
			set { if (!object.Equals(this._SelectedPACSXmlAction, value)) { this._SelectedPACSXmlAction = value; OnPropertyChanged("SelectedPACSXmlAction"); } }
		}

		private PACSCommunicationTypes? _SelectedPACSCommunication;
		public PACSCommunicationTypes? SelectedPACSCommunication
		{
			get { return this._SelectedPACSCommunication; }
			set { if (!object.Equals(this._SelectedPACSCommunication, value)) { this._SelectedPACSCommunication = value; OnPropertyChanged("SelectedPACSCommunication"); } }
		}

		private bool? _UseUserForUndefinedPACSMessage;
		public bool? UseUserForUndefinedPACSMessage
		{
			get { return this._UseUserForUndefinedPACSMessage; }
			set { if (!object.Equals(this._UseUserForUndefinedPACSMessage, value)) { this._UseUserForUndefinedPACSMessage = value; OnPropertyChanged("UseUserForUndefinedPACSMessage"); } }
		}

		private ObservableCollection<PACSFieldMappingViewModel> _PACSFields;
		/// <summary>
		/// The list holds mapping view models, while SelectedPACSField is typed as a
		/// PACSMessageField value rather than as one of these entries.
		/// </summary>
		public ObservableCollection<PACSFieldMappingViewModel> PACSFields
		{
			get { return this._PACSFields; }
			set { if (!object.ReferenceEquals(this._PACSFields, value)) { this._PACSFields = value; OnPropertyChanged("PACSFields"); } }
		}

		private PACSMessageField? _SelectedPACSField;
		public PACSMessageField? SelectedPACSField
		{
			get { return this._SelectedPACSField; }
			set { if (!object.Equals(this._SelectedPACSField, value)) { this._SelectedPACSField = value; OnPropertyChanged("SelectedPACSField"); } }
		}

		private System.Windows.Input.ICommand _AddPACSField;
		/// <summary>
		/// Add, edit and delete commands for the mapping list. None of them is created in this
		/// class.
		/// </summary>
		public System.Windows.Input.ICommand AddPACSField
		{
			get { return this._AddPACSField; }
			set { if (!object.ReferenceEquals(this._AddPACSField, value)) { this._AddPACSField = value; OnPropertyChanged("AddPACSField"); } }
		}

		private System.Windows.Input.ICommand _EditPACSField;
		public System.Windows.Input.ICommand EditPACSField
		{
			get { return this._EditPACSField; }
			set { if (!object.ReferenceEquals(this._EditPACSField, value)) { this._EditPACSField = value; OnPropertyChanged("EditPACSField"); } }
		}

		private System.Windows.Input.ICommand _DeletePACSField;
		public System.Windows.Input.ICommand DeletePACSField
		{
			get { return this._DeletePACSField; }
			set { if (!object.ReferenceEquals(this._DeletePACSField, value)) { this._DeletePACSField = value; OnPropertyChanged("DeletePACSField"); } }
		}

	}
}
