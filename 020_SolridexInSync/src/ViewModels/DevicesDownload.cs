/*
 * Represents dictations held on a device and a set of folder settings. DeviceDictationViewModel is
 * a bindable wrapper around an IDevice and an IDictationInfo, plus the client, user, document
 * type, location, stat flag, date and patient ID chosen for the dictation.
 * ToDeviceDictationDownload flattens those choices into a DeviceDictationDownload, a plain carrier
 * that keeps only the Ids of the chosen view models. Both types hand stream, size and delete
 * requests to the device, passing their Info. DeviceFolderConfigurationDataViewModel holds four
 * Uri Ids and a stat flag, writes and reads them as XML child elements, and copies them from
 * another instance.
 */
using System;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Devices;
using System.IO;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Solridex.InSync.Common;

namespace Solridex.InSync.ViewModels
{
    /// <summary>
    /// Plain data holder with no change notification, filled either by the two-argument constructor
    /// or by the object initializer in ToDeviceDictationDownload.
    /// </summary>
    public class DeviceDictationDownload
    {

        public IDevice device { get; set; }
        
        public string Name { get; set; }


        public string MediaType { get; set; }
       

        public Uri ClientId { get; set; }
        
        public Uri UserId { get; set; }

        public Uri DocumentTypeId { get; set; }
       
        public Uri LocationId { get; set; }
        
        public bool? IsStat { get; set; }

        public DateTimeOffset? DateDictated { get; set; }

        public string PatientID { get; set; }

        public IDictationInfo Info { get; set; }

        public DeviceDictationDownload()
        {

        }

        /// <summary>
        /// Name and MediaType are copied once here, so later changes to the dictation object are
        /// not reflected in them; a null dictation throws NullReferenceException when MediaType is
        /// read.
        /// </summary>
        public DeviceDictationDownload(IDevice device, IDictationInfo dictation)
        {
            this.device = device;
            this.Info =dictation;
            this.MediaType = dictation.MediaType;
            this.Name = dictation.Name;
        }

        /// <summary>
        /// This and the next two methods need both device and Info to be set; after the
        /// parameterless constructor they are null until assigned, and a null device throws
        /// NullReferenceException.
        /// </summary>
        public Stream GetStream()
        {
            return device.GetDictationFile(Info);
        }

        public void Delete()
        {
            device.DeleteDictation(Info);
        }

        public long Size()
        {
            return device.GetDictationSize(Info);
        }
    }

    /// <summary>
    /// Bindable view model for one dictation on a device; every property setter raises
    /// PropertyChanged only when the new value differs from the stored one.
    /// </summary>
    public class DeviceDictationViewModel : INotifyPropertyChanged
    {
        IDevice device;
        string _Name;
        DeviceFolderViewModel _Folder;
        string _MediaType;
        ClientViewModel _Client;
        UserViewModel _User;
        DocumentTypeViewModel _DocumentType;
        LocationViewModel _Location;
        bool? _IsStat;
        DateTimeOffset? _DateDictated;
        string _PatientID;
        IDictationInfo _Info;

        #region constructor


        /// <summary>
        /// Used only by Clone, whose object initializer assigns through the property setters; no
        /// handler can be attached yet, so those assignments raise nothing.
        /// </summary>
        private DeviceDictationViewModel()
        {


        }

        public DeviceDictationViewModel(IDevice device, IDictationInfo dictation)
        {
            this.device = device;
            this.Info = dictation;
            this.MediaType = dictation.MediaType;
            this.Name = dictation.Name;
        }


        #endregion

        public Stream GetStream()
        {
            return device.GetDictationFile(Info);
        }

        public void Delete()
        {
            device.DeleteDictation(Info);
        }

        public long Size()
        {
            return device.GetDictationSize(Info);
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first so that an unsubscription between the null check
        /// and the call cannot leave a null delegate to invoke.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {

            PropertyChangedEventHandler handler = PropertyChanged;

            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

        }


