/*
 * Talks to an OAuth token endpoint and to Atom-based resource endpoints on behalf of the
 * ServiceProxy. Three sign-in methods each fill a grant-specific token request aimed at "token"
 * under oauthURL, pass it with a matching flow object to a generic GetTokenAsync overload, and
 * convert the resulting ShadowSyncAccessToken with ToOAuthSessionToken. The PKCE login must run
 * AuthorizeAsync first, because the code it returns and the verifier generated here are both
 * needed for the token step. Three fetch methods send authenticated GETs through sharedHttpClient,
 * accept only HTTP 200, and turn Atom entries, ids and links into ServiceResponse objects. Every
 * method pairs a Start trace event with a Stop event in a finally block.
 */
using Solridex.InSync.Common;
using Solridex.InSync.ServiceProxy.Channels;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ServiceProxy.Extensions;
using Solridex.OAuth2;
using Solridex.OAuth2.CodeChallenges;
using Solridex.OAuth2.Flows;
using Solridex.ShadowSync.OAuth2;
using Solridex.ShadowSync.OAuth2.Flows.CodeFlow;
using Solridex.ShadowSync.OAuth2.Flows.RefreshToken;
using Solridex.ShadowSync.OAuth2.Flows.UserSession;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Atom = Solridex.Atom;
using ShadowSyncModel = Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy
{
    public partial class ServiceProxy
    {
        /// <summary>
        /// Token step of the authorization code flow. It is called only by OAuthLoginAsync, after
        /// authorize has returned a code. The codeVerifier must be the same string whose challenge
        /// was sent to AuthorizeAsync, or the server cannot match the two.
        /// </summary>
        private async Task<ShadowSyncAccessToken> GetTokenAsync(
            string clientId,
            string codeVerifier,
            Uri redirectURL,
            string code,
            string version,
            string workstation,
            CancellationToken cancellationToken)
        {
            // The Start event carries the method name, and the finally block below always emits
            // the matching Stop event, even when an exception leaves the method.
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, (int)Category.Method, nameof(GetTokenAsync));
            try
            {
                // Uri(base, relative) resolves like a browser link. A base path ending "/oauth/"
                // gives ".../oauth/token", but "/oauth" without the trailing slash replaces the
                // last segment and gives "/token", so oauthURL needs its trailing slash to keep
                // its path.
                Uri tokenURL = new Uri(oauthURL, "token");
                // Unlike the refresh and user-session requests, this code-flow request sets no
                // Scopes. Its grant type, verifier and redirect URI go together with the code for
                // the exchange.
                var tokenRequest =
                    new ShadowSyncCodeFlowTokenRequest
                    {
                        Endpoint = tokenURL,
                        ClientId = clientId,
                        RedirectUri = redirectURL,
                        Code = code,
                        GrantType = "authorization_code",
                        CodeVerifier = codeVerifier,
                        Platform = "Windows",
                        Application = "InSync",
                        ApplicationVersion = version,
                        Workstation = workstation,
                    };

                // The cancellation token is not passed on to the generic overload, so cancellation
                // is only observed at explicit checkpoints such as this one.
                cancellationToken.ThrowIfCancellationRequested();

                // A new flow object is created for each call. Its generic arguments tie the
                // request type to ShadowSyncAccessToken, which selects the matching GetTokenAsync
                // overload.
                IClientCodeAuthorizationFlow<ShadowSyncCodeFlowAuthorizationRequest, Solridex.OAuth2.Flows.ICodeFlowAuthorizationResponse, ShadowSyncCodeFlowTokenRequest, ShadowSyncAccessToken> clientCodeFlow = ShadowSyncClientCodeFlow.Create();

                // The generic overload performs the actual exchange; this method only builds its
                // inputs.
                return await this.GetTokenAsync<ShadowSyncCodeFlowTokenRequest>(tokenRequest, clientCodeFlow);
            }
            finally
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, (int)Category.Method);
            }
        }

        /// <summary>
        /// Interactive PKCE login. It creates a verifier and an S256 challenge, and asks
        /// authorizeChannelWorker (through AuthorizeAsync) to obtain an authorization code. It then
        /// exchanges that code together with the verifier for tokens. Errors reported by authorize
        /// surface as InvalidOperationException before any token request is made.
        /// </summary>
        public async Task<OAuthSessionToken> OAuthLoginAsync(
            string clientId,
            System.Uri redirectURL,
            string version,
            string workstation,
            string loginHint,
            IAuthorizeChannelWorker authorizeChannelWorker,
            CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, (int)Category.Method, nameof(OAuthLoginAsync));
            try
            {
                // The "S256" method sends a hash of the verifier as the challenge, so the secret
                // verifier itself first travels only in the later token request.
                ICodeChallengeGenerator codeChallengeGenerator =
                    CodeChallengeFactory.CreateCodeChallengeGenerator("S256");

                // The verifier is drawn from the instance's randomNumberGenerator. It stays in
                // this local variable until it is handed to the token step.
                string codeVerifier = CodeChallengeFactory.GenerateCodeVerifier(this.randomNumberGenerator, 64);

                string codeChallengeValue =
                    codeChallengeGenerator.GenerateCodeChallenge(codeVerifier);

                // The method name is read back from the generator, so the authorize request always
                // names the same method that produced codeChallengeValue.
                string codeChallengeMethod = codeChallengeGenerator.CodeChallengeMethod;

                ICodeFlowAuthorizationResponse authorizeResponse =
                    await AuthorizeAsync(clientId, codeChallengeValue, codeChallengeMethod, redirectURL, loginHint, version, workstation, authorizeChannelWorker, cancellationToken);

                // Authorize reports failure through Error rather than an exception. Without this
                // check, a null Code would reach the token request.
                if (authorizeResponse.Error != null)
                {
                    // The message combines the server's error code and its description, so both
                    // appear in logs.
                    throw new InvalidOperationException("Authorize failed, Error: " + authorizeResponse.Error + ", Description: " + authorizeResponse.ErrorDescription);
                }

                // A cancellation that arrives during authorize stops the method here, before the
                // code is spent on a token exchange.
                cancellationToken.ThrowIfCancellationRequested();

                ShadowSyncAccessToken accessToken =
                    await GetTokenAsync(
                        clientId,
                        codeVerifier,
                        redirectURL,
                        authorizeResponse.Code,
                        version,
                        workstation,
                        cancellationToken);

                // If cancellation arrives during the exchange, the tokens already obtained are
                // discarded and not returned.
                cancellationToken.ThrowIfCancellationRequested();

                // Every login path ends in the same conversion, so callers receive an
                // OAuthSessionToken whatever the grant type.
                return accessToken.ToOAuthSessionToken();
            }
            finally
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, (int)Category.Method);
            }
        }

        /// <summary>
        /// Exchanges an existing user session token for an access token, using the "user_session"
        /// grant and the "shadowsync" scope. No browser step is involved.
        /// </summary>
        public async Task<OAuthSessionToken> UserSessionLoginAsync(
            string clientId,
            SolridexUserSessionToken sessionToken,
            string version,
            string workstation,
            CancellationToken cancellationToken)
        {
            // Each method traces its own name, so nested calls produce nested Start and Stop
            // pairs.
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, (int)Category.Method, nameof(UserSessionLoginAsync));
            try
            {
                // This endpoint resolves the same way as in the code flow, relative to oauthURL.
                Uri tokenURL = new Uri(this.oauthURL, "token");
                // SessionKey holds the scheme and the token joined by one space. For a scheme
                // string S and a token T, the key is "S T", the same shape as an HTTP
                // Authorization header value.
                var tokenRequest =
                    new MutableUserSessionAccessTokenRequest
                    {
                        Endpoint = tokenURL,
                        ClientId = clientId,
                        SessionKey = sessionToken.TokenType.ToAuthenticationScheme() + " " + sessionToken.Token,
                        GrantType = "user_session",
                        Scopes = new System.Collections.Generic.List<string> { "shadowsync" },
                        Platform = "Windows",
                        Application = "InSync",
                        ApplicationVersion = version,
                        Workstation = workstation,
                    };

                // This is checked before the network call, so a request already cancelled sends
                // nothing.
                cancellationToken.ThrowIfCancellationRequested();

                // The user-session flow's generic signature carries no authorization types, which
                // selects a GetTokenAsync overload for a direct token request.
                IClientAccessTokenRequestFlow<MutableUserSessionAccessTokenRequest, ShadowSyncAccessToken> userSessionFlow =
                    ClientUserSessionFlow.Create();

                // The cancellation token is not forwarded here either, so an exchange already in
                // progress runs to completion.
                var accessToken = await this.GetTokenAsync(tokenRequest, userSessionFlow);

                // The result is dropped if cancellation was requested while the exchange ran.
                cancellationToken.ThrowIfCancellationRequested();

                return accessToken.ToOAuthSessionToken();
            }
            finally
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, (int)Category.Method);
            }
        }

        /// <summary>
        /// Renews a session from a stored refresh token. The request uses the "refresh_token" grant
        /// and the same "shadowsync" scope as the user-session login.
        /// </summary>
        public async Task<OAuthSessionToken> ExchangeRefreshTokenAsync(
            string clientId,
            string refreshToken,
            string version,
            string workstation,
            CancellationToken cancellationToken)
        {
            // Only the method name is traced; the refresh token is deliberately kept out of the
            // trace output.
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, (int)Category.Method, nameof(ExchangeRefreshTokenAsync));
            try
            {
                // The token endpoint is resolved from oauthURL as in the other sign-in paths.
                var tokenURL = new Uri(oauthURL, "token");
                var tokenRequest =
                    new ShadowSyncRefreshTokenFlowTokenRequest
                    {
                        Endpoint = tokenURL,
                        ClientId = clientId,
                        RefreshToken = refreshToken,
                        GrantType = "refresh_token",
                        Scopes = new System.Collections.Generic.List<string> { "shadowsync" },
                        Platform = "Windows",
                        Application = "InSync",
                        ApplicationVersion = version,
                        Workstation = workstation,
                    };

                // This checkpoint runs before the refresh flow is created or contacted.
                cancellationToken.ThrowIfCancellationRequested();

                // The refresh flow is created for each call, like the other flows.
                var clientRefreshFlow =
                    ShadowSyncClientRefreshTokenFlow.Create();

                // The overload is chosen from the request and flow types.
                var accessToken = await this.GetTokenAsync(tokenRequest, clientRefreshFlow);

                // The result is dropped if cancellation was requested during the refresh.
                cancellationToken.ThrowIfCancellationRequested();

                // The conversion is the same as for the other grants.
                return accessToken.ToOAuthSessionToken();
            }
            finally
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, (int)Category.Method);
            }
        }

        /// <summary>
        /// Loads the user entry at userUri and returns its id, a set of titled links and the
        /// deserialized ClientUser. A missing link is returned as a null URI rather than raising an
        /// error.
        /// </summary>
        public async Task<ServiceResponseUserData> GetUserAsync(ISessionToken sessionToken, System.Uri userUri, CancellationToken cancellationToken)
        {
            // The interpolated string escapes {{0}} to a literal {0}. TraceEvent then formats
            // userUri into it, giving for example "GetUserAsync, UserUri: " followed by the URI.
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, (int)Category.Method, $"{nameof(GetUserAsync)}, UserUri: {{0}}", userUri);
            try
            {
                // The using block disposes the request once the response has been processed.
                using (HttpRequestMessage request =
                    new HttpRequestMessage(HttpMethod.Get, userUri))
                {
                    // This attaches the caller's session token; the shared client itself carries
                    // no credentials for this call.
                    request.SetAuthenticationHeader(sessionToken);

                    using (HttpResponseMessage response =
                        await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // Only 200 is accepted. Other success codes such as 204 are treated as
                        // failures too.
                        if (response.StatusCode != System.Net.HttpStatusCode.OK)
                        {
                            throw new System.InvalidOperationException($"Unexpected Status Code: {response.StatusCode}");
                        }

                        var httpContent = response.Content;

                        // The Atom entry supplies the id and links, and the typed content is read
                        // from the same HttpContent by the next call.
                        var atomEntry = await httpContent.GetAtomEntryAsync();

                        ShadowSyncModel.ClientUser user = await httpContent.GetAtomContentAsync<ShadowSyncModel.ClientUser>();

                        // A response without ClientUser content is rejected, while missing links
                        // below are not.
                        if (user is null)
                        {
                            throw new InvalidOperationException("ShadowSyncUser is null");
                        }

                        // user

                        Uri userURL = atomEntry.Id;

                        // Each link is looked up by exact title. FirstOrDefault takes the first
                        // match when a title repeats and gives null when the title is absent, so
                        // every URI in the result may be null.
                        Uri clientURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Client")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri documentTypesURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Document Types")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri locationsURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Locations")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri proxyUsersURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Proxy Users")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri dictationsURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Dictations")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri ticketsURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Tickets")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri userSettingsURL =
                            atomEntry.Links
                            .Where(i => i.Title == "User Settings")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri userPasswordURL =
                            atomEntry.Links
                            .Where(i => i.Title == "User Password")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri workflowSearchURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Workflow Search")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri appointmentsURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Appointments")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        // The title searched here is "Dictation Templates", while the value is
                        // stored as documentTemplatesURL.
                        Uri documentTemplatesURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Dictation Templates")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri schedulingResourcesURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Scheduling Resources")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        Uri contactInfoURL =
                            atomEntry.Links
                            .Where(i => i.Title == "Contact Info")
                            .Select(i => i.Uri)
                            .FirstOrDefault();

                        // The constructor arguments are positional Uris, so their order must match
                        // the constructor. Two swapped URIs would still compile.
                        return new ServiceResponseUserData(
                            userURL,
                            clientURL,
                            documentTypesURL,
                            locationsURL,
                            proxyUsersURL,
                            dictationsURL,
                            ticketsURL,
                            userSettingsURL,
                            userPasswordURL,
                            workflowSearchURL,
                            appointmentsURL,
                            documentTemplatesURL,
                            schedulingResourcesURL,
                            contactInfoURL,
                            user);
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, (int)Category.Method);
            }
        }

        /// <summary>
        /// Loads the client entry at clientUri. Unlike GetUserAsync, every related link it reads is
        /// required: the first one missing throws InvalidOperationException naming that link, and
        /// nothing is returned.
        /// </summary>
        public async Task<ServiceResponseClientData> GetClientAsync(ISessionToken sessionToken, Uri clientUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, (int)Category.Method, $"{nameof(GetClientAsync)}, ClientUri: {{0}}", clientUri);
            try
            {
                using (HttpRequestMessage request =
                    new HttpRequestMessage(HttpMethod.Get, clientUri))
                {
                    // The same per-request authentication is used as in GetUserAsync.
                    request.SetAuthenticationHeader(sessionToken);

                    using (HttpResponseMessage response =
                        await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // Any status other than 200 is an error here too.
                        if (response.StatusCode != System.Net.HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }

                        var httpContent = response.Content;

                        var atomEntry = await httpContent.GetAtomEntryAsync();

                        // Only the typed Client content is checked for null. The entry used for
                        // the id and links is not checked.
                        ShadowSyncModel.Client client = await httpContent.GetAtomContentAsync<ShadowSyncModel.Client>();

                        if (client is null)
                        {
                            throw new InvalidOperationException("ShadowSyncClient is null");
                        }

                        // client

                        Uri url = atomEntry.Id;

                        // The links are looked up through GetRelatedLink by the titles below, not
                        // through the Where and FirstOrDefault pattern used in GetUserAsync.
                        var links = atomEntry.Links;

                        Uri? documentTypesGroupsURL =
                            links.GetRelatedLink("Document Type Groups");

                        // The null checks run in the order the links are requested, so the
                        // exception reports the first missing link.
                        if (documentTypesGroupsURL == null)
                        {
                            throw new InvalidOperationException("documentTypeGroupsURL is null");
                        }

                        Uri? documentTypesLocationsURL =
                            links.GetRelatedLink("Document Type Locations");

                        if (documentTypesLocationsURL == null)
                        {
                            throw new InvalidOperationException("documentLocationURL is null");
                        }

                        Uri? settingsURL =
                            links.GetRelatedLink("Settings");

                        if (settingsURL == null)
                        {
                            throw new InvalidOperationException("settingsURL is null");
                        }

                        Uri? labelsURL =
                            links.GetRelatedLink("Labels");

                        if (labelsURL == null)
                        {
                            throw new InvalidOperationException("labelsURL is null");
                        }

                        Uri? supportInformationURL =
                            links.GetRelatedLink("Support Information");

                        if (supportInformationURL == null)
                        {
                            throw new InvalidOperationException("supportInformationURL is null");
                        }

                        Uri? appointmentSearchURL =
                            links.GetRelatedLink("Appointments Search");

                        if (appointmentSearchURL == null)
                        {
                            throw new InvalidOperationException("appointmentSearchURL is null");
                        }

                        Uri? patientSearchURL =
                            links.GetRelatedLink("Patients Search");

                        if (patientSearchURL == null)
                        {
                            throw new InvalidOperationException("patientSearchURL is null");
                        }

                        Uri? passwordComplexitySettingsURL =
                            links.GetRelatedLink("Password Complexity Settings");

                        if (passwordComplexitySettingsURL == null)
                        {
                            throw new InvalidOperationException("passwordComplexitySettingsURL is null");
                        }

                        Uri? transcriptionSearchURL =
                            links.GetRelatedLink("Transcriptions Search");

                        if (transcriptionSearchURL == null)
                        {
                            throw new InvalidOperationException("transcriptionSearchURL is null");
                        }

                        Uri? documentTemplateSearchURL =
                            links.GetRelatedLink("Document Templates Search");

                        if (documentTemplateSearchURL == null)
                        {
                            throw new InvalidOperationException("documentTemplateSearchURL is null");
                        }

                        Uri? headerConfigurationsUrl =
                            links.GetRelatedLink("Header Configurations");

                        if (headerConfigurationsUrl == null)
                        {
                            throw new InvalidOperationException("headerConfigurationsUrl is null");
                        }

                        Uri? headerConfigurationSearchURL =
                            links.GetRelatedLink("Header Configuration Search");

                        if (headerConfigurationSearchURL == null)
                        {
                            throw new InvalidOperationException("headerConfigurationSearchUrl is null");
                        }

                        Uri? artifactSearchURL =
                            links.GetRelatedLink("Artifact Search");

                        if (artifactSearchURL == null)
                        {
                            throw new InvalidOperationException("artifactSearchUrl is null");
                        }

                        Uri? documentTypesURL =
                            links.GetRelatedLink("Document Types");

                        if (documentTypesURL == null)
                        {
                            throw new InvalidOperationException("documentTypesUrl is null");
                        }

                        Uri? usersDefaultDocumentTypesURL =
                            links.GetRelatedLink("Users Default Document Types");

                        if (usersDefaultDocumentTypesURL == null)
                        {
                            throw new InvalidOperationException("usersDefaultDocumentTypesURL is null");
                        }

                        // The null-coalescing throw does the same job as the if blocks above, in
                        // one expression.
                        Uri locationsURL =
                            links.GetRelatedLink("Locations") ?? throw new InvalidOperationException("Locations URI is null");

                        // labelsURL is passed before settingsURL, although they are fetched the
                        // other way round. The order must follow the constructor's positional
                        // parameters, since swapped Uri arguments compile without error.
                        return new ServiceResponseClientData(
                            url,
                            documentTypesGroupsURL,
                            documentTypesLocationsURL,
                            labelsURL,
                            settingsURL,
                            supportInformationURL,
                            appointmentSearchURL,
                            patientSearchURL,
                            passwordComplexitySettingsURL,
                            transcriptionSearchURL,
                            documentTemplateSearchURL,
                            headerConfigurationsUrl,
                            headerConfigurationSearchURL,
                            artifactSearchURL,
                            documentTypesURL,
                            usersDefaultDocumentTypesURL,
                            locationsURL,
                            client);
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, (int)Category.Method);
            }
        }

        /// <summary>
        /// Reads an Atom feed of document types and returns one item per entry whose content the
        /// visitor can turn into a DocumentType, paired with the entry id. The items keep the feed
        /// order.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseData<ShadowSyncModel.DocumentType>>> GetDocumentTypesAsync(ISessionToken sessionToken, Uri documentTypesUri, CancellationToken cancellationToken)
        {
            // The documentTypesUri is formatted into the {0} placeholder of the Start event.
            traceSource.TraceEvent(TraceEventType.Start, (int)Category.Method, $"{nameof(GetDocumentTypesAsync)}, documentTypesUri: {{0}}", documentTypesUri);
            try
            {
                using (HttpRequestMessage request =
                    new HttpRequestMessage(HttpMethod.Get, documentTypesUri))
                {
                    // The session token authenticates this request only.
                    request.SetAuthenticationHeader(sessionToken);

                    using (HttpResponseMessage response =
                        await sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // A non-200 status throws before any feed parsing begins.
                        if (response.StatusCode != System.Net.HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }

                        var feed = await response.Content.GetAtomFeedAsync();

                        // A missing feed or a null Entries collection throws. A feed with zero
                        // entries gets past this check and returns an empty list.
                        if (feed is null || feed.Entries == null)
                        {
                            throw new InvalidOperationException("Feed is empty");
                        }

                        // One visitor instance is reused for every entry in the loop.
                        var visitor = new ShadowSyncModelContentVisitor<ShadowSyncModel.DocumentType>();

                        var documentTypes = new List<ServiceResponseData<ShadowSyncModel.DocumentType>>();

                        foreach (Atom::Entry entry in feed.Entries)
                        {
                            // The visitor returns null for content it cannot map to a
                            // DocumentType.
                            ShadowSyncModel.DocumentType? item =
                                await entry.Content.ApplyVisitor(visitor);

                            // Entries that yield null are skipped silently, so the result can hold
                            // fewer items than the feed, or none.
                            if (!(item is null))
                            {
                                documentTypes.Add(
                                    new ServiceResponseData<ShadowSyncModel.DocumentType> (entry.Id, item));
                            }
                        }

                        // The list is returned fully built, so callers can enumerate it more than
                        // once without sending another request.
                        return documentTypes;
                    }
                }
            }
            finally
            {
                // The Stop event is emitted whether the method returns normally or throws.
                traceSource.TraceEvent(TraceEventType.Stop, (int)Category.Method);
            }
        }
    }
}
