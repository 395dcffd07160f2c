/*
 * Server-side counterpart to the client flow. It parses incoming channel requests into OpenID
 * request types and serializes OpenID tokens for the back channel. All of its work first goes
 * through one static plain server code flow. When parsing an authorization request, it requires
 * response_type code and lifts nonce, prompt and login_hint out of the extension parameters, each
 * allowed exactly once. The remaining list-valued parameters are passed on as new extension
 * parameters. Token request parsing copies the inner request's fields, and the authorization
 * response is handed to the inner flow unchanged. Token responses are serialized as JSON with
 * OpenIdAccessTokenSerializer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solridex.Core.Json;
using Solridex.OAuth2;
using Solridex.OAuth2.Flows;

namespace Solridex.OAuth2.OpenId
{
    public class OpenIdServerCodeFlow : IServerCodeAuthorizationFlow<IOpenIdCodeFlowAuthorizationRequest, IOpenIdCodeFlowAuthorizationResponse, IOpenIdCodeFlowAccessTokenRequest, IOpenIdAccessToken>
    {
        public static IServerCodeAuthorizationFlow<IOpenIdCodeFlowAuthorizationRequest, IOpenIdCodeFlowAuthorizationResponse, IOpenIdCodeFlowAccessTokenRequest, IOpenIdAccessToken> CreateAuthorizationFlow() => new OpenIdServerCodeFlow();

        /// <summary>
        /// Created once during type initialization and shared by every instance. The class has no
        /// per-instance state, so instances are interchangeable.
        /// </summary>
        private static readonly IServerCodeAuthorizationFlow<ICodeFlowAuthorizationRequest, ICodeFlowAuthorizationResponse, ICodeFlowAccessTokenRequest, IAccessToken> serverCodeFlow = ServerCodeFlow.CreateAuthorizationFlow();

        async Task<ChannelRequestResult<IOpenIdCodeFlowAuthorizationRequest>> IServerAuthorizationRequestFlow<IOpenIdCodeFlowAuthorizationRequest>.GetAuthorizationRequestAsync(IChannelRequest channelRequest)
        {
            var codeFlowResult = await serverCodeFlow.GetAuthorizationRequestAsync(channelRequest);

            switch (codeFlowResult)
            {
                case ChannelRequestResult<ICodeFlowAuthorizationRequest>.Success success:
                {
                    var request = success.Request;
                    // Unlike the client side, a null response type is rejected here too, because
                    // null is not equal to "code".
                    if (request.ResponseType != "code")
                    {
                        return new ChannelRequestResult<IOpenIdCodeFlowAuthorizationRequest>.Failure("Open ID Authorization request must use response_type=code");
                    }
                    // The three OpenID fields start as null. They are filled only from the
                    // extension parameters in the loop below.
                    var openIdRequest = new MutableOpenIdCodeFlowAuthorizationRequest()
                    {
                        ClientId = request.ClientId,
                        CodeChallenge = request.CodeChallenge,
                        CodeChallengeMethod = request.CodeChallengeMethod,
                        Endpoint = request.Endpoint,
                        RedirectUri = request.RedirectUri,
                        Scopes = request.Scopes,
                        State = request.State,
                        LoginHint = null,
                        Nonce = null,
                        Prompt = null,
                    };

                    // New set for the extension parameters that are passed on. The nonce, prompt
                    // and login_hint keys are consumed and are not copied into it.
                    var parameters = new MutableChannelParameters();
                    var extensionParameters = success.ExtensionParameters;
                    foreach (var kvp in extensionParameters)
                    {
                        var key = kvp.Key;
                        var value = kvp.Value;

                        // Only list-valued extension entries are looked at. Entries holding any
                        // other value type are skipped: they are neither parsed nor passed on.
                        if (value is IReadOnlyList<string> values)
                        {
                            switch (key)
                            {
                                case "nonce":
                                {
                                    // Exactly one value is required. Two values fail the whole
                                    // request, and so does an empty list, because a count of 0
                                    // also reaches default and gets the "Multiple values" message.
                                    // The same rule applies to prompt and login_hint.
                                    switch (values.Count)
                                    {
                                        case 1: openIdRequest.Nonce = values[0]; break;
                                        default: return new ChannelRequestResult<IOpenIdCodeFlowAuthorizationRequest>.Failure("Multiple values for nonce");
                                    }
                                    break;
                                }
                                case "prompt":
                                {
                                    switch (values.Count)
                                    {
                                        case 1: openIdRequest.Prompt = values[0]; break;
                                        default: return new ChannelRequestResult<IOpenIdCodeFlowAuthorizationRequest>.Failure("Multiple values for prompt");
                                    }
                                    break;
                                }
                                case "login_hint":
                                {
                                    switch (values.Count)
                                    {
                                        case 1: openIdRequest.LoginHint = values[0]; break;
                                        default: return new ChannelRequestResult<IOpenIdCodeFlowAuthorizationRequest>.Failure("Multiple values for login_hint");
                                    }
                                    break;
                                }
                                default:
                                {
                                    // Any other key is forwarded with all of its values, so
                                    // multi-valued parameters that are not OpenID keys keep every
                                    // entry.
                                    parameters.InsertAll(key, values);
                                    break;
                                }
                            }
                        }
                    }

                    return new ChannelRequestResult<IOpenIdCodeFlowAuthorizationRequest>.Success(openIdRequest, parameters);
                }

                case ChannelRequestResult<ICodeFlowAuthorizationRequest>.Failure failure:
                {
                    return new ChannelRequestResult<IOpenIdCodeFlowAuthorizationRequest>.Failure($"Failure result when parsing code flow authorization request: {failure.Reason}");
                }
            }
            return new ChannelRequestResult<IOpenIdCodeFlowAuthorizationRequest>.Failure("Unexpected result when parsing code flow authorization request");
        }

        async Task<IChannelRequest> IServerAuthorizationResponseFlow<IOpenIdCodeFlowAuthorizationResponse>.GetAuthorizationResponseAsync(IOpenIdCodeFlowAuthorizationResponse authorizationResponse)
        {
            // The OpenID response is handed to the inner flow as its base type, and no
            // OpenID-specific handling is added here.
            return await serverCodeFlow.GetAuthorizationResponseAsync(authorizationResponse);
        }

        async Task<ChannelRequestResult<IOpenIdCodeFlowAccessTokenRequest>> IServerAccessTokenRequestFlow<IOpenIdCodeFlowAccessTokenRequest, IOpenIdAccessToken>.GetTokenRequestAsync(ITokenChannelRequest channelRequest)
        {
            var codeFlowResult = await serverCodeFlow.GetTokenRequestAsync(channelRequest);

            switch (codeFlowResult)
            {
                case ChannelRequestResult<ICodeFlowAccessTokenRequest>.Success success:
                {
                    var request = success.Request;
                    // The inner request's fields are copied one by one into the OpenID token
                    // request type. Extension parameters pass through unchanged and are not
                    // inspected.
                    return new ChannelRequestResult<IOpenIdCodeFlowAccessTokenRequest>.Success(
                        new MutableOpenIdCodeFlowAccessTokenRequest
                        {
                            Endpoint = request.Endpoint,
                            ClientId = request.ClientId,
                            ClientSecret = request.ClientSecret,
                            Code = request.Code,
                            CodeVerifier = request.CodeVerifier,
                            GrantType = request.GrantType,
                            RedirectUri = request.RedirectUri,
                        },
                        success.ExtensionParameters
                    );
                }

                case ChannelRequestResult<ICodeFlowAccessTokenRequest>.Failure failure:
                {
                    return new ChannelRequestResult<IOpenIdCodeFlowAccessTokenRequest>.Failure($"Failure result when parsing code flow token request: {failure.Reason}");
                }
            }
            return new ChannelRequestResult<IOpenIdCodeFlowAccessTokenRequest>.Failure("Unexpected result when parsing code flow token request");
        }

        async Task<BackChannelResponse> IServerAccessTokenRequestFlow<IOpenIdCodeFlowAccessTokenRequest, IOpenIdAccessToken>.GetTokenResponseAsync(IOpenIdAccessToken accessToken)
        {
            // The incoming token is copied into a mutable OpenID token before serialization. The
            // serialized string is wrapped in a Success response even when the token's Error field
            // is set, because this method never checks it.
            var tokenResponse = new MutableOpenIdAccessToken(accessToken);
            return new BackChannelResponse.Success(await new OpenIdAccessTokenSerializer().SerializeDocumentStringAsync(tokenResponse));
        }
    }
}
