/*
 * A login result keyed by a URI. It holds the URIs of related resources, one property per
 * resource, such as client, document types, locations, dictations, tickets, settings, password and
 * several search endpoints. Any of them may be null when not provided.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.Subsystems.Database.Entities
{
	public class Login : IEntity
	{
		public Uri Id { get; set; }
		public Uri ClientURL { get; set; }
		public Uri DocumentTypesURL { get; set; }
		public Uri LocationsURL { get; set; }
		public Uri DictationsURL { get; set; }
		public Uri ProxyUsersURL { get; set; }
		public Uri TicketsURL { get; set; }
		public Uri SettingsURL { get; set; }
		public Uri PasswordURL { get; set; }
		public Uri WorkflowSearchURL { get; set; }
		public Uri AppointmentsURL { get; set; }
		public Uri DictationTemplatesURL { get; set; }
		public Uri ResourcesURL { get; set; }
		public Uri AppointmentsSearchURL { get; set; }
		public Uri HeaderConfigurationSearchURL { get; set; }
		public Uri ArtifactSearchURL { get; set; }
		public Uri ContactInfoURL { get; set; }
		public Uri EmailVerificationURL { get; set; }
	}
}
