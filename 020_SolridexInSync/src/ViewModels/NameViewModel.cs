/*
 * Holds the parts of a person's name as strings that raise PropertyChanged on change, for binding,
 * XML storage and copying: display and full forms, first, middle and last names, prefix and
 * suffix. WriteXml emits one element per non-null part in a fixed order. ReadXml reads them back
 * in any order until the enclosing end tag, and Clone overwrites every part from another instance.
 * No Equals override is present, so instances compare by reference, unlike LocationViewModel.
 */
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solridex.InSync.Common;
namespace Solridex.InSync.ViewModels
{
    public class NameViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        #region Fields

        private string _DisplayName;
        private string _FullName;
        private string _First;
        private string _Middle;
        private string _Last;
        private string _Prefix;
        private string _Suffix;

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

        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }

            set
            {
                // String != compares by value, so assigning an equal string from another instance
                // raises nothing.
                if (_DisplayName != value)
                {
                    _DisplayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        public string FullName
        {
            get
            {
                return _FullName;
            }

            set
            {
                if (_FullName != value)
                {
                    _FullName = value;
                    OnPropertyChanged("FullName");
                }
            }
        }

        public string First
        {
            get
            {
                return _First;
            }

            set
            {
                if (_First != value)
                {
                    _First = value;
                    OnPropertyChanged("First");
                }
            }
        }

        public string Middle
        {
            get
            {
                return _Middle;
            }

            set
            {
                if (_Middle != value)
                {
                    _Middle = value;
                    OnPropertyChanged("Middle");
                }
            }
        }

        public string Last
        {
            get
            {
                return _Last;
            }

            set
            {
                if (_Last != value)
                {
                    _Last = value;
                    OnPropertyChanged("Last");
                }
            }
        }

        public string Prefix
        {
            get
            {
                return _Prefix;
            }

            set
            {
                if (_Prefix != value)
                {
                    _Prefix = value;
                    OnPropertyChanged("Prefix");
                }
            }
        }

        public string Suffix
        {
            get
            {
                return _Suffix;
            }

            set
            {
                if (_Suffix != value)
                {
                    _Suffix = value;
                    OnPropertyChanged("Suffix");
                }
            }
        }

        #endregion Properties

        #region IXmlSerializable Members

        public void WriteXml(XmlWriter writer)
        {
            // Null parts are omitted entirely, so they stay null when read back into a fresh
            // instance; the caller writes the surrounding element.
            if (DisplayName != null)
            {
                writer.WriteElementString("DisplayName", DisplayName);
            }
            if (FullName != null)
            {
                writer.WriteElementString("FullName", FullName);
            }
            if (First != null)
            {
                writer.WriteElementString("First", First);
            }
            if (Middle != null)
            {
                writer.WriteElementString("Middle", Middle);
            }
            if (Last != null)
            {
                writer.WriteElementString("Last", Last);
            }
            if (Prefix != null)
            {
                writer.WriteElementString("Prefix", Prefix);
            }
            if (Suffix != null)
            {
                writer.WriteElementString("Suffix", Suffix);
            }
        }

        /// <summary>
        /// Only parts present in the XML are assigned. Reading into an instance that already holds
        /// values merges with them, and a part missing from the XML keeps its old value.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // Each ReadString leaves the reader on its child's end tag and the next Read steps
            // past it. The EndElement case is therefore reached only at the enclosing element's
            // end, where the method returns.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty element such as <Middle/> is skipped, so the property keeps
                        // whatever value it had before the read rather than becoming an empty
                        // string.
                        if (!reader.IsEmptyElement)
                        {
                            switch (reader.LocalName)
                            {
                                case "DisplayName":
                                    DisplayName = reader.ReadString();
                                    break;
                                case "FullName":
                                    FullName = reader.ReadString();
                                    break;
                                case "First":
                                    First = reader.ReadString();
                                    break;
                                case "Middle":
                                    Middle = reader.ReadString();
                                    break;
                                case "Last":
                                    Last = reader.ReadString();
                                    break;
                                case "Prefix":
                                    Prefix = reader.ReadString();
                                    break;
                                case "Suffix":
                                    Suffix = reader.ReadString();
                                    break;
                                default:
                                    // Disposing the subtree reader moves the outer reader to the
                                    // unrecognised element's end tag. This skips all its content,
                                    // including any nested elements whose names match the cases
                                    // above.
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
            // argument fails at the first property read.
            var CloneObject = (NameViewModel)cloneObject;
            // Every part is assigned, nulls included, so this fully replaces the current name,
            // unlike ReadXml, which keeps parts missing from the XML. Only parts that actually
            // differ raise events.
            DisplayName = CloneObject.DisplayName;
            FullName = CloneObject.FullName;
            First = CloneObject.First;
            Middle = CloneObject.Middle;
            Last = CloneObject.Last;
            Prefix = CloneObject.Prefix;
            Suffix = CloneObject.Suffix;
        }

        #endregion IXmlSerializable Members

    }
}
