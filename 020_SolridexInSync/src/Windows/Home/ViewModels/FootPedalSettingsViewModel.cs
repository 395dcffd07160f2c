/*
 * Holds the bindable state of a foot pedal settings view: a collection of pedal operation view
 * models, whether a popup is open, and a UI element tied to that popup. Each setter raises
 * PropertyChanged only when the stored value actually changes, so bound views refresh without
 * redundant notifications.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    public class FootPedalSettingsViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<FootPedalOperationViewModel> _Pedals;
        private bool _IsPopupOpen;
        private UIElement _PopupTargetElement;

        public FootPedalSettingsViewModel()
        {
            // Going through the property raises PropertyChanged here too, but nothing can have
            // subscribed yet inside the constructor.
            Pedals = new ObservableCollection<FootPedalOperationViewModel>();
            
        }

        public ObservableCollection<FootPedalOperationViewModel> Pedals
        {
            get => _Pedals;
            set
            {
                // Swapping in a different collection instance notifies, while adding or removing
                // items does not; the collection reports those through its own CollectionChanged.
                if(!ReferenceEquals(_Pedals, value))
                {
                    _Pedals = value;
                    OnPropertyChanged(nameof(Pedals));
                }
            }
        }

       

        public bool IsPopupOpen
        {
            get => _IsPopupOpen;
            set
            {
                if (_IsPopupOpen != value)
                {
                    _IsPopupOpen = value;
                    OnPropertyChanged(nameof(IsPopupOpen));
                }
            }
        }

        public UIElement PopupTargetElement
        {
            get => _PopupTargetElement;
            set
            {
                if (!ReferenceEquals(_PopupTargetElement, value))
                {
                    _PopupTargetElement = value;
                    OnPropertyChanged(nameof(PopupTargetElement));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
