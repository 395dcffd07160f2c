/*
 * Builds the client side of the OAuth 2.0 authorization code flow: the authorization request URI,
 * the parse of the redirect that comes back, and the back-channel token request. Generated query
 * parameters are merged with any query already on the endpoint, and clashes between the two are
 * rejected. The redirect query is mapped onto a MutableCodeFlowAuthorizationResponse. The token
 * request posts a form through the supplied ITokenChannelClient and turns the JSON reply into an
 * AccessTokenResult, returning failures as result values whether or not they were thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solridex.Core;
using Solridex.OAuth2.Internal;

namespace Solridex.OAuth2.Flows
{
    /// <summary>
    /// Holds no state; its interface methods are implemented explicitly, so callers reach them
    /// through the flow interface that CreateAuthorizationFlow returns.
    /// </summary>
    public class ClientCodeFlow
        : IClientCodeAuthorizationFlow<
            ICodeFlowAuthorizationRequest, ICodeFlowAuthorizationResponse,
            ICodeFlowAccessTokenRequest, IAccessToken>
    {
        public static IClientCodeAuthorizationFlow<ICodeFlowAuthorizationRequest, ICodeFlowAuthorizationResponse,
                ICodeFlowAccessTokenRequest, IAccessToken>
            CreateAuthorizationFlow()
        {
            return new ClientCodeFlow();
        }

        /// <summary>
        /// Only non-null values become parameters, so an unset State or PKCE value is left out of
        /// the query; the returned task is already completed.
        /// </summary>
        Task<IChannelRequest> IClientAuthorizationRequestFlow<ICodeFlowAuthorizationRequest>
            .GetAuthorizationRequestAsync(ICodeFlowAuthorizationRequest authorizationRequest)
        {
            var queryParameters = new MutableChannelParameters();

            void AddIfNotNull(string key, string value)
            {
                if (value != null)
                {
                    queryParameters.Insert(key, value);
                }
            }

            AddIfNotNull("response_type", "code");
            AddIfNotNull("client_id", authorizationRequest.ClientId);
            AddIfNotNull("redirect_uri", authorizationRequest.RedirectUri.ToString());
            AddIfNotNull("state", authorizationRequest.State);
            // The scope list becomes one string through SpaceDelimitedStringInjection and is added
            // only if that result is not null.
            AddIfNotNull("scope", SpaceDelimitedStringInjection.Instance.Apply(authorizationRequest.Scopes));
            AddIfNotNull("code_challenge_method", authorizationRequest.CodeChallengeMethod);
            AddIfNotNull("code_challenge", authorizationRequest.CodeChallenge);

            // uri is the endpoint without its query, and the query's parameters are merged below.
            // This method is not async, so this exception reaches the caller directly instead of
            // through the returned task.
            if (!authorizationRequest.Endpoint.TrySplitQuery(out var uri, out var requestQueryParameters, out var reason))
            {
                throw new InvalidOperationException($"Unable to parse endpoint: {authorizationRequest.Endpoint}");
            }

            foreach (var param in requestQueryParameters)
            {
                // Example: with State set to x and an endpoint query holding state, this throws;
                // with State null, the endpoint's state is inserted unchanged.
                if (queryParameters.ContainsKey(param.Key))
                {
                    throw new InvalidOperationException("Request query contained duplicate parameter: " + param.Key);
                }

                queryParameters.InsertAll(param.Key, param.Value);
            }

            return Task.FromResult<IChannelRequest>(ChannelRequestFactory.Query(uri, queryParameters));
        }

        /// <summary>
        /// Only the redirect query is read; a non-empty form body gives a Failure. Success is
        /// returned even when the query carries error instead of code, and State is copied, not
        /// compared, so callers must check both.
        /// </summary>
        Task<ChannelRequestResult<ICodeFlowAuthorizationResponse>>
            IClientAuthorizationResponseFlow<ICodeFlowAuthorizationResponse>.GetAuthorizationResponseAsync(
                IChannelRequest channelRequest)
        {
            if (channelRequest.Form is var form && form != null && form.Count > 0)
            {
                return Task.FromResult<ChannelRequestResult<ICodeFlowAuthorizationResponse>>(
                    new ChannelRequestResult<ICodeFlowAuthorizationResponse>.Failure(
                        "Unexpected form body for authorization response"));
            }

            var requestQuery = channelRequest.Query;
            var extraParameters = new MutableChannelParameters();
            var response = new MutableCodeFlowAuthorizationResponse()
            {
                Endpoint = channelRequest.Endpoint,
            };

            var parameterProcessors = new Dictionary<string, Action<MutableCodeFlowAuthorizationResponse, string>>
            {
                ["code"] = (target, value) => target.Code = value,
                ["state"] = (target, value) => target.State = value,
                ["error"] = (target, value) => target.Error = value,
                ["error_description"] = (target, value) => target.ErrorDescription = value,
            };

            var invalidParameters = requestQuery.TryMapSingleValuesToTarget(response, parameterProcessors, extraParameters);
            // A null result from the mapper counts as no invalid parameters; otherwise each
            // reported pair is listed in the message as key(value).
            if (invalidParameters?.Any() == true)
            {
                return Task.FromResult<ChannelRequestResult<ICodeFlowAuthorizationResponse>>(
                    new ChannelRequestResult<ICodeFlowAuthorizationResponse>.Failure(
                        "Invalid parameters: " + string.Join(", ", invalidParameters.Select(i => $"{i.Key}({i.Value})"))));
            }

            return Task.FromResult<ChannelRequestResult<ICodeFlowAuthorizationResponse>>(
                new ChannelRequestResult<ICodeFlowAuthorizationResponse>.Success(response, extraParameters));
        }

        /// <summary>
        /// The grant type check, form build, post and deserialization all sit inside the try, so a
        /// wrong GrantType, a reply without JSON or a transport exception becomes a Failure
        /// carrying the exception text.
        /// </summary>
        async Task<AccessTokenResult<IAccessToken>> IClientAccessTokenRequestFlow<ICodeFlowAccessTokenRequest, IAccessToken>.GetAccessTokenAsync(
            ICodeFlowAccessTokenRequest tokenRequestParameters, ITokenChannelClient backChannel)
        {
            try
            {
                if (tokenRequestParameters.GrantType != "authorization_code")
                {
                    throw new InvalidOperationException("Expected grant_type: authorization_code, Actual: " +
                                                        tokenRequestParameters.GrantType);
                }

                var formParameters = new MutableChannelParameters();

                void AddIfNotNull(string key, string value)
                {
                    if (value != null)
                    {
                        formParameters.Insert(key, value);
                    }
                }

                AddIfNotNull("grant_type", tokenRequestParameters.GrantType);
                AddIfNotNull("code", tokenRequestParameters.Code);
                AddIfNotNull("code_verifier", tokenRequestParameters.CodeVerifier);
                AddIfNotNull("redirect_uri", tokenRequestParameters.RedirectUri.ToString());

                var request = ChannelRequestFactory.AsTokenChannelRequest(
                    ChannelRequestFactory.Form(
                        tokenRequestParameters.Endpoint, null, formParameters));

                // An id with a secret rebuilds the request with ClientCredentials attached; an id
                // alone is added to formParameters as client_id; no id adds nothing.
                if (tokenRequestParameters.ClientId is var clientId_ && clientId_ != null)
                {
                    if (tokenRequestParameters.ClientSecret is var clientSecret_ && clientSecret_ != null)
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

                // Error replies are deserialized like Success ones so the server's error and
                // error_description reach the caller; any other reply kind becomes a generic
                // Failure.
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
                    $"Unexpected exception in GetAccessTokenAsync: {exc}");
            }
        }

        /// <summary>
        /// The reader is fetched through a delegate so a reply lacking JSON throws here, and the
        /// caller's catch turns that into a Failure.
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
