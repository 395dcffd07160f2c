using Solridex.Core;
using Solridex.InSync.ServiceProxy.Channels;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ServiceProxy.Extensions;
using Solridex.Model.HeaderConfiguration;
using Solridex.OAuth2;
using Solridex.OAuth2.Flows;
using Solridex.ShadowSync.Model.Serializers;
using Solridex.ShadowSync.OAuth2;
using Solridex.ShadowSync.OAuth2.Flows.CodeFlow;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Atom = Solridex.Atom;

namespace Solridex.InSync.ServiceProxy
{
    /// <summary>
    /// The client of the ShadowSync service. InitializeAsync reads the service root; every other
    /// address comes from links of earlier responses. Requests go through two shared HttpClients,
    /// one that follows redirects and one that doesn't.
    /// </summary>
    public partial class ServiceProxy : IDisposable
    {
        internal const string AtomMediaType = "application/atom+xml";
        internal const string TextXmlMediaType = "text/xml";
        internal const string TextPlainMediaType = "text/plain";
        internal const string ApplicationXmlMediaType = "application/xml";

        /// <summary>
        /// The response header that carries the session key issued by the legacy login and by the
        /// device lookup.
        /// </summary>
        internal const string SessionKeyHeaderName = "Solridex-Session";

        private enum Category
        {
            Method
        }

        private readonly TraceSource traceSource;
        private readonly HttpClient sharedHttpClient;
        private readonly HttpClient sharedHttpClientNoRedirect;
        private readonly RandomNumberGenerator randomNumberGenerator;
        private readonly XmlModelObjectSerializer shadowSyncSerializer;
        private readonly HeaderConfigurationSerializer headerConfigurationSerializer;
        private readonly ContainerFactory containerFactory;

        private Uri serviceBaseURL;
        private Uri oauthURL;
        private Uri loginURL;
        private Uri devicesURL;

        public ServiceProxy()
        {
            this.traceSource = new TraceSource(GetType().FullName);
            this.sharedHttpClient = new HttpClient();
            this.sharedHttpClientNoRedirect = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            this.randomNumberGenerator = RandomNumberGenerator.Create();
            this.shadowSyncSerializer = new XmlModelObjectSerializer();
            this.headerConfigurationSerializer = new HeaderConfigurationSerializer();
            this.containerFactory = new ContainerFactory();
        }

