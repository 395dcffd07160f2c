/*
 * Salt pairs a string key with a byte array, building new values from a fresh GUID. It round-trips
 * through XML as Key and Value child elements, with the bytes base64-encoded. ReadXml consumes
 * elements until the first end tag it meets, and Clone copies another Salt's fields into this
 * instance.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solridex.InSync.Common
{
    public class Salt : ICacheable, IXmlSerializable
    {
        private const string saltKeyConstant = "Key";
        private const string saltValueConstant = "Value";

        public string Key { get; set; }

        public byte[] Value { get; set; }

        public static Salt CreateNew(string key)
        {
            // Guid.ToByteArray always yields 16 bytes, so every new salt value is 16 bytes long.
            return new Salt { Key = key, Value = Guid.NewGuid().ToByteArray() };
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString(Salt.saltKeyConstant, this.Key);
            writer.WriteElementString(Salt.saltValueConstant, Convert.ToBase64String(this.Value));
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty element such as <Key/> is passed over, which leaves that property
            // unchanged. Unknown elements are skipped by opening and disposing a subtree reader,
            // which moves past their contents.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        if (!reader.IsEmptyElement)
                        {
                            var localName = reader.LocalName;
                            switch (localName)
                            {
                                case Salt.saltKeyConstant:
                                    this.Key = reader.ReadString();
                                    break;
                                case Salt.saltValueConstant:
                                    this.Value = Convert.FromBase64String(reader.ReadString());
                                    break;
                                default:
                                    using (reader.ReadSubtree()) {; }
                                    break;
                            }
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        return;
                }
            }
        }

        public void Clone(ICacheable cloneObject)
        {
            // Throws InvalidCastException for any other ICacheable. The Value array reference is
            // shared, not copied, so both salts then point to the same bytes.
            var clone = (Salt)cloneObject;
            this.Key = clone.Key;
            this.Value = clone.Value;
        }

        #region IXmlSerializable Members
        //No schema is provided for this type.
        public XmlSchema GetSchema()
        {
            return null;
        }
        #endregion
    }
}
