/*
 * A user keyed by a URI, with a dictation id, a user name and the name parts. FullName is stored
 * separately and is not built from the other parts.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.Subsystems.Database.Entities
{
	public class User : IEntity
	{
		public Uri Id { get; set; }
		public string DictationId { get; set; }
		public string UserName { get; set; }
		public string FullName { get; set; }
		public string FirstName { get; set; }
		public string Prefix { get; set; }
		public string MiddleName { get; set; }
		public string LastName { get; set; }
		public string Suffix { get; set; }
	}
}
