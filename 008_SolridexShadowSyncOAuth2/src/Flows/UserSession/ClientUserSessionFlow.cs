/*
 * Client side of the user_session grant, following the same steps as the refresh client flow but
 * sending session_key in place of refresh_token. It validates the grant type, builds a form from
 * the fields that are not null, and adds client credentials when both id and secret exist. It then
 * posts over the token channel and maps the reply to a success, error or failure result. Both
 * success and error replies are deserialized as ShadowSyncAccessToken.
 */
namespace Solridex.ShadowSync.OAuth2.Flows.UserSession
{
    using System;
    using System.Threading.Tasks;
    using Solridex.Core;
    using Solridex.OAuth2;
    using Solridex.ShadowSync.OAuth2.Serializers;

    public class ClientUserSessionFlow : IClientAccessTokenRequestFlow<MutableUserSessionAccessTokenRequest, ShadowSyncAccessToken>
    {
        public static IClientAccessTokenRequestFlow<MutableUserSessionAccessTokenRequest, ShadowSyncAccessToken> Create()
            => new ClientUserSessionFlow();

        /// <summary>
        /// A null reader from either reply branch throws InvalidOperationException; otherwise the
        /// JSON body becomes a ShadowSyncAccessToken.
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
            MutableUserSessionAccessTokenRequest accessTokenRequest,
            ITokenChannelClient backChannel)
        {
            // MutableUserSessionAccessTokenRequest sets user_session in its constructor, so this
            // throws only when a caller has overwritten GrantType.
            if (accessTokenRequest.GrantType != "user_session")
            {
                throw new InvalidOperationException($"Expected grant_type: user_session, Actual: {accessTokenRequest.GrantType}");
            }

            var parameters = new MutableChannelParameters();

            // Inserted without the null guard because the check above fixes its value. session_key
            // and the remaining fields go through Add and are omitted when null.
            parameters.Insert("grant_type", accessTokenRequest.GrantType);
            Add("session_key", accessTokenRequest.SessionKey);
            Add("scope", SpaceDelimitedStringInjection.Instance.Apply(accessTokenRequest.Scopes));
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

            // Credentials go on the request only when both ClientId and ClientSecret are set; a
            // ClientId alone is inserted into parameters instead.
            if (clientId != null)
            {
                var clientSecret = accessTokenRequest.ClientSecret;

                if (clientSecret != null)
                {
                    var credentials = new ClientCredentials(clientId, clientSecret);
                    request = request.AsTokenChannelRequest(credentials);
                }
                else
                {
                    Add("client_id", clientId);
                }
            }

            var response = await backChannel.PostAsync(request);

            if (response is BackChannelResponse.Success success)
            {
                var value = await GetAccessTokenAsync(() => success.JsonReader);
                // The token's own ExtensionParameters, which the serializer fills from reply
                // properties it does not recognise, are passed on with the result.
                return new AccessTokenResult<ShadowSyncAccessToken>.Success(value, value.ExtensionParameters);
            }

            if (response is BackChannelResponse.Error error)
            {
                // Error replies are parsed the same way; the token's error and error_description
                // fields hold the server's reason.
                return new AccessTokenResult<ShadowSyncAccessToken>.Error(await GetAccessTokenAsync(() => error.JsonReader));
            }

            return new AccessTokenResult<ShadowSyncAccessToken>.Failure("Access token request was not successful");

            void Add(string key, string value)
            {
                if (value != null)
                {
                    parameters.Insert(key, value);
                }
            }
        }
    }
}
