/*
 * Persisted connection state: the chosen server id and the full server list.
 */
using System.Collections.Generic;

namespace Solridex.InSync.Subsystems.Connections.Entities
{
	public class ConnectionSettings
	{
		public string CurrentServerId { get; set; }
		public List<Server> Servers { get; set; }
	}
}
