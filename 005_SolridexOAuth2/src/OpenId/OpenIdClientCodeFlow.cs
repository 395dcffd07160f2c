/*
 * Turns a plain OAuth2 client code flow into an OpenID one by wrapping an inner flow and
 * converting what goes in and what comes out. To build an authorization request, the inner flow
 * builds its request first. Its parameters are then copied, login_hint, nonce and prompt are
 * added, and the result is sent as a query request to the same endpoint. Parsing the authorization
 * response and exchanging the code for a token both go through the inner flow, and its results are
 * copied into OpenID types. The token exchange also needs an id_token in the extension parameters
 * and moves it onto the token. Each instance creates and owns its own inner flow in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Solridex.OAuth2;
using Solridex.OAuth2.Flows;

namespace Solridex.OAuth2.OpenId
{
    public class OpenIdClientCodeFlow : IClientCodeAuthorizationFlow<IOpenIdCodeFlowAuthorizationRequest, IOpenIdCodeFlowAuthorizationResponse, IOpenIdCodeFlowAccessTokenRequest, IOpenIdAccessToken>
    {
        public static IClientCodeAuthorizationFlow<IOpenIdCodeFlowAuthorizationRequest, IOpenIdCodeFlowAuthorizationResponse, IOpenIdCodeFlowAccessTokenRequest, IOpenIdAccessToken> CreateAuthenticationFlow() => new OpenIdClientCodeFlow();

        /// <summary>
        /// Inner plain code flow that all three interface methods call first. OpenID requests are
        /// passed to it where its base types are expected, and its results are rebuilt as OpenID
        /// types afterwards.
        /// </summary>
        private readonly IClientCodeAuthorizationFlow<ICodeFlowAuthorizationRequest, ICodeFlowAuthorizationResponse, ICodeFlowAccessTokenRequest, IAccessToken> codeFlow;

        public OpenIdClientCodeFlow()
        {
            codeFlow = ClientCodeFlow.CreateAuthorizationFlow();
        }

        async Task<IChannelRequest> IClientAuthorizationRequestFlow<IOpenIdCodeFlowAuthorizationRequest>.GetAuthorizationRequestAsync(IOpenIdCodeFlowAuthorizationRequest authorizationRequest)
        {
            // A null ResponseType passes this check. Only a non-null value other than "code" is
            // rejected, and that happens before the inner flow is called.
            if (authorizationRequest.ResponseType is string responseType && responseType != "code")
            {
                throw new InvalidOperationException($"Invalid response Type: {responseType}");
            }

            var originalRequest = await codeFlow.GetAuthorizationRequestAsync(authorizationRequest);

            // All of the inner request's parameters are combined into one mutable set so the
            // OpenID values can be added. The final request is rebuilt as a query request on the
            // inner request's endpoint.
            var parameters = new MutableChannelParameters(originalRequest.CombineAllParameters());

            // Each OpenID value is added only when it is non-null. If TryInsertUniqueKey returns
            // false, the key is taken as already present, and the method throws instead of sending
            // two values for it.
            if (authorizationRequest.LoginHint is string loginHint && !parameters.TryInsertUniqueKey("login_hint", loginHint))
            {
                throw new InvalidOperationException($"Request query contained duplicate parameter: login_hint");
            }

            if (authorizationRequest.Nonce is string nonce && !parameters.TryInsertUniqueKey("nonce", nonce))
            {
                throw new InvalidOperationException($"Request query contained duplicate parameter: nonce");
            }

            if (authorizationRequest.Prompt is string prompt && !parameters.TryInsertUniqueKey("prompt", prompt))
            {
                throw new InvalidOperationException($"Request query contained duplicate parameter: prompt");
            }

            return ChannelRequestFactory.Query(originalRequest.Endpoint, parameters);
        }

        async Task<ChannelRequestResult<IOpenIdCodeFlowAuthorizationResponse>> IClientAuthorizationResponseFlow<IOpenIdCodeFlowAuthorizationResponse>.GetAuthorizationResponseAsync(IChannelRequest channelRequest)
        {
            var codeFlowResult = await codeFlow.GetAuthorizationResponseAsync(channelRequest);
            // A Success is copied field by field into an OpenID response and keeps the inner
            // extension parameters. A Failure keeps its reason behind a prefix. Any other result
            // subtype falls through to the generic failure after the switch.
            switch (codeFlowResult)
            {
                case ChannelRequestResult<ICodeFlowAuthorizationResponse>.Success success:
                {
                    var response = success.Request;
                    return new ChannelRequestResult<IOpenIdCodeFlowAuthorizationResponse>.Success(
                        new MutableOpenIdCodeFlowAuthorizationResponse
                        {
                            Code = response.Code,
                            Endpoint = response.Endpoint,
                            Error = response.Error,
                            ErrorDescription = response.ErrorDescription,
                            State = response.State,
                        },
                        success.ExtensionParameters);
                }

                case ChannelRequestResult<ICodeFlowAuthorizationResponse>.Failure failure:
                {
                    return new ChannelRequestResult<IOpenIdCodeFlowAuthorizationResponse>.Failure($"Failure result when parsing code flow authorization resposne: {failure.Reason}");
                }
            }
            return new ChannelRequestResult<IOpenIdCodeFlowAuthorizationResponse>.Failure("Unexpected result when parsing code flow authorization resposne");
        }

        async Task<AccessTokenResult<IOpenIdAccessToken>> IClientAccessTokenRequestFlow<IOpenIdCodeFlowAccessTokenRequest, IOpenIdAccessToken>.GetAccessTokenAsync(IOpenIdCodeFlowAccessTokenRequest tokenRequest, ITokenChannelClient backChannel)
        {
            var result = await codeFlow.GetAccessTokenAsync(tokenRequest, backChannel);

            switch (result)
            {
                case AccessTokenResult<IAccessToken>.Success success:
                {
                    // A Success that carries a null token is turned into a Failure.
                    if (success.AccessToken is IAccessToken token)
                    {
                        var extensionParameters = new Dictionary<string, string>();
                        // The id_token must be present in the extension parameters. If it is, it
                        // becomes IdToken and is left out of the new extension dictionary, while
                        // every other entry is copied. For example, extensions {id_token: X, foo:
                        // bar} give IdToken X and extensions {foo: bar}. A missing dictionary or a
                        // missing key gives a Failure.
                        if (success.ExtensionParameters is IReadOnlyDictionary<string, string> codeFlowExtensions &&
                            codeFlowExtensions.TryGetValue("id_token", out string? idToken))
                        {

                            foreach (var kvp in codeFlowExtensions)
                            {
                                if (kvp.Key != "id_token")
                                {
                                    extensionParameters.Add(kvp.Key, kvp.Value);
                                }
                            }
                            
                            return new AccessTokenResult<IOpenIdAccessToken>.Success(
                                new MutableOpenIdAccessToken
                                {
                                    AccessToken = token.AccessToken,
                                    Error = token.Error,
                                    ErrorDescription = token.ErrorDescription,
                                    ExpiresIn = token.ExpiresIn,
                                    RefreshToken = token.RefreshToken,
                                    Scopes = token.Scopes,
                                    TokenType = token.TokenType,
                                    IdToken = idToken,
                                },
                                extensionParameters
                            );
                        }
                        else
                        {
                            return new AccessTokenResult<IOpenIdAccessToken>.Failure("Access token did not contain an id_token");
                        }
                    }
                    else
                    {
                        return new AccessTokenResult<IOpenIdAccessToken>.Failure("Unexpected success despite missing access token");
                    }
                }

                // Only Error and ErrorDescription are carried into the OpenID error token. No
                // other token field is copied.
                case AccessTokenResult<IAccessToken>.Error error:
                {
                    var errorToken = error.ErrorAccessToken;
                    return new AccessTokenResult<IOpenIdAccessToken>.Error(
                        new MutableOpenIdAccessToken
                        {
                            Error = errorToken.Error,
                            ErrorDescription = errorToken.ErrorDescription,
                        }
                    );
                }

                case AccessTokenResult<IAccessToken>.Failure failure:
                {
                    // A null reason is replaced with placeholder text, so the resulting Failure
                    // always has a message.
                    return new AccessTokenResult<IOpenIdAccessToken>.Failure(failure.Reason ?? "(no reason)");
                }
            }

            return new AccessTokenResult<IOpenIdAccessToken>.Failure("Code flow did not return a known response");
        }
    }
}
