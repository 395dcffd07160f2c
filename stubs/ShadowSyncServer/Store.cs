// Stand-in for the ShadowSync server, which can't be had here: the data it holds in memory. It is
// seeded from the data file given on the command line (the model records in it are read with the
// project's own serializers) and takes what clients post and put.
using Solridex.Core;
using Solridex.Model.HeaderConfiguration;
using Solridex.ShadowSync.Model;
using Solridex.ShadowSync.Model.Serializers;
using Solridex.ShadowSync.OAuth2.Validation.CodeFlow;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace ShadowSyncServer
{
    /// <summary>
    /// Holds the server's data in memory, seeded by LoadAsync from an XML file in which every
    /// "{base}" becomes the base address and every "{today}" today's date as yyyy-MM-dd. Each
    /// top-level element is handled in file order by its local name: attributes fill settings and
    /// lists directly, while nested model records go through the model or header-configuration
    /// serializer, a missing child giving the default value; an unknown name throws. A User's
    /// Locked attribute of 0 locks it for good and n locks it n minutes past load. Templates are
    /// numbered from 1 in file order, and NextNumber counts upward from 1.
    /// </summary>
    internal class UserRecord
    {
        public ClientUser User { get; set; }
        public string Password { get; set; }
        public bool PasswordExpired { get; set; }
        public DateTimeOffset? LockedUntil { get; set; }
        public int FailedLogins { get; set; }
        public ClientUserSettings Settings { get; set; }
        public ClientUserContactInfo ContactInfo { get; set; }
        public string EmailVerification { get; set; }
        public List<Uri> Locations { get; set; }
        public List<Uri> ProxyUsers { get; set; }
        public List<Uri> Resources { get; set; }
        public Uri DefaultDocumentType { get; set; }
    }

    internal class TemplateRecord
    {
        public int Number { get; set; }
        public string Title { get; set; }
        public string MediaType { get; set; }
        public string Content { get; set; }
        public DocumentTemplateInfo Info { get; set; }
    }

    internal class TranscriptionRecord
    {
        public Transcription Transcription { get; set; }
        public List<Associate> Associates { get; set; } = new List<Associate>();
        public List<Authentication> Signatures { get; set; } = new List<Authentication>();
        public List<TranscriptionTag> Tags { get; set; } = new List<TranscriptionTag>();
        public List<(string Title, string MediaType, string Content)> Formats { get; set; } = new List<(string, string, string)>();
    }

    internal class DeviceRecord
    {
        public int Number { get; set; }
        public Device Device { get; set; }
        public List<DeviceFolder> Folders { get; } = new List<DeviceFolder>();
    }

    internal class DictationRecord
    {
        public DictationInfo Info { get; set; }
        public byte[] Audio { get; set; }
        public string AudioType { get; set; }
        public int? TranscriptionId { get; set; }
    }

    internal class TicketRecord
    {
        public Ticket Ticket { get; set; }
        public List<(TicketAttachment Attachment, byte[] Bytes, string MediaType)> Attachments { get; } = new List<(TicketAttachment, byte[], string)>();
    }

    internal class Store
    {
        private readonly XmlModelObjectSerializer modelSerializer = new XmlModelObjectSerializer();
        private readonly HeaderConfigurationSerializer headerConfigurationSerializer = new HeaderConfigurationSerializer();

        public Uri Base { get; private set; }
        public TimeSpan AccessTokenLifetime { get; private set; }
        public TimeSpan RefreshTokenLifetime { get; private set; }
        public TimeSpan CodeLifetime { get; private set; }
        public List<ShadowSyncAuthorizeRequestClientData> OAuthClients { get; } = new List<ShadowSyncAuthorizeRequestClientData>();

        public Client Client { get; private set; }
        public int MaxFailedLogins { get; private set; }
        public int LockoutMinutes { get; private set; }
        public ClientSettings ClientSettings { get; private set; }
        public ClientLabels ClientLabels { get; private set; }
        public ClientSupportInformation SupportInformation { get; private set; }
        public PasswordComplexitySettings PasswordRules { get; private set; }

        public List<UserRecord> Users { get; } = new List<UserRecord>();
        public List<DocumentType> DocumentTypes { get; } = new List<DocumentType>();
        public List<UriKeyValueConstruct> DocumentTypeLocations { get; } = new List<UriKeyValueConstruct>();
        public List<DocumentTypeGroup> DocumentTypeGroups { get; } = new List<DocumentTypeGroup>();
        public List<Location> Locations { get; } = new List<Location>();
        public List<Resource> Resources { get; } = new List<Resource>();
        public List<(SelectionCriteria Criteria, Configuration Configuration)> HeaderConfigurations { get; } = new List<(SelectionCriteria, Configuration)>();
        public List<Patient> Patients { get; } = new List<Patient>();
        public List<PatientVisit> Visits { get; } = new List<PatientVisit>();
        public Dictionary<Uri, List<Associate>> VisitAssociates { get; } = new Dictionary<Uri, List<Associate>>();
        public List<PatientOrder> Orders { get; } = new List<PatientOrder>();
        public List<TemplateRecord> Templates { get; } = new List<TemplateRecord>();
        public List<TranscriptionRecord> Transcriptions { get; } = new List<TranscriptionRecord>();
        public List<(int Id, Solridex.ShadowSync.Model.Program Program, string Required, List<ProgramVersion> Versions, List<string> Downloads)> Programs { get; } = new List<(int, Solridex.ShadowSync.Model.Program, string, List<ProgramVersion>, List<string>)>();

        public List<DeviceRecord> Devices { get; } = new List<DeviceRecord>();
        public List<DictationRecord> Dictations { get; } = new List<DictationRecord>();
        public List<TicketRecord> Tickets { get; } = new List<TicketRecord>();
        public List<Notification> Notifications { get; } = new List<Notification>();

        private int nextNumber = 1;

        /// <summary>
        /// A number not handed out before, for devices, folders, dictations and tickets.
        /// </summary>
        public int NextNumber() => nextNumber++;

        public Uri Url(string relative) => new Uri(Base, relative);

        public UserRecord FindUser(Uri id) => Users.FirstOrDefault(i => i.User.Id == id);

        public static async Task<Store> LoadAsync(string path, Uri baseAddress)
        {
            var store = new Store { Base = baseAddress };
            var root = XDocument.Parse(File.ReadAllText(path).Replace("{base}", baseAddress.ToString()).Replace("{today}", DateTime.Today.ToString("yyyy-MM-dd"))).Root;

            foreach (var element in root.Elements())
            {
                await store.LoadAsync(element);
            }
            return store;
        }

        private async Task LoadAsync(XElement element)
        {
            XNamespace s = Schema.ModelNamespace;
            XNamespace hc = HeaderConfigurationSerializer.NAMESPACE_HeaderConfiguration;

            switch (element.Name.LocalName)
            {
                case "Tokens":
                    AccessTokenLifetime = TimeSpan.FromSeconds((int)element.Attribute("AccessTokenLifetime"));
                    RefreshTokenLifetime = TimeSpan.FromSeconds((int)element.Attribute("RefreshTokenLifetime"));
                    CodeLifetime = TimeSpan.FromSeconds((int)element.Attribute("CodeLifetime"));
                    break;
                case "OAuthClient":
                    OAuthClients.Add(new ShadowSyncAuthorizeRequestClientData
                    {
                        ClientId = (string)element.Attribute("Id"),
                        Redirects = Split(element, "Redirects").Select(i => new Uri(i)).ToList(),
                        Scopes = Split(element, "Scopes"),
                    });
                    break;
                case "Client":
                    MaxFailedLogins = (int)element.Attribute("MaxFailedLogins");
                    LockoutMinutes = (int)element.Attribute("LockoutMinutes");
                    Client = await ReadAsync<Client>(element.Element(s + "Client"));
                    ClientSettings = await ReadAsync<ClientSettings>(element.Element(s + "ClientSettings"));
                    ClientLabels = await ReadAsync<ClientLabels>(element.Element(s + "ClientLabels"));
                    SupportInformation = await ReadAsync<ClientSupportInformation>(element.Element(s + "ClientSupportInformation"));
                    PasswordRules = await ReadAsync<PasswordComplexitySettings>(element.Element(s + "PasswordComplexitySettings"));
                    break;
                case "User":
                    var locked = (int?)element.Attribute("Locked");
                    Users.Add(new UserRecord
                    {
                        User = await ReadAsync<ClientUser>(element.Element(s + "ClientUser")),
                        Password = (string)element.Attribute("Password"),
                        PasswordExpired = (bool?)element.Attribute("PasswordExpired") ?? false,
                        LockedUntil = locked == null ? (DateTimeOffset?)null : locked == 0 ? DateTimeOffset.MaxValue : DateTimeOffset.Now.AddMinutes(locked.Value),
                        Settings = await ReadAsync<ClientUserSettings>(element.Element(s + "ClientUserSettings")),
                        ContactInfo = await ReadAsync<ClientUserContactInfo>(element.Element(s + "ClientUserContactInfo")) ?? new ClientUserContactInfo(),
                        EmailVerification = (string)element.Attribute("Email"),
                        Locations = Split(element, "Locations").Select(i => new Uri(i)).ToList(),
                        ProxyUsers = Split(element, "ProxyUsers").Select(i => new Uri(i)).ToList(),
                        Resources = Split(element, "Resources").Select(i => new Uri(i)).ToList(),
                        DefaultDocumentType = element.Attribute("DefaultDocumentType") is XAttribute defaultDocumentType ? new Uri(defaultDocumentType.Value) : null,
                    });
                    break;
                case "DocumentType":
                    var documentType = await ReadAsync<DocumentType>(element.Element(s + "DocumentType"));
                    DocumentTypes.Add(documentType);
                    DocumentTypeLocations.AddRange(Split(element, "Locations").Select(i => new UriKeyValueConstruct { Key = documentType.Id, Value = new Uri(i) }));
                    break;
                case "DocumentTypeGroup":
                    DocumentTypeGroups.Add(await ReadAsync<DocumentTypeGroup>(element));
                    break;
                case "Location":
                    Locations.Add(await ReadAsync<Location>(element));
                    break;
                case "Resource":
                    Resources.Add(await ReadAsync<Resource>(element));
                    break;
                case "HeaderConfiguration":
                    HeaderConfigurations.Add((
                        await ReadAsync<SelectionCriteria>(element.Element(hc + "SelectionCriteria"), headerConfigurationSerializer),
                        await ReadAsync<Configuration>(element.Element(hc + "Configuration"), headerConfigurationSerializer)));
                    break;
                case "Patient":
                    Patients.Add(await ReadAsync<Patient>(element));
                    break;
                case "Visit":
                    var visit = await ReadAsync<PatientVisit>(element.Element(s + "PatientVisit"));
                    Visits.Add(visit);
                    VisitAssociates[visit.Id] = await ReadAllAsync<Associate>(element.Elements(s + "Associate"));
                    break;
                case "PatientOrder":
                    Orders.Add(await ReadAsync<PatientOrder>(element));
                    break;
                case "Template":
                    Templates.Add(new TemplateRecord
                    {
                        Number = Templates.Count + 1,
                        Title = (string)element.Attribute("Title"),
                        MediaType = (string)element.Attribute("MediaType"),
                        Content = (string)element.Attribute("Content"),
                        Info = await ReadAsync<DocumentTemplateInfo>(element.Element(s + "DocumentTemplateInfo")),
                    });
                    break;
                case "Transcription":
                    Transcriptions.Add(new TranscriptionRecord
                    {
                        Transcription = await ReadAsync<Transcription>(element.Element(s + "Transcription")),
                        Associates = await ReadAllAsync<Associate>(element.Elements(s + "Associate")),
                        Signatures = await ReadAllAsync<Authentication>(element.Elements(s + "Authentication")),
                        Tags = await ReadAllAsync<TranscriptionTag>(element.Elements(s + "TranscriptionTag")),
                        Formats = element.Elements("Format").Select(i => ((string)i.Attribute("Title"), (string)i.Attribute("MediaType"), (string)i.Attribute("Content"))).ToList(),
                    });
                    break;
                case "Program":
                    Programs.Add((
                        (int)element.Attribute("Id"),
                        await ReadAsync<Solridex.ShadowSync.Model.Program>(element.Element(s + "Program")),
                        (string)element.Attribute("Required"),
                        await ReadAllAsync<ProgramVersion>(element.Elements(s + "ProgramVersion")),
                        element.Elements(s + "ProgramVersion").Select(i => (string)i.Attribute("Download")).ToList()));
                    break;
                default:
                    throw new InvalidOperationException("Unknown element in the data file: " + element.Name);
            }
        }

        private static List<string> Split(XElement element, string attributeName)
        {
            return ((string)element.Attribute(attributeName) ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private async Task<List<T>> ReadAllAsync<T>(IEnumerable<XElement> elements)
        {
            var items = new List<T>();
            foreach (var element in elements)
            {
                items.Add(await ReadAsync<T>(element));
            }
            return items;
        }

        private Task<T> ReadAsync<T>(XElement element) => ReadAsync(element, (IXmlSerializer<T>)this.modelSerializer);

        private static async Task<T> ReadAsync<T>(XElement element, IXmlSerializer<T> serializer)
        {
            if (element == null)
            {
                return default(T);
            }

            using (var xmlReader = XmlReader.Create(new StringReader(element.ToString()), new XmlReaderSettings { Async = true }))
            {
                await xmlReader.MoveToContentAsync();
                return await serializer.DeserializeAsync(xmlReader);
            }
        }
    }
}
