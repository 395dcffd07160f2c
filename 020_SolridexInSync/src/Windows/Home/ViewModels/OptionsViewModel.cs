/*
 * Backs the options screen. The constructor creates the child settings pages and the list of foot
 * pedal actions. It then wires data flows on a source that holds this object, so that a change of
 * SelectedOptions is copied into SelectedOptionsValue and reported to the injected IOptionsSink,
 * and the HasChanged values of the child pages are combined into this object's HasChanged. The
 * only shown place that gives the source a value is InitializeDataFlow, which is meant to be
 * called after construction. Three child pages get this object as their sink, and it passes their
 * requests and failures on to the outer sink.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Solridex.DataFlow;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.WpfPatterns.Commands;

namespace Solridex.InSync.Windows.Home.ViewModels
{
	public class OptionsViewModel : INotifyPropertyChanged, IWorkstationSettingsSink,
		IWorkstationDefaultsSink, ISecuritySettingsSink
	{
		/// <summary>
		/// Outer sink that receives everything this object reports, both from its own selection
		/// flow and from the child pages that use this object as their sink.
		/// </summary>
		private IOptionsSink sink;

		public OptionsViewModel(IOptionsSink sink, CacheManagementSubsystem cache)
		{
			this.sink = sink;

			// WorkstationSettings, WorkstationDefaults and SecuritySettings get this object as
			// their sink, so their callbacks land in the explicit interface methods below.
			// RecordingSettings, PowerMicSettings, RecMicSettings and SpeechMikeSettings are not
			// created here and stay null until assigned through their setters.
			this.WorkstationSettings = new WorkstationSettingsViewModel(this);
			this.WorkstationDefaults = new WorkstationDefaultsViewModel(this, cache);
			this.PACSSettings = new PACSSettingsViewModel();
			this.SecuritySettings = new SecuritySettingsViewModel(this);
			this.MyFavorites = new MyFavoritesViewModel(cache);
			this.MyAccountInformation = new MyAccountInformationViewModel();
			this.FootPedalSettings = new FootPedalSettingsViewModel();
			this.FootPedalChoices = new ObservableCollection<FootPedalAction> {
				FootPedalAction.CompleteDictation,
				FootPedalAction.CompleteOrNewDictation,
				FootPedalAction.Forward,
				FootPedalAction.JumpToStart,
				FootPedalAction.JumpToEnd,
				FootPedalAction.NewDictation,
				FootPedalAction.HoldPlay,
				FootPedalAction.TogglePlay,
				FootPedalAction.HoldRecord,
				FootPedalAction.ToggleRecord,
				FootPedalAction.Rewind,
				FootPedalAction.ToggleStat,
				FootPedalAction.TogglePlayHoldRewind
			};
			
			// Watches SelectedOptions on the filled source. The first callback receives the
			// selected option and copies its Value into SelectedOptionsValue before awaiting the
			// sink, so SelectedOptionsValue is already current when the sink is called with this
			// object.
			selfSource.Property(
				nameof(SelectedOptions),
				i => i.SelectedOptions)
					.Attach(
						async (i) =>
						{
							// Exceptions from the assignment or the sink call are caught here and
							// handed to OnOptionsChangeFailed instead of leaving the callback.
							try
							{
								this.SelectedOptionsValue = i.Value;
								await this.sink.OnSelectedOptionsTypeChangedAsync(this);
							}
							catch (Exception e)
							{
								this.sink.OnOptionsChangeFailed(e);
							}
						},
						async () =>
						{
							// The second callback gets no value, so it leaves SelectedOptionsValue
							// as it is and only notifies the sink, with the same failure routing.
							try
							{
								await this.sink.OnSelectedOptionsTypeChangedAsync(this);
							}
							catch (Exception e)
							{
								this.sink.OnOptionsChangeFailed(e);
							}
						});

			// Builds the flow for one child page. PropertyNotNull follows the named property of
			// this object to the page, then Property follows that page's HasChanged. The name
			// passed in must equal the string the property's setter gives to OnPropertyChanged, or
			// the flow may not pick up a replaced page.
			Func<string, Func<OptionsViewModel, IViewModelHasChanged>, IFlow<bool>> pageHasChanged =
				(name, selectPage) => selfSource.PropertyNotNull(name, selectPage)
					.Property(nameof(IViewModelHasChanged.HasChanged), i => i.HasChanged);

			// Combines the flows of ten pages with AnyTrue and writes the result into HasChanged,
			// while the empty second callback leaves HasChanged as it is. FootPedalSettings is not
			// among the watched pages, so its state does not feed into HasChanged.
			FlowFactory.AnyTrue(
					pageHasChanged(nameof(RecordingSettings), i => i.RecordingSettings),
					pageHasChanged(nameof(WorkstationSettings), i => i.WorkstationSettings),
					pageHasChanged(nameof(WorkstationDefaults), i => i.WorkstationDefaults),
					pageHasChanged(nameof(PACSSettings), i => i.PACSSettings),
					pageHasChanged(nameof(SecuritySettings), i => i.SecuritySettings),
					pageHasChanged(nameof(MyFavorites), i => i.MyFavorites),
					pageHasChanged(nameof(MyAccountInformation), i => i.MyAccountInformation),
					pageHasChanged(nameof(PowerMicSettings), i => i.PowerMicSettings),
					pageHasChanged(nameof(RecMicSettings), i => i.RecMicSettings),
					pageHasChanged(nameof(SpeechMikeSettings), i => i.SpeechMikeSettings)
				)
				.Attach(
					i => HasChanged = i,
					() => { });
		}

		/// <summary>
		/// Field initializers run before the constructor body, so this source already exists when
		/// the constructor attaches flows to it.
		/// </summary>
		private Source<OptionsViewModel> selfSource = new Source<OptionsViewModel>();

		/// <summary>
		/// Fills the source with this instance, which gives the flows attached in the constructor
		/// an object to read. Call it once construction is complete.
		/// </summary>
		public void InitializeDataFlow()
		{
			selfSource.Fill(this);
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The data flows in the constructor match on these names, so each setter's string literal
		/// must stay equal to its property name.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// These explicit implementations can only be called through the sink interfaces, which are
		/// how the child pages call back. This one awaits the outer sink, so its exceptions
		/// propagate back to the calling page.
		/// </summary>
		async Task IWorkstationSettingsSink.OnDeleteDictationsAsync()
		{
			await this.sink.OnDeleteDictationsAsync();
		}


		/// <summary>
		/// Failures from the defaults page go to the same OnOptionsChangeFailed handler that
		/// handles selection failures.
		/// </summary>
		void IWorkstationDefaultsSink.OnWorkstationDefaultsChangeFailed(Exception e)
		{
			this.sink.OnOptionsChangeFailed(e);
		}

		/// <summary>
		/// Passes the security page instance itself to the outer sink, so the sink works on that
		/// same object.
		/// </summary>
		void ISecuritySettingsSink.OnGetCustomFileNameOptionText(SecuritySettingsViewModel securitySettings)
		{
			this.sink.OnGetCustomFileNameOptionText(securitySettings);
		}

		/// <summary>
		/// Failures from the security page also go to the shared failure handler.
		/// </summary>
		void ISecuritySettingsSink.OnSecuritySettingsChangedFailed(Exception e)
		{
			this.sink.OnOptionsChangeFailed(e);
		}



		private ObservableCollection<SelectableOptionViewModel<OptionTypes>> _OptionsList;
		public ObservableCollection<SelectableOptionViewModel<OptionTypes>> OptionsList
		{
			get { return this._OptionsList; }
			// Collections, commands and child pages are compared by reference. Replacing a
			// collection raises a notification, but adding items to the same collection does not.
			set { if (!object.ReferenceEquals(this._OptionsList, value)) { this._OptionsList = value; OnPropertyChanged("OptionsList"); } }
		}

		private SelectableOptionViewModel<OptionTypes> _SelectedOptions;
		public SelectableOptionViewModel<OptionTypes> SelectedOptions
		{
			get { return this._SelectedOptions; }
			set { if (!object.ReferenceEquals(this._SelectedOptions, value)) { this._SelectedOptions = value; OnPropertyChanged("SelectedOptions"); } }
		}

		private OptionTypes _SelectedOptionsValue;
		public OptionTypes SelectedOptionsValue
		{
			get { return this._SelectedOptionsValue; }
			// Enum values compare by value, so assigning the option that is already set raises
			// nothing.
			set { if (this._SelectedOptionsValue != value) { this._SelectedOptionsValue = value; OnPropertyChanged("SelectedOptionsValue"); } }
		}

		private System.Windows.Input.ICommand _CancelOptionsCommand;
		public System.Windows.Input.ICommand CancelOptionsCommand
		{
			get { return this._CancelOptionsCommand; }
			set { if (!object.ReferenceEquals(this._CancelOptionsCommand, value)) { this._CancelOptionsCommand = value; OnPropertyChanged("CancelOptionsCommand"); } }
		}

		private System.Windows.Input.ICommand _SaveOptionsCommand;
		public System.Windows.Input.ICommand SaveOptionsCommand
		{
			get { return this._SaveOptionsCommand; }
			set { if (!object.ReferenceEquals(this._SaveOptionsCommand, value)) { this._SaveOptionsCommand = value; OnPropertyChanged("SaveOptionsCommand"); } }
		}

		private bool? _HasChanged;
		public bool? HasChanged
		{
			get { return this._HasChanged; }
			// Nullable, so it reads null until the combined page flow first writes to it.
			// object.Equals treats two nulls as equal, so null to null raises no notification.
			set { if (!object.Equals(this._HasChanged, value)) { this._HasChanged = value; OnPropertyChanged("HasChanged"); } }
		}

		private OptionPromptResults? _OptionPromptResult;
		public OptionPromptResults? OptionPromptResult
		{
			get { return this._OptionPromptResult; }
			set { if (!object.Equals(this._OptionPromptResult, value)) { this._OptionPromptResult = value; OnPropertyChanged("OptionPromptResult"); } }
		}

		private RecordingSettingsViewModel _RecordingSettings;
		public RecordingSettingsViewModel RecordingSettings
		{
			get { return this._RecordingSettings; }
			// RecordingSettings starts null because the constructor never creates it. Assigning a
			// page raises PropertyChanged under the name that the HasChanged flow watches.
			set { if (!object.ReferenceEquals(this._RecordingSettings, value)) { this._RecordingSettings = value; OnPropertyChanged("RecordingSettings"); } }
		}

		private WorkstationSettingsViewModel _WorkstationSettings;
		public WorkstationSettingsViewModel WorkstationSettings
		{
			get { return this._WorkstationSettings; }
			set { if (!object.ReferenceEquals(this._WorkstationSettings, value)) { this._WorkstationSettings = value; OnPropertyChanged("WorkstationSettings"); } }
		}

		private WorkstationDefaultsViewModel _WorkstationDefaults;
		public WorkstationDefaultsViewModel WorkstationDefaults
		{
			get { return this._WorkstationDefaults; }
			set { if (!object.ReferenceEquals(this._WorkstationDefaults, value)) { this._WorkstationDefaults = value; OnPropertyChanged("WorkstationDefaults"); } }
		}

		private PACSSettingsViewModel _PACSSettings;
		public PACSSettingsViewModel PACSSettings
		{
			get { return this._PACSSettings; }
			set { if (!object.ReferenceEquals(this._PACSSettings, value)) { this._PACSSettings = value; OnPropertyChanged("PACSSettings"); } }
		}

		private SecuritySettingsViewModel _SecuritySettings;
		public SecuritySettingsViewModel SecuritySettings
		{
			get { return this._SecuritySettings; }
			set { if (!object.ReferenceEquals(this._SecuritySettings, value)) { this._SecuritySettings = value; OnPropertyChanged("SecuritySettings"); } }
		}

		private MyFavoritesViewModel _MyFavorites;
		public MyFavoritesViewModel MyFavorites
		{
			get { return this._MyFavorites; }
			set { if (!object.ReferenceEquals(this._MyFavorites, value)) { this._MyFavorites = value; OnPropertyChanged("MyFavorites"); } }
		}

		private MyAccountInformationViewModel _MyAccountInformation;
		public MyAccountInformationViewModel MyAccountInformation
		{
			get { return this._MyAccountInformation; }
			set { if (!object.ReferenceEquals(this._MyAccountInformation, value)) { this._MyAccountInformation = value; OnPropertyChanged("MyAccountInformation"); } }
		}

		private PowerMicSettingsViewModel _PowerMicSettings;
		public PowerMicSettingsViewModel PowerMicSettings
		{
			get { return this._PowerMicSettings; }
			set { if (!object.ReferenceEquals(this._PowerMicSettings, value)) { this._PowerMicSettings = value; OnPropertyChanged("PowerMicSettings"); } }
		}


		/// <summary>
		/// RecMicSettings and SpeechMikeSettings share one view model type, but the HasChanged flow
		/// watches each property under its own name.
		/// </summary>
		private MicrophoneSettingsViewModel _RecMicSettings;
		public MicrophoneSettingsViewModel RecMicSettings
		{
			get { return this._RecMicSettings; }
			set { if (!object.ReferenceEquals(this._RecMicSettings, value)) { this._RecMicSettings = value; OnPropertyChanged("RecMicSettings"); } }
		}

		private MicrophoneSettingsViewModel _SpeechMikeSettings;
		public MicrophoneSettingsViewModel SpeechMikeSettings
		{
			get { return this._SpeechMikeSettings; }
			set { if (!object.ReferenceEquals(this._SpeechMikeSettings, value)) { this._SpeechMikeSettings = value; OnPropertyChanged("SpeechMikeSettings"); } }
		}

		private FootPedalSettingsViewModel _FootPedalSettings;
		public FootPedalSettingsViewModel FootPedalSettings
		{
			get { return this._FootPedalSettings; }
			set { if (!object.ReferenceEquals(this._FootPedalSettings, value)) { this._FootPedalSettings = value; OnPropertyChanged("FootPedalSettings"); } }
		}

		private ObservableCollection<FootPedalAction> _FootPedalChoices;
		/// <summary>
		/// Filled in the constructor with the pedal actions offered for selection. Controls bound
		/// to it show the items in the order they were added.
		/// </summary>
		public ObservableCollection<FootPedalAction> FootPedalChoices
		{
			get { return this._FootPedalChoices; }
			set { if (!object.ReferenceEquals(this._FootPedalChoices, value)) { this._FootPedalChoices = value; OnPropertyChanged("FootPedalChoices"); } }
		}
	}
}
