/*
 * Holds a template's identity, template and media links and description, and raises change
 * notifications for data binding. Each setter notifies only when the new value differs, so the XML
 * reader and the copy routine both notify just for fields that actually change. WriteXml and
 * ReadXml use the same four element names, so one instance's output can be read back into another.
 * Clone copies the same four values from another instance into this one.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solridex.InSync.Common;

namespace Solridex.InSync.ViewModels
{
    public abstract class TemplateViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        private Uri _Id;
        public Uri Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Uri supplies its own equality operator, so assigning an equal but distinct Uri
                // instance raises no notification.
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private Uri _TemplateUri;
        public Uri TemplateUri
        {
            get
            {
                return _TemplateUri;
            }
            set
            {
                if (_TemplateUri != value)
                {
                    _TemplateUri = value;
                    OnPropertyChanged("TemplateUri");
                }
            }
        }

        private Uri _MediaLink;
        public Uri MediaLink
        {
            get
            {
                return _MediaLink;
            }
            set
            {
                if (_MediaLink != value)
                {
                    _MediaLink = value;
                    OnPropertyChanged("MediaLink");
                }
            }
        }

        private string _Description;
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Any null member is left out of the output, and reading it back leaves that property
            // at its current value.
            if (Id != null)
            {
                writer.WriteElementString("Id", Id.ToString());
            }

            if (TemplateUri != null)
            {
                writer.WriteElementString("TemplateUri", TemplateUri.ToString());
            }

            if (MediaLink != null)
            {
                writer.WriteElementString("MediaLink", MediaLink.ToString());
            }

            if (Description != null)
            {
                writer.WriteElementString("Description", Description.ToString());
            }
        }

        public void ReadXml(XmlReader reader)
        {
            // The loop reads through sibling child elements and returns at the first end tag it
            // meets itself, treated as the close of the enclosing element.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Empty elements such as <Id/> are passed over, so they never overwrite a
                        // property.
                        if (!reader.IsEmptyElement)
                        {
                            switch (reader.LocalName)
                            {
                                case "Id":
                                    // The Uri constructor throws on text that is not a well-formed
                                    // absolute URI, which aborts the whole read.
                                    Id = new Uri(reader.ReadString());
                                    break;
                                case "TemplateUri":
                                    TemplateUri = new Uri(reader.ReadString());
                                    break;
                                case "MediaLink":
                                    MediaLink = new Uri(reader.ReadString());
                                    break;
                                case "Description":
                                    Description = reader.ReadString();
                                    break;
                                default:
                                    // Disposing the subtree reader at once moves past an
                                    // unrecognised element and all its content without processing
                                    // it.
                                    using (reader.ReadSubtree())
                                    {
                                    }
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
            // Returning null is allowed for IXmlSerializable and means no schema is provided.
            return null;
        }

        public void Clone(ICacheable cloneObject)
        {
            // The argument is the source and this instance the target; anything other than a
            // TemplateViewModel throws an InvalidCastException here.
            TemplateViewModel vm = (TemplateViewModel)cloneObject;
            Id = vm.Id;
            TemplateUri = vm.TemplateUri;
            MediaLink = vm.MediaLink;
            Description = vm.Description;
        }
    }
}
