/*
 * Wraps an XML string in an async-enabled reader and passes it to the serializer's reader-based
 * DeserializeAsync.
 */
using System.IO;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.Core
{
    public static class XmlSerializerExtensions
    {
		public static async Task<T> DeserializeAsync<T>(this IXmlSerializer<T> serializer, string xmlString)
		{
			// XmlReader's async methods throw unless Async is set here.
			var settings = new XmlReaderSettings { Async = true };
			using (var stringReader = new StringReader(xmlString))
			using (var xmlReader = XmlReader.Create(stringReader, settings))
			{
				return await serializer.DeserializeAsync(xmlReader);
			}
		}
    }
}
