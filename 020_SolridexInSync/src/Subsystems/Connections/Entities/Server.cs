/*
 * A server entry taken from configuration or the settings file. HostName returns the host only
 * when Address has a DNS host name, and null otherwise.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Solridex.InSync.Subsystems.Connections.Entities
{
	public class Server
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public Uri Address { get; set; }
		public int? SortPriority { get; set; }
		public bool? IsHidden { get; set; }
		[SuppressMessage(@"Microsoft.Style", @"IDE0007:Use implicit type")]
		public string HostName => Address?.HostNameType == UriHostNameType.Dns ? Address.Host : null;
	}
}
