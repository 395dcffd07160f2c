/*
 * Holds one appointment's data as a bindable view model whose property setters raise
 * PropertyChanged only when the stored value changes. WriteXml turns a subset of the properties
 * into child elements, and ReadXml reads the same element names back. Clone copies that same
 * subset from another instance. Nested Location, UserFields and ScheduleResource objects write,
 * read and copy their own content through the same three methods. Properties outside that subset,
 * such as AdmitDate or Room, are changed only through their setters and keep their values across
 * ReadXml and Clone.
 */
using Solridex.InSync.Common;
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
    public class AppointmentViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        /// <summary>
        /// The field already holds null, so this assignment goes through the setter but raises no
        /// PropertyChanged event.
        /// </summary>
        public AppointmentViewModel()
        {
            AppointmentDate = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call reads the delegate once, so raising with no subscribers does
        /// nothing and does not throw.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Uri _Id;
        public Uri Id
        {
            get { return _Id; }
            // Each setter below follows this pattern: assign and notify only when the new value
            // differs, so re-assigning an equal value raises no event. Uri, string and nullable
            // comparisons here are by value, so an equal but separate Uri does not notify.
            set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } }
        }

        private Uri _AppointmentURL;
        public Uri AppointmentURL
        {
            get { return _AppointmentURL; }
            set { if (_AppointmentURL != value) { _AppointmentURL = value; OnPropertyChanged("AppointmentURL"); } }
        }

        private DateTimeOffset? _AppointmentDate;
        public DateTimeOffset? AppointmentDate
        {
            get { return _AppointmentDate; }
            set { if (_AppointmentDate != value) { _AppointmentDate = value; OnPropertyChanged("AppointmentDate"); } }
        }

        private LocationViewModel _Location;
        public LocationViewModel Location
        {
            get { return _Location; }
            set { if (_Location != value) { _Location = value; OnPropertyChanged("Location"); } }
        }
        private string _Description;
        public string Description
        {
            get { return _Description; }
            set { if (_Description != value) { _Description = value; OnPropertyChanged("Description"); } }
        }

        private SolridexUserFieldsViewModel _UserFields;
        public SolridexUserFieldsViewModel UserFields
        {
            get { return _UserFields; }
            set { if (_UserFields != value) { _UserFields = value; OnPropertyChanged("UserFields"); } }
        }

        private ScheduleResourceViewModel _ScheduleResource;
        public ScheduleResourceViewModel ScheduleResource
        {
            get { return _ScheduleResource; }
            set { if (_ScheduleResource != value) { _ScheduleResource = value; OnPropertyChanged("ScheduleResource"); } }
        }

        private bool? _HasDictation;
        public bool? HasDictation
        {
            get { return _HasDictation; }
            set { if (_HasDictation != value) { _HasDictation = value; OnPropertyChanged("HasDictation"); } }
        }

        private string _AccountNumber;
        public string AccountNumber
        {
            get { return _AccountNumber; }
            set { if (_AccountNumber != value) { _AccountNumber = value; OnPropertyChanged("AccountNumber"); } }
        }

        private DateTimeOffset? _AdmitDate;
        public DateTimeOffset? AdmitDate
        {
            get { return _AdmitDate; }
            set { if (_AdmitDate != value) { _AdmitDate = value; OnPropertyChanged("AdmitDate"); } }
        }

        private string _AdmittingPhysician;
        public string AdmittingPhysician
        {
            get { return _AdmittingPhysician; }
            set { if (_AdmittingPhysician != value) { _AdmittingPhysician = value; OnPropertyChanged("AdmittingPhysician"); } }
        }

        private string _AppointmentClientCode;
        public string AppointmentClientCode
        {
            get { return _AppointmentClientCode; }
            set { if (_AppointmentClientCode != value) { _AppointmentClientCode = value; OnPropertyChanged("AppointmentClientCode"); } }
        }

        private string _AppointmentStatusID;
        public string AppointmentStatusID
        {
            get { return _AppointmentStatusID; }
            set { if (_AppointmentStatusID != value) { _AppointmentStatusID = value; OnPropertyChanged("AppointmentStatusID"); } }
        }

        private string _AttendingPhysician;
        public string AttendingPhysician
        {
            get { return _AttendingPhysician; }
            set { if (_AttendingPhysician != value) { _AttendingPhysician = value; OnPropertyChanged("AttendingPhysician"); } }
        }

        private string _Bed;
        public string Bed
        {
            get { return _Bed; }
            set { if (_Bed != value) { _Bed = value; OnPropertyChanged("Bed"); } }
        }

        private string _ConsultingPhysician;
        public string ConsultingPhysician
        {
            get { return _ConsultingPhysician; }
            set { if (_ConsultingPhysician != value) { _ConsultingPhysician = value; OnPropertyChanged("ConsultingPhysician"); } }
        }

        private int? _DictationCount;
        public int? DictationCount
        {
            get { return _DictationCount; }
            set { if (_DictationCount != value) { _DictationCount = value; OnPropertyChanged("DictationCount"); } }
        }

        private DateTimeOffset? _DischargeDate;
        public DateTimeOffset? DischargeDate
        {
            get { return _DischargeDate; }
            set { if (_DischargeDate != value) { _DischargeDate = value; OnPropertyChanged("DischargeDate"); } }
        }

        private string _Facility;
        public string Facility
        {
            get { return _Facility; }
            set { if (_Facility != value) { _Facility = value; OnPropertyChanged("Facility"); } }
        }

        private string _Floor;
        public string Floor
        {
            get { return _Floor; }
            set { if (_Floor != value) { _Floor = value; OnPropertyChanged("Floor"); } }
        }

        private string _PatientClass;
        public string PatientClass
        {
            get { return _PatientClass; }
            set { if (_PatientClass != value) { _PatientClass = value; OnPropertyChanged("PatientClass"); } }
        }

        private string _PatientLocation;
        public string PatientLocation
        {
            get { return _PatientLocation; }
            set { if (_PatientLocation != value) { _PatientLocation = value; OnPropertyChanged("PatientLocation"); } }
        }

        private string _PatientType;
        public string PatientType
        {
            get { return _PatientType; }
            set { if (_PatientType != value) { _PatientType = value; OnPropertyChanged("PatientType"); } }
        }

        private string _PrimaryCarePhysician;
        public string PrimaryCarePhysician
        {
            get { return _PrimaryCarePhysician; }
            set { if (_PrimaryCarePhysician != value) { _PrimaryCarePhysician = value; OnPropertyChanged("PrimaryCarePhysician"); } }
        }

        private string _ReferringPhysician;
        public string ReferringPhysician
        {
            get { return _ReferringPhysician; }
            set { if (_ReferringPhysician != value) { _ReferringPhysician = value; OnPropertyChanged("ReferringPhysician"); } }
        }

        private string _Room;
        public string Room
        {
            get { return _Room; }
            set { if (_Room != value) { _Room = value; OnPropertyChanged("Room"); } }
        }

        private Uri _Type;
        public Uri Type
        {
            get { return _Type; }
            set { if (_Type != value) { _Type = value; OnPropertyChanged("Type"); } }
        }

        #region IXmlSerializable

        /// <summary>
        /// Elements are written only for non-null properties, so a null property leaves no element
        /// and ReadXml then leaves that property untouched. The caller owns the enclosing element;
        /// this method writes only its children.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (Id != null) { writer.WriteElementString("Id", Id.ToString()); }
            // The element name differs from the property name; ReadXml matches on
            // "AppointmentUri", so both must change together.
            if (AppointmentURL != null) { writer.WriteElementString("AppointmentUri", AppointmentURL.ToString()); }
            // The date is written in the round-trip "o" format with the invariant culture.
            if (AppointmentDate != null) { writer.WriteElementString("AppointmentDate", AppointmentDate.Value.ToString("o", CultureInfo.InvariantCulture)); }
            // bool.ToString gives "True" or "False", which bool.TryParse in ReadXml accepts.
            if (HasDictation != null) { writer.WriteElementString("HasDictation", HasDictation.ToString()); }
            if (AccountNumber != null) { writer.WriteElementString("AccountNumber", AccountNumber.ToString()); }
            // Each nested object is wrapped in an element named after the property, and the child
            // writes only its content inside it. ReadXml uses that wrapper name to pick the child
            // type.
            if (Location != null)
            {
                writer.WriteStartElement("Location");
                Location.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (UserFields != null)
            {
                writer.WriteStartElement("UserFields");
                UserFields.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (Description != null)
            {
                // Description is stored under the element name "Physician", and ReadXml maps
                // "Physician" back to Description.
                writer.WriteElementString("Physician", Description);
            }

            if (ScheduleResource != null)
            {
                writer.WriteStartElement("ScheduleResource");
                ScheduleResource.WriteXml(writer);
                writer.WriteEndElement();
            }

        }

        /// <summary>
        /// The reader is expected to start on this object's wrapper start tag. Each Read moves to
        /// the next node, and the method returns on the first EndElement reached at this level,
        /// which leaves the reader on the wrapper's end tag. Handlers must therefore leave the
        /// reader on their own element's end tag. Otherwise that end tag would be taken for the
        /// wrapper's and end the read early.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty element such as <Id/> has no end tag and no text, so it is
                        // skipped and the property keeps its current value.
                        if (!reader.IsEmptyElement)
                            switch (reader.LocalName)
                            {
                                case "Id":
                                    // ReadString leaves the reader on this element's end tag, and
                                    // the next loop Read steps past it. Uri(string) throws for
                                    // relative or empty text, such as <Id></Id>, and the exception
                                    // ends the whole read.
                                    Id = new Uri(reader.ReadString());
                                    break;
                                case "AppointmentUri":
                                    AppointmentURL = new Uri(reader.ReadString());
                                    break;
                                case "AppointmentDate":
                                    DateTimeOffset d;
                                    // A date that does not parse is dropped silently, leaving the
                                    // previous value. The round-trip format is tried first; text
                                    // in any other format is parsed with the current culture.
                                    if (SimpleDateTimeOffsetSerializer.TryParse(reader.ReadString(), out d)) { AppointmentDate = d; }
                                    break;
                                case "Location":
                                    // A fresh instance replaces any existing Location, so objects
                                    // bound to the old one stop seeing updates. The child's
                                    // ReadXml must stop on the Location end tag for this loop to
                                    // continue correctly.
                                    Location = new LocationViewModel();
                                    Location.ReadXml(reader);
                                    break;
                                case "Physician":
                                    Description = reader.ReadString();
                                    break;
                                case "UserFields":
                                    UserFields = new SolridexUserFieldsViewModel();
                                    UserFields.ReadXml(reader);
                                    break;
                                case "ScheduleResource":
                                    ScheduleResource = new ScheduleResourceViewModel();
                                    ScheduleResource.ReadXml(reader);
                                    break;
                                case "HasDictation":
                                    bool bValue;
                                    // Text other than true or false in any letter case is ignored,
                                    // and HasDictation keeps its prior value.
                                    if (bool.TryParse(reader.ReadString(), out bValue)) { HasDictation = bValue; }
                                    break;
                                case "AccountNumber":
                                    AccountNumber = reader.ReadString();
                                    break;
                                default:
                                    // An unknown element is skipped whole, including any nested
                                    // children. Disposing the subtree reader moves the main reader
                                    // to that element's end tag, which keeps the loop aligned.
                                    using (reader.ReadSubtree())
                                    {
                                    }
                                    break;
                            }
                        break;
                    case XmlNodeType.EndElement:
                        return;
                }
            }
        }

        /// <summary>
        /// Returning null is the usual choice for IXmlSerializable, which leaves the schema to the
        /// caller.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        #endregion

        #region ICacheable

        /// <summary>
        /// The argument must be an AppointmentViewModel. Another type throws InvalidCastException,
        /// and null throws when clone.Id is read. Copies go through the setters, so only properties
        /// whose value changes raise PropertyChanged.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            AppointmentViewModel clone = (AppointmentViewModel)cloneObject;

            // Uri values are copied by reference, so both instances then hold the same Uri
            // objects.
            Id = clone.Id;
            AppointmentURL = clone.AppointmentURL;
            AppointmentDate = clone.AppointmentDate;
            Description = clone.Description;
            HasDictation = clone.HasDictation;
            AccountNumber = clone.AccountNumber;

            // An existing child is reused and filled in place, so anything bound to this
            // UserFields object keeps a live reference. A child is created only when this side has
            // none. When the source has none, this side's child is cleared to null.
            if (clone.UserFields != null)
            {
                if (UserFields == null) { UserFields = new SolridexUserFieldsViewModel(); }
                UserFields.Clone(clone.UserFields);
            }
            else
            {
                UserFields = null;
            }

            if (clone.Location != null)
            {
                if (Location == null) { Location = new LocationViewModel(); }
                Location.Clone(clone.Location);
            }
            else
            {
                Location = null;
            }

            if (clone.ScheduleResource != null)
            {
                if (ScheduleResource == null) { ScheduleResource = new ScheduleResourceViewModel(); }
                ScheduleResource.Clone(clone.ScheduleResource);
            }
            else
            {
                ScheduleResource = null;
            }
        }

        #endregion
    }
}