        /// <summary>
        /// Reads the service root at baseAddress, an Atom document whose related links "OAuth",
        /// "Login" and "Devices" give the OAuth base (ending in "/", the "authorize" and "token"
        /// endpoints lie under it), the legacy login and the device lookup. Throws unless the root
        /// answers 200 with all three.
        /// </summary>
        public async Task InitializeAsync(Uri baseAddress)
        {
            traceSource.TraceEvent(TraceEventType.Start, (int)Category.Method, $"{nameof(InitializeAsync)}, baseAddress: {{0}}", baseAddress);
            try
            {
                this.serviceBaseURL = baseAddress;

                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseAddress))
                using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request))
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                    }

                    var links = (await response.Content.GetAtomDocumentAsync()).Links;

                    this.oauthURL = links.GetRelatedLink("OAuth") ?? throw new InvalidOperationException("OAuth URI is null");
                    this.loginURL = links.GetRelatedLink("Login") ?? throw new InvalidOperationException("Login URI is null");
                    this.devicesURL = links.GetRelatedLink("Devices") ?? throw new InvalidOperationException("Devices URI is null");
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, (int)Category.Method);
            }
        }

        public void Dispose()
        {
            this.sharedHttpClient.Dispose();
            this.sharedHttpClientNoRedirect.Dispose();
            this.randomNumberGenerator.Dispose();
        }

        /// <summary>
        /// The browser step of the code flow. A random authorization id goes out as the state; the
        /// redirect back carries it, which is how TryParseAuthorizationResponseUri routes the reply
        /// to the waiting worker. Throws when the reply can't be read as a code flow response.
        /// </summary>
        private async Task<ICodeFlowAuthorizationResponse> AuthorizeAsync(
            string clientId,
            string codeChallenge,
            string codeChallengeMethod,
            Uri redirectURL,
            string loginHint,
            string version,
            string workstation,
            IAuthorizeChannelWorker authorizeChannelWorker,
            CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, (int)Category.Method, nameof(AuthorizeAsync));
            try
            {
                string authorizationId = this.randomNumberGenerator.GetRandomString(32, RandomStringRange.Base64URL);

                var authorizationRequest =
                    new ShadowSyncCodeFlowAuthorizationRequest
                    {
                        Endpoint = new Uri(this.oauthURL, "authorize"),
                        ClientId = clientId,
                        RedirectUri = redirectURL,
                        State = authorizationId,
                        Scopes = new List<string> { "shadowsync" },
                        CodeChallengeMethod = codeChallengeMethod,
                        CodeChallenge = codeChallenge,
                        LoginHint = loginHint,
                        Platform = "Windows",
                        Application = "InSync",
                        ApplicationVersion = version,
                        Workstation = workstation,
                    };

                var clientCodeFlow = ShadowSyncClientCodeFlow.Create();
                var authorizeChannel = new AuthorizeChannel(authorizeChannelWorker, authorizationId, cancellationToken);

                await authorizeChannel.SendAsync(await clientCodeFlow.GetAuthorizationRequestAsync(authorizationRequest));

                var result = await clientCodeFlow.GetAuthorizationResponseAsync(await authorizeChannel.ReceiveAsync());

                switch (result)
                {
                    case ChannelRequestResult<ICodeFlowAuthorizationResponse>.Success success:
                        return success.Request;
                    case ChannelRequestResult<ICodeFlowAuthorizationResponse>.Failure failure:
                        throw new InvalidOperationException("Authorize response invalid: " + failure.Reason);
                    default:
                        throw new InvalidOperationException("Authorize response invalid");
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, (int)Category.Method);
            }
        }

        /// <summary>
        /// Runs a token flow over the HTTP back channel. An error reply from the token endpoint
        /// throws with its error and description.
        /// </summary>
        private async Task<ShadowSyncAccessToken> GetTokenAsync<T>(T tokenRequest, IClientAccessTokenRequestFlow<T, ShadowSyncAccessToken> flow)
        {
            var result = await flow.GetAccessTokenAsync(tokenRequest, new HttpTokenChannelClient(this.sharedHttpClient));

            switch (result)
            {
                case AccessTokenResult<ShadowSyncAccessToken>.Success success:
                    return success.AccessToken;
                case AccessTokenResult<ShadowSyncAccessToken>.Error error:
                    throw new InvalidOperationException("Token request failed, Error: " + error.ErrorAccessToken?.Error + ", Description: " + error.ErrorAccessToken?.ErrorDescription);
                case AccessTokenResult<ShadowSyncAccessToken>.Failure failure:
                    throw new InvalidOperationException("Token request failed: " + failure.Reason);
                default:
                    throw new InvalidOperationException("Token request failed");
            }
        }

        /// <summary>
        /// GETs an Atom feed or entry; throws unless the status is 200.
        /// </summary>
        private async Task<Atom.Document> GetAtomDocumentAsync(Uri uri, ISessionToken sessionToken, CancellationToken cancellationToken)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri))
            {
                request.SetAuthenticationHeader(sessionToken);

                using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                    }

                    return await response.Content.GetAtomDocumentAsync();
                }
            }
        }

        /// <summary>
        /// One container per entry of the document (a feed, or a single entry), built by the
        /// ContainerFactory from the entry and its content read with the factory's serializer.
        /// Entries without content are skipped.
        /// </summary>
        private async Task<IEnumerable<TContainer>> GetContainersAsync<TModel, TContainer>(Atom.Document document)
            where TModel : class
            where TContainer : IContainer<TModel>
        {
            var factory = (IContainerFactory<TModel, TContainer>)this.containerFactory;
            var visitor = new Atom.Visitors.XmlSerializerContentVisitor<TModel>(factory.GetModelSerializer());

            var containers = new List<TContainer>();
            foreach (Atom.Entry entry in GetEntries(document))
            {
                if (entry.Content == null)
                {
                    continue;
                }

                TModel model = await entry.Content.ApplyVisitor(visitor);
                if (model != null)
                {
                    containers.Add(factory.GetContainer(model, entry));
                }
            }
            return containers;
        }

        /// <summary>
        /// The entries of a feed, or the entry itself.
        /// </summary>
        private static IEnumerable<Atom.Entry> GetEntries(Atom.Document document)
        {
            return document is Atom.Feed feed ? feed.Entries : new List<Atom.Entry> { (Atom.Entry)document };
        }

        /// <summary>
        /// Reads the authorization id (the state) from the redirect that ends the browser step;
        /// false when the address has no single, non-empty state.
        /// </summary>
        public static bool TryParseAuthorizationResponseUri(Uri authorizationResponseUri, out string authorizationId)
        {
            authorizationId = null;

            if (!authorizationResponseUri.TrySplitQuery(out _, out var query, out _))
            {
                return false;
            }

            if (!query.TryGetValue("state", out var values) || values.Count != 1 || string.IsNullOrEmpty(values[0]))
            {
                return false;
            }

            authorizationId = values[0];
            return true;
        }

        /// <summary>
        /// The container status of a response that is not the expected success: proxy, timeout and
        /// gateway statuses are a connection failure, 404 is NotFound, 401 a refused session token,
        /// anything else a failure.
        /// </summary>
        internal static ContainerStatus ToContainerStatus(HttpStatusCode statusCode)
        {
            switch (statusCode)
            {
                case HttpStatusCode.UseProxy:
                case HttpStatusCode.ProxyAuthenticationRequired:
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                    return ContainerStatus.ConnectionFailure;
                case HttpStatusCode.NotFound:
                    return ContainerStatus.NotFound;
                case HttpStatusCode.Unauthorized:
                    return ContainerStatus.SessionTokenError;
                default:
                    return ContainerStatus.Failure;
            }
        }
    }
}
