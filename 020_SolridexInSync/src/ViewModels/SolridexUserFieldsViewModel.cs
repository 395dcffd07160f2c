/*
 * Carries an order number and five user-defined text fields as bindable properties, and each
 * raises PropertyChanged only when its value actually changes. XmlSerializer persists the object
 * through WriteXml and ReadXml as flat child elements named after the properties. Clone overwrites
 * every field from another instance. WriteXml leaves out null fields and ReadXml skips missing or
 * self-closing elements, so reading into an object that already holds values can leave some of
 * those values in place.
 */
using Solridex.InSync.Common;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solridex.InSync.ViewModels
{
    /// <summary>
    /// View model for order name field elements.
    /// </summary>
    public class SolridexUserFieldsViewModel : INotifyPropertyChanged, ICacheable, System.Xml.Serialization.IXmlSerializable
    {
        // -------
        // Fields
        // -------

        private string _OrderNumber;
        /// <summary>
        /// Setters compare strings by value, so assigning an equal string from a different instance
        /// raises no notification.
        /// </summary>
        private string _UserField1;
        private string _UserField2;
        private string _UserField3;
        private string _UserField4;
        private string _UserField5;

        // ------
        // Events
        // ------

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means that a handler removed between the null
            // check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        // ----------
        // Properties
        // ----------

        public string OrderNumber
        {
            get { return _OrderNumber; }
            set
            {
                if (_OrderNumber != value)
                {
                    _OrderNumber = value;
                    OnPropertyChanged("OrderNumber");
                }
            }
        }

        public string UserField1
        {
            get { return _UserField1; }
            set
            {
                if (_UserField1 != value)
                {
                    _UserField1 = value;
                    OnPropertyChanged("UserField1");
                }
            }
        }

        public string UserField2
        {
            get { return _UserField2; }
            set
            {
                if (_UserField2 != value)
                {
                    _UserField2 = value;
                    OnPropertyChanged("UserField2");
                }
            }
        }

        public string UserField3
        {
            get { return _UserField3; }
            set
            {
                if (_UserField3 != value)
                {
                    _UserField3 = value;
                    OnPropertyChanged("UserField3");
                }
            }
        }

        public string UserField4
        {
            get { return _UserField4; }
            set
            {
                if (_UserField4 != value)
                {
                    _UserField4 = value;
                    OnPropertyChanged("UserField4");
                }
            }
        }

        public string UserField5
        {
            get { return _UserField5; }
            set
            {
                if (_UserField5 != value)
                {
                    _UserField5 = value;
                    OnPropertyChanged("UserField5");
                }
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            if (OrderNumber != null)
            {
                // The caller has already opened the wrapper element, and only non-null fields get
                // a child element, always in this fixed order.
                writer.WriteElementString("OrderNumber", OrderNumber.ToString());
            }
            if (UserField1 != null)
            {
                writer.WriteElementString("UserField1", UserField1);
            }
            if (UserField2 != null)
            {
                writer.WriteElementString("UserField2", UserField2);
            }
            if (UserField3 != null)
            {
                writer.WriteElementString("UserField3", UserField3);
            }
            if (UserField4 != null)
            {
                writer.WriteElementString("UserField4", UserField4);
            }
            if (UserField5 != null)
            {
                writer.WriteElementString("UserField5", UserField5);
            }
        }

        public void ReadXml(XmlReader reader)
        {
            // Moves through the nodes after the current one and stops at the first EndElement it
            // lands on; child elements may arrive in any order.
            while ((reader.Read()))
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Self-closing elements are skipped, so the matching property keeps
                        // whatever value it already held.
                        if (!reader.IsEmptyElement)
                        {
                            switch (reader.LocalName)
                            {
                                case "OrderNumber":
                                    {
                                        // ReadString collects the element's text, and the
                                        // assignment goes through the setter, so PropertyChanged
                                        // fires when the value is new.
                                        string s = reader.ReadString();
                                        OrderNumber = s;
                                        break;
                                    }
                                case "UserField1":
                                    {
                                        string s = reader.ReadString();
                                        UserField1 = s;
                                        break;
                                    }
                                case "UserField2":
                                    {
                                        string s = reader.ReadString();
                                        UserField2 = s;
                                        break;
                                    }
                                case "UserField3":
                                    {
                                        string s = reader.ReadString();
                                        UserField3 = s;
                                        break;
                                    }

                                case "UserField4":
                                    {
                                        string s = reader.ReadString();
                                        this.UserField4 = s;
                                        break;
                                    }

                                case "UserField5":
                                    {
                                        string s = reader.ReadString();
                                        this.UserField5 = s;
                                        break;
                                    }

                                default:
                                    {
                                        // Disposing the subtree reader moves past an unknown
                                        // element's content, so its children are not read as
                                        // fields of this object.
                                        using (reader.ReadSubtree()) { }
                                        break;
                                    }
                            }
                        }
                        break;

                    case XmlNodeType.EndElement:
                        return;
                }
            }
        }

        public XmlSchema GetSchema()
        {
            // No schema is provided; IXmlSerializable callers expect null here.
            return null;
        }

        /// <summary>
        /// Copies all six fields, nulls included, from another SolridexUserFieldsViewModel, and any
        /// other type throws InvalidCastException. Each setter notifies only for fields whose value
        /// actually changes.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            // Cast to proper type
            SolridexUserFieldsViewModel SolridexUserFieldsViewModelcloneObject = (SolridexUserFieldsViewModel)cloneObject;

            // The order of these assignments sets the order in which PropertyChanged fires for the
            // fields that change.
            this.OrderNumber = SolridexUserFieldsViewModelcloneObject.OrderNumber;
            this.UserField1 = SolridexUserFieldsViewModelcloneObject.UserField1;
            this.UserField2 = SolridexUserFieldsViewModelcloneObject.UserField2;
            this.UserField3 = SolridexUserFieldsViewModelcloneObject.UserField3;
            this.UserField4 = SolridexUserFieldsViewModelcloneObject.UserField4;
            this.UserField5 = SolridexUserFieldsViewModelcloneObject.UserField5;
        }

    }
}
