/*
 * Describes one client: its identifying Uri, name, code and active flag, a set of Uri endpoints
 * for related resources, and four nested view models for labels, settings, support information and
 * password complexity settings. Each property raises PropertyChanged only when its new value
 * differs from the stored one. WriteXml writes the scalar values as text elements and wraps each
 * non-null nested model in an element named after the property before calling that model's
 * WriteXml. ReadXml mirrors this: when it meets one of those wrapper elements, it creates a fresh
 * nested model and passes it the reader. Clone copies another instance into this one, reusing
 * nested objects it already holds.
 */
using Solridex.InSync.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.ViewModels
{
    /// <summary>
    /// Holds 11 Uri properties, three scalar values, one collection and four nested models. The
    /// collection is the only property left out of both WriteXml and ReadXml, so it does not
    /// survive an XML round trip.
    /// </summary>
    public class ClientViewModel : System.ComponentModel.INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        /// <summary>
        /// All Uri fields start null and are written only once set. On read, each is rebuilt with
        /// new Uri, which needs an absolute URI string.
        /// </summary>
        private System.Uri _DocumentTypeGroupsUri;

        private System.Uri _DocumentTypeLocationsUri;

        private System.Uri _LabelsUri;

        private System.Uri _SettingsUri;

        private System.Uri _SupportInformationUri;

        private System.Uri _AppointmentSearchUri;

        private System.Uri _PatientSearchUri;

        private System.Uri _PasswordComplexitySettingsUri;

        private System.Uri _TranscriptionsSearchUri;

        private System.Uri _DocumentTemplateSearchUri;

        private System.Uri _Id;

        private System.String _Name;

        private System.String _Code;

        /// <summary>
        /// Held only by reference: no code here copies its items, and it has no XML element of its
        /// own.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<DocumentTypeGroupViewModel> _DocumentTypeGroups;

        /// <summary>
        /// Nullable, so "not known" is kept apart from false. A null value is left out of the XML,
        /// and text that does not parse reads back as null.
        /// </summary>
        private System.Nullable<System.Boolean> _IsActive;

        private ClientLabelsViewModel _ClientLabels;

        private ClientSettingsViewModel _ClientSettings;

        private ClientSupportInformationViewModel _ClientSupportInformation;

        private ClientPasswordComplexitySettingsViewModel _ClientPasswordComplexitySettings;

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Takes a snapshot of the handler list before invoking it, so an unsubscription racing
        /// with the call cannot turn the checked delegate null between test and invocation.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// The URL path for Document Type Groups
        /// Corresponds to: DocumentTypeGroupsUri
        /// </summary>
        public System.Uri DocumentTypeGroupsUri
        {
            get
            {
                return _DocumentTypeGroupsUri;
            }
            set
            {
                // Uri overloads == to compare values, so assigning a separately constructed Uri
                // for the same address does not count as a change and raises no event.
                if (_DocumentTypeGroupsUri != value)
                {
                    _DocumentTypeGroupsUri = value;
                    OnPropertyChanged("DocumentTypeGroupsUri");
                }
            }
        }
        

        /// <summary>
        /// The URL path for Available Document Type Locations
        /// Corresponds to: DocumentTypeLocationsUri
        /// </summary>
        public System.Uri DocumentTypeLocationsUri
        {
            get
            {
                return _DocumentTypeLocationsUri;
            }
            set
            {
                if (_DocumentTypeLocationsUri != value)
                {
                    _DocumentTypeLocationsUri = value;
                    OnPropertyChanged("DocumentTypeLocationsUri");
                }
            }
        }
        

        /// <summary>
        /// The URL path for Labels
        /// Corresponds to: LabelsUri
        /// </summary>
        public System.Uri LabelsUri
        {
            get
            {
                return _LabelsUri;
            }
            set
            {
                if (_LabelsUri != value)
                {
                    _LabelsUri = value;
                    OnPropertyChanged("LabelsUri");
                }
            }
        }
        

        /// <summary>
        /// The URL path for Settings
        /// Corresponds to: SettingsUri
        /// </summary>
        public System.Uri SettingsUri
        {
            get
            {
                return _SettingsUri;
            }
            set
            {
                if (_SettingsUri != value)
                {
                    _SettingsUri = value;
                    OnPropertyChanged("SettingsUri");
                }
            }
        }
        

        /// <summary>
        /// The URL path for Support Information
        /// Corresponds to: SupportInformationUri
        /// </summary>
        public System.Uri SupportInformationUri
        {
            get
            {
                return _SupportInformationUri;
            }
            set
            {
                if (_SupportInformationUri != value)
                {
                    _SupportInformationUri = value;
                    OnPropertyChanged("SupportInformationUri");
                }
            }
        }
        

        /// <summary>
        /// The URL path for Appointment Search
        /// Corresponds to: AppointmentSearchUri
        /// </summary>
        public System.Uri AppointmentSearchUri
        {
            get
            {
                return _AppointmentSearchUri;
            }
            set
            {
                if (_AppointmentSearchUri != value)
                {
                    _AppointmentSearchUri = value;
                    OnPropertyChanged("AppointmentSearchUri");
                }
            }
        }
        

        /// <summary>
        /// The URL path for Patient Search
        /// Corresponds to: PatientSearchUri
        /// </summary>
        public System.Uri PatientSearchUri
        {
            get
            {
                return _PatientSearchUri;
            }
            set
            {
                if (_PatientSearchUri != value)
                {
                    _PatientSearchUri = value;
                    OnPropertyChanged("PatientSearchUri");
                }
            }
        }


        /// <summary>
        /// The URL path for Password Complexity Settings
        /// Corresponds to: PasswordComplexitySettingsUri
        /// </summary>
        public System.Uri PasswordComplexitySettingsUri
        {
            get
            {
                return _PasswordComplexitySettingsUri;
            }
            set
            {
                if (_PasswordComplexitySettingsUri != value)
                {
                    _PasswordComplexitySettingsUri = value;
                    OnPropertyChanged("PasswordComplexitySettingsUri");
                }
            }
        }


        /// <summary>
        /// The URL path for Transcriptions
        /// Corresponds to: TranscriptionsSearchUri
        /// </summary>
        public System.Uri TranscriptionsSearchUri
        {
            get
            {
                return _TranscriptionsSearchUri;
            }
            set
            {
                if (_TranscriptionsSearchUri != value)
                {
                    _TranscriptionsSearchUri = value;
                    OnPropertyChanged("TranscriptionsSearchUri");
                }
            }
        }
        

        /// <summary>
        /// The URl path for Document Templates
        /// Corresponds to: DocumentTemplateSearchUri
        /// </summary>
        public System.Uri DocumentTemplateSearchUri
        {
            get
            {
                return _DocumentTemplateSearchUri;
            }
            set
            {
                if (_DocumentTemplateSearchUri != value)
                {
                    _DocumentTemplateSearchUri = value;
                    OnPropertyChanged("DocumentTemplateSearchUri");
                }
            }
        }
        

        /// <summary>
        /// The URl path for the selected client
        /// Corresponds to: Id
        /// </summary>
        public System.Uri Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Written as the first element by WriteXml and restored by ReadXml's Id case
                // through new Uri, so it must hold an absolute URI to read back.
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        

        /// <summary>
        /// The name of client
        /// Corresponds to: Name
        /// </summary>
        public System.String Name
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
        

        /// <summary>
        /// The client's acronym/short name
        /// Corresponds to: Code
        /// </summary>
        public System.String Code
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
                    OnPropertyChanged("Code");
                }
            }
        }
        

        /// <summary>
        /// The client's document types
        /// Corresponds to: DocumentTypeGroups
        /// </summary>
        [Obsolete("TODO: do not use view models for storing data")]
        public System.Collections.ObjectModel.ObservableCollection<DocumentTypeGroupViewModel> DocumentTypeGroups
        {
            get
            {
                return _DocumentTypeGroups;
            }
            set
            {
                // ObservableCollection defines no equality operator, so this compares references.
                // Assigning a different collection with the same items still raises the event,
                // while adding or removing items raises the collection's own events, not this one.
                if (_DocumentTypeGroups != value)
                {
                    _DocumentTypeGroups = value;
                    OnPropertyChanged("DocumentTypeGroups");
                }
            }
        }
        

        /// <summary>
        /// This value if the client is active or not
        /// Corresponds to: IsActive
        /// </summary>
        public System.Nullable<System.Boolean> IsActive
        {
            get
            {
                return _IsActive;
            }
            set
            {
                // The lifted comparison treats null and false as different values, so a move from
                // unknown to false raises the event.
                if (_IsActive != value)
                {
                    _IsActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }
        

        /// <summary>
        /// The custom labels from client
        /// Corresponds to: ClientLabels
        /// </summary>
        [Obsolete("TODO: do not use view models for storing data")]
        public ClientLabelsViewModel ClientLabels
        {
            get
            {
                return _ClientLabels;
            }
            set
            {
                // Only replacing the nested object raises ClientLabels; edits to that object's own
                // properties do not pass through this setter.
                if (_ClientLabels != value)
                {
                    _ClientLabels = value;
                    OnPropertyChanged("ClientLabels");
                }
            }
        }
        

        /// <summary>
        /// The client's settings.
        /// Corresponds to: ClientSettings
        /// </summary>
        [Obsolete("TODO: do not use view models for storing data")]
        public ClientSettingsViewModel ClientSettings
        {
            get
            {
                return _ClientSettings;
            }
            set
            {
                if (_ClientSettings != value)
                {
                    _ClientSettings = value;
                    OnPropertyChanged("ClientSettings");
                }
            }
        }
        

        /// <summary>
        /// The parameters regarding the support information.
        /// Corresponds to: ClientSupportInformation
        /// </summary>
        [Obsolete("TODO: do not use view models for storing data")]
        public ClientSupportInformationViewModel ClientSupportInformation
        {
            get
            {
                return _ClientSupportInformation;
            }
            set
            {
                if (_ClientSupportInformation != value)
                {
                    _ClientSupportInformation = value;
                    OnPropertyChanged("ClientSupportInformation");
                }
            }
        }


        /// <summary>
        /// The parameters regarding the password complexity settings.
        /// Corresponds to: ClientPasswordComplexitySettings
        /// </summary>
        [Obsolete("TODO: do not use view models for storing data")]
        public ClientPasswordComplexitySettingsViewModel ClientPasswordComplexitySettings
        {
            get
            {
                return _ClientPasswordComplexitySettings;
            }
            set
            {
                if (_ClientPasswordComplexitySettings != value)
                {
                    _ClientPasswordComplexitySettings = value;
                    OnPropertyChanged("ClientPasswordComplexitySettings");
                }
            }
        }


        /// <summary>
        /// This method is called when serializing the object.
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            // Writes only child elements; the caller supplies this object's wrapper element. Null
            // properties are skipped, so a later read into an existing instance leaves those
            // properties at their old values instead of clearing them.
            if (Id != null)
            {
                writer.WriteElementString("Id", Id.ToString());
            }
            if (DocumentTypeGroupsUri != null)
            {
                writer.WriteElementString("DocumentTypeGroupsUri", DocumentTypeGroupsUri.ToString());
            }
            if (DocumentTypeLocationsUri != null)
            {
                writer.WriteElementString("DocumentTypeLocationsUri", DocumentTypeLocationsUri.ToString());
            }
            if (LabelsUri != null)
            {
                writer.WriteElementString("LabelsUri", LabelsUri.ToString());
            }
            if (SettingsUri != null)
            {
                writer.WriteElementString("SettingsUri", SettingsUri.ToString());
            }
            if (SupportInformationUri != null)
            {
                writer.WriteElementString("SupportInformationUri", SupportInformationUri.ToString());
            }
            if (AppointmentSearchUri != null)
            {
                writer.WriteElementString("AppointmentSearchUri", AppointmentSearchUri.ToString());
            }
            if (PatientSearchUri != null)
            {
                writer.WriteElementString("PatientSearchUri", PatientSearchUri.ToString());
            }
            if (PasswordComplexitySettingsUri != null)
            {
                // The element is named PasswordComplexitySettings, not
                // PasswordComplexitySettingsUri. ReadXml matches this same name in its case, so
                // the two strings must change together, or the value will be skipped as unknown on
                // read.
                writer.WriteElementString("PasswordComplexitySettings", PasswordComplexitySettingsUri.ToString());
            }
            if (TranscriptionsSearchUri != null)
            {
                writer.WriteElementString("TranscriptionsSearchUri", TranscriptionsSearchUri.ToString());
            }
            if (DocumentTemplateSearchUri != null)
            {
                writer.WriteElementString("DocumentTemplateSearchUri", DocumentTemplateSearchUri.ToString());
            }
            if (Name != null)
            {
                writer.WriteElementString("Name", Name);
            }
            if (Code != null)
            {
                writer.WriteElementString("Code", Code);
            }
            if (IsActive != null)
            {
                // Nullable<bool>.ToString gives "True" or "False" here, and bool.TryParse in
                // ReadXml accepts both back.
                writer.WriteElementString("IsActive", IsActive.ToString());
            }
            if (this.ClientLabels != null)
            {
                // The wrapper element names which nested model follows, so ReadXml's matching case
                // can create the right type and pass it the reader. Start and end are written
                // around the nested call so all of that model's elements sit inside it.
                writer.WriteStartElement("ClientLabels");
                this.ClientLabels.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (this.ClientSettings != null)
            {
                writer.WriteStartElement("ClientSettings");
                this.ClientSettings.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (this.ClientSupportInformation != null)
            {
                writer.WriteStartElement("ClientSupportInformation");
                // ClientSupportInformationViewModel.WriteXml emits only child elements, so this
                // start/end pair is what gives them a parent and keeps them from mixing with this
                // object's own elements.
                this.ClientSupportInformation.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (this.ClientPasswordComplexitySettings != null)
            {
                writer.WriteStartElement("ClientPasswordComplexitySettings");
                this.ClientPasswordComplexitySettings.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// This method is called when deserializing the object
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            // Uses the same loop as the nested models: it is called on this object's start element
            // and returns at the first EndElement not already consumed by a child.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty element is passed over, so <ClientSupportInformation/> leaves
                        // that property as it was rather than creating an empty model, and an
                        // empty <Name/> keeps the old name.
                        if (!reader.IsEmptyElement)
                        {
                            switch (reader.LocalName)
                            {
                                // Matching on name makes element order irrelevant; a repeated
                                // element replaces the earlier value.
                                case "Id":
                                    {
                                        // new Uri requires an absolute URI. A relative or
                                        // malformed string throws UriFormatException, which ends
                                        // the read with only the earlier fields set.
                                        Id = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "DocumentTypeGroupsUri":
                                    {
                                        DocumentTypeGroupsUri = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "DocumentTypeLocationsUri":
                                    {
                                        DocumentTypeLocationsUri = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "LabelsUri":
                                    {
                                        LabelsUri = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "SettingsUri":
                                    {
                                        SettingsUri = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "SupportInformationUri":
                                    {
                                        SupportInformationUri = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "AppointmentSearchUri":
                                    {
                                        AppointmentSearchUri = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "PatientSearchUri":
                                    {
                                        PatientSearchUri = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "PasswordComplexitySettings":
                                    {
                                        PasswordComplexitySettingsUri = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "TranscriptionsSearchUri":
                                    {
                                        TranscriptionsSearchUri = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "DocumentTemplateSearchUri":
                                    {
                                        DocumentTemplateSearchUri = new Uri(reader.ReadString());
                                        break;
                                    }
                                case "Name":
                                    {
                                        Name = reader.ReadString();
                                        break;
                                    }
                                case "Code":
                                    {
                                        Code = reader.ReadString();
                                        break;
                                    }
                                case "IsActive":
                                    {
                                        // bool.TryParse ignores case and surrounding whitespace,
                                        // so " true " becomes true. Any other text, such as "yes"
                                        // or "1", sets IsActive to null instead of failing the
                                        // read.
                                        bool result = false;
                                        if (bool.TryParse(reader.ReadString(), out result))
                                        {
                                            IsActive = result;
                                        }
                                        else
                                        {
                                            IsActive = null;
                                        }
                                        break;
                                    }
                                case "ClientLabels":
                                    {
                                        // A new model replaces any existing one, so values in the
                                        // old object are not merged in. The reader is on the
                                        // <ClientLabels> start element, where a nested ReadXml
                                        // loop expects it. The nested call must return on the
                                        // matching end tag, so that this loop's next Read moves
                                        // past it.
                                        ClientLabels = new ClientLabelsViewModel();
                                        ClientLabels.ReadXml(reader);
                                        break;
                                    }
                                case "ClientSettings":
                                    {
                                        ClientSettings = new ClientSettingsViewModel();
                                        ClientSettings.ReadXml(reader);
                                        break;
                                    }
                                case "ClientSupportInformation":
                                    {
                                        ClientSupportInformation = new ClientSupportInformationViewModel();
                                        // ClientSupportInformationViewModel.ReadXml returns on
                                        // </ClientSupportInformation>, so the next Read in this
                                        // loop continues with the following sibling.
                                        ClientSupportInformation.ReadXml(reader);
                                        break;
                                    }
                                case "ClientPasswordComplexitySettings":
                                    {
                                        ClientPasswordComplexitySettings = new ClientPasswordComplexitySettingsViewModel();
                                        ClientPasswordComplexitySettings.ReadXml(reader);
                                        break;
                                    }
                                default:
                                    {
                                        // Unknown elements, including any DocumentTypeGroups
                                        // element, are skipped whole, together with their
                                        // children, by disposing the subtree reader.
                                        using (reader.ReadSubtree())
                                        {
                                            // Ignore unknown elements
                                        }
                                        break;
                                    }
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        {
                            // Returns with the reader on this object's closing tag; a caller that
                            // keeps reading steps past it with its next Read.
                            return;
                        }
                }
            }
        }
    
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // No schema is provided; null is the usual return for IXmlSerializable types that do
            // not describe their own schema.
            return null;
        }

        public void Clone(ICacheable cloneObject)
        {
            // The cast throws InvalidCastException for any other ICacheable type, and a null
            // argument fails at the first property read.
            ClientViewModel model = (ClientViewModel)cloneObject;
            // Uris and strings are immutable, so sharing them with the source ties the two
            // instances together in no way. Each assignment goes through the setter and raises
            // PropertyChanged only on a change.
            this.Id = model.Id;
            this.DocumentTypeGroupsUri = model.DocumentTypeGroupsUri;
            this.DocumentTypeLocationsUri = model.DocumentTypeLocationsUri;
            this.LabelsUri = model.LabelsUri;
            this.SettingsUri = model.SettingsUri;
            this.SupportInformationUri = model.SupportInformationUri;
            this.AppointmentSearchUri = model.AppointmentSearchUri;
            this.PatientSearchUri = model.PatientSearchUri;
            this.PasswordComplexitySettingsUri = model.PasswordComplexitySettingsUri;
            this.TranscriptionsSearchUri = model.TranscriptionsSearchUri;
            this.DocumentTemplateSearchUri = model.DocumentTemplateSearchUri;
            this.Name = model.Name;
            this.Code = model.Code;
            this.IsActive = model.IsActive;

            // Nested models are updated in place when both sides have one, so anything bound to
            // this instance's existing ClientLabels object sees the new values. A new object is
            // created only when this side is null, and this side is set to null when the source
            // has none.
            if (model.ClientLabels != null)
            {
                if (this.ClientLabels == null)
                {
                    this.ClientLabels = new ClientLabelsViewModel();
                }
                this.ClientLabels.Clone(model.ClientLabels);
            }
            else
            {
                this.ClientLabels = null;
            }

            if (model.ClientSettings != null)
            {
                if (this.ClientSettings == null)
                {
                    this.ClientSettings = new ClientSettingsViewModel();
                }
                this.ClientSettings.Clone(model.ClientSettings);
            }
            else
            {
                this.ClientSettings = null;
            }

            if (model.ClientSupportInformation != null)
            {
                if (this.ClientSupportInformation == null)
                {
                    this.ClientSupportInformation = new ClientSupportInformationViewModel();
                }
                // ClientSupportInformationViewModel.Clone copies all its properties through their
                // setters, so only the fields that actually differ raise events on the reused
                // object.
                this.ClientSupportInformation.Clone(model.ClientSupportInformation);
            }
            else
            {
                this.ClientSupportInformation = null;
            }

            if (model.ClientPasswordComplexitySettings != null)
            {
                if (this.ClientPasswordComplexitySettings == null)
                {
                    this.ClientPasswordComplexitySettings = new ClientPasswordComplexitySettingsViewModel();
                }
                this.ClientPasswordComplexitySettings.Clone(model.ClientPasswordComplexitySettings);
            }
            else
            {
                this.ClientPasswordComplexitySettings = null;
            }

            // The collection is assigned by reference, not copied. After Clone, both instances
            // share one ObservableCollection, and an item added through either one appears in
            // both.
            DocumentTypeGroups = model.DocumentTypeGroups;
        }
    }
}
