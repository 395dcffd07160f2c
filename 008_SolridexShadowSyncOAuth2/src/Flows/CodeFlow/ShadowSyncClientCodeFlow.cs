/*
 * Builds on the library's standard client code flow. The redirect is the standard one, rebuilt as
 * a query request with extra parameters. The callback is parsed by the standard flow unchanged.
 * The code is redeemed by posting a form over the supplied back channel, and the JSON reply is
 * read with ShadowSyncAccessTokenSerializer. A single static standard flow is shared by every
 * instance.
 */
namespace Solridex.ShadowSync.OAuth2.Flows.CodeFlow
{
    using System;
    using System.Threading.Tasks;
    using Solridex.Core;
    using Solridex.OAuth2;
    using Solridex.OAuth2.Flows;
    using Solridex.ShadowSync.OAuth2.Serializers;

    /// <summary>
    /// Client side of the code grant: the standard code flow builds the redirect and reads the
    /// callback, with the login hint and the ShadowSync fields added to the redirect; the code is
    /// redeemed with the same fields as the refresh_token flow.
    /// </summary>
    public class ShadowSyncClientCodeFlow : IClientCodeAuthorizationFlow<ShadowSyncCodeFlowAuthorizationRequest, ICodeFlowAuthorizationResponse, ShadowSyncCodeFlowTokenRequest, ShadowSyncAccessToken>
    {
        /// <summary>
        /// Returns the interface type, so callers depend only on the generic flow contract.
        /// </summary>
        public static IClientCodeAuthorizationFlow<ShadowSyncCodeFlowAuthorizationRequest, ICodeFlowAuthorizationResponse, ShadowSyncCodeFlowTokenRequest, ShadowSyncAccessToken> Create()
            => new ShadowSyncClientCodeFlow();

        /// <summary>
        /// Created once per process when the class initializes. It is typed on the base request and
        /// token interfaces, so the ShadowSync request types are handed to it as those.
        /// </summary>
        private static readonly IClientCodeAuthorizationFlow<ICodeFlowAuthorizationRequest, ICodeFlowAuthorizationResponse, ICodeFlowAccessTokenRequest, IAccessToken> codeFlow
            = ClientCodeFlow.CreateAuthorizationFlow();

        public async Task<IChannelRequest> GetAuthorizationRequestAsync(ShadowSyncCodeFlowAuthorizationRequest authorizationRequest)
        {
            // The standard flow receives the ShadowSync request as a plain code flow authorization
            // request and builds its usual endpoint and parameters.
            var originalRequest = await codeFlow.GetAuthorizationRequestAsync(authorizationRequest);

            // Copies every parameter of the standard request into a mutable set, so the extra
            // fields can be added before the request is rebuilt.
            var parameters = new MutableChannelParameters(originalRequest.CombineAllParameters());

            // Null fields are left out; a name the standard flow already set is not sent twice.
            Add("login_hint", authorizationRequest.LoginHint);
            Add("platform", authorizationRequest.Platform);
            Add("application", authorizationRequest.Application);
            Add("application_version", authorizationRequest.ApplicationVersion);
            Add("workstation", authorizationRequest.Workstation);

            // A new query request against the standard endpoint, now carrying both the standard
            // and the added parameters.
            return ChannelRequestFactory.Query(originalRequest.Endpoint, parameters);

            void Add(string key, string value)
            {
                // If the standard flow already set login_hint, TryInsertUniqueKey returns false
                // and the call throws with that name. A null value is never inserted, so it cannot
                // collide.
                if (value != null && !parameters.TryInsertUniqueKey(key, value))
                {
                    throw new InvalidOperationException("Request query contained duplicate parameter: " + key);
                }
            }
        }

        /// <summary>
        /// The callback needs no ShadowSync handling, so it is passed straight to the standard
        /// flow.
        /// </summary>
        public Task<ChannelRequestResult<ICodeFlowAuthorizationResponse>> GetAuthorizationResponseAsync(IChannelRequest channelRequest)
            => codeFlow.GetAuthorizationResponseAsync(channelRequest);

        /// <summary>
        /// Success and error replies are both read with the token serializer. A reply with no JSON
        /// reader throws instead of yielding an empty token.
        /// </summary>
        private async Task<ShadowSyncAccessToken> GetAccessTokenAsync(Func<IJsonReader> getJsonReader)
        {
            var jsonReader = getJsonReader();

            if (jsonReader == null)
            {
                throw new InvalidOperationException("Access token response does not have JSON");
            }

            return await new ShadowSyncAccessTokenSerializer()
                .DeserializeDocumentAsync(jsonReader);
        }

        public async Task<AccessTokenResult<ShadowSyncAccessToken>> GetAccessTokenAsync(
            ShadowSyncCodeFlowTokenRequest accessTokenRequest,
            ITokenChannelClient backChannel)
        {
            // Only the code grant is accepted. A request with grant_type refresh_token, for
            // example, throws before anything is sent.
            if (accessTokenRequest.GrantType != "authorization_code")
            {
                throw new InvalidOperationException($"Expected grant_type: authorization_code, Actual: {accessTokenRequest.GrantType}");
            }

            // Built from scratch rather than from the standard flow, so only the fields listed
            // below are posted.
            var parameters = new MutableChannelParameters();

            parameters.Insert("grant_type", accessTokenRequest.GrantType);
            Add("code", accessTokenRequest.Code);
            Add("code_verifier", accessTokenRequest.CodeVerifier);
            // A null RedirectUri gives null here, so redirect_uri is left out.
            Add("redirect_uri", accessTokenRequest.RedirectUri?.ToString());
            Add("platform", accessTokenRequest.Platform);
            Add("application", accessTokenRequest.Application);
            Add("application_version", accessTokenRequest.ApplicationVersion);
            Add("workstation", accessTokenRequest.Workstation);
            Add("workstation_parameters", accessTokenRequest.WorkstationParameters);

            var request = ChannelRequestFactory.Form(
                accessTokenRequest.Endpoint,
                parameters: parameters)
                .AsTokenChannelRequest();

            var clientId = accessTokenRequest.ClientId;

            if (clientId != null)
            {
                var clientSecret = accessTokenRequest.ClientSecret;

                // With a secret, credentials go on the request; a public client sends client_id in
                // the form.
                if (clientSecret != null)
                {
                    // The credentials travel with the request rather than in the form;
                    // HttpTokenChannelClient sends them as a Basic Authorization header.
                    request = request.AsTokenChannelRequest(new ClientCredentials(clientId, clientSecret));
                }
                else
                {
                    Add("client_id", clientId);
                }
            }

            var response = await backChannel.PostAsync(request);

            // The deserialized token is returned together with its ExtensionParameters.
            if (response is BackChannelResponse.Success success)
            {
                var value = await GetAccessTokenAsync(() => success.JsonReader);
                return new AccessTokenResult<ShadowSyncAccessToken>.Success(value, value.ExtensionParameters);
            }

            // An error reply (400 or 401 from HttpTokenChannelClient) is read with the same
            // serializer and returned as an Error result.
            if (response is BackChannelResponse.Error error)
            {
                return new AccessTokenResult<ShadowSyncAccessToken>.Error(await GetAccessTokenAsync(() => error.JsonReader));
            }

            // Any other response kind gives a Failure, and no body is read.
            return new AccessTokenResult<ShadowSyncAccessToken>.Failure("Access token request was not successful");

            void Add(string key, string value)
            {
                // Unlike the authorization request, names are not checked for duplicates here; a
                // null value is skipped.
                if (value != null)
                {
                    parameters.Insert(key, value);
                }
            }
        }
    }
}
