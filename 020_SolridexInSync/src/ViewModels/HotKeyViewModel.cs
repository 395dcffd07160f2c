/*
 * Holds a display name and an optional Windows Forms key value for binding, and raises
 * PropertyChanged with the property's name whenever a setter stores a different value.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Solridex.InSync.ViewModels
{
    public class HotKeyViewModel : INotifyPropertyChanged
    {
        private string _Name;
        private Keys? _Value;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Properties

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
                    OnPropertyChanged("Name");
                }
            }
        }

        public Keys? Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // This is a lifted nullable comparison, so null to null counts as no change, while
                // null to a key or back raises "Value". A combination such as Keys.Control |
                // Keys.S is compared as one whole value.
                if (_Value != value)
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
        #endregion
    }
}
