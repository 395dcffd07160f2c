/*
 * Holds three save permissions and an email verification expiry period for a client, and raises
 * PropertyChanged whenever one actually changes. WriteXml always writes all four values as text.
 * ReadXml parses them back and keeps the current value whenever an element is empty or its text
 * does not parse. Clone copies all four from another instance through the setters.
 */
using System;
using System.ComponentModel;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solridex.InSync.Common;

namespace Solridex.InSync.ViewModels
{
    public class ClientSettingsViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        /// <summary>
        /// CallerMemberName supplies the calling member's name, so a call from the
        /// CanSaveMobilePassword setter raises "CanSaveMobilePassword".
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Fields

        /// <summary>
        /// Non-nullable, so a new instance starts with all three flags false and an expiry of
        /// TimeSpan.Zero, and WriteXml writes those values.
        /// </summary>
        private bool _CanSaveMobilePassword;
        private bool _CanSaveInSyncPassword;
        private bool _CanSaveInSyncDictations;
        private TimeSpan _EmailVerificationExpiration;

        #endregion

        #region Properties

        public bool CanSaveMobilePassword
        {
            get { return _CanSaveMobilePassword; }
            set
            {
                if (_CanSaveMobilePassword != value)
                {
                    _CanSaveMobilePassword = value;
                    OnPropertyChanged();
                }
            }
        }
        public bool CanSaveInSyncPassword
        {
            get { return _CanSaveInSyncPassword; }
            set
            {
                if (_CanSaveInSyncPassword != value)
                {
                    _CanSaveInSyncPassword = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool CanSaveInSyncDictations
        {
            get { return _CanSaveInSyncDictations; }
            set
            {
                if (_CanSaveInSyncDictations != value)
                {
                    _CanSaveInSyncDictations = value;
                    OnPropertyChanged();
                }
            }
        }

        public TimeSpan EmailVerificationExpiration
        {
            get { return _EmailVerificationExpiration; }
            set
            {
                if (_EmailVerificationExpiration != value)
                {
                    _EmailVerificationExpiration = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion Properties
        #region IXmlSerializable

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // bool.ToString gives "True" or "False". TimeSpan.ToString gives
            // [-][d.]hh:mm:ss[.fffffff], for example 1.02:30:00 for one day and two and a half
            // hours. ReadXml parses both back with TryParse.
            writer.WriteElementString("CanSaveMobilePassword", CanSaveMobilePassword.ToString());
            writer.WriteElementString("CanSaveInSyncPassword", CanSaveInSyncPassword.ToString());
            writer.WriteElementString("CanSaveInSyncDictations", CanSaveInSyncDictations.ToString());
            writer.WriteElementString("EmailVerificationExpiration", EmailVerificationExpiration.ToString());
        }

        /// <summary>
        /// Read at the loop head steps node by node. ReadString leaves the reader on each known
        /// child's end tag for the next Read to pass, and the first end tag at this level returns
        /// with the reader left on it.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        {
                            // An empty element is skipped, and the property keeps its current
                            // value.
                            if (reader.IsEmptyElement) break;
                            var name = reader.LocalName;

                            switch (name)
                            {
                                case "CanSaveMobilePassword":
                                    bool mobilePassword;
                                    // With TryParse, bad text such as "yes" is ignored instead of
                                    // throwing. The property keeps its value and reading
                                    // continues.
                                    if (bool.TryParse(reader.ReadString(), out mobilePassword))
                                        CanSaveMobilePassword = mobilePassword;
                                    break;

                                case "CanSaveInSyncPassword":
                                    bool inSyncPassword;
                                    if (bool.TryParse(reader.ReadString(), out inSyncPassword))
                                        CanSaveInSyncPassword = inSyncPassword;
                                    break;

                                case "CanSaveInSyncDictations":
                                    bool inSyncDictations;
                                    if (bool.TryParse(reader.ReadString(), out inSyncDictations))
                                        CanSaveInSyncDictations = inSyncDictations;
                                    break;
                                case "EmailVerificationExpiration":
                                    TimeSpan timeSpan;
                                    // Example: "00:15:00" sets a 15 minute expiry. Text that
                                    // TryParse rejects leaves the previous expiry in place.
                                    if (TimeSpan.TryParse(reader.ReadString(), out timeSpan))
                                        EmailVerificationExpiration = timeSpan;
                                    break;

                                default:
                                    // Unknown elements are skipped whole. Disposing the unread
                                    // subtree reader leaves this reader on their end tag.
                                    using (reader.ReadSubtree())
                                    {
                                    }
                                    break;
                            }
                            break;
                        }
                    case System.Xml.XmlNodeType.EndElement:
                        return;
                }
            }

        }
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Assigns through the setters, so PropertyChanged fires only for values that differ. Any
        /// other ICacheable type throws InvalidCastException at the cast.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            var other = (ClientSettingsViewModel)cloneObject;
            CanSaveMobilePassword = other.CanSaveMobilePassword;
            CanSaveInSyncPassword = other.CanSaveInSyncPassword;
            CanSaveInSyncDictations = other.CanSaveInSyncDictations;
            EmailVerificationExpiration = other.EmailVerificationExpiration;
        }
        #endregion IXmlSerializable
    }
}
