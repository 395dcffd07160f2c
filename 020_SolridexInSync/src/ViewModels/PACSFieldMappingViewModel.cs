/*
 * Holds one PACS message field together with its display name and mapping text as three bindable
 * properties. Each property raises PropertyChanged with its own name only when the assigned value
 * differs from the stored one. There is no serialization or cloning here; callers read and write
 * the properties directly.
 */
using Solridex.InSync.Subsystems.Preferences;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
    /// <summary>
    /// View model for <code>PACSFieldMapping</code> element.
    /// </summary>
    public class PACSFieldMappingViewModel : INotifyPropertyChanged
    {
        // -------
        // Fields
        // -------

        private PACSMessageField _Field;
        private string _DisplayName;
        private string _FieldMapping;

        // ------
        // Events
        // ------

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call raises the event only when at least one handler is
            // subscribed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // ----------
        // Properties
        // ----------
        public PACSMessageField Field
        {
            get { return this._Field; }
            set
            {
                // The change test uses the != operator of PACSMessageField.
                if (this._Field != value)
                {
                    this._Field = value;
                    this.OnPropertyChanged("Field");
                }
            }
        }

        public string DisplayName
        {
            get { return this._DisplayName; }
            set
            {
                if (this._DisplayName != value)
                {
                    this._DisplayName = value;
                    this.OnPropertyChanged("DisplayName");
                }
            }
        }

        public string FieldMapping
        {
            get { return this._FieldMapping; }
            set
            {
                if (this._FieldMapping != value)
                {
                    this._FieldMapping = value;
                    this.OnPropertyChanged("FieldMapping");
                }
            }
        }
    }
}
