using Solridex.Core;
using Solridex.Encryption;
using Solridex.InSync.Subsystems.Database.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.InSync.Subsystems.Database
{
	/// <summary>
	/// The server data of the users who logged in on this workstation: logins, users, clients and
	/// what belongs to them, and the links between them. Everything is kept in memory and written
	/// whole, after every change, to one encrypted XML file (database.enc) in the Database
	/// namespace. There is no SQL.
	/// </summary>
	public class DatabaseSubsystem
	{
		private TraceSource traceSource;
		private IEncryptionSinkWithoutSalt encryptionSinkWithoutSalt;
		/// <summary>
		/// Each entity type casts this object to IXmlSerializer&lt;T&gt;, so a type whose interface
		/// it lacks throws InvalidCastException on save or load.
		/// </summary>
		private DatabaseXmlObjectSerializer serializer = new DatabaseXmlObjectSerializer();
		private object lockObject = new object();
		private string databaseFilePath;

		private Dictionary<Uri, Login> logins = new Dictionary<Uri, Login>();
		private Dictionary<Uri, User> users = new Dictionary<Uri, User>();
		private Dictionary<Uri, Client> clients = new Dictionary<Uri, Client>();
		private Dictionary<Uri, ClientSettings> clientSettings = new Dictionary<Uri, ClientSettings>();
		private Dictionary<Uri, Labels> labels = new Dictionary<Uri, Labels>();
		private Dictionary<Uri, ContactInfo> contactInfos = new Dictionary<Uri, ContactInfo>();
		private Dictionary<Uri, DocumentType> documentTypes = new Dictionary<Uri, DocumentType>();
		private Dictionary<Uri, Location> locations = new Dictionary<Uri, Location>();
		private Dictionary<Uri, HeaderConfiguration> headerConfigurations = new Dictionary<Uri, HeaderConfiguration>();

		// Links, each from the id of one entity to the id(s) of another.
		private Dictionary<Uri, Uri> userForLogin = new Dictionary<Uri, Uri>();
		private Dictionary<Uri, Uri> clientForUser = new Dictionary<Uri, Uri>();
		private Dictionary<Uri, Uri> clientSettingsForClient = new Dictionary<Uri, Uri>();
		private Dictionary<Uri, Uri> labelsForClient = new Dictionary<Uri, Uri>();
		private Dictionary<Uri, Uri> contactInfoForUser = new Dictionary<Uri, Uri>();
		private Dictionary<Uri, Uri> documentTypeForUser = new Dictionary<Uri, Uri>();
		private Dictionary<Uri, Uri> locationForUser = new Dictionary<Uri, Uri>();
		private Dictionary<Uri, List<Uri>> headerConfigurationsForClient = new Dictionary<Uri, List<Uri>>();
		private Dictionary<Uri, List<Uri>> locationsForClient = new Dictionary<Uri, List<Uri>>();

		/// <summary>
		/// The writer and reader share this element name, so no entity table may use it.
		/// </summary>
		private const string LINK = "Link";

		public DatabaseSubsystem()
		{
			traceSource = new TraceSource(GetType().FullName);

			// The file is salted with its own name; the key and vector are the same placeholders the
			// archive uses.
			encryptionSinkWithoutSalt = new EncryptionSinkWithoutSalt(
				Password: new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 },
				IV: new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
		}

		#region Startup

		/// <summary>
		/// Reads the file when there is one, under what this run has already written (a login at
		/// start comes first), which stays as it is. A file that cannot be read is traced and left
		/// out; the database fills again with the next login.
		/// </summary>
		public async Task InitializeAsync(string databaseFilePath)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, nameof(InitializeAsync));
			try
			{
				// The path is kept even when there is no file, so the first change creates the
				// file.
				this.databaseFilePath = databaseFilePath;
				if (!File.Exists(databaseFilePath))
				{
					return;
				}

				try
				{
					// The file is read into a separate instance, so a load that fails partway
					// merges nothing into this one. The separate instance only reads and never
					// saves.
					var file = new DatabaseSubsystem { databaseFilePath = databaseFilePath };
					await file.LoadAsync();
					lock (lockObject)
					{
						// Tables are paired by position, so this relies on Tables() listing them
						// in the same order in both instances. An entry already written this run
						// wins. For a list link, the run's whole list replaces the file's list for
						// that client: a file list [A, B] and a run list [A] give [A].
						foreach (var (written, read) in Tables().Zip(file.Tables(), (i, j) => (i, j)))
						{
							foreach (System.Collections.DictionaryEntry entry in read)
							{
								if (!written.Contains(entry.Key))
								{
									written[entry.Key] = entry.Value;
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// A file that fails to load merges nothing; the data from this run stays as it
					// is.
					traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while loading the database: {0}", ex);
				}
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		#endregion

		#region Queries

		/// <summary>
		/// A login has the id of its user.
		/// </summary>
		public bool TryGetLogin(Uri userId, out Login login)
		{
			return TryGet(logins, userId, out login);
		}

		public bool TryGetUser(Uri userId, out User user)
		{
			return TryGet(users, userId, out user);
		}

		public bool TryGetLocation(Uri locationId, out Location location)
		{
			return TryGet(locations, locationId, out location);
		}

		public bool TryGetUserForLogin(Uri loginId, out User user)
		{
			return TryGetLinked(userForLogin, loginId, users, out user);
		}

		public bool TryGetClientForUser(Uri userId, out Client client)
		{
			return TryGetLinked(clientForUser, userId, clients, out client);
		}

		public bool TryGetClientSettingsForClient(Uri clientId, out ClientSettings settings)
		{
			return TryGetLinked(clientSettingsForClient, clientId, clientSettings, out settings);
		}

		public bool TryGetLabelsForClient(Uri clientId, out Labels clientLabels)
		{
			return TryGetLinked(labelsForClient, clientId, labels, out clientLabels);
		}

		public bool TryGetContactInfoForUser(Uri userId, out ContactInfo contactInfo)
		{
			return TryGetLinked(contactInfoForUser, userId, contactInfos, out contactInfo);
		}

		#endregion

		#region Updates

		public void UpdateLogin(Login login)
		{
			Update(logins, login);
		}

		public void UpdateUser(User user)
		{
			Update(users, user);
		}

		public void UpdateClient(Client client)
		{
			Update(clients, client);
		}

		public void UpdateClientSettings(ClientSettings settings)
		{
			Update(clientSettings, settings);
		}

		public void UpdateLabels(Labels clientLabels)
		{
			Update(labels, clientLabels);
		}

		public void UpdateContactInfo(ContactInfo contactInfo)
		{
			Update(contactInfos, contactInfo);
		}

		public void UpdateDocumentType(DocumentType documentType)
		{
			Update(documentTypes, documentType);
		}

		public void SetUserForLogin(Login login, User user)
		{
			SetLink(userForLogin, login.Id, user.Id);
		}

		public void SetClientForUser(User user, Client client)
		{
			SetLink(clientForUser, user.Id, client.Id);
		}

		public void SetClientSettingsForClient(Client client, ClientSettings settings)
		{
			SetLink(clientSettingsForClient, client.Id, settings.Id);
		}

		public void SetLabelsForClient(Client client, Labels clientLabels)
		{
			SetLink(labelsForClient, client.Id, clientLabels.Id);
		}

		public void SetContactInfoForUser(User user, ContactInfo contactInfo)
		{
			SetLink(contactInfoForUser, user.Id, contactInfo.Id);
		}

		public void SetDocumentTypeForUser(Uri userId, Uri documentTypeId)
		{
			SetLink(documentTypeForUser, userId, documentTypeId);
		}

		public void UnsetDocumentTypeForUser(Uri userId)
		{
			SetLink(documentTypeForUser, userId, null);
		}

		public void SetLocationForUser(Uri userId, Uri locationId)
		{
			SetLink(locationForUser, userId, locationId);
		}

		/// <summary>
		/// Stores the header configurations and makes them the client's whole list.
		/// </summary>
		public void SetHeaderConfigurationsForClient(Client client, IEnumerable<HeaderConfiguration> clientHeaderConfigurations)
		{
			SetList(headerConfigurations, headerConfigurationsForClient, client.Id, clientHeaderConfigurations);
		}

		/// <summary>
		/// Stores the locations and makes them the client's whole list.
		/// </summary>
		public void SetLocationsForClient(Client client, IEnumerable<Location> clientLocations)
		{
			SetList(locations, locationsForClient, client.Id, clientLocations);
		}

		#endregion

		#region Helpers

		private bool TryGet<T>(Dictionary<Uri, T> entities, Uri id, out T entity) where T : class
		{
			lock (lockObject)
			{
				entity = null;
				// A null id gives false instead of the exception Dictionary throws for a null key.
				return id != null && entities.TryGetValue(id, out entity);
			}
		}

		private bool TryGetLinked<T>(Dictionary<Uri, Uri> links, Uri fromId, Dictionary<Uri, T> entities, out T entity) where T : class
		{
			lock (lockObject)
			{
				entity = null;
				// Both the link and its target must be present; a link to an entity that is not
				// stored gives false.
				return fromId != null && links.TryGetValue(fromId, out var toId) && entities.TryGetValue(toId, out entity);
			}
		}

		/// <summary>
		/// Adds the entity or replaces the one with its id, then saves. An entity without an id is
		/// not stored.
		/// </summary>
		private void Update<T>(Dictionary<Uri, T> entities, T entity) where T : class, IEntity
		{
			// Nothing is stored and nothing is saved.
			if (entity?.Id == null)
			{
				return;
			}

			lock (lockObject)
			{
				entities[entity.Id] = entity;
				// Saving inside the lock writes one consistent state and keeps two saves off the
				// temporary file at once. If Save throws, the change stays in memory and the
				// exception reaches the caller.
				Save();
			}
		}

		/// <summary>
		/// A null toId removes the link.
		/// </summary>
		private void SetLink(Dictionary<Uri, Uri> links, Uri fromId, Uri toId)
		{
			if (fromId == null)
			{
				return;
			}

			lock (lockObject)
			{
				if (toId == null)
				{
					links.Remove(fromId);
				}
				else
				{
					links[fromId] = toId;
				}
				Save();
			}
		}

		private void SetList<T>(Dictionary<Uri, T> entities, Dictionary<Uri, List<Uri>> links, Uri fromId, IEnumerable<T> items) where T : class, IEntity
		{
			if (fromId == null)
			{
				return;
			}

			lock (lockObject)
			{
				var ids = new List<Uri>();
				// Null items and items without an id are dropped. Entities left out of a new list
				// stay in the entity table: setting [A, B] and then [B] keeps A stored but no
				// longer linked.
				foreach (var item in items.Where(i => i?.Id != null))
				{
					entities[item.Id] = item;
					ids.Add(item.Id);
				}
				// An empty list writes no Link elements, so after a reload the client has no entry
				// rather than an empty one.
				links[fromId] = ids;
				Save();
			}
		}

		/// <summary>
		/// Every table of entities and links, in the same order for each instance.
		/// </summary>
		private System.Collections.IDictionary[] Tables()
		{
			return new System.Collections.IDictionary[] { logins, users, clients, clientSettings, labels, contactInfos, documentTypes, locations, headerConfigurations,
				userForLogin, clientForUser, clientSettingsForClient, labelsForClient, contactInfoForUser, documentTypeForUser, locationForUser, headerConfigurationsForClient, locationsForClient };
		}

		#endregion

		#region File

		/// <summary>
		/// Writes the whole database to a temporary file beside the real one and then replaces it,
		/// so a failed write leaves the last good file. Nothing is written before InitializeAsync.
		/// </summary>
		private void Save()
		{
			if (databaseFilePath == null)
			{
				return;
			}

			// For example, database.enc gives database.tmp in the same folder, which is
			// overwritten on every save.
			var temporaryPath = Path.ChangeExtension(databaseFilePath, "tmp");
			// The provider is made for the real path, not the temporary one, so the content
			// decrypts under the name it ends up with after the replace.
			using (var crypto = encryptionSinkWithoutSalt.CreateCryptoProvider(databaseFilePath))
			using (var fileStream = new FileStream(temporaryPath, FileMode.Create, FileAccess.Write, FileShare.None))
			using (var encryptor = crypto.CreateEncryptor())
			using (var cryptoStream = encryptor.GetEncryptingStream(fileStream).Wrap())
			using (var xmlWriter = XmlWriter.Create(cryptoStream))
			{
				// The serializers finish synchronously; they only return tasks by their interface.
				WriteDatabaseAsync(xmlWriter).GetAwaiter().GetResult();
			}

			if (File.Exists(databaseFilePath))
			{
				// File.Replace needs the destination to exist and File.Move needs it absent, hence
				// the two branches. With a null backup name, no copy of the old file is kept.
				File.Replace(temporaryPath, databaseFilePath, null);
			}
			else
			{
				File.Move(temporaryPath, databaseFilePath);
			}
		}

		private async Task WriteDatabaseAsync(XmlWriter xmlWriter)
		{
			var ns = DatabaseXmlObjectSerializer.NAMESPACE_Database;
			xmlWriter.WriteStartElement(@"Database", @"Database", ns);

			await WriteEntitiesAsync<Login>(xmlWriter, @"Login", logins.Values);
			await WriteEntitiesAsync<User>(xmlWriter, @"User", users.Values);
			await WriteEntitiesAsync<Client>(xmlWriter, @"Client", clients.Values);
			await WriteEntitiesAsync<ClientSettings>(xmlWriter, @"ClientSettings", clientSettings.Values);
			await WriteEntitiesAsync<Labels>(xmlWriter, @"Labels", labels.Values);
			await WriteEntitiesAsync<ContactInfo>(xmlWriter, @"ContactInfo", contactInfos.Values);
			await WriteEntitiesAsync<DocumentType>(xmlWriter, @"DocumentType", documentTypes.Values);
			await WriteEntitiesAsync<Location>(xmlWriter, @"Location", locations.Values);
			await WriteEntitiesAsync<HeaderConfiguration>(xmlWriter, @"HeaderConfiguration", headerConfigurations.Values);

			// Link names come from the field names through nameof, here and in ReadLink. Renaming
			// a field means links in existing files no longer match and are dropped on load.
			WriteLinks(xmlWriter, nameof(userForLogin), userForLogin);
			WriteLinks(xmlWriter, nameof(clientForUser), clientForUser);
			WriteLinks(xmlWriter, nameof(clientSettingsForClient), clientSettingsForClient);
			WriteLinks(xmlWriter, nameof(labelsForClient), labelsForClient);
			WriteLinks(xmlWriter, nameof(contactInfoForUser), contactInfoForUser);
			WriteLinks(xmlWriter, nameof(documentTypeForUser), documentTypeForUser);
			WriteLinks(xmlWriter, nameof(locationForUser), locationForUser);
			// A list is flattened to one Link per item. A client with [H1, H2] writes two Links
			// From that client, and AddToList rebuilds the list in file order.
			WriteLinks(xmlWriter, nameof(headerConfigurationsForClient), headerConfigurationsForClient.SelectMany(i => i.Value.Select(j => new KeyValuePair<Uri, Uri>(i.Key, j))));
			WriteLinks(xmlWriter, nameof(locationsForClient), locationsForClient.SelectMany(i => i.Value.Select(j => new KeyValuePair<Uri, Uri>(i.Key, j))));

			xmlWriter.WriteEndElement();
		}

		private async Task WriteEntitiesAsync<T>(XmlWriter xmlWriter, string localName, IEnumerable<T> entities)
		{
			foreach (var entity in entities)
			{
				xmlWriter.WriteStartElement(localName, DatabaseXmlObjectSerializer.NAMESPACE_Database);
				await ((IXmlSerializer<T>)serializer).SerializeAsync(entity, xmlWriter);
			}
		}

		/// <summary>
		/// A link is written as a Link element naming the link, the id it starts from and the id it
		/// leads to.
		/// </summary>
		private static void WriteLinks(XmlWriter xmlWriter, string name, IEnumerable<KeyValuePair<Uri, Uri>> links)
		{
			foreach (var link in links)
			{
				xmlWriter.WriteStartElement(LINK, DatabaseXmlObjectSerializer.NAMESPACE_Database);
				xmlWriter.WriteAttributeString(@"Name", name);
				xmlWriter.WriteAttributeString(@"From", link.Key.ToString());
				xmlWriter.WriteAttributeString(@"To", link.Value.ToString());
				xmlWriter.WriteEndElement();
			}
		}

		private async Task LoadAsync()
		{
			using (var crypto = encryptionSinkWithoutSalt.CreateCryptoProvider(databaseFilePath))
			using (var fileStream = new FileStream(databaseFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var decryptor = crypto.CreateDecryptor())
			using (var cryptoStream = decryptor.GetDecryptingStream(fileStream).Wrap())
			using (var xmlReader = XmlReader.Create(cryptoStream, new XmlReaderSettings { Async = true }))
			{
				await xmlReader.MoveToContentAsync();
				// IsEmptyElement is taken before Read moves off the root. An empty root element
				// holds no data.
				bool wasEmptyElement = xmlReader.IsEmptyElement;
				if (!xmlReader.Read() || wasEmptyElement)
				{
					return;
				}

				// Ends at the root's end tag or at the end of the stream, where MoveToContentAsync
				// no longer returns Element.
				while (await xmlReader.MoveToContentAsync() == XmlNodeType.Element)
				{
					if (xmlReader.NamespaceURI != DatabaseXmlObjectSerializer.NAMESPACE_Database)
					{
						await xmlReader.SkipAsync();
						continue;
					}

					switch (xmlReader.LocalName)
					{
						case @"Login": await ReadEntityAsync(xmlReader, logins); break;
						case @"User": await ReadEntityAsync(xmlReader, users); break;
						case @"Client": await ReadEntityAsync(xmlReader, clients); break;
						case @"ClientSettings": await ReadEntityAsync(xmlReader, clientSettings); break;
						case @"Labels": await ReadEntityAsync(xmlReader, labels); break;
						case @"ContactInfo": await ReadEntityAsync(xmlReader, contactInfos); break;
						case @"DocumentType": await ReadEntityAsync(xmlReader, documentTypes); break;
						case @"Location": await ReadEntityAsync(xmlReader, locations); break;
						case @"HeaderConfiguration": await ReadEntityAsync(xmlReader, headerConfigurations); break;
						case LINK: ReadLink(xmlReader); break;
						// Unknown elements are skipped, so a file holding more tables than this
						// reader knows still loads.
						default: await xmlReader.SkipAsync(); break;
					}
				}
			}
		}

		private async Task ReadEntityAsync<T>(XmlReader xmlReader, Dictionary<Uri, T> entities) where T : IEntity
		{
			var entity = await ((IXmlSerializer<T>)serializer).DeserializeAsync(xmlReader);
			// An entity read without an id is dropped.
			if (entity.Id != null)
			{
				entities[entity.Id] = entity;
			}
		}

		private void ReadLink(XmlReader xmlReader)
		{
			var name = xmlReader.GetAttribute(@"Name");
			var from = new Uri(xmlReader.GetAttribute(@"From"));
			var to = new Uri(xmlReader.GetAttribute(@"To"));
			// Skip moves past the Link element so the loop sees the next sibling. The attributes
			// are read first because they are gone once the reader moves.
			xmlReader.Skip();

			// An unknown link name is ignored without error.
			switch (name)
			{
				case nameof(userForLogin): userForLogin[from] = to; break;
				case nameof(clientForUser): clientForUser[from] = to; break;
				case nameof(clientSettingsForClient): clientSettingsForClient[from] = to; break;
				case nameof(labelsForClient): labelsForClient[from] = to; break;
				case nameof(contactInfoForUser): contactInfoForUser[from] = to; break;
				case nameof(documentTypeForUser): documentTypeForUser[from] = to; break;
				case nameof(locationForUser): locationForUser[from] = to; break;
				case nameof(headerConfigurationsForClient): AddToList(headerConfigurationsForClient, from, to); break;
				case nameof(locationsForClient): AddToList(locationsForClient, from, to); break;
			}
		}

		private static void AddToList(Dictionary<Uri, List<Uri>> links, Uri from, Uri to)
		{
			if (!links.TryGetValue(from, out var ids))
			{
				links[from] = ids = new List<Uri>();
			}
			ids.Add(to);
		}

		#endregion
	}
}
