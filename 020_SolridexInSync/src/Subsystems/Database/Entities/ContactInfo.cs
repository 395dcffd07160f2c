/*
 * A contact record with a URI identifier and an email address.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.Subsystems.Database.Entities
{
	public class ContactInfo : IEntity
	{
		public Uri Id { get; set; }
		public string Email { get; set; }
	}
}
