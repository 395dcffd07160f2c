/*
 * Holds the state a home screen binds to: version, upload status and counts, connection status,
 * branding, help-desk contacts and the commands the view invokes. Every property keeps a private
 * backing field, and its setter calls OnPropertyChanged only when the new value differs from the
 * stored one, so bound controls refresh on real changes only. The class computes nothing from
 * these values. Other code fills the properties and assigns the ICommand instances, and the
 * setters can be called in any order.
 */
using Solridex.InSync.Common;
using Solridex.InSync.ViewModels;
using System;
using System.ComponentModel;
using System.Windows.Input;
namespace Solridex.InSync.Windows.Home.ViewModels
{
    public class HomeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Nullable flags have three states. The constructor moves this one to false, and the other
        /// bool? fields stay null until something assigns them.
        /// </summary>
        private bool? _DisplayDetailedInformation;
        private ICommand _OpenWeb;
        private string _VersionNumber;
        /// <summary>
        /// Starts as DateTime.MinValue. HasUploaded is a separate flag and is not inferred from
        /// this value.
        /// </summary>
        private DateTime _LastUpload;
        private bool? _HasUploaded;
        /// <summary>
        /// Counters start at zero. Nothing here keeps them non-negative or ties them to the
        /// matching flags.
        /// </summary>
        private int _DictationsToUpload;
        private InternetStatus _ConnectionStatus;
        private ICommand _RecordDictationCommand;
        private ICommand _ChangeRegionCommand;
        private string _LogoPath;
        private int _UncompletedDictations;
        private bool? _HasUncompletedDictations;
        private bool? _UploadError;
        private UserSessionViewModel _UserSession;
        private string _SystemName;
        private string _InQuiryURL;
        private string _HelpDeskPhone;
        private string _HelpDeskURL;
        private string _InSyncHelpURL;
        private ICommand _OpenInQuiry;

