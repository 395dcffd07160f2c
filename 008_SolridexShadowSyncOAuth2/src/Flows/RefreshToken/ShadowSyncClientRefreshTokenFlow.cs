/*
 * Client side of the refresh_token grant. It checks the grant type and builds a form from the
 * request fields that are not null. It attaches client credentials when both id and secret are
 * present, posts the request over the supplied token channel, and turns the reply into a success,
 * error or failure result. The private helper turns either reply body into a
 * ShadowSyncAccessToken, so error replies are read with the same serializer as tokens.
 */
namespace Solridex.ShadowSync.OAuth2.Flows.RefreshToken
{
    using System;
    using System.Threading.Tasks;
    using Solridex.Core;
    using Solridex.OAuth2;
    using Solridex.ShadowSync.OAuth2.Serializers;

    public class ShadowSyncClientRefreshTokenFlow : IClientAccessTokenRequestFlow<ShadowSyncRefreshTokenFlowTokenRequest, ShadowSyncAccessToken>
    {
        /// <summary>
        /// Returns a new instance on each call; the flow keeps no instance state, so any instance
        /// serves as well as another.
        /// </summary>
        public static IClientAccessTokenRequestFlow<ShadowSyncRefreshTokenFlowTokenRequest, ShadowSyncAccessToken> Create()
            => new ShadowSyncClientRefreshTokenFlow();

        /// <summary>
        /// Takes a getter rather than a reader so that both reply branches share one null check. A
        /// reply without JSON raises InvalidOperationException instead of producing a result.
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
            ShadowSyncRefreshTokenFlowTokenRequest accessTokenRequest,
            ITokenChannelClient backChannel)
        {
            // A wrong grant type throws instead of returning a Failure result. For example,
            // GrantType "password" throws with the message ending "Actual: password".
            if (accessTokenRequest.GrantType != "refresh_token")
            {
                throw new InvalidOperationException($"Expected grant_type: refresh_token, Actual: {accessTokenRequest.GrantType}");
            }

            var parameters = new MutableChannelParameters();

            // grant_type is inserted without a null guard because the check above fixes its value
            // to refresh_token. Every other field goes through Add, which skips nulls.
            parameters.Insert("grant_type", accessTokenRequest.GrantType);
            Add("refresh_token", accessTokenRequest.RefreshToken);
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

            // Credentials are attached to the request only when both ClientId and ClientSecret are
            // non-null. With only a ClientId, the id is inserted into parameters instead, and with
            // no ClientId neither happens.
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
                return new AccessTokenResult<ShadowSyncAccessToken>.Success(value, value.ExtensionParameters);
            }

            // An error reply is still parsed as a ShadowSyncAccessToken, whose error fields hold
            // the server's reason. Any reply that is neither Success nor Error falls through to
            // the fixed Failure below.
            if (response is BackChannelResponse.Error error)
            {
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
