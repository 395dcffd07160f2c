/*
 * A location keyed by a URI, with a numeric LocationId. Patient ids, account numbers and order
 * numbers each get a prefix, a suffix and a padded length. The numeric values are nullable, so an
 * absent length stays distinct from zero.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.Subsystems.Database.Entities
{
	public class Location : IEntity
	{
		public Uri Id { get; set; }
		public string Name { get; set; }
		public int? LocationId { get; set; }
		public string PatientIdPrefix { get; set; }
		public string PatientIdSuffix { get; set; }
		public int? PatientIdPaddedLength { get; set; }
		public string AccountNumberPrefix { get; set; }
		public string AccountNumberSuffix { get; set; }
		public int? AccountNumberPaddedLength { get; set; }
		public string OrderNumberPrefix { get; set; }
		public string OrderNumberSuffix { get; set; }
		public int? OrderNumberPaddedLength { get; set; }
	}
}
