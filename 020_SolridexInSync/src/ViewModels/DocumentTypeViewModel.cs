/*
 * Holds a document type's identity, names, client, location, prompt type and user-default flag as
 * bindable properties, and each raises PropertyChanged only when its value actually changes.
 * XmlSerializer persists the object through WriteXml and ReadXml as a flat run of child elements,
 * and the Client and Location elements are handed to those view models' own WriteXml and ReadXml.
 * Clone copies another instance into this one in place, filling the existing Client and Location
 * objects rather than swapping them, so anything bound to them stays attached. Equals and
 * GetHashCode look only at Id, Name and ShortName, so two instances that differ in client,
 * location or prompt type still compare equal.
 */
using Solridex.InSync.Common;
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solridex.InSync.ViewModels
{
    /// <summary>
    /// View model for a document type object.
    /// </summary>
    public class DocumentTypeViewModel : INotifyPropertyChanged, ICacheable, System.Xml.Serialization.IXmlSerializable
    {
        // -------
        // Fields
        // -------

        private Uri _Id;
        private ClientViewModel _Client;
        private string _Name;
        private string _ShortName;
        private LocationViewModel _Location;
        private DocumentTypePromptType _PromptType;
        /// <summary>
        /// Clone copies this flag, but WriteXml does not write it and ReadXml does not read it.
        /// </summary>
        private bool _IsUserDefault;

        // ------
        // Events
        // ------

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means that a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        // ----------
        // Properties
        // ----------

        public Uri Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Uri overloads != to compare by value, so assigning an equal but separate Uri
                // instance raises no notification.
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public ClientViewModel Client
        {
            get { return this._Client; }
            set
            {
                // Compared by reference, so assigning a different instance with identical content
                // still raises PropertyChanged; the Location setter works the same way.
                if (!object.ReferenceEquals(this._Client, value))
                {
                    this._Client = value;
                    this.OnPropertyChanged("Client");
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
                    OnPropertyChanged("Name");
                }
            }
        }

        public string ShortName
        {
            get
            {
                return _ShortName;
            }
            set
            {
                if (_ShortName != value)
                {
                    _ShortName = value;
                    OnPropertyChanged("ShortName");
                }
            }
        }

        public LocationViewModel Location
        {
            get { return this._Location; }
            set
            {
                if (!object.ReferenceEquals(this._Location, value))
                {
                    this._Location = value;
                    this.OnPropertyChanged("Location");
                }
            }
        }

        public DocumentTypePromptType PromptType
        {
            get
            {
                return _PromptType;
            }
            set
            {
                if (_PromptType != value)
                {
                    _PromptType = value;
                    OnPropertyChanged("PromptType");
                }
            }
        }

        public bool IsUserDefault
        {
            get { return _IsUserDefault; }
            set
            {
                if (_IsUserDefault != value)
                {
                    _IsUserDefault = value;
                    OnPropertyChanged("IsUserDefault");
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // check if necessary before writing
            if (Id != null)
            {
                // An element is written only for a non-null value, so when the XML is read back
                // into an existing object, a null property is left as it was rather than cleared.
                writer.WriteElementString("Id", Id.ToString());
            }
            if (Client != null)
            {
                writer.WriteStartElement("Client");
                // The wrapper element is opened and closed here, so the nested view model writes
                // only the content that goes inside it.
                Client.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (Name != null)
            {
                writer.WriteElementString("Name", Name);
            }
            if (ShortName != null)
            {
                writer.WriteElementString("ShortName", ShortName);
            }
            if (Location != null)
            {
                writer.WriteStartElement("Location");
                Location.WriteXml(writer);
                writer.WriteEndElement();
            }
            // Written every time as the enum member's text, which ReadXml turns back into a value
            // with Enum.TryParse.
            writer.WriteElementString("PromptType", PromptType.ToString());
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
                        // Self-closing elements such as <Name/> are skipped, so the property keeps
                        // its current value instead of becoming empty.
                        if (!reader.IsEmptyElement)
                        {
                            switch (reader.LocalName)
                            {
                                case "Id":
                                    {
                                        // ReadString gathers the element's text; an empty or
                                        // relative value makes the Uri(string) constructor throw
                                        // UriFormatException.
                                        string s = reader.ReadString();
                                        this.Id = new Uri(s);
                                        break;
                                    }

                                case "Name":
                                    {
                                        string s = reader.ReadString();
                                        this.Name = s;
                                        break;
                                    }

                                case "ShortName":
                                    {
                                        string s = reader.ReadString();
                                        this.ShortName = s;
                                        break;
                                    }

                                case "Client":
                                    {
                                        // A new instance is created for each Client element and
                                        // given the reader while it sits on that element's start
                                        // tag.
                                        this.Client = new ClientViewModel();
                                        this.Client.ReadXml(reader);
                                        break;
                                    }

                                case "Location":
                                    {
                                        this.Location = new LocationViewModel();
                                        this.Location.ReadXml(reader);
                                        break;
                                    }

                                case "PromptType":
                                    {
                                        string s = reader.ReadString();
                                        DocumentTypePromptType value;
                                        // Text that does not parse leaves PromptType unchanged;
                                        // TryParse also accepts numeric strings.
                                        if (Enum.TryParse<DocumentTypePromptType>(s, out value))
                                        {
                                            this.PromptType = value;
                                        }
                                        break;
                                    }

                                default:
                                    {
                                        // Disposing the subtree reader moves past the unknown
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

        public void Clone(ICacheable cloneObject)
        {
            // Cast to proper type
            DocumentTypeViewModel documentTypeViewModelCloneObject = (DocumentTypeViewModel)cloneObject;

            // A null argument fails here with NullReferenceException, and an argument of another
            // ICacheable type has already failed at the cast with InvalidCastException.
            this.Id = documentTypeViewModelCloneObject.Id;
            if (documentTypeViewModelCloneObject.Client != null)
            {
                // The existing Client is filled in place so bindings to this.Client survive; a new
                // instance is created only when there is none to fill.
                if (this.Client == null) { this.Client = new ClientViewModel(); }
                this.Client.Clone(documentTypeViewModelCloneObject.Client);
            }
            else
            {
                this.Client = null;
            }

            this.Name = documentTypeViewModelCloneObject.Name;
            this.ShortName = documentTypeViewModelCloneObject.ShortName;
            if (documentTypeViewModelCloneObject.Location != null)
            {
                if (this.Location == null) { this.Location = new LocationViewModel(); }
                this.Location.Clone(documentTypeViewModelCloneObject.Location);
            }
            else
            {
                this.Location = null;
            }
            this.PromptType = documentTypeViewModelCloneObject.PromptType;
            this.IsUserDefault = documentTypeViewModelCloneObject.IsUserDefault;
        }

        public override int GetHashCode()
        {
            // Hashes the same three properties that Equals compares, with a null counting as 0.
            // Because XOR is used, a null Id with Name and ShortName both "A" hashes to 0. These
            // properties are settable, so changing one while the object is in a hash-based
            // collection leaves it stored under its old hash.
            var idHash = Id != null ? Id.GetHashCode() : 0;
            var nameHash = Name != null ? Name.GetHashCode() : 0;
            var shortNameHash = ShortName != null ? ShortName.GetHashCode() : 0;

            return idHash ^ nameHash ^ shortNameHash;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var otherObj = obj as DocumentTypeViewModel;
            if (otherObj == null)
            {
                return false;
            }

            // Each comparison treats two nulls as equal, and string.Equals compares names
            // ordinally.
            bool idEquals = this.Id != null ? this.Id.Equals(otherObj.Id) : otherObj.Id == null;
            bool nameEquals = this.Name != null ? this.Name.Equals(otherObj.Name) : otherObj.Name == null;
            bool shortNameEquals = this.ShortName != null ? this.ShortName.Equals(otherObj.ShortName) : otherObj.ShortName == null;

            return idEquals && nameEquals && shortNameEquals;
        }
    }
}
