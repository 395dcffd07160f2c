/*
 * A client record identified by a URI. The database serializer handles only Id and Code, not Name.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.Subsystems.Database.Entities
{
	public class Client : IEntity
	{
		public Uri Id { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
	}
}
