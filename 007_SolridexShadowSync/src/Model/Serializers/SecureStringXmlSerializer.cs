/*
 * Round-trips a SecureString through XML element text, using NetworkCredential to convert between
 * the plain string and the secure form in both directions. Empty content reads as null, and a null
 * or empty value writes an empty element.
 */
using System.Net;
using System.Security;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    public class SecureStringXmlSerializer : IXmlSerializer<SecureString>
    {
        public Task<SecureString> DeserializeAsync(XmlReader xmlReader)
        {
            _ = xmlReader.LocalName;

            var strValue = xmlReader.ReadElementContentAsString();

            var credential = new NetworkCredential(string.Empty, strValue);

            return Task.FromResult(credential.SecurePassword.Length == 0 ? null : credential.SecurePassword);
        }

        public Task SerializeAsync(SecureString element, XmlWriter xmlWriter)
        {
            // The caller opens the element, and this method closes it whether or not text was
            // written.
            if (element != null && element.Length > 0)
            {
                var credential = new NetworkCredential(string.Empty, element);
                xmlWriter.WriteString(credential.Password.RemoveInvalidXmlCharacters());
            }

            xmlWriter.WriteEndElement();

            return Task.FromResult(0);
        }
    }
}
