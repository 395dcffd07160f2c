/*
 * Holds one device's settings as a bindable object that raises PropertyChanged when a value
 * actually changes, and moves those settings to and from XML and between instances. WriteXml emits
 * one element per property that has a value, and ReadXml matches elements by name in any order, so
 * the element names in the two methods must stay in step. The nested root folder is written inside
 * a RootFolder element. It is read by handing the reader to a new DeviceFolderDataViewModel, which
 * consumes everything up to that element's end tag. Clone copies another instance's values into
 * this one, rebuilding the folder tree rather than sharing it.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;

using Solridex.InSync.Common;

namespace Solridex.InSync.ViewModels
{
    public class DeviceDataViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the event to a local before the null check, so a handler removed between the
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (null != propertyChanged)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Properties
        private Uri _DeviceUri = null;
        public Uri DeviceUri
        {
            get
            {
                return _DeviceUri;
            }
            set
            {
                // Setters raise PropertyChanged only when the new value differs, so assigning the
                // same value again, as Clone and ReadXml may do, notifies nobody; every property
                // in this class follows this pattern.
                if (_DeviceUri != value)
                {
                    _DeviceUri = value;
                    OnPropertyChanged("DeviceUri");
                }
            }
        }
        private Uri _DictationsUri = null;
        public Uri DictationsUri
        {
            get
            {
                return _DictationsUri;
            }
            set
            {
                if (_DictationsUri != value)
                {
                    _DictationsUri = value;
                    OnPropertyChanged("DictationsUri");
                }
            }
        }
        private Uri _FoldersUri = null;
        public Uri FoldersUri
        {
            get
            {
                return _FoldersUri;
            }
            set
            {
                if (_FoldersUri != value)
                {
                    _FoldersUri = value;
                    OnPropertyChanged("FoldersUri");
                }
            }
        }
        /// <summary>
        /// Nullable so that a missing value can be told apart from zero; WriteXml leaves out the
        /// element when there is no value.
        /// </summary>
        private Int32? _TypeId;
        public Int32? TypeId
        {
            get
            {
                return _TypeId;
            }
            set
            {
                if (_TypeId != value)
                {
                    _TypeId = value;
                    OnPropertyChanged("TypeId");
                }
            }
        }
        private String _Identifier;
        public String Identifier
        {
            get
            {
                return _Identifier;
            }
            set
            {
                if (_Identifier != value)
                {
                    _Identifier = value;
                    OnPropertyChanged("Identifier");
                }
            }
        }
        private DeviceFolderDataViewModel _RootFolder = null;
        public DeviceFolderDataViewModel RootFolder
        {
            get
            {
                return _RootFolder;
            }
            set
            {
                if (_RootFolder != value)
                {
                    _RootFolder = value;
                    OnPropertyChanged("RootFolder");
                }
            }
        }

        /// <summary>
        /// The three nullable flags stay null until set, and null means the element is left out of
        /// the XML; ReadXml only ever assigns true or false to them.
        /// </summary>
        private Boolean? _IsConfigured;
        public Boolean? IsConfigured
        {
            get { return _IsConfigured; }
            set
            {
                if (_IsConfigured != value)
                {
                    _IsConfigured = value;
                    OnPropertyChanged("IsConfigured");
                }
            }
        }
        private Boolean? _ShowsDictationLog;
        public Boolean? ShowsDictationLog
        {
            get { return _ShowsDictationLog; }
            set 
            {
                if (_ShowsDictationLog != value)
                {
                    _ShowsDictationLog = value;
                    OnPropertyChanged("ShowsDictationLog");
                }
            }
        }

        private Boolean? _PrintsDictationLog;
        public Boolean? PrintsDictationLog
        {
            get {  return _PrintsDictationLog;  }
            set 
            {
                if (_PrintsDictationLog != value)
                {
                    _PrintsDictationLog = value;
                    OnPropertyChanged("PrintsDictationLog");
                }
            }
        }
        #endregion

        #region Methods

        #region IXmlSerializable Members
        /// <summary>
        /// Writes only the object's content, and the caller writes the enclosing element.
        /// Properties without a value produce no element, so after a round trip they are still
        /// null.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (null != DeviceUri)
            {
                // The text is read back with new Uri(string), which throws unless it parses as an
                // absolute URI.
                writer.WriteElementString("DeviceUri", DeviceUri.ToString());
            }
            if (null != DictationsUri)
            {
                writer.WriteElementString("DictationsUri", DictationsUri.ToString());
            }
            if (null != FoldersUri)
            {
                writer.WriteElementString("FoldersUri", FoldersUri.ToString());
            }
            if (TypeId.HasValue)
            {
                // TypeId is written under the name Type, and IsConfigured below is written under
                // Configured; ReadXml must use these same names to find them.
                writer.WriteElementString("Type", TypeId.ToString());
            }
            if (IsConfigured.HasValue)
            {
                // Boolean.ToString gives True or False, and bool.Parse in ReadXml accepts both.
                writer.WriteElementString("Configured", IsConfigured.Value.ToString());
            }
            if (Identifier != null)
            {
                writer.WriteElementString("Identifier", Identifier);
            }
            if (ShowsDictationLog.HasValue)
            {
                writer.WriteElementString("ShowsDictationLog", ShowsDictationLog.Value.ToString());
            }
            if(PrintsDictationLog.HasValue)
            {
                writer.WriteElementString("PrintsDictationLog", PrintsDictationLog.Value.ToString());
            }
            if (RootFolder != null)
            {
                // The folder writes only its own children, so this wrapper supplies the element
                // whose end tag the folder's ReadXml stops at.
                writer.WriteStartElement("RootFolder");
                RootFolder.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Expects the reader on this object's own start element. Each Read steps to the next node,
        /// and the loop ends at the first end tag it meets, which is the one closing this object.
        /// ReadString and the nested ReadXml leave the reader on the end tag of the element they
        /// read, and the next Read steps past it, so child end tags never reach the EndElement
        /// case.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty element such as <Identifier/> carries no value, so it is passed
                        // over and the property keeps what it had.
                        if (reader.IsEmptyElement)
                        {
                            break;
                        }
                        switch (reader.LocalName)
                        {
                            case "DeviceUri":
                                // If the text is malformed, the Uri constructor, int.Parse or
                                // bool.Parse throws. Reading then stops, and the properties read
                                // so far stay set.
                                DeviceUri = new Uri(reader.ReadString());
                                break;
                            case "DictationsUri":
                                DictationsUri = new Uri(reader.ReadString());
                                break;
                            case "FoldersUri":
                                FoldersUri = new Uri(reader.ReadString());
                                break;
                            case "Type":
                                TypeId = int.Parse(reader.ReadString());
                                break;
                            case "Configured":
                                IsConfigured = bool.Parse(reader.ReadString());
                                break;
                            case "Identifier":
                                Identifier = reader.ReadString();
                                break;
                            case "RootFolder":
                                // A new folder is created for each RootFolder element; its ReadXml
                                // consumes everything through the RootFolder end tag and then
                                // returns here.
                                RootFolder = new DeviceFolderDataViewModel();
                                RootFolder.ReadXml(reader);
                                break;
                            case "ShowsDictationLog":
                                ShowsDictationLog = bool.Parse(reader.ReadString());
                                break;
                            case "PrintsDictationLog":
                                PrintsDictationLog = bool.Parse(reader.ReadString());
                                break;
                            default:
                                // Read the subtree to skip the unknown element.
                                using (XmlReader subtree = reader.ReadSubtree())
                                { }
                                break;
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
        #endregion

        #region ICacheable Members
        /// <summary>
        /// Copies another instance's values into this one through the setters, so PropertyChanged
        /// fires for each value that changes. The argument must be a DeviceDataViewModel or the
        /// cast throws; a null argument fails as soon as its first property is read.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            DeviceDataViewModel clone = (DeviceDataViewModel)cloneObject;
            // A Uri cannot be changed after creation, so the two instances share these references
            // without affecting each other.
            this.DeviceUri = clone.DeviceUri;
            this.DictationsUri = clone.DictationsUri;
            this.FoldersUri = clone.FoldersUri;
            this.Identifier = clone.Identifier;
            this.IsConfigured = clone.IsConfigured;
            if (clone.RootFolder != null)
            {
                // The folder tree is rebuilt rather than shared, so later edits to the source's
                // folders do not show up in this instance.
                this.RootFolder = new DeviceFolderDataViewModel();
                this.RootFolder.Clone(clone.RootFolder);
            }
            else
            {
                this.RootFolder = null;
            }
            this.ShowsDictationLog = clone.ShowsDictationLog;
            this.PrintsDictationLog = clone.PrintsDictationLog;
            this.TypeId = clone.TypeId;
        }
        #endregion
        #endregion
    }
}
