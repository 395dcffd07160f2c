/*
 * Wraps a header configuration model object under a URI identifier.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.Subsystems.Database.Entities
{
	public class HeaderConfiguration : IEntity
	{
		public Uri Id { get; set; }
		public Solridex.Model.HeaderConfiguration.Configuration Configuration { get; set; }
	}
}
