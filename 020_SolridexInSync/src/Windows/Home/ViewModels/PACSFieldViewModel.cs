/*
 * Holds the bindable state for editing one PACS field mapping: the available field options, the
 * selected field, the mapping text and the edit mode, plus a Result, a Save command and IsDone
 * from ICanBeDone. This class never assigns Result, Save or IsDone itself. Each setter raises
 * PropertyChanged only when the value differs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.WpfPatterns;

namespace Solridex.InSync.Windows.Home.ViewModels
{
	public class PACSFieldViewModel : INotifyPropertyChanged, ICanBeDone
	{


		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}


		private string _Title;
		public string Title
		{
			get { return this._Title; }
			// String != compares content, so reassigning equal text raises no notification, while
			// null and empty text count as different.
			set { if (this._Title != value) { this._Title = value; OnPropertyChanged("Title"); } }
		}

		private string _Description;
		public string Description
		{
			get { return this._Description; }
			set { if (this._Description != value) { this._Description = value; OnPropertyChanged("Description"); } }
		}

		private PACSFieldEditMode _Mode;
		public PACSFieldEditMode Mode
		{
			get { return this._Mode; }
			set { if (this._Mode != value) { this._Mode = value; OnPropertyChanged("Mode"); } }
		}

		private ObservableCollection<SelectableOptionViewModel<PACSMessageField>> _PACSFields;
		public ObservableCollection<SelectableOptionViewModel<PACSMessageField>> PACSFields
		{
			get { return this._PACSFields; }
			set { if (!object.ReferenceEquals(this._PACSFields, value)) { this._PACSFields = value; OnPropertyChanged("PACSFields"); } }
		}

		private PACSMessageField? _SelectedPACSField;
		/// <summary>
		/// Nullable, so no field may be chosen. object.Equals compares the boxed values, so null to
		/// null raises nothing.
		/// </summary>
		public PACSMessageField? SelectedPACSField
		{
			get { return this._SelectedPACSField; }
			set { if (!object.Equals(this._SelectedPACSField, value)) { this._SelectedPACSField = value; OnPropertyChanged("SelectedPACSField"); } }
		}

		private string _FieldMapping;
		public string FieldMapping
		{
			get { return this._FieldMapping; }
			set { if (this._FieldMapping != value) { this._FieldMapping = value; OnPropertyChanged("FieldMapping"); } }
		}

		private PACSFieldMappingViewModel _Result;
		public PACSFieldMappingViewModel Result
		{
			get { return this._Result; }
			set { if (!object.ReferenceEquals(this._Result, value)) { this._Result = value; OnPropertyChanged("Result"); } }
		}

		private System.Windows.Input.ICommand _Save;
		public System.Windows.Input.ICommand Save
		{
			get { return this._Save; }
			set { if (!object.ReferenceEquals(this._Save, value)) { this._Save = value; OnPropertyChanged("Save"); } }
		}

		private bool _IsDone;
		/// <summary>
		/// Plain bool required by ICanBeDone. It starts false and changes only when assigned from
		/// outside this class.
		/// </summary>
		public bool IsDone
		{
			get { return this._IsDone; }
			set { if (this._IsDone != value) { this._IsDone = value; OnPropertyChanged("IsDone"); } }
		}

	}
}