        /// <summary>
        /// Runs before any handler can be attached, so the notification raised by the assignment
        /// below reaches no one and is skipped by the null check.
        /// </summary>
        public HomeViewModel()
        {
            // The field starts null, and null differs from false under the lifted comparison, so
            // this assignment takes effect and bindings begin with false instead of null.
            DisplayDetailedInformation = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter routes through here, passing its own name via nameof, so renaming a
        /// property keeps the event argument in step with it.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // Reads the handler once. With no subscribers this does nothing instead of throwing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool? DisplayDetailedInformation
        {
            get { return _DisplayDetailedInformation; }
            set
            {
                // Lifted bool? comparison: null to false counts as a change and notifies, while
                // false to false does not.
                if (_DisplayDetailedInformation != value)
                {
                    _DisplayDetailedInformation = value;
                    OnPropertyChanged(nameof(DisplayDetailedInformation));
                }
            }
        }

        public ICommand OpenWeb
        {
            get { return _OpenWeb; }
            set
            {
                // Commands compare by reference here. Assigning a new command object notifies even
                // if it behaves like the old one.
                if (_OpenWeb != value)
                {
                    _OpenWeb = value;
                    OnPropertyChanged(nameof(OpenWeb));
                }
            }
        }

        public string VersionNumber
        {
            get { return _VersionNumber; }
            set
            {
                // String comparison is by content, so an equal string from another source raises
                // no event. Null and an empty string count as different.
                if (_VersionNumber != value)
                {
                    _VersionNumber = value;
                    OnPropertyChanged(nameof(VersionNumber));
                }
            }
        }

        public DateTime LastUpload
        {
            get { return _LastUpload; }
            set
            {
                // DateTime equality compares ticks only, so a value that differs just in Kind is
                // treated as unchanged and raises no event.
                if (_LastUpload != value)
                {
                    _LastUpload = value;
                    OnPropertyChanged(nameof(LastUpload));
                }
            }
        }

        /// <summary>
        /// Independent of LastUpload. Callers must set both to keep the view consistent.
        /// </summary>
        public bool? HasUploaded
        {
            get { return _HasUploaded; }
            set
            {
                if (_HasUploaded != value)
                {
                    _HasUploaded = value;
                    OnPropertyChanged(nameof(HasUploaded));
                }
            }
        }

        public int DictationsToUpload
        {
            get { return _DictationsToUpload; }
            set
            {
                if (_DictationsToUpload != value)
                {
                    _DictationsToUpload = value;
                    OnPropertyChanged(nameof(DictationsToUpload));
                }
            }
        }

        public InternetStatus ConnectionStatus
        {
            get { return _ConnectionStatus; }
            set
            {
                // Raises the event only when the assigned status compares unequal to the stored
                // one.
                if (_ConnectionStatus != value)
                {
                    _ConnectionStatus = value;
                    OnPropertyChanged(nameof(ConnectionStatus));
                }
            }
        }

        public ICommand RecordDictationCommand
        {
            get { return _RecordDictationCommand; }
            set
            {
                if (_RecordDictationCommand != value)
                {
                    _RecordDictationCommand = value;
                    OnPropertyChanged(nameof(RecordDictationCommand));
                }
            }
        }

        public ICommand ChangeRegionCommand
        {
            get { return _ChangeRegionCommand; }
            set
            {
                if (_ChangeRegionCommand != value)
                {
                    _ChangeRegionCommand = value;
                    OnPropertyChanged(nameof(ChangeRegionCommand));
                }
            }
        }

        public string LogoPath
        {
            get { return _LogoPath; }
            set
            {
                if (_LogoPath != value)
                {
                    _LogoPath = value;
                    OnPropertyChanged(nameof(LogoPath));
                }
            }
        }

        /// <summary>
        /// Independent of HasUncompletedDictations. Setting the count to 5 leaves that flag
        /// unchanged until it is assigned separately.
        /// </summary>
        public int UncompletedDictations
        {
            get { return _UncompletedDictations; }
            set
            {
                if (_UncompletedDictations != value)
                {
                    _UncompletedDictations = value;
                    OnPropertyChanged(nameof(UncompletedDictations));
                }
            }
        }


        /// <summary>
        /// Not derived from UncompletedDictations, so the two can disagree if only one is updated.
        /// </summary>
        public bool? HasUncompletedDictations
        {
            get { return _HasUncompletedDictations; }
            set
            {
                if (_HasUncompletedDictations != value)
                {
                    _HasUncompletedDictations = value;
                    OnPropertyChanged(nameof(HasUncompletedDictations));
                }
            }
        }

        /// <summary>
        /// Stays null until an upload result is reported, which a binding sees as neither true nor
        /// false.
        /// </summary>
        public bool? UploadError
        {
            get { return _UploadError; }
            set
            {
                if (_UploadError != value)
                {
                    _UploadError = value;
                    OnPropertyChanged(nameof(UploadError));
                }
            }
        }

        /// <summary>
        /// Notifies only when this setter stores a different session. Changes made inside the
        /// current session object raise nothing from this class.
        /// </summary>
        public UserSessionViewModel UserSession
        {
            get { return _UserSession; }
            set
            {
                if (_UserSession != value)
                {
                    _UserSession = value;
                    OnPropertyChanged(nameof(UserSession));
                }
            }
        }

        public string SystemName
        {
            get { return _SystemName; }
            set
            {
                if (_SystemName != value)
                {
                    _SystemName = value;
                    OnPropertyChanged(nameof(SystemName));
                }
            }
        }

        /// <summary>
        /// URLs and the phone number are stored exactly as given. No format check or trimming
        /// happens here.
        /// </summary>
        public string InQuiryURL
        {
            get { return _InQuiryURL; }
            set
            {
                if (_InQuiryURL != value)
                {
                    _InQuiryURL = value;
                    OnPropertyChanged(nameof(InQuiryURL));
                }
            }
        }

        public string HelpDeskPhone
        {
            get { return _HelpDeskPhone; }
            set
            {
                if (_HelpDeskPhone != value)
                {
                    _HelpDeskPhone = value;
                    OnPropertyChanged(nameof(HelpDeskPhone));
                }
            }
        }

        public string HelpDeskURL
        {
            get { return _HelpDeskURL; }
            set
            {
                if (_HelpDeskURL != value)
                {
                    _HelpDeskURL = value;
                    OnPropertyChanged(nameof(HelpDeskURL));
                }
            }
        }


        public string InSyncHelpURL
        {
            get { return _InSyncHelpURL; }
            set
            {
                if (_InSyncHelpURL != value)
                {
                    _InSyncHelpURL = value;
                    OnPropertyChanged(nameof(InSyncHelpURL));
                }
            }
        }

        /// <summary>
        /// Like the other commands, whoever creates this model must assign it. Otherwise the
        /// binding receives null.
        /// </summary>
        public ICommand OpenInQuiry
        {
            get { return _OpenInQuiry; }
            set
            {
                if (_OpenInQuiry != value)
                {
                    _OpenInQuiry = value;
                    OnPropertyChanged(nameof(OpenInQuiry));
                }
            }
        }



   }
}
