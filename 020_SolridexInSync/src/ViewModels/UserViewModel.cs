/*
 * Holds one user's identity, name, client and settings, and the lists of users, locations,
 * document types, schedule resources and dictation templates available to them, raising
 * PropertyChanged whenever a property's stored value is replaced. ReadXml fills the instance from
 * XML in either of two layouts, chosen per element by namespace. It hands nested objects to their
 * own ReadXml and list wrappers to private helpers that add to the collections created by the
 * constructor. WriteXml writes the new layout, leaving out null values and empty lists, and
 * reduces user, location and document type entries to their ids. Clone copies another instance
 * into this one, reusing nested objects and sharing its collections.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solridex.InSync.Common;

namespace Solridex.InSync.ViewModels
{
    public class UserViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        /// <summary>
        /// Backing fields. Each is assigned only through its property setter, in the constructor,
        /// ReadXml and Clone alike, so every change goes through the PropertyChanged check.
        /// </summary>
        private Uri _Id;
        private ClientViewModel _Client;
        private NameViewModel _Name;
        private string _UserName;
        private ObservableCollection<UserViewModel> _AvailableUsers;
        private ObservableCollection<LocationViewModel> _AvailableLocations;
        private ObservableCollection<DocumentTypeViewModel> _AvailableDocumentTypes;
        private ObservableCollection<ScheduleResourceViewModel> _AvailableResources;
        private ObservableCollection<DictationTemplateViewModel> _DictationTemplates;
        private UserSettingsViewModel _UserSettings;
        /// <summary>
        /// Null until a notification time is read or set; WriteXml leaves the element out while it
        /// is null.
        /// </summary>
        private DateTime? _LastOnHoldNotification;

        /// <summary>
        /// Every collection starts empty rather than null, so the XML helpers can call Add without
        /// checks. WriteXml's null tests matter only after a setter has assigned null.
        /// </summary>
        public UserViewModel()
        {
            AvailableUsers = new ObservableCollection<UserViewModel>();
            AvailableLocations = new ObservableCollection<LocationViewModel>();
            AvailableDocumentTypes = new ObservableCollection<DocumentTypeViewModel>();
            AvailableResources = new ObservableCollection<ScheduleResourceViewModel>();
            DictationTemplates = new ObservableCollection<DictationTemplateViewModel>();
        }

        /// <summary>
        /// Raised by each setter only when the new value differs from the stored one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes the property name as a string literal, so renaming a property needs the matching
        /// literal changed as well.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the handler is null and no event is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Uri Id
        {
            get { return _Id; }
            set
            {
                // Uri's equality operators compare values, so assigning an equal Uri raises no
                // event.
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// The client linked to the user. A client is a customer who owns one or more users.
        /// </summary>
        [Obsolete("TODO: do not use view models for storing data", false)]
        public ClientViewModel Client
        {
            get { return _Client; }
            set
            {
                if (_Client != value)
                {
                    _Client = value;
                    OnPropertyChanged("Client");
                }
            }
        }

        /// <summary>
        /// The name of the person with whom this user is associated
        /// </summary>
        public NameViewModel Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string UserName
        {
            get { return _UserName; }
            set
            {
                // Strings compare by value, so setting the same text again raises no event.
                if (_UserName != value)
                {
                    _UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        [Obsolete("TODO: do not use view models for storing data", false)]
        public ObservableCollection<UserViewModel> AvailableUsers
        {
            get { return _AvailableUsers; }
            set
            {
                // Replacing the collection raises PropertyChanged, but adding to or removing from
                // it raises only the collection's own CollectionChanged.
                if (_AvailableUsers != value)
                {
                    _AvailableUsers = value;
                    OnPropertyChanged("AvailableUsers");
                }
            }
        }

        [Obsolete("TODO: do not use view models for storing data", false)]
        public ObservableCollection<LocationViewModel> AvailableLocations
        {
            get { return _AvailableLocations; }
            set
            {
                if (_AvailableLocations != value)
                {
                    _AvailableLocations = value;
                    OnPropertyChanged("AvailableLocations");
                }
            }
        }

        [Obsolete("TODO: do not use view models for storing data", false)]
        public ObservableCollection<DocumentTypeViewModel> AvailableDocumentTypes
        {
            get { return _AvailableDocumentTypes; }
            set
            {
                if (_AvailableDocumentTypes != value)
                {
                    _AvailableDocumentTypes = value;
                    OnPropertyChanged("AvailableDocumentTypes");
                }
            }
        }

        [Obsolete("TODO: do not use view models for storing data", false)]
        public ObservableCollection<ScheduleResourceViewModel> AvailableResources
        {
            get { return _AvailableResources; }
            set
            {
                if (_AvailableResources != value)
                {
                    _AvailableResources = value;
                    OnPropertyChanged("AvailableResources");
                }
            }
        }

        [Obsolete("TODO: do not use view models for storing data", false)]
        public ObservableCollection<DictationTemplateViewModel> DictationTemplates
        {
            get { return _DictationTemplates; }
            set
            {
                if (_DictationTemplates != value)
                {
                    _DictationTemplates = value;
                    OnPropertyChanged("DictationTemplates");
                }
            }
        }

        [Obsolete("TODO: do not use view models for storing data", false)]
        public UserSettingsViewModel UserSettings
        {
            get { return _UserSettings; }
            set
            {
                if (_UserSettings != value)
                {
                    _UserSettings = value;
                    OnPropertyChanged("UserSettings");
                }
            }
        }

        public DateTime? LastOnHoldNotification
        {
            get { return _LastOnHoldNotification; }
            set
            {
                // Nullable comparison: null to a value, or one time to a different time, raises
                // the event; null to null does not.
                if (_LastOnHoldNotification != value)
                {
                    _LastOnHoldNotification = value;
                    OnPropertyChanged("LastOnHoldNotification");
                }
            }
        }

        /// <summary>
        /// Reads the children of an AvailableUsers element and, for each non-empty UserId child,
        /// adds a UserViewModel with only its Id set; its other members stay at constructor
        /// defaults. Entries are appended, so any items already in the collection remain.
        /// </summary>
        private void GetAvailableUsers(XmlReader reader)
        {
            // Called with the reader on the wrapper's start tag; the first Read moves to its first
            // child.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Self-closing children are skipped, so no entry with a blank id is added.
                        if (!reader.IsEmptyElement)
                        {
                            switch (reader.LocalName)
                            {
                                case "UserId":
                                    // new Uri throws UriFormatException for text that is not an
                                    // absolute URI, including empty text, and the exception
                                    // propagates out of ReadXml.
                                    AvailableUsers.Add(new UserViewModel {Id = new Uri(reader.ReadString())});
                                    break;

                                default:
                                    // Disposing the subtree reader leaves the main reader on the
                                    // unknown element's end tag, which the next Read steps past,
                                    // so that element's children are never mistaken for ids.
                                    using (reader.ReadSubtree())
                                    {
                                    }

                                    break;
                            }
                        }

                        break;
                    // Returning at the first end tag relies on every child having been read up to
                    // its own end tag, so that the tag seen here is the wrapper's. The reader is
                    // left on it for ReadXml's loop to continue.
                    case XmlNodeType.EndElement:
                        return;
                }
            }
        }

        /// <summary>
        /// Same pattern as GetAvailableUsers, adding a LocationViewModel with only its Id for each
        /// LocationId child.
        /// </summary>
        private void GetAvailableLocations(XmlReader reader)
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
                                case "LocationId":
                                    AvailableLocations.Add(new LocationViewModel{Id = new Uri(reader.ReadString()) });
                                    break;

                                default:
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

        /// <summary>
        /// Same pattern again, adding a DocumentTypeViewModel with only its Id for each
        /// DocumentTypeId child.
        /// </summary>
        private void GetAvailableDocumentTypes(XmlReader reader)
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
                                case "DocumentTypeId":
                                    AvailableDocumentTypes.Add(new DocumentTypeViewModel{Id = new Uri(reader.ReadString())});
                                    break;

                                default:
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

        /// <summary>
        /// Unlike the id-only lists, each DictationTemplate child is read in full by the template's
        /// own ReadXml. That method receives the reader on the child's start tag and has to leave
        /// it positioned so this loop carries on with the next sibling.
        /// </summary>
        private void GetDictationTemplates(XmlReader reader)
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
                                case "DictationTemplate":
                                    var dictationTemplateViewModel = new DictationTemplateViewModel();
                                    dictationTemplateViewModel.ReadXml(reader);
                                    DictationTemplates.Add(dictationTemplateViewModel);
                                    break;
                                    
                                default:
                                    // Unknown siblings are skipped together with their contents.
                                    using (reader.ReadSubtree()) {}
                                    break;
                            }
                        }
                        break;
                    // The wrapper's end tag ends the list; ReadXml resumes from here.
                    case XmlNodeType.EndElement:
                        return;
                }
            }
        }

        /// <summary>
        /// Same as GetDictationTemplates for ScheduleResource children, each read by
        /// ScheduleResourceViewModel.ReadXml and added to AvailableResources.
        /// </summary>
        private void GetAvailableResources(XmlReader reader)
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
                                case "ScheduleResource":
                                    var scheduleResourceViewModel = new ScheduleResourceViewModel();
                                    scheduleResourceViewModel.ReadXml(reader);
                                    AvailableResources.Add(scheduleResourceViewModel);
                                    break;

                                default:
                                    using (reader.ReadSubtree()) { }
                                    break;
                            }
                        }

                        break;
                    case XmlNodeType.EndElement:
                        return;
                }
            }
        }

        #region IXmlSerializable Members

        /// <summary>
        /// Reads the children of the element the reader is on, up to that element's end tag,
        /// setting properties as it goes so that each change raises PropertyChanged. Nothing is
        /// cleared first: values absent from the XML keep their current values, and list entries
        /// are appended to the existing collections.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Self-closing elements are skipped, so an empty list wrapper never
                        // reaches a helper; on such a wrapper a helper would read past it into the
                        // following siblings.
                        if (!reader.IsEmptyElement)
                        {
                            // The namespace is checked for each element, so one document may mix
                            // layouts. An element in any other namespace, or in none, takes the
                            // old-format branch.
                            if (reader.NamespaceURI == "http://solridex.com/ShadowSync/InSync/Users/v1") // New format XML
                            {
                                switch (reader.LocalName)
                                {
                                    case "Id":
                                        Id = new Uri(reader.ReadString());
                                        break;

                                    // In the new layout Name is a nested element read by
                                    // NameViewModel; the old layout below stores plain text
                                    // instead.
                                    case "Name":
                                        Name = new NameViewModel();
                                        Name.ReadXml(reader);
                                        break;

                                    case "UserName":
                                        UserName = reader.ReadString();
                                        break;

                                    // Each list wrapper is handed to a helper that consumes it up
                                    // to its end tag.
                                    case "AvailableUsers":
                                        GetAvailableUsers(reader);
                                        break;

                                    case "AvailableLocations":
                                        GetAvailableLocations(reader);
                                        break;

                                    case "AvailableDocumentTypes":
                                        GetAvailableDocumentTypes(reader);
                                        break;

                                    case "AvailableResources":
                                        GetAvailableResources(reader);
                                        break;

                                    case "DictationTemplates":
                                        GetDictationTemplates(reader);
                                        break;

                                    // A fresh UserSettingsViewModel replaces any existing instance
                                    // before reading, whereas Clone reuses the existing one.
                                    case "UserSettings":
                                        UserSettings = new UserSettingsViewModel();
                                        UserSettings.ReadXml(reader);
                                        break;

                                    case "Client":
                                        Client = new ClientViewModel();
                                        Client.ReadXml(reader);
                                        break;

                                    // The round-trip format is tried first; text in any other
                                    // format is parsed with the current culture. Text that does
                                    // not parse keeps the previous value rather than clearing it.
                                    case "LastOnHoldNotification":
                                        DateTime onHoldNotification;
                                        string onHoldText = reader.ReadString();
                                        if (DateTime.TryParseExact(onHoldText, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out onHoldNotification) || DateTime.TryParse(onHoldText, out onHoldNotification))
                                        {
                                            LastOnHoldNotification = onHoldNotification;
                                        }
                                        break;

                                    default:
                                        using (reader.ReadSubtree())
                                        {
                                        }

                                        break;
                                }
                            }
                            else // Old format XML
                            {
                                // The old layout has no cases for resources, dictation templates
                                // or the on-hold time, so such elements fall to the default case
                                // and are skipped.
                                switch (reader.LocalName)
                                {
                                    case "Id":
                                        Id = new Uri(reader.ReadString());
                                        break;

                                    case "Name": // Note: Old format changes to new format on the first save.
                                        // Name and FullName are separate text elements here,
                                        // merged into one NameViewModel that whichever comes first
                                        // creates; a repeat of either overwrites the matching
                                        // member.
                                        if (Name == null)
                                        {
                                            Name = new NameViewModel();
                                        }
                                        Name.DisplayName = reader.ReadString();
                                        break;

                                    case "FullName": // Note: Old format changes to new format on the first save.
                                        if (Name == null)
                                        {
                                            Name = new NameViewModel();
                                        }
                                        Name.FullName = reader.ReadString();
                                        break;

                                    case "UserName":
                                        UserName = reader.ReadString();
                                        break;

                                    case "AvailableUsers":
                                        GetAvailableUsers(reader);

                                        break;

                                    case "AvailableLocations":
                                        GetAvailableLocations(reader);

                                        break;

                                    case "AvailableDocumentTypes":
                                        GetAvailableDocumentTypes(reader);
                                        break;

                                    case "UserSettings":
                                        UserSettings = new UserSettingsViewModel();
                                        UserSettings.ReadXml(reader);
                                        break;

                                    case "Client":
                                        Client = new ClientViewModel();
                                        Client.ReadXml(reader);
                                        break;

                                    // Unknown elements are skipped with their children.
                                    default:
                                        using (reader.ReadSubtree())
                                        {
                                        }
                                        break;
                                }
                            }
                        }
                        break;

                    // Reached at the end tag of the element being read; the caller continues from
                    // there.
                    case XmlNodeType.EndElement:
                        return;
                }
            }
        }

        /// <summary>
        /// Writes only the child elements; the enclosing element is the caller's. ReadXml
        /// dispatches on element names, so the order written here does not matter for reading back.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (Id != null)
            {
                writer.WriteElementString("Id", Id.ToString());
            }

            if (LastOnHoldNotification.HasValue)
            {
                // Written in the round-trip "o" format with the invariant culture.
                writer.WriteElementString("LastOnHoldNotification", LastOnHoldNotification.Value.ToString("o", CultureInfo.InvariantCulture));
            }

            // Nested objects are wrapped in an element named after the property and write their
            // own content inside it, which is the shape ReadXml hands to their ReadXml.
            if (Client != null)
            {
                writer.WriteStartElement("Client");
                Client.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (Name != null)
            {
                writer.WriteStartElement("Name");
                Name.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (UserName != null)
            {
                writer.WriteElementString("UserName", UserName);
            }

            // Empty lists are not written. Reading such XML into a fresh instance leaves the
            // constructor's empty collections, so the round trip still holds.
            if (AvailableUsers != null && AvailableUsers.Count > 0)
            {
                writer.WriteStartElement("AvailableUsers");
                foreach (var user in AvailableUsers)
                {
                    // Only each user's Id is saved, so reading back yields entries with nothing
                    // but Id set.
                    writer.WriteElementString("UserId", user.Id.ToString());
                }
                writer.WriteEndElement();
            }

            if (AvailableLocations != null && AvailableLocations.Count > 0)
            {
                writer.WriteStartElement("AvailableLocations");
                foreach (var location in AvailableLocations)
                {
                    writer.WriteElementString("LocationId", location.Id.ToString());
                }
                writer.WriteEndElement();
            }

            if (AvailableDocumentTypes != null && AvailableDocumentTypes.Count > 0)
            {
                writer.WriteStartElement("AvailableDocumentTypes");
                foreach (var documentType in AvailableDocumentTypes)
                {
                    writer.WriteElementString("DocumentTypeId", documentType.Id.ToString());
                }
                writer.WriteEndElement();
            }

            // Templates and resources are written in full by their own WriteXml, inside the
            // per-item elements the read helpers look for.
            if ((DictationTemplates != null) && (DictationTemplates.Count > 0))
            {
                writer.WriteStartElement("DictationTemplates");
                foreach (var template in DictationTemplates)
                {
                    writer.WriteStartElement("DictationTemplate");
                    template.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            if ((AvailableResources != null) && (AvailableResources.Count > 0))
            {
                writer.WriteStartElement("AvailableResources");
                foreach (var resource in AvailableResources)
                {
                    writer.WriteStartElement("ScheduleResource");
                    resource.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // Settings go last, wrapped like Client and Name.
            if (UserSettings != null)
            {
                writer.WriteStartElement("UserSettings");
                UserSettings.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        #endregion IXmlSerializable Members

        #region ICacheable Members

        /// <summary>
        /// Throws on every call.
        /// </summary>
        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Copies another user's state into this instance so that existing bindings to it see the
        /// new values. Scalars are assigned directly. Client, Name and UserSettings are copied into
        /// this instance's own objects, and the five collections are assigned by reference.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            // Any other ICacheable type throws InvalidCastException here, and a null argument
            // throws at the first member access.
            var user = (UserViewModel) cloneObject;

            Id = user.Id;
            LastOnHoldNotification = user.LastOnHoldNotification;

            if (user.Client != null)
            {
                // The existing object is kept and filled in, so no Client change is raised when
                // one already exists; only the nested object's own notifications can report the
                // copied values.
                if (Client == null)
                {
                    Client = new ClientViewModel();
                }

                Client.Clone(user.Client);
            }
            else
            {
                // A null source value clears the local object as well, so Clone mirrors the
                // source's nulls.
                Client = null;
            }

            if (user.Name != null)
            {
                if (Name == null)
                {
                    Name = new NameViewModel();
                }

                Name.Clone(user.Name);
            }
            else
            {
                Name = null;
            }

            UserName = user.UserName;
            // After these assignments both users share the same collection objects, so an item
            // added through one is seen through the other.
            AvailableUsers = user.AvailableUsers;
            AvailableLocations = user.AvailableLocations;
            AvailableDocumentTypes = user.AvailableDocumentTypes;
            AvailableResources = user.AvailableResources;
            DictationTemplates = user.DictationTemplates;
            // UserSettings follows the same reuse-or-clear rule as Client and Name.
            if (user.UserSettings != null)
            {
                if (UserSettings == null)
                {
                    UserSettings = new UserSettingsViewModel();
                }

                UserSettings.Clone(user.UserSettings);
            }
            else
            {
                UserSettings = null;
            }
        }
        #endregion ICacheable Members
    }
}
