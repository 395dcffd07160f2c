// Stand-in for the ShadowSync server, which can't be had here: a small HTTP server that answers
// the calls of 014's ServiceProxy on a loopback prefix, with its data held in memory and seeded
// from a data file. Resources are Atom entries and feeds written with 016's AtomXmlSerializer and
// the project's model serializers; tokens are issued and checked with the flows and validators of
// 005 and 008.
//
//   mono ShadowSyncServer.exe --prefix http://127.0.0.1:8085/ShadowSync/ --data ShadowSyncData.xml
using Solridex.Atom;
using Solridex.Atom.Serializer;
using Solridex.Atom.Visitors;
using Solridex.Core;
using Solridex.Model.HeaderConfiguration;
using Solridex.ShadowSync.Model;
using Solridex.ShadowSync.Model.Serializers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace ShadowSyncServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefix = null;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--prefix":
                        prefix = args[i + 1];
                        break;
                    case "--data":
                        data = args[i + 1];
                        break;
                }
            }

            if (prefix == null || data == null)
            {
                Console.Error.WriteLine("Usage: ShadowSyncServer --prefix http://127.0.0.1:8085/ShadowSync/ --data <data file>");
                return 2;
            }

            using (Server.StartAsync(prefix, data).GetAwaiter().GetResult())
            {
                Console.WriteLine("ShadowSync stand-in listening on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }

    /// <summary>
    /// What a handler gets: the request, the values its route captured and who sent it.
    /// </summary>
    internal class Call
    {
        public HttpRequestMessage Request { get; set; }
        public Uri Url { get; set; }
        public Match Match { get; set; }
        public Principal Principal { get; set; }

        public string this[string name] => Match.Groups[name].Value;

        public int Number(string name) => int.Parse(Match.Groups[name].Value);
    }

    /// <summary>
    /// Who a token was issued to: a signed-in user, or a device.
    /// </summary>
    internal class Principal
    {
        public UserRecord User { get; set; }
        public DeviceRecord Device { get; set; }
    }

    /// <summary>
    /// The HTTP side: the listener, the routes and the helpers that write and read Atom. Requests
    /// are served one at a time, so the data needs no locks.
    /// </summary>
    public partial class Server : IDisposable
    {
        private const string AtomMediaType = "application/atom+xml";

        private readonly HttpListener listener = new HttpListener();
        private readonly List<(HttpMethod Method, Regex Path, bool Anonymous, Func<Call, Task<HttpResponseMessage>> Handle)> routes = new List<(HttpMethod, Regex, bool, Func<Call, Task<HttpResponseMessage>>)>();
        private readonly XmlModelObjectSerializer modelSerializer = new XmlModelObjectSerializer();
        private readonly HeaderConfigurationSerializer headerConfigurationSerializer = new HeaderConfigurationSerializer();
        private Store store;

        public static async Task<Server> StartAsync(string prefix, string dataPath)
        {
            var server = new Server { store = await Store.LoadAsync(dataPath, new Uri(prefix)) };
            server.MapRoutes();
            server.listener.Prefixes.Add(prefix);
            server.listener.Start();
            server.ListenAsync();
            return server;
        }

        public void Dispose()
        {
            listener.Close();
            randomNumberGenerator.Dispose();
        }

        private void Map(HttpMethod method, string pattern, Func<Call, Task<HttpResponseMessage>> handle, bool anonymous = false)
        {
            routes.Add((method, new Regex("^" + pattern + "$"), anonymous, handle));
        }

        private void MapRoutes()
        {
            var client = Regex.Escape(store.Base.MakeRelativeUri(store.Client.Id).ToString());
            const string user = @"Users/(?<user>\d+)";

            Map(HttpMethod.Get, "", GetServiceRootAsync, anonymous: true);
            MapOAuthRoutes();

            Map(HttpMethod.Get, user, GetUserAsync);
            Map(HttpMethod.Get, user + "/DocumentTypes", GetUserDocumentTypesAsync);
            Map(HttpMethod.Get, user + "/Locations", GetUserLocationsAsync);
            Map(HttpMethod.Get, user + "/ProxyUsers", GetProxyUsersAsync);
            Map(HttpMethod.Get, user + "/Dictations", GetUserDictationsAsync);
            Map(HttpMethod.Get, user + "/Settings", GetUserSettingsAsync);
            Map(HttpMethod.Put, user + "/Password", PutPasswordAsync);
            Map(HttpMethod.Get, user + "/Appointments", GetAppointmentsAsync);
            Map(HttpMethod.Get, user + "/DictationTemplates", GetDictationTemplatesAsync);
            Map(HttpMethod.Get, user + "/Resources", GetResourcesAsync);
            Map(HttpMethod.Get, user + "/ContactInfo", GetContactInfoAsync);
            Map(HttpMethod.Put, user + "/ContactInfo", PutContactInfoAsync);
            Map(HttpMethod.Get, user + "/ContactInfo/EmailVerification", GetEmailVerificationAsync);
            Map(HttpMethod.Put, user + "/ContactInfo/EmailVerification", PutEmailVerificationAsync);

            Map(HttpMethod.Get, client, GetClientAsync);
            Map(HttpMethod.Get, client + "/DocumentTypeGroups", GetDocumentTypeGroupsAsync);
            Map(HttpMethod.Get, client + "/DocumentTypeLocations", GetDocumentTypeLocationsAsync);
            Map(HttpMethod.Get, client + "/Settings", GetClientSettingsAsync);
            Map(HttpMethod.Get, client + "/Labels", GetClientLabelsAsync);
            Map(HttpMethod.Get, client + "/SupportInformation", GetSupportInformationAsync);
            Map(HttpMethod.Get, client + "/PasswordComplexitySettings", GetPasswordComplexitySettingsAsync);
            Map(HttpMethod.Get, client + "/DocumentTypes", GetDocumentTypesAsync);
            Map(HttpMethod.Get, client + "/UsersDefaultDocumentTypes", GetUsersDefaultDocumentTypesAsync);
            Map(HttpMethod.Get, client + "/Locations", GetLocationsAsync);
            Map(HttpMethod.Get, client + "/HeaderConfigurations", GetHeaderConfigurationsAsync);
            Map(HttpMethod.Post, client + "/HeaderConfigurations/Search", PostHeaderConfigurationSearchAsync);
            Map(HttpMethod.Post, client + "/Artifacts/Search", PostArtifactSearchAsync);
            Map(HttpMethod.Post, client + "/DocumentTemplates/Search", PostDocumentTemplateSearchAsync);
            Map(HttpMethod.Get, @"HeaderConfigurations/(?<n>\d+)", GetHeaderConfigurationAsync);
            Map(HttpMethod.Get, @"DocumentTemplates/(?<n>\d+)", GetDocumentTemplateAsync);
            Map(HttpMethod.Get, @"DocumentTemplates/(?<n>\d+)/Content", GetDocumentTemplateContentAsync);
            Map(HttpMethod.Post, "Workflow/Search", PostWorkflowSearchAsync);

            Map(HttpMethod.Get, @"Patients/(?<n>\d+)", GetPatientAsync);
            Map(HttpMethod.Get, @"Visits/(?<n>\d+)", GetVisitAsync);
            Map(HttpMethod.Get, @"Visits/(?<n>\d+)/Associates", GetVisitAssociatesAsync);
            Map(HttpMethod.Get, @"Orders/(?<n>\d+)", GetOrderAsync);

            const string transcription = @"Transcriptions/(?<t>\d+)";
            Map(HttpMethod.Get, transcription, GetTranscriptionAsync);
            Map(HttpMethod.Get, transcription + "/Associates", GetTranscriptionAssociatesAsync);
            Map(HttpMethod.Get, transcription + "/Signatures", GetTranscriptionSignaturesAsync);
            Map(HttpMethod.Get, transcription + "/Tags", GetTranscriptionTagsAsync);
            Map(HttpMethod.Get, transcription + "/Comment", GetTranscriptionCommentAsync);
            Map(HttpMethod.Get, transcription + @"/Formats/(?<f>\d+)", GetTranscriptionFormatAsync);
            Map(HttpMethod.Get, transcription + @"/Formats/(?<f>\d+)/File", GetTranscriptionFileAsync);
            Map(HttpMethod.Get, transcription + "/Formats/Xps", GetTranscriptionXpsFormatAsync);
            Map(HttpMethod.Get, transcription + "/Formats/Xps/File", GetTranscriptionXpsFileAsync);

            Map(HttpMethod.Post, "Devices", PostDeviceAsync, anonymous: true);
            Map(HttpMethod.Get, @"Devices/(?<d>\d+)", GetDeviceAsync);
            Map(HttpMethod.Put, @"Devices/(?<d>\d+)", PutDeviceAsync);
            Map(HttpMethod.Get, @"Devices/(?<d>\d+)/Folders", GetDeviceFoldersAsync);
            Map(HttpMethod.Post, @"Devices/(?<d>\d+)/Folders", PostDeviceFolderAsync);
            Map(HttpMethod.Delete, @"Devices/(?<d>\d+)/Folders", DeleteDeviceFoldersAsync);
            Map(HttpMethod.Get, @"Folders/(?<f>\d+)/Folders", GetSubFoldersAsync);
            Map(HttpMethod.Post, @"Folders/(?<f>\d+)/Folders", PostSubFolderAsync);
            Map(HttpMethod.Post, @"Folders/(?<f>\d+)/Options", PostFolderOptionAsync);
            Map(HttpMethod.Post, @"Devices/(?<d>\d+)/Dictations", PostDictationAsync);
            Map(HttpMethod.Get, @"Dictations/(?<n>\d+)", GetDictationAsync);
            Map(HttpMethod.Put, @"Dictations/(?<n>\d+)/Audio", PutDictationAudioAsync);
            Map(HttpMethod.Get, @"Dictations/(?<n>\d+)/Transcription", GetDictationTranscriptionAsync);

            Map(HttpMethod.Post, "Tickets", PostTicketAsync);
            Map(HttpMethod.Get, @"Tickets/(?<n>\d+)", GetTicketAsync);
            Map(HttpMethod.Get, @"Tickets/(?<n>\d+)/Replies", GetTicketRepliesAsync);
            Map(HttpMethod.Get, @"Tickets/(?<n>\d+)/Attachments", GetTicketAttachmentsAsync);
            Map(HttpMethod.Post, @"Tickets/(?<n>\d+)/Attachments", PostTicketAttachmentAsync);
            Map(HttpMethod.Get, @"Tickets/(?<n>\d+)/Attachments/(?<a>\d+)", GetTicketAttachmentFileAsync);
            Map(HttpMethod.Put, @"Tickets/(?<n>\d+)/Attachments/(?<a>\d+)", PutTicketAttachmentFileAsync);
            Map(HttpMethod.Post, "Notifications", PostNotificationAsync);

            Map(HttpMethod.Get, @"Program/(?<p>\d+)", GetProgramAsync, anonymous: true);
            Map(HttpMethod.Get, @"Program/(?<p>\d+)/Version/(?<v>\d+)", GetProgramVersionAsync, anonymous: true);
            Map(HttpMethod.Get, @"Program/(?<p>\d+)/VersionNumber/(?<number>[^/]+)", GetProgramVersionNumberAsync, anonymous: true);
        }

        private async void ListenAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }

                try
                {
                    using (var request = await ToRequestMessageAsync(context.Request))
                    using (var response = await HandleAsync(request))
                    {
                        await WriteResponseAsync(response, context.Response);
                    }
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception);
                    context.Response.Abort();
                }
            }
        }

        /// <summary>
        /// Finds the route of the request, checks its token and runs its handler. An unknown
        /// address is 404, a known one with another method 405, a missing or refused token 401.
        /// </summary>
        private async Task<HttpResponseMessage> HandleAsync(HttpRequestMessage request)
        {
            var path = Uri.UnescapeDataString(request.RequestUri.AbsolutePath);
            var basePath = store.Base.AbsolutePath;
            if (!path.StartsWith(basePath, StringComparison.Ordinal) && path + "/" != basePath)
            {
                return Text(HttpStatusCode.NotFound, "Not found");
            }
            path = path.Length > basePath.Length ? path.Substring(basePath.Length) : string.Empty;

            var matches = routes.Select(i => (Route: i, Match: i.Path.Match(path))).Where(i => i.Match.Success).ToList();
            if (matches.Count == 0)
            {
                return Text(HttpStatusCode.NotFound, "Not found");
            }

            var (route, match) = matches.FirstOrDefault(i => i.Route.Method == request.Method);
            if (route.Handle == null)
            {
                return Text(HttpStatusCode.MethodNotAllowed, "Method not allowed");
            }

            var call = new Call { Request = request, Url = store.Url(path), Match = match };
            if (!route.Anonymous && (call.Principal = Authenticate(request)) == null)
            {
                return Text(HttpStatusCode.Unauthorized, "A valid session token is required");
            }

            try
            {
                return await route.Handle(call);
            }
            catch (Exception exception) when (exception is XmlException || exception is InvalidOperationException || exception is FormatException)
            {
                return Text(HttpStatusCode.BadRequest, exception.Message);
            }
            catch (Exception exception)
            {
                return Text(HttpStatusCode.InternalServerError, exception.Message);
            }
        }

        private static async Task<HttpRequestMessage> ToRequestMessageAsync(HttpListenerRequest listenerRequest)
        {
            var request = new HttpRequestMessage(new HttpMethod(listenerRequest.HttpMethod), listenerRequest.Url);

            var body = new MemoryStream();
            await listenerRequest.InputStream.CopyToAsync(body);
            request.Content = new ByteArrayContent(body.ToArray());

            foreach (string name in listenerRequest.Headers)
            {
                var value = listenerRequest.Headers[name];
                if (!request.Headers.TryAddWithoutValidation(name, value))
                {
                    request.Content.Headers.TryAddWithoutValidation(name, value);
                }
            }
            return request;
        }

        private static async Task WriteResponseAsync(HttpResponseMessage response, HttpListenerResponse listenerResponse)
        {
            listenerResponse.StatusCode = (int)response.StatusCode;
            foreach (var header in response.Headers)
            {
                if (header.Key == "Location")
                {
                    listenerResponse.RedirectLocation = response.Headers.Location.OriginalString;
                }
                else
                {
                    listenerResponse.Headers.Add(header.Key, string.Join(", ", header.Value));
                }
            }

            var bytes = response.Content == null ? new byte[0] : await response.Content.ReadAsByteArrayAsync();
            if (response.Content?.Headers.ContentType != null)
            {
                listenerResponse.ContentType = response.Content.Headers.ContentType.ToString();
            }
            listenerResponse.ContentLength64 = bytes.Length;
            await listenerResponse.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            listenerResponse.Close();
        }

        /// <summary>
        /// The service root: where the OAuth endpoints, the legacy login and the device lookup lie.
        /// </summary>
        private Task<HttpResponseMessage> GetServiceRootAsync(Call call)
        {
            return AtomAsync(Feed(store.Base, "ShadowSync", new Entry[0],
                Related("OAuth", "OAuth/"),
                Related("Login", "Login"),
                Related("Devices", "Devices")));
        }

        private static HttpResponseMessage Text(HttpStatusCode statusCode, string text)
        {
            return new HttpResponseMessage(statusCode) { Content = new StringContent(text, new UTF8Encoding(false), "text/plain") };
        }

        private static HttpResponseMessage Bytes(byte[] bytes, string mediaType)
        {
            var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(bytes) };
            response.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(mediaType);
            return response;
        }

        private static HttpResponseMessage NotFound() => Text(HttpStatusCode.NotFound, "Not found");

        private static async Task<HttpResponseMessage> AtomAsync(Document document, HttpStatusCode statusCode = HttpStatusCode.OK, Uri location = null)
        {
            var stream = new MemoryStream();
            using (var xmlWriter = XmlWriter.Create(stream, new XmlWriterSettings { Async = true, Encoding = new UTF8Encoding(false) }))
            {
                await new AtomXmlSerializer().SerializeAsync(document, xmlWriter);
            }

            var response = new HttpResponseMessage(statusCode) { Content = new ByteArrayContent(stream.ToArray()) };
            response.Content.Headers.ContentType = new MediaTypeHeaderValue(AtomMediaType) { CharSet = "utf-8" };
            response.Headers.Location = location;
            return response;
        }

        private static Entry Entry(Uri id, string title, Content content, params Link[] links)
        {
            return new Entry { Id = id, Title = title, Author = new Person("ShadowSync"), Content = content, Links = links.Where(i => i != null).ToList() };
        }

        private static Feed Feed(Uri id, string title, IEnumerable<Entry> entries, params Link[] links)
        {
            return new Feed { Id = id, Title = title, Author = new Person("ShadowSync"), Entries = entries.ToList(), Links = links.ToList() };
        }

        private Link Related(string title, string relative) => new Link(store.Url(relative), "related", title);

        private Content Model<T>(T item, string elementName) => Solridex.Atom.Content.Create(item, (IXmlSerializer<T>)modelSerializer, elementName, Schema.ModelNamespace);

        private Content HeaderModel<T>(T item, string elementName) => Solridex.Atom.Content.Create(item, (IXmlSerializer<T>)headerConfigurationSerializer, elementName, HeaderConfigurationSerializer.NAMESPACE_HeaderConfiguration);

        private static async Task<Entry> ReadEntryAsync(HttpRequestMessage request)
        {
            IXmlSerializer<Entry> serializer = new AtomXmlSerializer();
            using (var xmlReader = XmlReader.Create(new StringReader(await request.Content.ReadAsStringAsync()), new XmlReaderSettings { Async = true }))
            {
                return await serializer.DeserializeAsync(xmlReader);
            }
        }

        /// <summary>
        /// The model inside a posted or put Atom entry; throws when the entry holds none.
        /// </summary>
        private async Task<T> ReadContentAsync<T>(HttpRequestMessage request, IXmlSerializer<T> serializer = null)
            where T : class
        {
            var entry = await ReadEntryAsync(request);
            if (entry.Content == null)
            {
                throw new InvalidOperationException("The entry has no content");
            }
            return await entry.Content.ApplyVisitor(new XmlSerializerContentVisitor<T>(serializer ?? (IXmlSerializer<T>)modelSerializer));
        }
    }
}
