/*
 * Holds a signature's Id, signer Name and optional DateSigned for data binding. Each setter raises
 * PropertyChanged only when the new value differs from the stored one.
 */
using System;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
    public class SignatureViewModel : INotifyPropertyChanged
    {
        #region private fileds
        private Uri _Id;
        private string _Name;
        private DateTimeOffset? _DateSigned;
        #endregion private fileds
        #region event handlers
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first keeps an unsubscribe between the check and the call from
            // causing a null reference.
            PropertyChangedEventHandler temp = PropertyChanged;
            if (temp != null)
                temp(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion event handlers

        public Uri Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public DateTimeOffset? DateSigned
        {
            get
            {
                return _DateSigned;
            }
            set
            {
                // DateTimeOffset equality compares instants, so 10:00 +02:00 over 08:00 +00:00
                // counts as equal: the old offset is kept and nothing is raised. A change from
                // null to a date, or from a date back to null, counts as a change.
                if (_DateSigned != value)
                {
                    _DateSigned = value;
                    this.OnPropertyChanged("DateSigned");
                }
            }
        }

    }
}
