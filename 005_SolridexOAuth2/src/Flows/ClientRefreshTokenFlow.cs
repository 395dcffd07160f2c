/*
 * Builds and sends the OAuth 2.0 refresh token request: the request's fields become a form body
 * posted through the supplied ITokenChannelClient, and the JSON reply is turned into an
 * AccessTokenResult. Client authentication, reply handling and exception capture follow the same
 * steps as the code flow's token request, with any thrown exception returned as a Failure.
 */
using System;
using System.Threading.Tasks;
using Solridex.Core;
using Solridex.OAuth2.Internal;

namespace Solridex.OAuth2.Flows
{
    public class ClientRefreshTokenFlow : IClientAccessTokenRequestFlow<IRefreshTokenFlowAccessTokenRequest, IAccessToken>
    {
        public static IClientAccessTokenRequestFlow<IRefreshTokenFlowAccessTokenRequest, IAccessToken> Create()
        {
            return new ClientRefreshTokenFlow();
        }

        public async Task<AccessTokenResult<IAccessToken>> GetAccessTokenAsync(
            IRefreshTokenFlowAccessTokenRequest accessTokenRequest, ITokenChannelClient backChannel)
        {
            try
            {
                // A GrantType other than refresh_token throws here and is caught below, so the
                // caller receives a Failure, not an exception;
                // MutableRefreshTokenFlowAccessTokenRequest sets this value in its constructor.
                if (accessTokenRequest.GrantType != "refresh_token")
                {
                    throw new InvalidOperationException("Expected grant_type: refresh_token, Actual: " +
                                                        accessTokenRequest.GrantType);
                }

                var formParameters = new MutableChannelParameters();

                // grant_type is inserted directly because the check above guarantees it is not
                // null; refresh_token and scope are added only when they are not null.
                formParameters.Insert("grant_type", accessTokenRequest.GrantType);

                void AddIfNotNull(string key, string value)
                {
                    if (value != null)
                    {
                        formParameters.Insert(key, value);
                    }
                }

                AddIfNotNull("refresh_token", accessTokenRequest.RefreshToken);
                AddIfNotNull("scope",SpaceDelimitedStringInjection.Instance.Apply(accessTokenRequest.Scopes));

                var request = ChannelRequestFactory.AsTokenChannelRequest(
                    ChannelRequestFactory.Form(
                        accessTokenRequest.Endpoint, null, formParameters));

                // An id with a secret attaches ClientCredentials to the request; an id alone goes
                // into formParameters as client_id; no id adds nothing.
                if (accessTokenRequest.ClientId is var clientId_ && clientId_ != null)
                {
                    if (accessTokenRequest.ClientSecret is var clientSecret_ && clientSecret_ != null)
                    {
                        var credentials = new ClientCredentials(clientId_, clientSecret_);
                        request = ChannelRequestFactory.AsTokenChannelRequest(request, credentials);
                    }
                    else
                    {
                        AddIfNotNull("client_id", clientId_);
                    }
                }

                var backChannelResponse = await backChannel.PostAsync(request);

                // Both Success and Error replies are deserialized into a token document, so Error
                // keeps the server's error fields; other reply kinds give a generic Failure.
                if (backChannelResponse is BackChannelResponse.Success success)
                {
                    var document = await DeserializeTokenResponseAsync(() => success.JsonReader);
                    return new AccessTokenResult<IAccessToken>.Success(document, document.ExtensionParameters);
                }

                if (backChannelResponse is BackChannelResponse.Error error)
                {
                    return new AccessTokenResult<IAccessToken>.Error(await DeserializeTokenResponseAsync(() => error.JsonReader));
                }

                return new AccessTokenResult<IAccessToken>.Failure(
                    "Access token request was not successful");
            }
            catch (Exception exc)
            {
                return new AccessTokenResult<IAccessToken>.Failure(
                    $"Unexpected exception in {nameof(GetAccessTokenAsync)}: {exc}");
            }
        }

        /// <summary>
        /// Fetches the reader lazily and throws when the reply has no JSON, which the catch in
        /// GetAccessTokenAsync turns into a Failure.
        /// </summary>
        internal static async Task<MutableAccessToken> DeserializeTokenResponseAsync(
            Func<IJsonReader> getJsonReader)
        {
            var jsonReader = getJsonReader() ??
                             throw new InvalidOperationException(
                                 "Access token response does not have JSON");

            return await new InternalSerializer().DeserializeDocumentAsync(jsonReader);
        }
    }
}
