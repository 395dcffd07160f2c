using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Solridex.InSync.ViewModels
{
    /// <summary>
    /// A view model for orders.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:File may only contain a single class",
        Justification = "Reviewed. Suppression is OK here.")]
    public class OrderViewModel : INotifyPropertyChanged
    {
        private string _AccessionNumber;
        private string _AccountNumber;
        /// <summary>
        /// Nullable&lt;DateTimeOffset&gt; is the same type as the DateTimeOffset? exposed by the
        /// property.
        /// </summary>
        private Nullable<DateTimeOffset> _DateObserved;
        private Nullable<DateTimeOffset> _DateRequested;
        private string _Description;
        private Uri _Id;
        private string _ItemCode;
        private string _Notes;
        private string _OrderingPhysician;
        private string _OrderStatusCode;
        private string _UserField1;
        private string _UserField2;
        private string _UserField3;
        private string _UserField4;
        private string _UserField5;
        private string _OrderNumber;

        /// <summary>
        /// A access number (or "exam ID") to match the message to the
        /// modality device (worklist) and modality (procedure step).
        /// </summary>
        public string AccessionNumber
        {
            get { return this._AccessionNumber; }
            set
            {
                // String != compares ordinally and case-sensitively. A change in letter case alone
                // raises PropertyChanged, and equal text raises nothing. Every setter in this
                // class follows this assign-and-notify-only-on-change rule.
                if (this._AccessionNumber != value)
                {
                    this._AccessionNumber = value;
                    this.OnPropertyChanged("AccessionNumber");
                }
            }
        }

        /// <summary>
        /// Generic field assigned by CIS/RIS to identify a unique encounter with a patient.
        /// </summary>
        public string AccountNumber
        {
            get { return this._AccountNumber; }
            set
            {
                if (this._AccountNumber != value)
                {
                    this._AccountNumber = value;
                    this.OnPropertyChanged("AccountNumber");
                }
            }
        }

        /// <summary>
        /// Date-time when the order was observed in InSync.
        /// </summary>
        public DateTimeOffset? DateObserved
        {
            get { return this._DateObserved; }
            set
            {
                // Lifted != treats two nulls as equal and compares DateTimeOffset values by
                // instant, ignoring the offset. Setting 10:00 +02:00 over 08:00 +00:00 raises
                // nothing and keeps the old offset.
                if (this._DateObserved != value)
                {
                    this._DateObserved = value;
                    this.OnPropertyChanged("DateObserved");
                }
            }
        }

        /// <summary>
        /// Date-time when the original order was requested.
        /// </summary>
        public DateTimeOffset? DateRequested
        {
            get { return this._DateRequested; }
            set
            {
                // Same instant-based comparison as DateObserved, so a value that differs only in
                // offset is not stored.
                if (this._DateRequested != value)
                {
                    this._DateRequested = value;
                    this.OnPropertyChanged("DateRequested");
                }
            }
        }

        /// <summary>
        /// Description for the order.
        /// </summary>
        public string Description
        {
            get { return this._Description; }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// A unique value identifying the order message.
        /// </summary>
        public Uri Id
        {
            get { return this._Id; }
            set
            {
                // Uri's != compares by value and ignores the fragment. A Uri that differs only
                // after '#' is not stored and raises no notification.
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// The code used to specify the procedure performed by the order (study).
        /// </summary>
        public string ItemCode
        {
            get { return this._ItemCode; }
            set
            {
                if (this._ItemCode != value)
                {
                    this._ItemCode = value;
                    this.OnPropertyChanged("ItemCode");
                }
            }
        }

        /// <summary>
        /// A comment associated with the order (study).
        /// </summary>
        public string Notes
        {
            get { return this._Notes; }
            set
            {
                if (this._Notes != value)
                {
                    this._Notes = value;
                    this.OnPropertyChanged("Notes");
                }
            }
        }

        /// <summary>
        /// The physician that ordered the order (study).
        /// </summary>
        public string OrderingPhysician
        {
            get { return this._OrderingPhysician; }
            set
            {
                if (this._OrderingPhysician != value)
                {
                    this._OrderingPhysician = value;
                    this.OnPropertyChanged("OrderingPhysician");
                }
            }
        }

        /// <summary>
        /// A status code for the order.
        /// </summary>
        public string OrderStatusCode
        {
            get { return this._OrderStatusCode; }
            set
            {
                if (this._OrderStatusCode != value)
                {
                    this._OrderStatusCode = value;
                    this.OnPropertyChanged("OrderStatusCode");
                }
            }
        }

        /// <summary>
        /// Extra field associated with this order (study).
        /// </summary>
        public string UserField1
        {
            get { return this._UserField1; }
            set
            {
                if (this._UserField1 != value)
                {
                    this._UserField1 = value;
                    this.OnPropertyChanged("UserField1");
                }
            }
        }

        /// <summary>
        /// Extra field associated with this order (study).
        /// </summary>
        public string UserField2
        {
            get { return this._UserField2; }
            set
            {
                if (this._UserField2 != value)
                {
                    this._UserField2 = value;
                    this.OnPropertyChanged("UserField2");
                }
            }
        }

        /// <summary>
        /// Extra field associated with this order (study).
        /// </summary>
        public string UserField3
        {
            get { return this._UserField3; }
            set
            {
                if (this._UserField3 != value)
                {
                    this._UserField3 = value;
                    this.OnPropertyChanged("UserField3");
                }
            }
        }

        /// <summary>
        /// Extra field associated with this order (study).
        /// </summary>
        public string UserField4
        {
            get { return this._UserField4; }
            set
            {
                if (this._UserField4 != value)
                {
                    this._UserField4 = value;
                    this.OnPropertyChanged("UserField4");
                }
            }
        }

        /// <summary>
        /// Extra field associated with this order (study).
        /// </summary>
        public string UserField5
        {
            get { return this._UserField5; }
            set
            {
                if (this._UserField5 != value)
                {
                    this._UserField5 = value;
                    this.OnPropertyChanged("UserField5");
                }
            }
        }

        /// <summary>
        /// Vendor-defined field for an order's order number.
        /// </summary>
        public string OrderNumber
        {
            get { return this._OrderNumber; }
            set
            {
                if (this._OrderNumber != value)
                {
                    this._OrderNumber = value;
                    this.OnPropertyChanged("OrderNumber");
                }
            }
        }

        /// <summary>
        /// Event raised when a property is changed on the current object.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises property changed event.
        /// </summary>
        /// <param name="propertyName">Name of changed property</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Protected so derived classes can notify. The ?. operator reads the event once, so a
            // handler removed between check and call cannot cause a NullReferenceException.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
