/*
 * Wraps a value of any type with display text, a selection flag and an icon string, so that a list
 * of options can be bound and toggled. Each property setter raises PropertyChanged only when the
 * stored value actually changes. The constructors fill the properties in one step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
    public class SelectableOptionViewModel<T> : INotifyPropertyChanged
    {
        #region constructors

        public SelectableOptionViewModel(T value, string text, bool isSelected)
        {
            this.Value = value;
            this.Text = text;
            this.IsSelected = isSelected;
        }

        /// <summary>
        /// The three-argument constructor leaves IconString null. The two- and one-argument
        /// constructors reach this one and set IconString to an empty string.
        /// </summary>
        public SelectableOptionViewModel(T value, string text, bool isSelected, string IconString)
        {
            this.Value = value;
            this.Text = text;
            this.IsSelected = isSelected;
            this.IconString = IconString;
        }

        public SelectableOptionViewModel(T value, string text)
            : this(value, text, false, string.Empty)
        {
        }

        /// <summary>
        /// Text comes from value.ToString(), so for 5 the option reads "5", is not selected and has
        /// an empty IconString. A null reference value throws here.
        /// </summary>
        public SelectableOptionViewModel(T value)
            : this(value, value.ToString())
        {
        }
        #endregion constructors

        #region private fields

        private bool _IsSelected;
        private T _Value;
        private string _Text;

        //VAF-524 Adding a Icon to each view button
        private string _IconString;
        #endregion private fields

        #region event handlers

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler temp = PropertyChanged;
            if (temp != null)
                temp(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion event handlers

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        public T Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // Nothing happens when both the new value and the stored value are null.
                if ((!object.Equals(value, null)) || (!object.Equals(_Value, null)))
                {
                    // When exactly one side is null, Equals cannot be called on the stored value,
                    // so the value is replaced and the change is reported.
                    if ((object.Equals(value, null)) || (object.Equals(_Value, null)))
                    {
                        _Value = value;
                        this.OnPropertyChanged("Value");
                    }
                    else
                    {
                        // Both values are non-null here, so the type's Equals decides. Setting 3
                        // over 3 raises nothing, while 4 over 3 stores 4 and notifies.
                        if (!_Value.Equals(value))
                        {
                            _Value = value;
                            this.OnPropertyChanged("Value");
                        }
                    }
                }

            }
        }

        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                if (_Text != value)
                {
                    _Text = value;
                    this.OnPropertyChanged("Text");
                }
            }
        }



        public string IconString
        {
            get
            {
                return this._IconString;
            }
            set
            {
                if (_IconString != value)
                {
                    _IconString = value;
                    OnPropertyChanged("IconString");
                }
            }
        }

    }
}
