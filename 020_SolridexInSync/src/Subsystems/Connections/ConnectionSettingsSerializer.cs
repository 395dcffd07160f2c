/*
 * Converts ConnectionSettings and Server objects to and from XML with hand-written XmlReader and
 * XmlWriter loops. A nested list serializer handles the Servers element and calls back into this
 * class for each Server. Each SerializeAsync writes the child elements and then the end tag of an
 * element the caller has already opened, so the caller must write the start tag first. Each
 * DeserializeAsync expects the reader on a start tag, matches children by local name only, skips
 * anything it does not recognize, and returns after consuming the matching end tag.
 */
using Solridex.Core;
using Solridex.InSync.Subsystems.Connections.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.InSync.Subsystems.Connections
{
	public class ConnectionSettingsSerializer : IXmlSerializer<ConnectionSettings>, IXmlSerializer<Server>
	{
		/// <summary>
		/// Built with this instance, so each list item goes back through the Server implementation.
		/// </summary>
		private IXmlSerializer<List<Server>> serverListSerializer;
		public ConnectionSettingsSerializer()
		{
			this.serverListSerializer = new ServerListSerializer(this);
		}
		async Task IXmlSerializer<ConnectionSettings>.SerializeAsync(ConnectionSettings element, XmlWriter xmlWriter)
		{
			if (element.CurrentServerId != null)
			{
				// The element is left out when the id is null, so such a file reads back with a
				// null CurrentServerId.
				xmlWriter.WriteElementString(@"CurrentServerId", null, element.CurrentServerId.RemoveInvalidXmlCharacters());
			}
			if (element.Servers != null)
			{
				// Opens Servers here and the list serializer writes its end tag. The end tag after
				// this block closes the caller's element whether or not Servers was written.
				xmlWriter.WriteStartElement(@"Servers", null);
				await serverListSerializer.SerializeAsync(element.Servers, xmlWriter);
			}
			xmlWriter.WriteEndElement();
		}
		async Task<ConnectionSettings> IXmlSerializer<ConnectionSettings>.DeserializeAsync(XmlReader xmlReader)
		{
			ConnectionSettings data = new ConnectionSettings();
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			// This must be captured before Read, because Read moves past the tag. For an empty
			// element such as <ConnectionSettings/>, the method returns a default object with the
			// reader already past the element.
			bool wasEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || wasEmptyElement)
			{
				return data;
			}
			while (true)
			{
				XmlNodeType nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					var __namespace = xmlReader.NamespaceURI;
					var __name = xmlReader.LocalName;
					switch (__name)
					{
						case @"CurrentServerId":
							// ReadElementContentAsString consumes the whole element, so the loop
							// reaches the next sibling without an extra Read.
							data.CurrentServerId = xmlReader.ReadElementContentAsString();
							break;
						case @"Servers":
							data.Servers = await serverListSerializer.DeserializeAsync(xmlReader);
							break;
						default:
							// Unrecognized child elements are skipped whole, so they do not stop
							// reading.
							await xmlReader.SkipAsync();
							break;
					}
				}
				else if (nodeType == XmlNodeType.EndElement)
				{
					// Consumes the parent's end tag, so the caller continues right after this
					// element.
					xmlReader.ReadEndElement();
					return data;
				}
				else
				{
					// Text, whitespace and comments between children are skipped one node at a
					// time.
					await xmlReader.SkipAsync();
				}
			}
		}
		/// <summary>
		/// Writes Id, Name, Address, SortPriority and IsHidden in that order, each only when set,
		/// then closes the Server element the list serializer opened.
		/// </summary>
		async Task IXmlSerializer<Server>.SerializeAsync(Server element, XmlWriter xmlWriter)
		{
			if (element.Id != null)
			{
				xmlWriter.WriteElementString(@"Id", null, element.Id.RemoveInvalidXmlCharacters());
			}
			if (element.Name != null)
			{
				xmlWriter.WriteElementString(@"Name", null, element.Name.RemoveInvalidXmlCharacters());
			}
			if (null != element.Address)
			{
				xmlWriter.WriteElementString(@"Address", null, element.Address.ToString().RemoveInvalidXmlCharacters());
			}
			if (element.SortPriority.HasValue)
			{
				xmlWriter.WriteElementString(@"SortPriority", null, element.SortPriority.Value.ToString());
			}
			if (element.IsHidden.HasValue)
			{
				xmlWriter.WriteElementString(@"IsHidden", null, element.IsHidden.Value.ToString());
			}
			xmlWriter.WriteEndElement();
		}
		async Task<Server> IXmlSerializer<Server>.DeserializeAsync(XmlReader xmlReader)
		{
			Server data = new Server();
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			bool wasEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || wasEmptyElement)
			{
				return data;
			}
			while (true)
			{
				XmlNodeType nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					var __namespace = xmlReader.NamespaceURI;
					var __name = xmlReader.LocalName;
					switch (__name)
					{
						case @"Id":
							data.Id = xmlReader.ReadElementContentAsString();
							break;
						case @"Name":
							data.Name = xmlReader.ReadElementContentAsString();
							break;
						case @"Address":
							data.Address = xmlReader.ReadElementContentAsUri();
							break;
						case @"SortPriority":
							data.SortPriority = XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
							break;
						case @"IsHidden":
							data.IsHidden = xmlReader.ReadElementContentAsNullableBoolean();
							break;
						default:
							await xmlReader.SkipAsync();
							break;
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
		/// <summary>
		/// Writes and reads the Server children of a Servers element, while the parent owns the
		/// format of each Server element.
		/// </summary>
		private class ServerListSerializer : IXmlSerializer<List<Server>>
		{
			private ConnectionSettingsSerializer parent;
			public ServerListSerializer(ConnectionSettingsSerializer parent)
			{
				this.parent = parent;
			}
			async Task IXmlSerializer<List<Server>>.SerializeAsync(List<Server> element, XmlWriter xmlWriter)
			{
				foreach (Server __item in element)
				{
					// Null items are dropped. For example, the list [A, null, B] writes two Server
					// elements and reads back as two items.
					if (__item != null)
					{
						// Opens each Server tag, and the parent's Server serializer closes it.
						xmlWriter.WriteStartElement(@"Server", null);
						await ((IXmlSerializer<Server>)parent).SerializeAsync(__item, xmlWriter);
					}
				}
				// Closes the Servers element opened during ConnectionSettings serialization.
				xmlWriter.WriteEndElement();
			}
			async Task<List<Server>> IXmlSerializer<List<Server>>.DeserializeAsync(XmlReader xmlReader)
			{
				List<Server> data = new List<Server>();
				if (!xmlReader.IsStartElement())
				{
					throw new InvalidOperationException();
				}
				bool wasEmptyElement = xmlReader.IsEmptyElement;
				if (!xmlReader.Read() || wasEmptyElement)
				{
					return data;
				}
				while (true)
				{
					XmlNodeType nodeType = xmlReader.NodeType;
					if (nodeType == XmlNodeType.Element)
					{
						var __namespace = xmlReader.NamespaceURI;
						// Only elements named Server become items, whatever their namespace.
						if (xmlReader.LocalName == @"Server")
						{
							Server __item = await ((IXmlSerializer<Server>)parent).DeserializeAsync(xmlReader);
							data.Add(__item);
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
}
