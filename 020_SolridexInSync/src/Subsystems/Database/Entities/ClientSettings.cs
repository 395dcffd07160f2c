/*
 * Client-level settings keyed by a URI. Each permission flag and the email verification expiration
 * is nullable, so a missing value stays distinct from false or zero.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.Subsystems.Database.Entities
{
	public class ClientSettings : IEntity
	{
		public Uri Id { get; set; }
		public bool? CanSaveMobilePassword { get; set; }
		public bool? CanSaveInSyncPassword { get; set; }
		public bool? CanSaveInSyncDictations { get; set; }
		public TimeSpan? EmailVerificationExpiration { get; set; }
	}
}
