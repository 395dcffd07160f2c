/*
 * Holds the microphone settings page state: a caption, a tab index, change and item flags, the
 * configured microphones, and a fixed table of procedures. Setters store and raise PropertyChanged
 * only on a real change, and nothing here sets HasChanged or HasItems by itself. The table is
 * built per instance by an initializer, has no setter, and takes each name from nameof, so
 * renaming a MicrophoneButton member renames its procedure. Of its 21 entries, Rewind, FastFoward
 * and HoldRecord carry a second function, and several buttons share one: Play, PlayOnly and
 * SlideUp all use Play, and Stop uses Pause.
 */
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    public class MicrophoneSettingsViewModel : INotifyPropertyChanged, IViewModelHasChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke reads the handler once, so with no subscribers it simply
            // raises nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Display text only; no other member of this class reads it.
        /// </summary>
        private string _Caption;
        public string Caption
        {
            get { return _Caption; }
            set
            {
                if (_Caption != value)
                {
                    _Caption = value;
                    OnPropertyChanged("Caption");
                }
            }
        }

        /// <summary>
        /// Flips only on an actual change, so setting true twice raises a single notification.
        /// </summary>
        private bool _HasChanged;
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

        /// <summary>
        /// Not computed from Microphones in this class; it holds whatever was last assigned.
        /// </summary>
        private bool _HasItems;
        public bool HasItems
        {
            get { return _HasItems; }
            set
            {
                if (_HasItems != value)
                {
                    _HasItems = value;
                    OnPropertyChanged("HasItems");
                }
            }
        }

        /// <summary>
        /// Stored as given, with no range check against any number of tabs.
        /// </summary>
        private int _TabIndex;
        public int TabIndex
        {
            get { return _TabIndex; }
            set
            {
                if (_TabIndex != value)
                {
                    _TabIndex = value;
                    OnPropertyChanged("TabIndex");
                }
            }
        }

        /// <summary>
        /// Replacing the collection raises Microphones. Edits inside it raise only the collection's
        /// own events and do not touch HasChanged or HasItems.
        /// </summary>
        private ObservableCollection<MicrophoneConfigurationViewModel> _Microphones;
        public ObservableCollection<MicrophoneConfigurationViewModel> Microphones
        {
            get { return _Microphones; }
            set
            {
                if (_Microphones != value)
                {
                    _Microphones = value;
                    OnPropertyChanged("Microphones");
                }
            }
        }

        /// <summary>
        /// One procedure per microphone button, named after the button. Fast forward and rewind
        /// repeat while the button is held; hold record records while held and stops on release.
        /// </summary>
        public IEnumerable<MicrophoneProcedure> Procedures { get; } = new List<MicrophoneProcedure>
        {
            new MicrophoneProcedure(nameof(MicrophoneButton.NewDictation), new MicrophoneProcedureFunction(RecordingFunction.NewDictation)),
            new MicrophoneProcedure(nameof(MicrophoneButton.Record), new MicrophoneProcedureFunction(RecordingFunction.Record)),
            new MicrophoneProcedure(nameof(MicrophoneButton.Play), new MicrophoneProcedureFunction(RecordingFunction.Play)),
            new MicrophoneProcedure(nameof(MicrophoneButton.JumpToStart), new MicrophoneProcedureFunction(RecordingFunction.JumpToStart)),
            new MicrophoneProcedure(nameof(MicrophoneButton.Rewind), new MicrophoneProcedureFunction(RecordingFunction.Rewind), new MicrophoneProcedureFunction(RecordingFunction.Rewind)),
            new MicrophoneProcedure(nameof(MicrophoneButton.FastFoward), new MicrophoneProcedureFunction(RecordingFunction.FastFoward), new MicrophoneProcedureFunction(RecordingFunction.FastFoward)),
            new MicrophoneProcedure(nameof(MicrophoneButton.JumpToEnd), new MicrophoneProcedureFunction(RecordingFunction.JumpToEnd)),
            new MicrophoneProcedure(nameof(MicrophoneButton.RecordMode), new MicrophoneProcedureFunction(RecordingFunction.RecordMode)),
            new MicrophoneProcedure(nameof(MicrophoneButton.Hold), new MicrophoneProcedureFunction(RecordingFunction.Hold)),
            new MicrophoneProcedure(nameof(MicrophoneButton.Complete), new MicrophoneProcedureFunction(RecordingFunction.Complete)),
            new MicrophoneProcedure(nameof(MicrophoneButton.Stat), new MicrophoneProcedureFunction(RecordingFunction.ToggleStat)),
            new MicrophoneProcedure(nameof(MicrophoneButton.RecordingWindow), new MicrophoneProcedureFunction(RecordingFunction.RecordingWindow)),
            new MicrophoneProcedure(nameof(MicrophoneButton.Scan), new MicrophoneProcedureFunction(RecordingFunction.Scan)),
            new MicrophoneProcedure(nameof(MicrophoneButton.HoldRecord), new MicrophoneProcedureFunction(RecordingFunction.Record), new MicrophoneProcedureFunction(RecordingFunction.Pause)),
            new MicrophoneProcedure(nameof(MicrophoneButton.ToggleRecord), new MicrophoneProcedureFunction(RecordingFunction.ToggleRecording)),
            new MicrophoneProcedure(nameof(MicrophoneButton.TogglePlay), new MicrophoneProcedureFunction(RecordingFunction.TogglePlayback)),
            new MicrophoneProcedure(nameof(MicrophoneButton.PlayOnly), new MicrophoneProcedureFunction(RecordingFunction.Play)),
            new MicrophoneProcedure(nameof(MicrophoneButton.RecordOnly), new MicrophoneProcedureFunction(RecordingFunction.Record)),
            new MicrophoneProcedure(nameof(MicrophoneButton.Stop), new MicrophoneProcedureFunction(RecordingFunction.Pause)),
            new MicrophoneProcedure(nameof(MicrophoneButton.SlideUp), new MicrophoneProcedureFunction(RecordingFunction.Play)),
            new MicrophoneProcedure(nameof(MicrophoneButton.SlideDown), new MicrophoneProcedureFunction(RecordingFunction.Record)),
        };


    }
}
