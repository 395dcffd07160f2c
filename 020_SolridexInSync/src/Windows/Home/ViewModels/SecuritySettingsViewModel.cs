/*
 * Backs a security settings dialog: it holds the encryption, save-dictation and custom file naming
 * choices, keeps a Current list of file naming fields and an Available list of the remaining ones,
 * and rates the result as a SecurityStrength. The constructor wires DataFlow property nodes over
 * the view model itself, so that edits mark HasChanged, re-rate strength, relabel options when the
 * user session changes, and enable the move, add and delete commands. Every list edit ends in
 * DoRefreshCustomFileFormat, which rebuilds the bracketed format string, and that string change is
 * what re-rates strength. Exceptions inside the handlers are caught and passed to the sink.
 */
using Solridex.DataFlow;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Solridex.InSync.Windows.Home.ViewModels
{
	/// <summary>
	/// Implements IViewModelHasChanged through HasChanged; Save and Cancel only record a
	/// SecuritySettingsPromptResult and persist nothing themselves.
	/// </summary>
	public class SecuritySettingsViewModel : INotifyPropertyChanged, IViewModelHasChanged
	{
		#region constructors

		/// <summary>
		/// The sink must be non-null: every handler reports caught exceptions through it, and it
		/// also supplies the custom text when the Text option is added.
		/// </summary>
		public SecuritySettingsViewModel(ISecuritySettingsSink sink)
		{
			{
				// Assigned before anything else because LoadCustomFileNameFormatFromList below
				// reports failures through the sink.
				this.sink = sink;

				// Starts from the default fields; with no UserSession yet the labels come from the
				// enum display text, and they are redone when a session is set.
				LoadCustomFileNameFormatFromList(Enumerable.Empty<FileNamingOptions>());
				EnableEncryption = true;
				EnableSaveDictation = false;
				UseCustomFileName = false;

				//Hook up change events right at time of construction.
				HasChanged = false;
				// Each node is created against selfSource and named after a property of this
				// class; selfSource receives this instance only after all handlers are attached,
				// and HasChanged is reset after that fill so the new view model starts unchanged.
				var viewModelSource = selfSource;
				// Save and Cancel are built on this node, so their availability is tied to
				// HasChanged having the value true.
				var ready = viewModelSource.PropertyHasValue(nameof(HasChanged), x => x.HasChanged, true);
				var enableEncryption = viewModelSource.Property(nameof(EnableEncryption), x => x.EnableEncryption);
				var enableSaveDictation = viewModelSource.Property(nameof(EnableSaveDictation), x => x.EnableSaveDictation);
				var customFileNameTextOptionText = viewModelSource.Property(nameof(CustomFileNameTextOptionText), x => x.CustomFileNameTextOptionText);
				var customFileNameFormat = viewModelSource.Property(nameof(CustomFileNameFormat), x => x.CustomFileNameFormat);
				var canAddFileNameOption = viewModelSource.Property(nameof(CanAddFileNameOption), x => x.CanAddFileNameOption);
				var canMoveFileNameOptionDown = viewModelSource.Property(nameof(CanMoveFileNameOptionDown), x => x.CanMoveFileNameOptionDown);
				var canMoveFileNameOptionUp = viewModelSource.Property(nameof(CanMoveFileNameOptionUp), x => x.CanMoveFileNameOptionUp);
				var canDeleteFileNameOption = viewModelSource.Property(nameof(CanDeleteFileNameOption), x => x.CanDeleteFileNameOption);
				var useCustomFileName = viewModelSource.Property(nameof(UseCustomFileName), x => x.UseCustomFileName);
				var userSession = viewModelSource.Property(nameof(UserSession), x => x.UserSession);
				var currentFileNamingOptions = viewModelSource.Property(nameof(CurrentFileNamingOptionList), x => x.CurrentFileNamingOptionList);
				var availablefileNamingOptions = viewModelSource.Property(nameof(AvailableFileNamingOptionList), x => x.AvailableFileNamingOptionList);
				var currentAvailableFileNamingOption = viewModelSource.Property(nameof(SelectedAvailableFileNamingOption), x => x.SelectedAvailableFileNamingOption);
				var currentCurrentFileNamingOption = viewModelSource.Property(nameof(SelectedCurrentFileNamingOption), x => x.SelectedCurrentFileNamingOption);

				// Only these four edits mark the view model changed through nodes; list edits set
				// HasChanged directly inside the Do methods.
				Action setHasChanged = (() => HasChanged = true);
				// Each Attach gets a handler taking the new value and a parameterless one; both
				// call the same reaction here, so it runs whichever one the node invokes.
				enableEncryption.Attach((i) => setHasChanged(), setHasChanged);
				enableSaveDictation.Attach((i) => setHasChanged(), setHasChanged);
				useCustomFileName.Attach((i) => setHasChanged(), setHasChanged);
				customFileNameTextOptionText.Attach((i) => setHasChanged(), setHasChanged);

				// List edits reach the strength rating only through CustomFileNameFormat, which
				// DoRefreshCustomFileFormat rewrites after each add, delete, move or reload.
				enableEncryption.Attach((i) => DoRefreshSecurityStrength(), DoRefreshSecurityStrength);
				useCustomFileName.Attach((i) => DoRefreshSecurityStrength(), DoRefreshSecurityStrength);
				customFileNameFormat.Attach((i) => DoRefreshSecurityStrength(), DoRefreshSecurityStrength);

				// A new session can bring client labels, so both lists are relabelled and options
				// whose label comes back blank are dropped.
				userSession.Attach((i) => DoRefreshDisplayText(), DoRefreshDisplayText);

				// Whenever a list collection is replaced, as LoadCustomFileNameFormatFromList
				// does, the selection moves to its first item, or to null for an empty list.
				currentFileNamingOptions.Attach((i) => { SelectedCurrentFileNamingOption = i.FirstOrDefault(); }, () => { SelectedCurrentFileNamingOption = null; });
				availablefileNamingOptions.Attach((i) => { SelectedAvailableFileNamingOption = i.FirstOrDefault(); }, () => { SelectedAvailableFileNamingOption = null; });
				// Add is enabled only while an Available option is selected.
				currentAvailableFileNamingOption.NotNull().Attach(i => { CanAddFileNameOption = true; }, () => CanAddFileNameOption = false);
				// Up, down and delete share one flag that only says a Current option is selected;
				// first and last positions are not checked here, the move methods check the index
				// instead.
				Action<bool> onFileNamingOptionChanged = i =>
				{
					CanMoveFileNameOptionDown = i;
					CanMoveFileNameOptionUp = i;
					CanDeleteFileNameOption = i;
				};
				currentCurrentFileNamingOption.NotNull().Attach(i => onFileNamingOptionChanged(true), () => onFileNamingOptionChanged(false));

				// Commands
				MoveFileNameOptionUp = CommandFactory.Create(canMoveFileNameOptionUp.HasValue(true), i => DoMoveFileNameOptionUp());
				MoveFileNameOptionDown = CommandFactory.Create(canMoveFileNameOptionDown.HasValue(true), i => DoMoveFileNameOptionDown());
				DeleteFileNameOption = CommandFactory.Create(canDeleteFileNameOption.HasValue(true), i => DoDeleteFileNameOption());
				AddFileNameOption = CommandFactory.Create(canAddFileNameOption.HasValue(true), i => DoAddFileNameOption());

				// Save and Cancel only set SecuritySettingsPromptResult; applying or discarding
				// the settings is left to whoever reads that value.
				SaveSecuritySettings = CommandFactory.Create(ready, i => SecuritySettingsPromptResult = SecuritySettingsPromptResults.SaveChanges);
				CancelSecuritySettings = CommandFactory.Create(ready, i => SecuritySettingsPromptResult = SecuritySettingsPromptResults.CancelChanges);
			}

			//Done with wire-up; fill this ViewModel as the target node for the producer that
			//can be referenced by anybody that wishes to create this customer ViewModel.
			selfSource.Fill(this);
			
			//Note that this ViewModel is not considered changed.
			HasChanged = false;
		}

		#endregion

		#region Public Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Presentation Logic Methods

		/// <summary>
		/// The setters pass literal names, which must stay equal to the names the constructor's
		/// nodes are given through nameof.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region internal members

		/// <summary>
		/// Receives error reports and the request for the Text option's custom text.
		/// </summary>
		ISecuritySettingsSink sink = null;
		/// <summary>
		/// Root node that the constructor's property nodes are built from; it is filled with this
		/// instance once wiring ends.
		/// </summary>
		private Source<SecuritySettingsViewModel> selfSource = new Source<SecuritySettingsViewModel>();

		/// <summary>
		/// Returns an option's label, or null when the label is null or whitespace, which callers
		/// treat as hiding the option. Client labels from the session win when present; otherwise
		/// the enum's display text is used. The Text option shows its generic display text in the
		/// Available list but the user's CustomFileNameTextOptionText in the Current list, so a
		/// Current Text entry with no custom text gets null.
		/// </summary>
		private string GetFileNamingOptionLabel(FileNamingOptions fileNamingOption, bool IsAvailableList)
		{
			var result = default(string);
			var displayLabels = UserSession?.User?.Client?.ClientLabels;
			if (displayLabels == null)
			{
				if (fileNamingOption == FileNamingOptions.Text)
				{
					result = IsAvailableList ? fileNamingOption.ToDisplayText() : CustomFileNameTextOptionText;
				}
				else
				{
					result = fileNamingOption.ToDisplayText();
				}
			}
			else
			{
				// AuthorName maps to the Dictator label; options without a case here, such as
				// DateDictated, fall back to the enum display text.
				switch (fileNamingOption)
				{
					case FileNamingOptions.AppointmentDate:
						result = displayLabels.AppointmentDate;
						break;
					case FileNamingOptions.Birthdate:
						result = displayLabels.Birthdate;
						break;
					case FileNamingOptions.AuthorName:
						result = displayLabels.Dictator;
						break;
					case FileNamingOptions.Gender:
						result = displayLabels.Gender;
						break;
					case FileNamingOptions.OrderNumber:
						result = displayLabels.OrderNumber;
						break;
					case FileNamingOptions.PatientID:
						result = displayLabels.PatientId;
						break;
					case FileNamingOptions.PatientName:
						result = displayLabels.PatientName;
						break;
					case FileNamingOptions.UserField1:
						result = displayLabels.UserField1;
						break;
					case FileNamingOptions.UserField2:
						result = displayLabels.UserField2;
						break;
					case FileNamingOptions.UserField3:
						result = displayLabels.UserField3;
						break;
					case FileNamingOptions.UserField4:
						result = displayLabels.UserField4;
						break;
					case FileNamingOptions.UserField5:
						result = displayLabels.UserField5;
						break;
					case FileNamingOptions.Text:
						result = (IsAvailableList) ? fileNamingOption.ToDisplayText() : CustomFileNameTextOptionText;
						break;
					default:
						result = fileNamingOption.ToDisplayText();
						break;
				}
			}
			// Example: a client Gender label of "  " trims to empty and yields null, while a label
			// " DOB " is returned untrimmed as " DOB ".
			return (result?.Trim() ?? String.Empty) == String.Empty ? null : result;
		}

		/// <summary>
		/// Relabels every option in both lists with that list's label and removes those whose label
		/// is now null. Removals are gathered first and applied after the loops because removing
		/// from an ObservableCollection while enumerating it throws. Options dropped from the
		/// Current list are not added to the Available list.
		/// </summary>
		private void DoRefreshDisplayText()
		{
			try
			{
				var toRemoveFromAvailableFileNamingOptions = new List<SelectableOptionViewModel<FileNamingOptions>>();
				var toRemoveFromCurrentFileNamingOptions = new List<SelectableOptionViewModel<FileNamingOptions>>();

				//Update the text
				foreach (SelectableOptionViewModel<FileNamingOptions> fileNamingOption in AvailableFileNamingOptionList)
				{
					var availableOptionText = GetFileNamingOptionLabel(fileNamingOption.Value, true);

					fileNamingOption.Text = availableOptionText;
					if (availableOptionText == null)
					{
						toRemoveFromAvailableFileNamingOptions.Add(fileNamingOption);
					}
				}

				foreach (SelectableOptionViewModel<FileNamingOptions> fileNamingOption in CurrentFileNamingOptionList)
				{
					var availableOptionText = GetFileNamingOptionLabel(fileNamingOption.Value, false);

					fileNamingOption.Text = availableOptionText;
					if (availableOptionText == null)
					{
						toRemoveFromCurrentFileNamingOptions.Add(fileNamingOption);
					}
				}
				//remove the current and available

				foreach (SelectableOptionViewModel<FileNamingOptions> option in toRemoveFromAvailableFileNamingOptions)
				{
					AvailableFileNamingOptionList.Remove(option);
				}

				foreach (SelectableOptionViewModel<FileNamingOptions> option in toRemoveFromCurrentFileNamingOptions)
				{
					// Set inside the loop so HasChanged only flips when at least one Current
					// option is dropped.
					HasChanged = true;
					CurrentFileNamingOptionList.Remove(option);
				}

				//We need to adjust the custom format text...
				DoRefreshCustomFileFormat();
			}
			catch (Exception exception)
			{
				sink.OnSecuritySettingsChangedFailed(exception);
			}
		}

		/// <summary>
		/// Handle EnableEncryption or UseCustomFileName or adding a fileNamingOption
		/// </summary>
		private void DoRefreshSecurityStrength()
		{
			try
			{
				//If encryption is disabled --> Security Options Poor
				//If the custom file name includes a patient name field --> Security Options Poor
				//If the custom file name includes patient ID, order number, birthdate, gender or appointment date --> Security Options Caution
				//Otherwise --> Security Options Strong

				bool _isStrong = EnableEncryption ?? false;
				// Null counts as false for both flags, so an unset EnableEncryption rates Poor and
				// an unset UseCustomFileName rates like custom naming off.
				bool _isCustomFileNaming = UseCustomFileName ?? false;

				// Only the Current list counts; fields waiting in the Available list never affect
				// the rating.
				List<FileNamingOptions> patientNameOptions = new List<FileNamingOptions>() { FileNamingOptions.PatientName, FileNamingOptions.PatientLastName, FileNamingOptions.PatientFirstName };
				List<FileNamingOptions> _cautionPatientNameOptions = new List<FileNamingOptions>
				{
					FileNamingOptions.PatientID,
					FileNamingOptions.OrderNumber,
					FileNamingOptions.Birthdate,
					FileNamingOptions.Gender,
					FileNamingOptions.AppointmentDate
				};
				// Deferred query over the Current list, evaluated again by each Count below.
				IEnumerable<FileNamingOptions> _fileNamingOptions = CurrentFileNamingOptionList.Select(i => i.Value);

				bool _IncludesstrictPatientname = _fileNamingOptions.Intersect(patientNameOptions).Count() > 0;
				bool _IncludesPatientID = _fileNamingOptions.Intersect(_cautionPatientNameOptions).Count() > 0;

				// Example: encryption on, custom naming on and Current = AuthorName, PatientID
				// gives Caution; adding PatientLastName makes it Poor, because the name check runs
				// first. With custom naming off the fields are ignored and the result is Strong.
				if (_isStrong && _isCustomFileNaming)
				{
					if (_IncludesstrictPatientname)
					{
						Strength = SecurityStrength.Poor;
					}
					else if (_IncludesPatientID)
					{
						Strength = SecurityStrength.Caution;
					}
					else
					{
						Strength = SecurityStrength.Strong;
					}
				}
				else if (!_isStrong)
				{
					Strength = SecurityStrength.Poor;
				}
				else if (!_isCustomFileNaming)
				{
					Strength = SecurityStrength.Strong;
				}
			}
			catch (Exception exception)
			{
				sink.OnSecuritySettingsChangedFailed(exception);
			}
		}

		/// <summary>
		/// Rebuilds CustomFileNameFormat from the Current list's labels in order, each wrapped in
		/// brackets and joined by single spaces, then updates the two HasItems flags. It must run
		/// after any edit to either list's contents, because adding, removing or moving items
		/// raises no change on the list properties themselves.
		/// </summary>
		private void DoRefreshCustomFileFormat()
		{
			try
			{
				ObservableCollection<SelectableOptionViewModel<FileNamingOptions>> source = CurrentFileNamingOptionList;

				if (source.Count() > 1)
				{
					// Example: labels Author and Date Dictated give "[Author] [Date Dictated]"; a
					// single Author gives "[Author]"; an empty list gives null.
					CustomFileNameFormat = source.Select(i => string.Format("[{0}]", i.Text)).Aggregate((j, k) => j + " " + k);
				}
				else if (source.Count() > 0)
				{
					CustomFileNameFormat = source.Select(i => string.Format("[{0}]", i.Text)).First();
				}
				else
				{
					CustomFileNameFormat = null;
				}

				HasAvailableFileNamingOptionListItems = this.AvailableFileNamingOptionList.Count() > 0;
				HasCurrentFileNamingOptionListItems = this.CurrentFileNamingOptionList.Count() > 0;
			}
			catch (Exception exception)
			{
				sink.OnSecuritySettingsChangedFailed(exception);
			}
		}

		/// <summary>
		/// Moves the selected Current option one place earlier. IndexOf gives -1 when the selection
		/// is not in the list and 0 for the first item, so in both cases the index &gt; 0 check
		/// leaves the list and HasChanged untouched.
		/// </summary>
		public void DoMoveFileNameOptionUp()
		{
			try
			{
				var currentOptions = CurrentFileNamingOptionList;
				var index = currentOptions.IndexOf(SelectedCurrentFileNamingOption);

				if (index > 0)
				{
					HasChanged = true;
					currentOptions.Move(index, index - 1);

					DoRefreshCustomFileFormat();
				}
			}
			catch (Exception exception)
			{
				sink.OnSecuritySettingsChangedFailed(exception);
			}
		}

		/// <summary>
		/// Moves the selected Current option one place later; for the last item the index equals
		/// Count - 1 and nothing happens. Example: with three options and the second selected,
		/// index 1 moves to 2.
		/// </summary>
		public void DoMoveFileNameOptionDown()
		{
			try
			{
				var currentOptions = CurrentFileNamingOptionList;
				var index = currentOptions.IndexOf(SelectedCurrentFileNamingOption);

				if (index < (currentOptions.Count() - 1))
				{
					HasChanged = true;
					currentOptions.Move(index, index + 1);

					DoRefreshCustomFileFormat();
				}
			}
			catch (Exception exception)
			{
				sink.OnSecuritySettingsChangedFailed(exception);
			}
		}

		/// <summary>
		/// Moves the selected Current option back to the end of the Available list. The command is
		/// enabled only while a Current option is selected, so selectedCurrent is expected to be
		/// non-null here.
		/// </summary>
		public void DoDeleteFileNameOption()
		{
			try
			{
				var selectedCurrent = SelectedCurrentFileNamingOption;

				// A removed Text option forgets its custom text and takes the generic
				// Available-list label, so adding it again asks for new text.
				if (selectedCurrent.Value == FileNamingOptions.Text)
				{
					CustomFileNameTextOptionText = null;
					selectedCurrent.Text = GetFileNamingOptionLabel(selectedCurrent.Value, true);
				}

				HasChanged = true;
				CurrentFileNamingOptionList.Remove(selectedCurrent);
				AvailableFileNamingOptionList.Add(selectedCurrent);

				// Emptying the Current list rebuilds both lists from the defaults as new
				// collections, so the option just moved to Available is replaced along with them.
				if (CurrentFileNamingOptionList.Count() < 1)
				{
					//Handle the case where we have no items in the current file naming list by defaulting back.
					LoadCustomFileNameFormatFromList(Enumerable.Empty<FileNamingOptions>());
				}
				else
				{
					//Reset the selected option since we're statically removing items from the list.
					SelectedCurrentFileNamingOption = CurrentFileNamingOptionList.FirstOrDefault();
					DoRefreshCustomFileFormat();
				}
			}
			catch (Exception exception)
			{
				sink.OnSecuritySettingsChangedFailed(exception);
			}
		}

		/// <summary>
		/// Moves the selected Available option to the end of the Current list, then selects the
		/// first remaining Available option, or null when none remain.
		/// </summary>
		public void DoAddFileNameOption()
		{
			try
			{
				var selectedAvailable = SelectedAvailableFileNamingOption;

				// For the Text option the sink is called with this view model and is expected to
				// set CustomFileNameTextOptionText; if that is left empty or whitespace, the add
				// is abandoned with both lists and HasChanged untouched.
				if (selectedAvailable.Value == FileNamingOptions.Text)
				{
					sink.OnGetCustomFileNameOptionText(this);

					if (string.IsNullOrWhiteSpace(CustomFileNameTextOptionText))
						return;

					// Relabels with the Current-list label, which is now the entered custom text.
					selectedAvailable.Text = GetFileNamingOptionLabel(selectedAvailable.Value, false);
				}

				HasChanged = true;
				AvailableFileNamingOptionList.Remove(selectedAvailable);
				CurrentFileNamingOptionList.Add(selectedAvailable);
				SelectedAvailableFileNamingOption = AvailableFileNamingOptionList.FirstOrDefault();

				DoRefreshCustomFileFormat();
			}
			catch (Exception exception)
			{
				sink.OnSecuritySettingsChangedFailed(exception);
			}
		}

		/// <summary>
		/// Fields used when an empty list is loaded, including after the last Current option is
		/// deleted.
		/// </summary>
		private IEnumerable<FileNamingOptions> GetDefaultCustomFileNameFormat()
		{
			return new List<FileNamingOptions>() { FileNamingOptions.AuthorName, FileNamingOptions.DateDictated };
		}

		/// <summary>
		/// Rebuilds both lists as new collections: the given fields, or the defaults when none are
		/// given, become the Current list in the given order, and every enum value not already
		/// current becomes Available. Options whose label is null are skipped, so a Text entry is
		/// dropped unless CustomFileNameTextOptionText is set before this call. Duplicate entries
		/// in the input are both kept.
		/// </summary>
		public void LoadCustomFileNameFormatFromList(IEnumerable<FileNamingOptions> fileNamingOptions)
		{
			try
			{
				var availableOptions = new ObservableCollection<SelectableOptionViewModel<FileNamingOptions>>();
				var currentOptions = new ObservableCollection<SelectableOptionViewModel<FileNamingOptions>>();

				if (fileNamingOptions.Count() < 1)
				{
					//No options supplied, take default user defined naming options.
					foreach (FileNamingOptions fileNamingOption in GetDefaultCustomFileNameFormat())
					{
						var selectableOption = new SelectableOptionViewModel<FileNamingOptions>(fileNamingOption, GetFileNamingOptionLabel(fileNamingOption, false));

						if (selectableOption.Text != null)
						{
							currentOptions.Add(selectableOption);
						}
					}
				}
				else
				{
					//Load up all options provided from the set.
					foreach (FileNamingOptions fileNamingOption in fileNamingOptions)
					{
						var selectableOption = new SelectableOptionViewModel<FileNamingOptions>(fileNamingOption, GetFileNamingOptionLabel(fileNamingOption, false));

						if (selectableOption.Text != null)
						{
							currentOptions.Add(selectableOption);
						}
					}
				}

				// Enum.GetValues returns the values sorted by their underlying numbers, which
				// fixes the order of the Available list.
				foreach (FileNamingOptions fileNamingOption in Enum.GetValues(typeof(FileNamingOptions)))
				{
					if (currentOptions.Where(i => i.Value == fileNamingOption).Count() < 1)
					{
						var selectableOption = new SelectableOptionViewModel<FileNamingOptions>(fileNamingOption, GetFileNamingOptionLabel(fileNamingOption, true));

						if (selectableOption.Text != null)
						{
							availableOptions.Add(selectableOption);
						}
					}
				}


				//Replace the list references with our rebuilt lists.
				CurrentFileNamingOptionList = currentOptions;
				// Assigning new collections raises PropertyChanged for both lists; once the
				// constructor's handlers are attached, this resets both selections to the first
				// item.
				AvailableFileNamingOptionList = availableOptions;

				// Needed because swapping the collections does not itself rewrite
				// CustomFileNameFormat or the HasItems flags.
				DoRefreshCustomFileFormat();
			}
			catch (Exception exception)
			{
				sink.OnSecuritySettingsChangedFailed(exception);
			}
		}

		#endregion

		#region Databinding Member Variables

		private UserSessionViewModel _UserSession = null;

		/// <summary>
		/// The nullable flags stay null until assigned; the constructor sets the three checkbox
		/// values.
		/// </summary>
		private bool? _EnableEncryption = null;

		private bool? _EnableSaveDictation = null;

		private bool? _UseCustomFileName = null;

		private string _CustomFileNameFormat = null;

		private string _CustomFileNameTextOptionText = null;

		/// <summary>
		/// Holds the enum's default value until the first strength refresh assigns it.
		/// </summary>
		private SecurityStrength _Strength;

		private SelectableOptionViewModel<FileNamingOptions> _SelectedAvailableFileNamingOption = null;

		private bool? _HasAvailableFileNamingOptionListItems = null;

		private ObservableCollection<SelectableOptionViewModel<FileNamingOptions>> _AvailableFileNamingOptionList = null;

		private SelectableOptionViewModel<FileNamingOptions> _SelectedCurrentFileNamingOption = null;

		private bool? _HasCurrentFileNamingOptionListItems = null;

		private ObservableCollection<SelectableOptionViewModel<FileNamingOptions>> _CurrentFileNamingOptionList = null;

		private string _CurrentCustomFileNameFormat = null;

		private bool? _CanMoveFileNameOptionUp = null;

		private bool? _CanMoveFileNameOptionDown = null;

		private bool? _CanAddFileNameOption = null;

		private bool? _CanDeleteFileNameOption = null;

		private ICommand _MoveFileNameOptionDown = null;

		private ICommand _MoveFileNameOptionUp = null;

		private ICommand _DeleteFileNameOption = null;

		private ICommand _AddFileNameOption = null;

		private SecuritySettingsPromptResults _SecuritySettingsPromptResult;

		private ICommand _SaveSecuritySettings = null;

		private ICommand _CancelSecuritySettings = null;

		private bool _HasChanged = false;

		#endregion Databinding Member Variables

		#region Databinding Properties

		/// <summary>
		/// Setting a different session relabels both lists through DoRefreshDisplayText, via the
		/// constructor's handler.
		/// </summary>
		public UserSessionViewModel UserSession
		{
			get { return _UserSession; }

			set
			{
				if (_UserSession != value)
				{
					_UserSession = value;
					OnPropertyChanged("UserSession");
				}
			}
		}

		public bool? EnableEncryption
		{
			get { return _EnableEncryption; }

			set
			{
				if (_EnableEncryption != value)
				{
					_EnableEncryption = value;
					OnPropertyChanged("EnableEncryption");
				}
			}
		}

		public bool? EnableSaveDictation
		{
			get { return _EnableSaveDictation; }

			set
			{
				if (_EnableSaveDictation != value)
				{
					_EnableSaveDictation = value;
					OnPropertyChanged("EnableSaveDictation");
				}
			}
		}

		public bool? UseCustomFileName
		{
			get { return _UseCustomFileName; }

			set
			{
				if (_UseCustomFileName != value)
				{
					_UseCustomFileName = value;
					OnPropertyChanged("UseCustomFileName");
				}
			}
		}

		/// <summary>
		/// Written by DoRefreshCustomFileFormat; each change re-rates Strength.
		/// </summary>
		public string CustomFileNameFormat
		{
			get { return _CustomFileNameFormat; }

			set
			{
				if (_CustomFileNameFormat != value)
				{
					_CustomFileNameFormat = value;
					OnPropertyChanged("CustomFileNameFormat");
				}
			}
		}

		/// <summary>
		/// Shown as the Text option's label in the Current list; each change marks the view model
		/// changed.
		/// </summary>
		public string CustomFileNameTextOptionText
		{
			get { return _CustomFileNameTextOptionText; }

			set
			{
				if (_CustomFileNameTextOptionText != value)
				{
					_CustomFileNameTextOptionText = value;
					OnPropertyChanged("CustomFileNameTextOptionText");
				}
			}
		}

		public SecurityStrength Strength
		{
			get { return _Strength; }

			set
			{
				if (_Strength != value)
				{
					_Strength = value;
					OnPropertyChanged("Strength");
				}
			}
		}

		/// <summary>
		/// Null when the Available list is empty; Add is enabled only while this is non-null.
		/// </summary>
		public SelectableOptionViewModel<FileNamingOptions> SelectedAvailableFileNamingOption
		{
			get { return _SelectedAvailableFileNamingOption; }

			set
			{
				if (_SelectedAvailableFileNamingOption != value)
				{
					_SelectedAvailableFileNamingOption = value;
					OnPropertyChanged("SelectedAvailableFileNamingOption");
				}
			}
		}

		public bool? HasAvailableFileNamingOptionListItems
		{
			get { return _HasAvailableFileNamingOptionListItems; }

			set
			{
				if (_HasAvailableFileNamingOptionListItems != value)
				{
					_HasAvailableFileNamingOptionListItems = value;
					OnPropertyChanged("HasAvailableFileNamingOptionListItems");
				}
			}
		}

		public ObservableCollection<SelectableOptionViewModel<FileNamingOptions>> AvailableFileNamingOptionList
		{
			get { return _AvailableFileNamingOptionList; }

			set
			{
				if (_AvailableFileNamingOptionList != value)
				{
					_AvailableFileNamingOptionList = value;
					OnPropertyChanged("AvailableFileNamingOptionList");
				}
			}
		}

		/// <summary>
		/// Null when the Current list is empty; up, down and delete are enabled only while this is
		/// non-null.
		/// </summary>
		public SelectableOptionViewModel<FileNamingOptions> SelectedCurrentFileNamingOption
		{
			get { return _SelectedCurrentFileNamingOption; }

			set
			{
				if (_SelectedCurrentFileNamingOption != value)
				{
					_SelectedCurrentFileNamingOption = value;
					OnPropertyChanged("SelectedCurrentFileNamingOption");
				}
			}
		}

		public bool? HasCurrentFileNamingOptionListItems
		{
			get { return _HasCurrentFileNamingOptionListItems; }

			set
			{
				if (_HasCurrentFileNamingOptionListItems != value)
				{
					_HasCurrentFileNamingOptionListItems = value;
					OnPropertyChanged("HasCurrentFileNamingOptionListItems");
				}
			}
		}

		public ObservableCollection<SelectableOptionViewModel<FileNamingOptions>> CurrentFileNamingOptionList
		{
			get { return _CurrentFileNamingOptionList; }

			set
			{
				if (_CurrentFileNamingOptionList != value)
				{
					_CurrentFileNamingOptionList = value;
					OnPropertyChanged("CurrentFileNamingOptionList");
				}
			}
		}

		public string CurrentCustomFileNameFormat
		{
			get { return _CurrentCustomFileNameFormat; }

			set
			{
				if (_CurrentCustomFileNameFormat != value)
				{
					_CurrentCustomFileNameFormat = value;
					OnPropertyChanged("CurrentCustomFileNameFormat");
				}
			}
		}

		public bool? CanMoveFileNameOptionUp
		{
			get { return _CanMoveFileNameOptionUp; }

			set
			{
				if (_CanMoveFileNameOptionUp != value)
				{
					_CanMoveFileNameOptionUp = value;
					OnPropertyChanged("CanMoveFileNameOptionUp");
				}
			}
		}

		public bool? CanMoveFileNameOptionDown
		{
			get { return _CanMoveFileNameOptionDown; }

			set
			{
				if (_CanMoveFileNameOptionDown != value)
				{
					_CanMoveFileNameOptionDown = value;
					OnPropertyChanged("CanMoveFileNameOptionDown");
				}
			}
		}

		public bool? CanAddFileNameOption
		{
			get { return _CanAddFileNameOption; }

			set
			{
				if (_CanAddFileNameOption != value)
				{
					_CanAddFileNameOption = value;
					OnPropertyChanged("CanAddFileNameOption");
				}
			}
		}

		public bool? CanDeleteFileNameOption
		{
			get { return _CanDeleteFileNameOption; }

			set
			{
				if (_CanDeleteFileNameOption != value)
				{
					_CanDeleteFileNameOption = value;
					OnPropertyChanged("CanDeleteFileNameOption");
				}
			}
		}

		public ICommand MoveFileNameOptionDown
		{
			get { return _MoveFileNameOptionDown; }

			set
			{
				if (_MoveFileNameOptionDown != value)
				{
					_MoveFileNameOptionDown = value;
					OnPropertyChanged("MoveFileNameOptionDown");
				}
			}
		}

		public ICommand MoveFileNameOptionUp
		{
			get { return _MoveFileNameOptionUp; }

			set
			{
				if (_MoveFileNameOptionUp != value)
				{
					_MoveFileNameOptionUp = value;
					OnPropertyChanged("MoveFileNameOptionUp");
				}
			}
		}

		public ICommand DeleteFileNameOption
		{
			get { return _DeleteFileNameOption; }

			set
			{
				if (_DeleteFileNameOption != value)
				{
					_DeleteFileNameOption = value;
					OnPropertyChanged("DeleteFileNameOption");
				}
			}
		}

		public ICommand AddFileNameOption
		{
			get { return _AddFileNameOption; }

			set
			{
				if (_AddFileNameOption != value)
				{
					_AddFileNameOption = value;
					OnPropertyChanged("AddFileNameOption");
				}
			}
		}

		/// <summary>
		/// Save and Cancel write this; because the setter skips equal values, a second Save in a
		/// row raises no PropertyChanged.
		/// </summary>
		public SecuritySettingsPromptResults SecuritySettingsPromptResult
		{
			get { return _SecuritySettingsPromptResult; }

			set
			{
				if (_SecuritySettingsPromptResult != value)
				{
					_SecuritySettingsPromptResult = value;
					OnPropertyChanged("SecuritySettingsPromptResult");
				}
			}
		}

		public ICommand SaveSecuritySettings
		{
			get { return _SaveSecuritySettings; }

			set
			{
				if (_SaveSecuritySettings != value)
				{
					_SaveSecuritySettings = value;
					OnPropertyChanged("SaveSecuritySettings");
				}
			}
		}

		public ICommand CancelSecuritySettings
		{
			get { return _CancelSecuritySettings; }

			set
			{
				if (_CancelSecuritySettings != value)
				{
					_CancelSecuritySettings = value;
					OnPropertyChanged("CancelSecuritySettings");
				}
			}
		}

		/// <summary>
		/// Reset to false at the end of the constructor and set by checkbox and text edits and by
		/// list edits; Save and Cancel are enabled only while it is true.
		/// </summary>
		public bool HasChanged
		{
			get { return _HasChanged; }

			set
			{
				if (_HasChanged != value)
				{
					_HasChanged = value;
					OnPropertyChanged("HasChanged");
				}
			}
		}

		#endregion Databinding Properties
	}
}
