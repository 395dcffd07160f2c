/*
 * Holds the template address, authorization header and the loading, loaded and error flags that
 * HTMLTemplateControl reads and writes. Changing the address resets all three flags to false, but
 * only after the address change itself has been announced.
 */
using System;
using System.ComponentModel;
using System.Security.Policy;

using Solridex.Core;

namespace Solridex.InSync.Windows.Recording.ViewModels
{
    public class ViewTemplateViewModel : INotifyPropertyChanged
    {
        private Uri? _TemplateFileUri;
        private string? _AuthorizationHeader;
        private bool? _IsLoading;
        private bool? _IsLoaded;
        private bool? _IsError;

        /// <summary>
        /// The flags start as null fields. Setting them to false raises a change for each, though
        /// normally no subscriber exists yet.
        /// </summary>
        public ViewTemplateViewModel()
        {
            this.IsLoading = false;
            this.IsLoaded = false;
            this.IsError = false;
        }
        #region INotifyPropertyChanged event handling

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The reset runs after subscribers hear of the new address. Each flag that was not already
        /// false raises its own further change event, which re-enters this method with a different
        /// name.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == nameof(this.TemplateFileUri))
            {
                this.IsLoaded = false;
                this.IsLoading = false;
                this.IsError = false;
            }
        }

        #endregion //INotifyPropertyChanged event handling
        #region INotifyPropertyChanged properties

        /// <summary>
        /// Uri's equality operator compares by value, so assigning a new Uri for the same address
        /// is ignored and does not trigger a reload.
        /// </summary>
        public Uri? TemplateFileUri
        {
            get => this._TemplateFileUri;
            set
            {
                if (this._TemplateFileUri != value)
                {
                    this._TemplateFileUri = value;
                    this.OnPropertyChanged(nameof(this.TemplateFileUri));
                }
            }
        }
        /// <summary>
        /// Compared by string value. Null and an empty string count as different, and either change
        /// triggers a load attempt in the control.
        /// </summary>
        public string? AuthorizationHeader
        {
            get => this._AuthorizationHeader;
            set
            {
                if (this._AuthorizationHeader != value)
                {
                    this._AuthorizationHeader = value;
                    this.OnPropertyChanged(nameof(this.AuthorizationHeader));
                }
            }
        }
        public bool? IsLoading
        {
            get => this._IsLoading;
            set
            {
                if (this._IsLoading != value)
                {
                    this._IsLoading = value;
                    this.OnPropertyChanged(nameof(this.IsLoading));
                }
            }
        }
        public bool? IsLoaded
        {
            get => this._IsLoaded;
            set
            {
                if (this._IsLoaded != value)
                {
                    this._IsLoaded = value;
                    this.OnPropertyChanged(nameof(this.IsLoaded));
                }
            }
        }
        public bool? IsError
        {
            get => this._IsError;
            set
            {
                if (this._IsError != value)
                {
                    this._IsError = value;
                    this.OnPropertyChanged(nameof(this.IsError));
                }
            }
        }
        #endregion // INotifyPropertyChanged properties
    }
}
