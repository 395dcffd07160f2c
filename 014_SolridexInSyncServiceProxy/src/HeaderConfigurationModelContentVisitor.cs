/*
 * Reads inline XML string content from an Atom entry into a header configuration model of type T,
 * asynchronously.
 */
using Solridex.Atom;
using Solridex.Core;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Searching;
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.InSync.ServiceProxy
{
	internal class HeaderConfigurationModelContentVisitor<T> : IContentVisitor<Task<T>>
	{
		public Task<T> Visit(BinaryContent inlineBinaryContent)
		{
			throw new NotImplementedException();
		}

		public Task<T> Visit(ExternalContent externalContent)
		{
			throw new NotImplementedException();
		}

		public async Task<T> Visit(XmlStringContent inlineXmlContent)
		{
			IXmlSerializer<T> serializer;

			// The cast assumes HeaderConfigurationSerializer implements IXmlSerializer<T>; for any
			// other T it throws InvalidCastException before any XML is read.
			serializer = (IXmlSerializer<T>)new HeaderConfigurationSerializer();

			using (var textReader = new StringReader(inlineXmlContent.XmlString))
			using (var xmlReader = XmlReader.Create(textReader, new XmlReaderSettings() { Async = true }))
			{
				// Skips the XML declaration, whitespace and comments so the serializer starts on
				// the root element.
				await xmlReader.MoveToContentAsync();
				return await serializer.DeserializeAsync(xmlReader);
			}
		}

		public Task<T> Visit(TextContent inlineTextContent)
		{
			throw new NotImplementedException();
		}

		public Task<T> Visit<TObject>(XmlObjectContent<TObject> xmlObjectContent)
		{
			throw new NotImplementedException();
		}
	}
}
