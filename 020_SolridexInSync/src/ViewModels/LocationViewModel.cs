/*
 * Represents a location with a Uri identity, a name, a numeric location ID and an owning client,
 * for data binding, XML round-tripping and copying between instances. Setters raise
 * PropertyChanged only on a real change, and WriteXml, ReadXml and Clone all assign through them,
 * so listeners hear about every change those methods make. ReadXml accepts the children WriteXml
 * emits in any order and hands the Client element to ClientViewModel's own ReadXml. Equality and
 * hashing rest on Id and Name alone.
 */
using Solridex.InSync.Common;
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solridex.InSync.ViewModels
{
    public class LocationViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        #region Fields

        private Uri _Id;
        private string _Name;
        private ClientViewModel _Client;
        private int? _LocationID;

        #endregion Fields

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Methods

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Methods

        #region Properties
        public Uri Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Uri defines its own == operator, so an equal Uri taken from another instance
                // counts as unchanged and raises no event.
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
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

        public ClientViewModel Client
        {
            get
            {
                return _Client;
            }

            set
            {
                if (_Client != value)
                {
                    _Client = value;
                    OnPropertyChanged("Client");
                }
            }
        }

        public int? LocationID
        {
            get
            {
                return _LocationID;
            }

            set
            {
                if (_LocationID != value)
                {
                    _LocationID = value;
                    OnPropertyChanged("LocationID");
                }
            }
        }

        #endregion Properties

        #region IXmlSerializable Members

        public void WriteXml(XmlWriter writer)
        {
            // Each element is written only when its value is present, so a fresh instance writes
            // no child elements; the caller writes the enclosing element.
            if (Id != null)
            {
                writer.WriteElementString("Id", Id.ToString());
            }
            if (LocationID.HasValue)
            {
                writer.WriteElementString("LocationId", LocationID.ToString());
            }
            if (Name != null)
            {
                writer.WriteElementString("Name", Name);
            }
            if (Client != null)
            {
                writer.WriteStartElement("Client");
                Client.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        public void ReadXml(XmlReader reader)
        {
            // Each ReadString leaves the reader on its child's end tag and the next Read steps
            // past it. An EndElement seen here therefore belongs to the enclosing element, and
            // returning on it ends this object's content.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty element such as <Name/> is skipped, which leaves the property
                        // at its previous value.
                        if (!reader.IsEmptyElement)
                        {
                            switch (reader.LocalName)
                            {
                                case "Id":
                                    // The Uri constructor throws on text that is not a valid URI,
                                    // and that aborts the whole read.
                                    Id = new Uri(reader.ReadString());
                                    break;
                                case "LocationId":
                                    int locationID;
                                    // Text that does not parse, such as "abc", leaves LocationID
                                    // unchanged rather than clearing it.
                                    if (int.TryParse(reader.ReadString(), out locationID))
                                    {
                                        LocationID = locationID;
                                    }
                                    break;
                                case "Name":
                                    Name = reader.ReadString();
                                    break;
                                case "Client":
                                    // A new ClientViewModel replaces any existing Client, so
                                    // client data held before the read is not merged.
                                    Client = new ClientViewModel();
                                    Client.ReadXml(reader);
                                    break;
                                default:
                                    // Disposing the subtree reader leaves the outer reader on the
                                    // unknown element's end tag. Its nested content is skipped and
                                    // is not mistaken for this object's end.
                                    reader.ReadSubtree().Dispose();
                                    break;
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
            return null;
        }

        public void Clone(ICacheable cloneObject)
        {
            // The cast throws InvalidCastException for any other ICacheable type, and a null
            // argument fails on the first property access.
            var CloneObject = (LocationViewModel)cloneObject;
            Id = CloneObject.Id;
            Name = CloneObject.Name;
            LocationID = CloneObject.LocationID;
            // The existing Client instance is kept and filled in place, so anything holding a
            // reference to it sees the copied values; a null source Client clears ours.
            if (CloneObject.Client != null)
            {
                if (Client == null)
                {
                    Client = new ClientViewModel();
                }
                Client.Clone(CloneObject.Client);
            }
            else
            {
                Client = null;
            }
        }

        #endregion IXmlSerializable Members

        #region Equality Members

        /// <summary>
        /// Uses the same two fields as Equals, with a null field contributing 0; LocationID and
        /// Client are ignored. Changing Id or Name alters the hash of an instance already stored in
        /// a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {
            int hashID = Id != null ? Id.GetHashCode() : 0;
            int hashUsername = Name != null ? Name.GetHashCode() : 0;

            return hashID ^ hashUsername;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            LocationViewModel other = obj as LocationViewModel;
            if (other == null)
            {
                return false;
            }

            // When our Id is null the references are compared, so two null Ids match. Two
            // locations with equal Id and Name but different LocationID compare equal.
            bool idsEqual = Id != null ? Id.Equals(other.Id) : Id == other.Id;
            bool usernamesEqual = Name != null ? Name.Equals(other.Name) : Name == other.Name;
            return idsEqual && usernamesEqual;
        }

        #endregion Equality Members

    }
}
