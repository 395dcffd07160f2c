/*
 * Tracks the state of an embedded web sign-in: the address to load, navigation and error flags,
 * completion and cancellation, and whether the browser should be visible. Unlike the other view
 * models here, OnPropertyChanged also derives state. A change to IsNavigating, IsError or
 * IsAuthorizeComplete recomputes ShouldDisplayBrowser, and a new Address resets DidNavigate and
 * IsAuthorizeComplete. These derived assignments go back through the guarded setters. Listeners
 * therefore see the triggering property first, then any derived property that actually changed.
 */
namespace Solridex.InSync.Windows.Authentication.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Windows.Input;

    public class WebLoginViewModel : INotifyPropertyChanged
    {
        #region Fields

        private Uri _Address;
        private string _ApplicationId;
        private bool _IsNavigating;
        private bool _DidNavigate;
        private bool _IsError;
        private bool _IsAuthorizeComplete;
        private bool _DidCancel;
        /// <summary>
        /// Starts false even though all three inputs are false. It is only recomputed once one of
        /// IsNavigating, IsError or IsAuthorizeComplete changes.
        /// </summary>
        private bool _ShouldDisplayBrowser;
        private ICommand _CancelCommand;

        #endregion

        #region Private

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            // The derived updates run after the event for the original property, so handlers
            // observe the cause before its effects.
            switch(propertyName)
            {
                case nameof(IsNavigating):
                case nameof(IsError):
                case nameof(IsAuthorizeComplete):
                    // The browser shows only when nothing blocks it. For example, if IsNavigating
                    // goes from true to false while IsError and IsAuthorizeComplete are false,
                    // this yields true; if IsError then turns true, it yields false.
                    ShouldDisplayBrowser = !IsAuthorizeComplete && !IsNavigating && !IsError;
                    break;

                case nameof(Address):
                    // A new address starts a fresh attempt. If IsAuthorizeComplete was true,
                    // clearing it re-enters this method and recomputes ShouldDisplayBrowser. The
                    // recursion stops because ShouldDisplayBrowser is not a case here and the
                    // setters ignore unchanged values.
                    DidNavigate = false;
                    IsAuthorizeComplete = false;
                    break;
            }
        }
        
        #endregion

        #region Properties
        
        public Uri Address
        {
            get => _Address;
            set
            {
                // Uri's != compares values, so assigning an equal address raises nothing and does
                // not reset the navigation state.
                if (_Address != value)
                {
                    _Address = value;

                    OnPropertyChanged(nameof(Address));
                }
            }
        }

        public string ApplicationId
        {
            get => _ApplicationId;
            set
            {
                if(_ApplicationId != value)
                {
                    _ApplicationId = value;

                    OnPropertyChanged(nameof(ApplicationId));
                }
            }
        }
        
        public bool IsNavigating
        {
            get => _IsNavigating;
            set
            {
                if(_IsNavigating != value)
                {
                    _IsNavigating = value;

                    OnPropertyChanged(nameof(IsNavigating));
                }
            }
        }

        public bool DidNavigate
        {
            get => _DidNavigate;
            set
            {
                if(_DidNavigate != value)
                {
                    _DidNavigate = value;

                    OnPropertyChanged(nameof(DidNavigate));
                }
            }
        }

        public bool IsError
        {
            get => _IsError;
            set
            {
                if(_IsError != value)
                {
                    _IsError = value;

                    OnPropertyChanged(nameof(IsError));
                }
            }
        }

        public bool IsAuthorizeComplete
        {
            get => _IsAuthorizeComplete;
            set
            {
                if(_IsAuthorizeComplete != value)
                {
                    _IsAuthorizeComplete = value;

                    OnPropertyChanged(nameof(IsAuthorizeComplete));
                }
            }
        }

        /// <summary>
        /// DidCancel takes no part in the derived logic, so setting it leaves ShouldDisplayBrowser
        /// unchanged.
        /// </summary>
        public bool DidCancel
        {
            get => _DidCancel;
            set
            {
                if(_DidCancel != value)
                {
                    _DidCancel = value;

                    OnPropertyChanged(nameof(DidCancel));
                }
            }
        }

        /// <summary>
        /// Outside code can set this directly, but any later change to the three inputs overwrites
        /// it.
        /// </summary>
        public bool ShouldDisplayBrowser
        {
            get => _ShouldDisplayBrowser;
            set
            {
                if(_ShouldDisplayBrowser != value)
                {
                    _ShouldDisplayBrowser = value;

                    OnPropertyChanged(nameof(ShouldDisplayBrowser));
                }
            }
        }

        public ICommand CancelCommand
        {
            get => _CancelCommand;
            set
            {
                if(_CancelCommand != value)
                {
                    _CancelCommand = value;

                    OnPropertyChanged(nameof(CancelCommand));
                }
            }
        }

        #endregion

        #region Public

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
