/*
 * Holds a client's support and branding details (license text, system name, help desk contacts,
 * logo paths, several URLs and mobile instructions) as change-notifying string properties, and
 * moves them to and from XML and between instances. Each setter stores a value and raises
 * PropertyChanged only when the new string differs from the stored one, so bound views refresh
 * only on real changes. WriteXml emits one child element per non-null property, and ReadXml walks
 * those sibling elements by name until it reaches an end tag, so on both sides the caller owns the
 * wrapping element. Clone copies every property from another instance of the same type through the
 * setters.
 */
using Solridex.InSync.Common;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.ViewModels
{
    /// <summary>
    /// Every one of the 17 string properties appears in WriteXml, ReadXml and Clone, so a property
    /// added to the class has to be added to all three, or it will be dropped on serialization or
    /// copying.
    /// </summary>
    public class ClientSupportInformationViewModel : System.ComponentModel.INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        /// <summary>
        /// All backing fields start null. WriteXml treats null as "leave the element out", while an
        /// empty string still counts as a value.
        /// </summary>
        private string _LicenseDescription;

        private string _SystemName;

        private string _HelpDeskPhone;

        private string _HelpDeskEmail;

        private string _InQuiryLogo;

        private string _InSyncLogo;

        private string _InScribeLogo;

        private string _HelpDeskURL;

        private string _CompanyEmail;

        private string _CompanyURL;

        private string _InQuiryURL;

        private string _InQuiryHelpURL;

        private string _InSyncHelpURL;

        private string _InScribeHelpURL;

        private string _WelcomeURL;

        private string _SoftwareURL;

        private string _MobileInstructions;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised with the property's name only after a setter stores a different value; assigning
        /// an equal value raises nothing.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Copies the delegate to a local before testing it, so a handler removed on another thread
        /// between the null check and the call cannot leave a null delegate to invoke.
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
        /// The license description
        /// Corresponds to: LicenseDescription
        /// </summary>
        public System.String LicenseDescription
        {
            get
            {
                return _LicenseDescription;
            }
            set
            {
                // String != compares contents ordinally, so assigning an equal string (for example
                // the same text read again from XML) stores nothing and raises no event. Going
                // from null to an empty string does count as a change.
                if (_LicenseDescription != value)
                {
                    _LicenseDescription = value;
                    OnPropertyChanged("LicenseDescription");
                }
            }
        }
        

        /// <summary>
        /// The name of system
        /// Corresponds to: SystemName
        /// </summary>
        public System.String SystemName
        {
            get
            {
                return _SystemName;
            }
            set
            {
                if (_SystemName != value)
                {
                    _SystemName = value;
                    OnPropertyChanged("SystemName");
                }
            }
        }
        

        /// <summary>
        /// The help desk phone number
        /// Corresponds to: HelpDeskPhone
        /// </summary>
        public System.String HelpDeskPhone
        {
            get
            {
                return _HelpDeskPhone;
            }
            set
            {
                if (_HelpDeskPhone != value)
                {
                    _HelpDeskPhone = value;
                    OnPropertyChanged("HelpDeskPhone");
                }
            }
        }
        

        /// <summary>
        /// The help desk email
        /// Corresponds to: HelpDeskEmail
        /// </summary>
        public System.String HelpDeskEmail
        {
            get
            {
                return _HelpDeskEmail;
            }
            set
            {
                if (_HelpDeskEmail != value)
                {
                    _HelpDeskEmail = value;
                    OnPropertyChanged("HelpDeskEmail");
                }
            }
        }
        

        /// <summary>
        /// The file path of InQuiry client logo
        /// Corresponds to: InQuiryLogo
        /// </summary>
        public System.String InQuiryLogo
        {
            get
            {
                return _InQuiryLogo;
            }
            set
            {
                // Holds only a path string; nothing here checks that the file exists or is an
                // image.
                if (_InQuiryLogo != value)
                {
                    _InQuiryLogo = value;
                    OnPropertyChanged("InQuiryLogo");
                }
            }
        }
        

        /// <summary>
        /// The file path of InSync client logo
        /// Corresponds to: InSyncLogo
        /// </summary>
        public System.String InSyncLogo
        {
            get
            {
                return _InSyncLogo;
            }
            set
            {
                if (_InSyncLogo != value)
                {
                    _InSyncLogo = value;
                    OnPropertyChanged("InSyncLogo");
                }
            }
        }
        

        /// <summary>
        /// The file path of InScribe client logo
        /// Corresponds to: InScribeLogo
        /// </summary>
        public System.String InScribeLogo
        {
            get
            {
                return _InScribeLogo;
            }
            set
            {
                if (_InScribeLogo != value)
                {
                    _InScribeLogo = value;
                    OnPropertyChanged("InScribeLogo");
                }
            }
        }
        

        /// <summary>
        /// The client's Help Desk URL path
        /// Corresponds to: HelpDeskURL
        /// </summary>
        public System.String HelpDeskURL
        {
            get
            {
                return _HelpDeskURL;
            }
            set
            {
                // Kept as a plain string, unlike the Uri properties of ClientViewModel, so any
                // text is accepted and no URI parsing happens when it is read from XML.
                if (_HelpDeskURL != value)
                {
                    _HelpDeskURL = value;
                    OnPropertyChanged("HelpDeskURL");
                }
            }
        }
        

        /// <summary>
        /// The client's email
        /// Corresponds to: CompanyEmail
        /// </summary>
        public System.String CompanyEmail
        {
            get
            {
                return _CompanyEmail;
            }
            set
            {
                if (_CompanyEmail != value)
                {
                    _CompanyEmail = value;
                    OnPropertyChanged("CompanyEmail");
                }
            }
        }
        

        /// <summary>
        /// The client's company URL path
        /// Corresponds to: CompanyURL
        /// </summary>
        public System.String CompanyURL
        {
            get
            {
                return _CompanyURL;
            }
            set
            {
                if (_CompanyURL != value)
                {
                    _CompanyURL = value;
                    OnPropertyChanged("CompanyURL");
                }
            }
        }
        

        /// <summary>
        /// The client's InQuiry URL path
        /// Corresponds to: InQuiryURL
        /// </summary>
        public System.String InQuiryURL
        {
            get
            {
                return _InQuiryURL;
            }
            set
            {
                if (_InQuiryURL != value)
                {
                    _InQuiryURL = value;
                    OnPropertyChanged("InQuiryURL");
                }
            }
        }
        

        /// <summary>
        /// The client's InQuiry Help URL path
        /// Corresponds to: InQuiryHelpURL
        /// </summary>
        public System.String InQuiryHelpURL
        {
            get
            {
                return _InQuiryHelpURL;
            }
            set
            {
                if (_InQuiryHelpURL != value)
                {
                    _InQuiryHelpURL = value;
                    OnPropertyChanged("InQuiryHelpURL");
                }
            }
        }
        

        /// <summary>
        /// The client's InSync Help URL path
        /// Corresponds to: InSyncHelpURL
        /// </summary>
        public System.String InSyncHelpURL
        {
            get
            {
                return _InSyncHelpURL;
            }
            set
            {
                if (_InSyncHelpURL != value)
                {
                    _InSyncHelpURL = value;
                    OnPropertyChanged("InSyncHelpURL");
                }
            }
        }
        

        /// <summary>
        /// The client's InScribe Help URL path
        /// Corresponds to: InScribeHelpURL
        /// </summary>
        public System.String InScribeHelpURL
        {
            get
            {
                return _InScribeHelpURL;
            }
            set
            {
                if (_InScribeHelpURL != value)
                {
                    _InScribeHelpURL = value;
                    OnPropertyChanged("InScribeHelpURL");
                }
            }
        }
        

        /// <summary>
        /// The client's Welcome URL path
        /// Corresponds to: WelcomeURL
        /// </summary>
        public System.String WelcomeURL
        {
            get
            {
                return _WelcomeURL;
            }
            set
            {
                if (_WelcomeURL != value)
                {
                    _WelcomeURL = value;
                    OnPropertyChanged("WelcomeURL");
                }
            }
        }


        /// <summary>
        /// The client's Software URL path
        /// Corresponds to: SoftwareURL
        /// </summary>
        public System.String SoftwareURL
        {
            get
            {
                return _SoftwareURL;
            }
            set
            {
                if (_SoftwareURL != value)
                {
                    _SoftwareURL = value;
                    OnPropertyChanged("SoftwareURL");
                }
            }
        }

        /// <summary>
        /// The client's mobile instructions
        /// Corresponds to: MobileInstructions
        /// </summary>
        public System.String MobileInstructions
        {
            get
            {
                return _MobileInstructions;
            }
            set
            {
                // The name passed to OnPropertyChanged must match the property name exactly,
                // because listeners match on that string. Renaming the property means updating
                // this literal too.
                if (_MobileInstructions != value)
                {
                    _MobileInstructions = value;
                    OnPropertyChanged("MobileInstructions");
                }
            }
        }


        /// <summary>
        /// This method is called when serializing the object.
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            // Writes only child elements, never a wrapper. An element appears only when its
            // property is non-null, and an absent element reads back as "unchanged" rather than
            // null, because ReadXml never clears a property it does not see. The order here need
            // not match ReadXml, which dispatches on element name.
            if (LicenseDescription != null)
            {
                writer.WriteElementString("LicenseDescription", LicenseDescription);
            }
            if (SystemName != null)
            {
                writer.WriteElementString("SystemName", SystemName);
            }
            if (HelpDeskPhone != null)
            {
                writer.WriteElementString("HelpDeskPhone", HelpDeskPhone);
            }
            if (HelpDeskEmail != null)
            {
                writer.WriteElementString("HelpDeskEmail", HelpDeskEmail);
            }
            if (InQuiryLogo != null)
            {
                writer.WriteElementString("InQuiryLogo", InQuiryLogo);
            }
            if (InSyncLogo != null)
            {
                writer.WriteElementString("InSyncLogo", InSyncLogo);
            }
            if (InScribeLogo != null)
            {
                writer.WriteElementString("InScribeLogo", InScribeLogo);
            }
            if (HelpDeskURL != null)
            {
                writer.WriteElementString("HelpDeskURL", HelpDeskURL);
            }
            if (CompanyEmail != null)
            {
                writer.WriteElementString("CompanyEmail", CompanyEmail);
            }
            if (CompanyURL != null)
            {
                writer.WriteElementString("CompanyURL", CompanyURL);
            }
            if (InQuiryURL != null)
            {
                writer.WriteElementString("InQuiryURL", InQuiryURL);
            }
            if (InQuiryHelpURL != null)
            {
                writer.WriteElementString("InQuiryHelpURL", InQuiryHelpURL);
            }
            if (InSyncHelpURL != null)
            {
                writer.WriteElementString("InSyncHelpURL", InSyncHelpURL);
            }
            if (InScribeHelpURL != null)
            {
                writer.WriteElementString("InScribeHelpURL", InScribeHelpURL);
            }
            if (WelcomeURL != null)
            {
                writer.WriteElementString("WelcomeURL", WelcomeURL);
            }
            if (SoftwareURL != null)
            {
                writer.WriteElementString("SoftwareURL", SoftwareURL);
            }
            // WriteElementString escapes markup characters in the text; an ampersand in the
            // instructions, for example, is written as &amp; and reads back as an ampersand.
            if (MobileInstructions != null)
            {
                writer.WriteElementString("MobileInstructions", MobileInstructions);
            }
        }

        /// <summary>
        /// This method is called when deserializing the object
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            // Expects the reader on this object's wrapper start element. The first Read moves to
            // the first child, and the loop runs until the next EndElement. That is the wrapper's
            // closing tag, because each child's end tag is consumed by the cases below.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty element such as <SystemName/> has no text and no separate end
                        // tag, so it is passed over and the property keeps its previous value.
                        if (!reader.IsEmptyElement)
                        {
                            // Matching uses LocalName, so a namespace prefix on an element doesn't
                            // change which property it fills. If an element is repeated, the later
                            // one overwrites the earlier value.
                            switch (reader.LocalName)
                            {
                                case "LicenseDescription":
                                    {
                                        // ReadString returns the element's text and leaves the
                                        // reader on the element's end tag. The next Read steps
                                        // past that tag, so a child's end tag never reaches the
                                        // EndElement case.
                                        LicenseDescription = reader.ReadString();
                                        break;
                                    }
                                case "SystemName":
                                    {
                                        SystemName = reader.ReadString();
                                        break;
                                    }
                                case "HelpDeskPhone":
                                    {
                                        HelpDeskPhone = reader.ReadString();
                                        break;
                                    }
                                case "HelpDeskEmail":
                                    {
                                        HelpDeskEmail = reader.ReadString();
                                        break;
                                    }
                                case "InQuiryLogo":
                                    {
                                        InQuiryLogo = reader.ReadString();
                                        break;
                                    }
                                case "InSyncLogo":
                                    {
                                        InSyncLogo = reader.ReadString();
                                        break;
                                    }
                                case "InScribeLogo":
                                    {
                                        InScribeLogo = reader.ReadString();
                                        break;
                                    }
                                case "HelpDeskURL":
                                    {
                                        HelpDeskURL = reader.ReadString();
                                        break;
                                    }
                                case "CompanyEmail":
                                    {
                                        CompanyEmail = reader.ReadString();
                                        break;
                                    }
                                case "CompanyURL":
                                    {
                                        CompanyURL = reader.ReadString();
                                        break;
                                    }
                                case "InQuiryURL":
                                    {
                                        InQuiryURL = reader.ReadString();
                                        break;
                                    }
                                case "InQuiryHelpURL":
                                    {
                                        InQuiryHelpURL = reader.ReadString();
                                        break;
                                    }
                                case "InSyncHelpURL":
                                    {
                                        InSyncHelpURL = reader.ReadString();
                                        break;
                                    }
                                case "InScribeHelpURL":
                                    {
                                        InScribeHelpURL = reader.ReadString();
                                        break;
                                    }
                                case "WelcomeURL":
                                    {
                                        WelcomeURL = reader.ReadString();
                                        break;
                                    }
                                case "SoftwareURL":
                                    {
                                        SoftwareURL = reader.ReadString();
                                        break;
                                    }
                                case "MobileInstructions":
                                    {
                                        MobileInstructions = reader.ReadString();
                                        break;
                                    }
                                default:
                                    {
                                        // Disposing the subtree reader advances the main reader to
                                        // the unknown element's end tag, skipping any nested
                                        // children. Without this, those children would be read as
                                        // though they were known fields of this object.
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
                            // Returns with the reader on the wrapper's end tag, and the caller's
                            // next Read moves past it. If the input ends first, Read returns false
                            // and the method ends keeping whatever it has read.
                            return;
                        }
                }
            }
        }
    
        /// <summary>
        /// Returns null, the usual value for an IXmlSerializable type that supplies no custom
        /// schema; no schema validates these elements.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// The argument is cast to this type, so another ICacheable type throws
        /// InvalidCastException, and null throws NullReferenceException at the first property read.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            ClientSupportInformationViewModel model = (ClientSupportInformationViewModel)cloneObject;
            // Copying through the setters means PropertyChanged fires only for properties whose
            // values differ; cloning an identical instance raises no events. Strings are
            // immutable, so sharing the references does not let either instance change the other's
            // text.
            this.LicenseDescription = model.LicenseDescription;
            this.SystemName = model.SystemName;
            this.HelpDeskPhone = model.HelpDeskPhone;
            this.HelpDeskEmail = model.HelpDeskEmail;
            this.InQuiryLogo = model.InQuiryLogo;
            this.InSyncLogo = model.InSyncLogo;
            this.InScribeLogo = model.InScribeLogo;
            this.HelpDeskURL = model.HelpDeskURL;
            this.CompanyEmail = model.CompanyEmail;
            this.CompanyURL = model.CompanyURL;
            this.InQuiryURL = model.InQuiryURL;
            this.InQuiryHelpURL = model.InQuiryHelpURL;
            this.InSyncHelpURL = model.InSyncHelpURL;
            this.InScribeHelpURL = model.InScribeHelpURL;
            this.WelcomeURL = model.WelcomeURL;
            this.SoftwareURL = model.SoftwareURL;
            this.MobileInstructions = model.MobileInstructions; 
        }
    }
}
