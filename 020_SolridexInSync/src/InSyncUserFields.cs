/*
 * Reads and writes six order and user fields as child elements of one XML element. Reading walks
 * the children and fills the matching property from each non-empty known element. It skips the
 * whole subtree of an unknown element and stops at the first end tag it meets at the loop level.
 * Writing emits only the fields that are not null.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solridex.InSync
{
    [Obsolete("Properties have been moved to InSyncDictationInfo")]
    public class InSyncUserFields : IXmlSerializable
    {
        #region Properties

        public string OrderNumber { get; set; }
        public string UserField1 { get; set; }
        public string UserField2 { get; set; }
        public string UserField3 { get; set; }
        public string UserField4 { get; set; }
        public string UserField5 { get; set; }

        #endregion

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Empty elements such as <UserField1/> are passed over, leaving that
                        // property as it was.
                        if (!reader.IsEmptyElement)
                        {
                            switch (reader.LocalName)
                            {
                                case "OrderNumber":
                                    this.OrderNumber = reader.ReadString();
                                    break;
                                case "UserField1":
                                    this.UserField1 = reader.ReadString();
                                    break;
                                case "UserField2":
                                    this.UserField2 = reader.ReadString();
                                    break;
                                case "UserField3":
                                    this.UserField3 = reader.ReadString();
                                    break;
                                case "UserField4":
                                    this.UserField4 = reader.ReadString();
                                    break;
                                case "UserField5":
                                    this.UserField5 = reader.ReadString();
                                    break;
                                default:
                                    // Reads forward until the depth returns to this element's
                                    // level, so nested content of an unrecognised element is never
                                    // matched against the field names.
                                    int depth = reader.Depth;
                                    while (reader.Read() && reader.Depth > depth)
                                    {
                                    }
                                    break;
                            }
                        }
                        break;
                    // Returning on the first end tag seen at this level ends the read at the
                    // enclosing element's closing tag, with the reader left on it.
                    case XmlNodeType.EndElement:
                        return;
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Null fields are left out rather than written empty, so after a round trip through
            // ReadXml they are still null.
            if (this.OrderNumber != null)
            {
                 writer.WriteElementString("OrderNumber", this.OrderNumber);
            }
            if (this.UserField1 != null)
            {
                 writer.WriteElementString("UserField1", this.UserField1);
            }
            if (this.UserField2 != null)
            {
                 writer.WriteElementString("UserField2", this.UserField2);
            }
            if (this.UserField3 != null)
            {
                 writer.WriteElementString("UserField3", this.UserField3);
            }
            if (this.UserField4 != null)
            {
                 writer.WriteElementString("UserField4", this.UserField4);
            }
            if (this.UserField5 != null)
            {
                 writer.WriteElementString("UserField5", this.UserField5);
            }
        }
    }
}
