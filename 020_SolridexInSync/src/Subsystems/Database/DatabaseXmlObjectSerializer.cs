/*
 * Reads and writes Client objects as XML elements in the NAMESPACE_Database namespace. As with the
 * connection serializers, the caller writes the Client start tag, and SerializeAsync writes the
 * children and the end tag. Only Id and Code are handled; Name is neither written nor read.
 */
using Solridex.Core;
using Solridex.Core.XmlSerializers;
using Solridex.InSync.Subsystems.Database.Entities;
using System;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.Subsystems.Database
{
	public partial class DatabaseXmlObjectSerializer : IXmlSerializer<Client>
	{
		public const string NAMESPACE_Database = "http://vendor.example/InSync/5/Database";
		private IXmlSerializer<DateTimeOffset?> rfc3339Serializer;
		public DatabaseXmlObjectSerializer()
		{
			this.rfc3339Serializer = new RFC3339Serializer();
		}
		async Task IXmlSerializer<Client>.SerializeAsync(Client element, XmlWriter xmlWriter)
		{
			// Declares the Database prefix on the caller's open element when the namespace is not
			// already in scope. This must come before any child element, because attributes can
			// only follow a start tag.
			if (xmlWriter.LookupPrefix(NAMESPACE_Database) == null) { xmlWriter.WriteAttributeString(@"xmlns", @"Database", null, NAMESPACE_Database); }
			if (null != element.Id)
			{
				xmlWriter.WriteElementString(@"Id", NAMESPACE_Database, element.Id.ToString());
			}
			if (element.Code != null)
			{
				xmlWriter.WriteElementString(@"Code", NAMESPACE_Database, element.Code);
			}
			xmlWriter.WriteEndElement();
		}
		async Task<Client> IXmlSerializer<Client>.DeserializeAsync(XmlReader xmlReader)
		{
			Client data = new Client();
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			bool wasEmptyElement = xmlReader.IsEmptyElement;
			// An empty <Client/> element yields a Client whose properties are all null.
			if (!xmlReader.Read() || wasEmptyElement)
			{
				return data;
			}
			while (true)
			{
				XmlNodeType nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					// Children outside this namespace are skipped, even when their local name is
					// Id or Code.
					if (xmlReader.NamespaceURI == NAMESPACE_Database)
					{
						switch (xmlReader.LocalName)
						{
							case @"Id":
								data.Id = xmlReader.ReadElementContentAsUri();
								break;
							case @"Code":
								data.Code = xmlReader.ReadElementContentAsString();
								break;
							default:
								await xmlReader.SkipAsync();
								break;
						}
					}
					else
					{
						await xmlReader.SkipAsync();
					}
				}
				else if (nodeType == XmlNodeType.EndElement)
				{
					xmlReader.ReadEndElement();
					return data;
				}
				else
				{
					await xmlReader.SkipAsync();
				}
			}
		}
	}
}
