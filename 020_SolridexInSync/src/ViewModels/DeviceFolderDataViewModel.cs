/*
 * Represents one folder in a tree: an id, a name, a description, a list of child folders of the
 * same type and a list of configuration entries, raising PropertyChanged when a property gets a
 * different value. WriteXml and ReadXml recurse through the tree, putting children in
 * Folders/Folder elements and entries in Configurations/Configuration elements. ReadXml fills the
 * two lists through GetFolders and GetConfigurations, each of which reads until its wrapper's end
 * tag. Clone rebuilds the whole tree from another instance, so no folder or list is shared between
 * the two.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Solridex.InSync.Common;

namespace Solridex.InSync.ViewModels
{
    public class DeviceFolderDataViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        #region Constructors
        public DeviceFolderDataViewModel()
        {
            // Both lists start empty, so a folder created in code, or read from XML without
            // Folders or Configurations, begins with non-null lists.
            Configurations = new List<DeviceFolderConfigurationDataViewModel>();
            Folders = new List<DeviceFolderDataViewModel>();
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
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
        private Int32? _Id;
        public Int32? Id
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
                    OnPropertyChanged("Id");
                }
            }
        }
        private String _Name;
        public String Name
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
        private String _Description;
        public String Description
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
        /// <summary>
        /// The setter notifies only when the whole list is replaced; adding or removing items, as
        /// GetFolders and Clone do, raises nothing.
        /// </summary>
        private List<DeviceFolderDataViewModel> _Folders;
        public List<DeviceFolderDataViewModel> Folders
        {
            get
            {
                return _Folders;
            }
            set
            {
                if (_Folders != value)
                {
                    _Folders = value;
                    OnPropertyChanged("Folders");
                }
            }
        }
        private List<DeviceFolderConfigurationDataViewModel> _Configurations;
        public List<DeviceFolderConfigurationDataViewModel> Configurations
        {
            get
            {
                return _Configurations;
            }
            set
            {
                if (_Configurations != value)
                {
                    _Configurations = value;
                    OnPropertyChanged("Configurations");
                }
            }
        }
        #endregion

        #region Methods

        #region IXmlSerializable Members
        /// <summary>
        /// Called with the reader on the Folders start element; it reads each Folder child into a
        /// new folder and returns at the Folders end tag. Each nested ReadXml consumes through its
        /// own Folder end tag, so that tag never reaches the EndElement case here.
        /// </summary>
        private void GetFolders(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty <Folder/> is skipped, so it adds no entry to the list.
                        if (reader.IsEmptyElement)
                        {
                            break;
                        }

                        if (reader.LocalName == "Folder")
                        {
                            DeviceFolderDataViewModel deviceFolder = new DeviceFolderDataViewModel();
                            deviceFolder.ReadXml(reader);
                            Folders.Add(deviceFolder);
                        }
                        else
                        {
                            // Read the subtree to skip the unknown element
                            using (XmlReader subtree = reader.ReadSubtree())
                            { }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        return;
                }
            }
        }

        /// <summary>
        /// Works like GetFolders, but for Configuration children. Each entry reads itself through
        /// DeviceFolderConfigurationDataViewModel.ReadXml, which has to stop at the Configuration
        /// end tag for this loop to stay in step.
        /// </summary>
        private void GetConfigurations(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.IsEmptyElement)
                        {
                            break;
                        }

                        if (reader.LocalName == "Configuration")
                        {
                            DeviceFolderConfigurationDataViewModel config = new DeviceFolderConfigurationDataViewModel();
                            config.ReadXml(reader);
                            Configurations.Add(config);
                        }
                        else
                        {
                            // Read the subtree to skip the unknown element
                            using (XmlReader subtree = reader.ReadSubtree())
                            { }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        return;                        
                }
            }
        }
        
        /// <summary>
        /// Reads this folder's content up to its own end tag, and child elements may come in any
        /// order. Example:
        /// &lt;Id&gt;3&lt;/Id&gt;&lt;Folders&gt;&lt;Folder&gt;&lt;Name&gt;A&lt;/Name&gt;&lt;/Folder&gt;&lt;/Folders&gt;
        /// sets Id to 3. GetFolders then builds one child whose ReadXml sets Name to A and returns
        /// at &lt;/Folder&gt;. GetFolders returns at &lt;/Folders&gt;, and this loop returns at the
        /// tag that closes this folder.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty element such as <Folders/> is skipped, so the list from the
                        // constructor stays empty rather than being replaced.
                        if (reader.IsEmptyElement)
                        {
                            break;
                        }
                        switch (reader.LocalName)
                        {
                            case "Id":
                                // int.Parse throws on text that is not a whole number, which ends
                                // the read partway through.
                                Id = int.Parse(reader.ReadString());
                                break;
                            case "Name":
                                Name = reader.ReadString();
                                break;
                            case "Description":
                                Description = reader.ReadString();
                                break;
                            case "Folders":
                                // A fresh list replaces any existing one, so if Folders appears
                                // twice only the folders from the second one are kept.
                                Folders = new List<DeviceFolderDataViewModel>();
                                GetFolders(reader);
                                break;
                            case "Configurations":
                                Configurations = new List<DeviceFolderConfigurationDataViewModel>();
                                GetConfigurations(reader);
                                break;
                            default:
                                // Read the subtree to skip the unknown element.
                                using (XmlReader subtree = reader.ReadSubtree())
                                { }
                                break;
                        }
                        break;
                    // Only the enclosing end tag gets here, because ReadString, the Get helpers
                    // and the subtree skip all leave the reader on their own element's end tag,
                    // which the next Read steps past.
                    case XmlNodeType.EndElement:
                        return;
                }
            }
        }


        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Writes only this folder's content; the caller supplies the enclosing element, and for
        /// child folders that is the Folder element written below.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (Id.HasValue)
            {
                writer.WriteElementString("Id", Id.ToString());
            }
            if (Name != null)
            {
                writer.WriteElementString("Name", Name);
            }
            if (Description != null)
            {
                writer.WriteElementString("Description", Description);
            }
            // A null or empty list produces no wrapper at all, and reading that output back keeps
            // the constructor's empty list, so null and empty both come back as empty.
            if (Folders != null
                && Folders.Count > 0)
            {
                writer.WriteStartElement("Folders");

                foreach (DeviceFolderDataViewModel folder in Folders)
                {
                    // Each child is wrapped in Folder and writes itself recursively, so the output
                    // nests as deep as the tree.
                    writer.WriteStartElement("Folder");

                    folder.WriteXml(writer);

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
            if (Configurations != null
                && Configurations.Count > 0)
            {
                writer.WriteStartElement("Configurations");

                foreach (DeviceFolderConfigurationDataViewModel config in Configurations)
                {
                    writer.WriteStartElement("Configuration");

                    config.WriteXml(writer);

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }
        #endregion

        #region ICacheable Members
        /// <summary>
        /// Deep-copies another folder into this one. Scalar values go through the setters, and each
        /// child folder and configuration is a new object filled by its own Clone, recursing down
        /// the tree. A null list in the source becomes an empty list here, so after Clone neither
        /// list is null. The argument must be a DeviceFolderDataViewModel or the cast throws.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            DeviceFolderDataViewModel clone = (DeviceFolderDataViewModel)cloneObject;
            this.Id = clone.Id;
            this.Name = clone.Name;
            this.Description = clone.Description;
            if (clone.Folders != null)
            {
                this.Folders = new List<DeviceFolderDataViewModel>();
                foreach (DeviceFolderDataViewModel folderClone in clone.Folders)
                {
                    DeviceFolderDataViewModel folder = new DeviceFolderDataViewModel();
                    folder.Clone(folderClone);
                    this.Folders.Add(folder);
                }
            }
            else
            {
                this.Folders = new List<DeviceFolderDataViewModel>();
            }
            if (clone.Configurations != null)
            {
                this.Configurations = new List<DeviceFolderConfigurationDataViewModel>();
                foreach (DeviceFolderConfigurationDataViewModel configurationClone in clone.Configurations)
                {
                    DeviceFolderConfigurationDataViewModel configuration = new DeviceFolderConfigurationDataViewModel();
                    configuration.Clone(configurationClone);
                    this.Configurations.Add(configuration);
                }
            }
            else
            {
                this.Configurations = new List<DeviceFolderConfigurationDataViewModel>();
            }
        }
        #endregion
        #endregion
    }
}
