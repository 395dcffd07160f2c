/*
 * Holds a transcription, the stream of its document and a loading flag for the transcription view.
 * HasDocument is recomputed from the stream after every stream change, so bindings can tell
 * whether a document is available.
 */
using System.ComponentModel;
using System.IO;

using Solridex.Core;

using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.Recording.ViewModels
{
    public class ViewTranscriptionViewModel : INotifyPropertyChanged
    {
        private TranscriptionViewModel? _Transcription;
        private Stream? _TranscriptionStream;
        private bool? _IsLoading;
        /// <summary>
        /// With no constructor, IsLoading and HasDocument start null. HasDocument stays null until
        /// the stream first changes.
        /// </summary>
        private bool? _HasDocument;

        #region INotifyPropertyChanged event handling

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// After announcing a stream change, HasDocument is set from whether the stream is
        /// non-null. For example, assigning a stream gives true and clearing it gives false.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == nameof(this.TranscriptionStream))
            {
                this.HasDocument = (this.TranscriptionStream != null);
            }
        }

        #endregion //INotifyPropertyChanged event handling
        #region INotifyPropertyChanged properties

        public TranscriptionViewModel? Transcription
        {
            get => this._Transcription;
            set
            {
                if (!ReferenceEquals(this._Transcription, value))
                {
                    this._Transcription = value;
                    this.OnPropertyChanged(nameof(this.Transcription));
                }
            }
        }
        /// <summary>
        /// Compared by reference, so assigning null while already null changes nothing and leaves
        /// HasDocument as is. Replacing the stream only drops the reference held here.
        /// </summary>
        public Stream? TranscriptionStream
        {
            get => this._TranscriptionStream;
            set
            {
                if (!ReferenceEquals(this._TranscriptionStream, value))
                {
                    this._TranscriptionStream = value;
                    this.OnPropertyChanged(nameof(this.TranscriptionStream));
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
        /// <summary>
        /// Can be set directly, but the next stream change overwrites it.
        /// </summary>
        public bool? HasDocument
        {
            get => this._HasDocument;
            set
            {
                if (this._HasDocument != value)
                {
                    this._HasDocument = value;
                    this.OnPropertyChanged(nameof(this.HasDocument));
                }
            }
        }
        #endregion // INotifyPropertyChanged properties
    }
}