        /// <summary>
        /// Returns a copy that shares the device and the Client, User, DocumentType and Location
        /// view model instances, but gets its own Info from Info.Clone() and takes the given folder
        /// in place of Folder. A null Info throws NullReferenceException.
        /// </summary>
        internal DeviceDictationViewModel Clone(DeviceFolderViewModel dictationFolder)
        {

            return new DeviceDictationViewModel {
                 Name = this.Name, 
                 device = this.device,
                 Folder = dictationFolder,
                 MediaType = this.MediaType, 
                 Client = this.Client, 
                 User = this.User,
                 DocumentType = this.DocumentType,
                 Location = this.Location,
                 IsStat = this.IsStat,
                 DateDictated = this.DateDictated,
                 PatientID = this.PatientID,
                 Info = this.Info.Clone()
            };
        }

        /// <summary>
        /// Each selected view model is reduced to its Id, and an unselected (null) one gives a null
        /// Id. Folder is not carried over, and Info is passed as the same reference, unlike Clone,
        /// which copies it.
        /// </summary>
        internal DeviceDictationDownload ToDeviceDictationDownload()
        {
            return new DeviceDictationDownload
            {
                Name = this.Name,
                device = this.device,
                MediaType = this.MediaType,
                ClientId = this.Client == null? null:  this.Client.Id,
                UserId = this.User == null? null: this.User.Id,
                DocumentTypeId = this.DocumentType == null? null: this.DocumentType.Id,
                LocationId = this.Location == null? null:this.Location.Id,
                IsStat = this.IsStat,
                DateDictated = this.DateDictated,
                PatientID = this.PatientID,
                Info = Info
            };
        }

