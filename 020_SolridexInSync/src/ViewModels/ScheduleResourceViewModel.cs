/*
 * Holds the Id, Name and Code of a schedule resource for binding and caching. Each setter stores a
 * new value and raises PropertyChanged only when it differs from the current one. WriteXml and
 * ReadXml carry the three values as child elements. Clone copies them from another instance
 * through the same setters, so listeners hear of each change.
 */
using Solridex.InSync.Common;
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solridex.InSync.ViewModels
{
    public class ScheduleResourceViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        #region private fileds
        private Uri _Id;
        private string _Name;
        private string _Code;
        #endregion private fileds
        #region event handlers
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first so that a subscriber removed between the null
        /// check and the call cannot cause a null reference.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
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

        public string Code
        {
            get
            {
                return _Code;
            }
            set
            {
                if (_Code != value)
                {
                    _Code = value;
                    this.OnPropertyChanged("Code");
                }
            }
        }
        #region Xml Serializable
        public void WriteXml(XmlWriter writer)
        {
            // A null property writes no element, so reading the XML back leaves that property as
            // it was.
            if (this.Id != null)
            {
                writer.WriteElementString("Id", this.Id.ToString());
            }
            if (this.Name != null)
            {
                writer.WriteElementString("Name", this.Name);
            }
            if (this.Code != null)
            {
                writer.WriteElementString("Code", this.Code);
            }
        }

        /// <summary>
        /// The first Read steps past the wrapper's start tag. The loop returns at the first end tag
        /// it meets, which is the wrapper's, because the element case consumes each child's
        /// content.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Empty child elements such as <Name/> are skipped, which leaves the
                        // property unchanged.
                        if (!reader.IsEmptyElement)
                        {
                            switch (reader.LocalName)
                            {
                                case "Id":
                                    // ReadString leaves the reader on the child's end tag, and the
                                    // next Read steps over it. Text that is not an absolute URI
                                    // makes the Uri constructor throw UriFormatException.
                                    this.Id = new Uri(reader.ReadString());
                                    break;
                                case "Name":
                                    this.Name = reader.ReadString();
                                    break;
                                case "Code":
                                    this.Code = reader.ReadString();
                                    break;
                                default:
                                    // Opening and disposing a subtree reader moves the parent
                                    // reader to the end tag of the unknown element, so all of that
                                    // element's content is skipped.
                                    using (var sr = reader.ReadSubtree())
                                    {

                                    }
                                    break;
                            }
                        }
                        break;

                    case XmlNodeType.EndElement:
                        return;

                    default:
                        break;
                }
            }
        }
        #endregion Xml Serializable
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void Clone(ICacheable cloneObject)
        {
            // Values flow from cloneObject into this instance. An object of any other type makes
            // the cast throw InvalidCastException.
            ScheduleResourceViewModel clone = (ScheduleResourceViewModel)cloneObject;
            this.Id = clone.Id;
            this.Name = clone.Name;
            this.Code = clone.Code;
        }
    }
}
