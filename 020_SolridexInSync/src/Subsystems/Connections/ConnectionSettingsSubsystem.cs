/*
 * Keeps the list of known servers and the current server, built first from the application's
 * endpoint configuration section and then from a saved XML settings file, and writes them back.
 * InitializeAsync must run before the list is used. It loads configured endpoints first, so saved
 * entries whose Id is already present are ignored. Each save rewrites the whole file with one
 * current server id and every server in the list, configured ones included.
 */
using Solridex.Core;
using Solridex.InSync.Subsystems.Connections.Configuration;
using Solridex.InSync.Subsystems.Connections.Entities;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.InSync.Subsystems.Connections
{
	public class ConnectionSettingsSubsystem
	{
		private string connectionSettingsFilePath;
		private System.Diagnostics.TraceSource traceSource;
		private IXmlSerializer<ConnectionSettings> serializer;
		public List<Server> Servers { get; private set; }
		public Server CurrentServer { get; private set; }
		/// <summary>
		/// The path is not checked here. A null path fails only when settings are loaded or saved.
		/// </summary>
		public ConnectionSettingsSubsystem(string connectionSettingsFilePath)
		{
			this.connectionSettingsFilePath = connectionSettingsFilePath;
			this.traceSource = new System.Diagnostics.TraceSource(GetType().FullName);
			this.Servers = new List<Server>();
			this.serializer = new ConnectionSettingsSerializer();
		}
		public async Task InitializeAsync()
		{
			traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, nameof(InitializeAsync));
			try
			{
				// Configuration is loaded first so that it wins over saved entries with the same
				// Id.
				LoadApplicationServers();
				await LoadSettingsAsync();
			}
			finally
			{
				// The Stop event is traced even when loading throws.
				traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
			}
		}
		private void LoadApplicationServers()
		{
			var endpointsSection = ConfigurationManager.GetSection(@"Solridex.InSync.Endpoints") as EndpointsSection;
			// Throws when the section is missing or is not an EndpointsSection.
			if (endpointsSection == null) throw new System.InvalidOperationException(@"Invalid endpoints Section");
			var endpoints = endpointsSection.Endpoints;
			if (endpoints == null) throw new System.InvalidOperationException(@"Invalid endpoint configurations");
			foreach (var endpoint in endpoints)
			{
				if (endpoint is EndpointElement endpointElement)
				{
					var server = new Server
					{
						Id = endpointElement.Id,
						Name = endpointElement.Name,
						Address = endpointElement.Address,
						SortPriority = endpointElement.SortPriority,
						IsHidden = endpointElement.IsHidden ?? true,
					};
					Servers.Add(server);
				}
			}
		}
		private async Task LoadSettingsAsync()
		{
			if (connectionSettingsFilePath == null)
			{
				throw new InvalidOperationException(@"Connection Settings File Path not specified.");
			}
			if (!File.Exists(connectionSettingsFilePath))
			{
				// A missing file is not an error. Only the configured servers remain, and
				// CurrentServer stays null.
				return;
			}
			using (var xmlDataStream = new FileStream(connectionSettingsFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			using (var xmlReader = XmlReader.Create(xmlDataStream, new XmlReaderSettings { Async = true, CloseInput = true }))
			{
				var connectionSettings = await serializer.DeserializeAsync(xmlReader);
				if (connectionSettings == null) return;
				var savedServers = connectionSettings.Servers;
				if (savedServers != null)
				{
					foreach (var server in savedServers)
					{
						// Matches on Id. For example, if configuration has A and the file has A
						// and B, only the file's B is appended and the configured A keeps its
						// values.
						if (!Servers.Any(i => i.Id == server.Id))
						{
							// Saved entries without IsHidden also default to hidden.
							server.IsHidden = server.IsHidden ?? true;
							Servers.Add(server);
						}
					}
				}
				// Null when no server has that Id. A null CurrentServerId matches a server whose
				// Id is null.
				CurrentServer = Servers.FirstOrDefault(i => i.Id == connectionSettings.CurrentServerId);
			}
		}
		public async Task InitializeCurrentServerAsync(string serverId)
		{
			// The id is saved even when no server matches it, which leaves CurrentServer null.
			CurrentServer = Servers.FirstOrDefault(i => i.Id == serverId);
			await SaveSettingsAsync(serverId);
		}
		public async Task UpdateServerAsync(Server server)
		{
			// Only Name and Address are copied onto an existing entry. An unknown Id adds the
			// passed instance itself to the list.
			var targetServer = Servers.FirstOrDefault(i => i.Id == server.Id);
			if (targetServer != null)
			{
				targetServer.Name = server.Name;
				targetServer.Address = server.Address;
			}
			else
			{
				Servers.Add(server);
			}
			// Saves with the current server id so the selection is kept when the file is
			// rewritten.
			await SaveSettingsAsync(CurrentServer?.Id);
		}
		public async Task SaveSettingsForServerChangeAsync(string serverId)
		{
			// CurrentServer is not changed here; only the file records serverId.
			await SaveSettingsAsync(serverId);
		}
		private async Task SaveSettingsAsync(string serverId)
		{
			if (connectionSettingsFilePath == null)
			{
				throw new InvalidOperationException(@"Connection Settings File Path not specified.");
			}
			// FileMode.Create truncates an existing file, so every save replaces all of its
			// content.
			using (var xmlDataStream = new FileStream(connectionSettingsFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			using (var xmlWriter = XmlWriter.Create(xmlDataStream, new XmlWriterSettings { Async = true, CloseOutput = true}))
			{
				var connectionSettings = new ConnectionSettings
				{
					CurrentServerId = serverId,
					Servers = Servers,
				};
				// The root element is opened here and the serializer writes its end tag. Disposing
				// the writer flushes the output.
				xmlWriter.WriteStartElement(@"ConnectionSettings");
				await serializer.SerializeAsync(connectionSettings, xmlWriter);
			}
		}
	}
}