        /// <summary>
        /// The != test is value equality for strings and nullable values (null differs from false)
        /// and reference equality for the view model types unless they overload ==, so assigning an
        /// equal value raises no event.
        /// </summary>
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); } } }
        public DeviceFolderViewModel Folder { get { return _Folder; } set { if (_Folder != value) { _Folder = value; OnPropertyChanged("Folder"); } } }
        public string MediaType { get { return _MediaType; } set { if (_MediaType != value) { _MediaType = value; OnPropertyChanged("MediaType"); } } }
        public ClientViewModel Client { get { return _Client; } set { if (_Client != value) { _Client = value; OnPropertyChanged("Client"); } } }
        public UserViewModel User { get { return _User; } set { if (_User != value) { _User = value; OnPropertyChanged("User"); } } }
        public DocumentTypeViewModel DocumentType { get { return _DocumentType; } set { if (_DocumentType != value) { _DocumentType = value; OnPropertyChanged("DocumentType"); } } }
        public LocationViewModel Location {get{return _Location;} set{if(_Location != value){_Location = value;OnPropertyChanged("Location");}}}
        public bool? IsStat { get { return _IsStat; } set { if (_IsStat != value) { _IsStat = value; OnPropertyChanged("IsStat"); } } }
        public DateTimeOffset? DateDictated { get { return _DateDictated; } set { if (_DateDictated != value) { _DateDictated = value; OnPropertyChanged("DateDictated"); } } }
        public string PatientID { get { return _PatientID; } set { if (_PatientID != value) { _PatientID = value; OnPropertyChanged("PatientID"); } } }
        public IDictationInfo Info { get { return _Info; } set { if (_Info != value) { _Info = value; OnPropertyChanged("Info"); } } }
    }

    /// <summary>
    /// Bindable, cacheable settings object that is serialized to XML by hand through
    /// IXmlSerializable.
    /// </summary>
    public class DeviceFolderConfigurationDataViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        private Uri _ClientId;
        private Uri _DocumentId;
        private Uri _LocationId;
        private Uri _UserId;
        private bool? _IsStat;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String propertyName)
        {

            PropertyChangedEventHandler handler = PropertyChanged;

            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

        }

        #endregion

        #region IXmlSerializable

        /// <summary>
        /// Reads forward from the current node. Each non-empty child element with a known local
        /// name sets its property from the text content. ReadString leaves the reader on that
        /// child's end tag, which the next Read steps past. An empty known element leaves its
        /// property unchanged. Text that is not a valid Uri or boolean makes the Uri constructor or
        /// Boolean.Parse throw.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        if (!reader.IsEmptyElement)
                        {
                            switch (reader.LocalName)
                            {
                                case "ClientId": ClientId = new Uri(reader.ReadString()); break;
                                case "DocumentId": DocumentId = new Uri(reader.ReadString()); break;
                                case "LocationId": LocationId = new Uri(reader.ReadString()); break;
                                case "UserId": UserId = new Uri(reader.ReadString()); break;
                                case "IsStat": IsStat = Boolean.Parse(reader.ReadString()); break;
                                default:
                                        // Disposing the subtree reader moves the outer reader onto
                                        // the end tag of the skipped element, so the skipped
                                        // element's inner end tags never reach the EndElement case
                                        // below.
                                        using (reader.ReadSubtree()) { }
                                        break;
                            }
                        }

                        break;
                    // Because child end tags are consumed above, the first end tag seen here
                    // belongs to the enclosing element, and reading stops on it.
                    case XmlNodeType.EndElement: { return; }
                }
            }
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // Null is the value IXmlSerializable implementations normally return here.
            return null;
        }

        public void WriteXml(XmlWriter writer)
        {
            // Only values that are set are written, so null Ids and a null IsStat produce no
            // element, and ReadXml then leaves those properties untouched. IsStat is written as
            // "True" or "False", which Boolean.Parse accepts.
            if (null != this.ClientId)
            {
                writer.WriteElementString("ClientId", this.ClientId.ToString());
            }

            if (null != this.DocumentId)
            {
                writer.WriteElementString("DocumentId", this.DocumentId.ToString());
            }

            if (null != this.LocationId)
            {
                writer.WriteElementString("LocationId", this.LocationId.ToString());
            }

            if (null != this.UserId)
            {
                writer.WriteElementString("UserId", this.UserId.ToString());
            }

            if (this.IsStat.HasValue)
            {
                writer.WriteElementString("IsStat", this.IsStat.ToString());
            }
        }

        #endregion


        #region ICacheable Members

        /// <summary>
        /// Copies from the argument into this instance. Any other ICacheable type throws
        /// InvalidCastException at the cast. The Uri references are shared, and each setter raises
        /// PropertyChanged only for values that differ.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            DeviceFolderConfigurationDataViewModel original = (DeviceFolderConfigurationDataViewModel)cloneObject;
            this.ClientId = original.ClientId;
            this.DocumentId = original.DocumentId;
            this.LocationId = original.LocationId;
            this.UserId = original.UserId;
            this.IsStat = original.IsStat;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Uri overloads ==, so assigning a different Uri instance with an equal value raises no
        /// event.
        /// </summary>
        public Uri ClientId { get { return this._ClientId; } set { if (this._ClientId != value) { this._ClientId = value; OnPropertyChanged("ClientId"); } } }
        public Uri DocumentId { get { return this._DocumentId; } set { if (this._DocumentId != value) { this._DocumentId = value; OnPropertyChanged("DocumentId"); } } }
        public Uri LocationId { get { return this._LocationId; } set { if (this._LocationId != value) { this._LocationId = value; OnPropertyChanged("LocationId"); } } }
        public Uri UserId { get { return this._UserId; } set { if (this._UserId != value) { this._UserId = value; OnPropertyChanged("UserId"); } } }
        public bool? IsStat { get { return this._IsStat; } set { if (this._IsStat != value) { this._IsStat = value; OnPropertyChanged("IsStat"); } } }

        #endregion

    }

}
