/*
 * Handles the server side of the authorization code flow through explicit interface members. It
 * parses an incoming authorization request, and builds the redirect carrying the code or error
 * back to the client. It parses the token request and serializes the issued token. The two parsing
 * steps use a dictionary from parameter name to setter, run through TryMapSingleValuesToTarget.
 * Names the dictionary lacks land in an unmapped parameter set that travels with the Success
 * result. Any reported invalid parameter becomes a Failure. All work is synchronous and wrapped in
 * completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solridex.Core;
using Solridex.Core.Json;

namespace Solridex.OAuth2.Flows
{
	public class ServerCodeFlow : IServerCodeAuthorizationFlow<ICodeFlowAuthorizationRequest, ICodeFlowAuthorizationResponse, ICodeFlowAccessTokenRequest, IAccessToken>
	{
		/// <summary>
		/// The members are explicit interface implementations. This factory, or a cast to the
		/// interface, is the only way to reach them.
		/// </summary>
		public static IServerCodeAuthorizationFlow<
			ICodeFlowAuthorizationRequest,
			ICodeFlowAuthorizationResponse,
			ICodeFlowAccessTokenRequest,
			IAccessToken> CreateAuthorizationFlow()
		{
			return new ServerCodeFlow();
		}

		Task<ChannelRequestResult<ICodeFlowAuthorizationRequest>> IServerAuthorizationRequestFlow<ICodeFlowAuthorizationRequest>.GetAuthorizationRequestAsync(IChannelRequest channelRequest)
		{
			// Query and form parameters are merged here, so a parameter may arrive either way.
			var parameters = channelRequest.CombineAllParameters();
			var unmappedParameters = new MutableChannelParameters();
			var authorizationRequest = new MutableCodeFlowAuthorizationRequest {
				Endpoint = channelRequest.Endpoint
			};
			// A setter rejects a value by throwing. response_type is only checked and never
			// stored. new Uri throws on a relative or malformed redirect_uri.
			var targetMapper = new Dictionary<string, Action<MutableCodeFlowAuthorizationRequest, string>> {
				["response_type"] = (target, value) => {
					if (value != "code")
					{
						throw new InvalidOperationException("Invalid response_type for code flow: " + value);
					}
				},
				["client_id"] = (target, value) => target.ClientId = value,
				["redirect_uri"] = (target, value) => target.RedirectUri = new Uri(value),
				["scope"] = (target, value) => {
					if(!SpaceDelimitedStringInjection.Instance.TryReverse(value, out var scopes))
					{
						throw new InvalidOperationException();
					}

					target.Scopes = scopes;
				},
				["state"] = (target, value) => target.State = value,
				["code_challenge_method"] = (target, value) => target.CodeChallengeMethod = value,
				["code_challenge"] = (target, value) => target.CodeChallenge = value
			};

			// The returned collection lists the rejected parameters. The unmappedParameters
			// argument collects the names not in targetMapper.
			var invalidQueryParameters = parameters.TryMapSingleValuesToTarget(authorizationRequest, targetMapper, unmappedParameters);

			if (invalidQueryParameters != null && invalidQueryParameters.Count > 0)
			{
				// Each rejected parameter appears as key(value), joined with ", ", for example
				// "Invalid parameters: response_type(token)".
				return Task.FromResult<ChannelRequestResult<ICodeFlowAuthorizationRequest>>(new ChannelRequestResult<ICodeFlowAuthorizationRequest>.Failure("Invalid parameters: " + string.Join(", ", invalidQueryParameters.Select(i => $"{i.Key}({i.Value})"))));
			}
			
			return Task.FromResult<ChannelRequestResult<ICodeFlowAuthorizationRequest>>(new ChannelRequestResult<ICodeFlowAuthorizationRequest>.Success(authorizationRequest, unmappedParameters));
		}
		
		/// <summary>
		/// Success responses carry code and state, and error responses carry error and
		/// error_description. Only non-null fields are added. The redirect endpoint's own query is
		/// then split off and merged in.
		/// </summary>
		Task<IChannelRequest> IServerAuthorizationResponseFlow<ICodeFlowAuthorizationResponse>.GetAuthorizationResponseAsync(ICodeFlowAuthorizationResponse authorizationResponse)
		{
			var queryParameters = new MutableChannelParameters();

			void AddIfNotNull(string key, string value)
			{
				if (value != null)
				{
					queryParameters.Insert(key,value);
				}
			}

			AddIfNotNull("code", authorizationResponse.Code);
			AddIfNotNull("state", authorizationResponse.State);
			AddIfNotNull("error", authorizationResponse.Error);
			AddIfNotNull("error_description", authorizationResponse.ErrorDescription);
			
			// Any query already in the endpoint is kept. For example, an endpoint ending in "?x=1"
			// keeps x=1 next to code and state.
			if(!authorizationResponse.Endpoint.TrySplitQuery(out var endpoint, out var endpointQueryParameters, out var _))
			{
				throw new InvalidOperationException($"Unable to parse endpoint: {authorizationResponse.Endpoint}");
			}

			foreach(var parameter in endpointQueryParameters)
			{
				// A clash, such as an endpoint already holding state, throws instead of sending
				// two values for one key.
				if (queryParameters.ContainsKey(parameter.Key))
				{
					throw new InvalidOperationException("Request query contained duplicate parameter: " + parameter.Key);
				}

				// InsertAll keeps every value of a repeated endpoint parameter.
				queryParameters.InsertAll(parameter.Key, parameter.Value);
			}

			return Task.FromResult<IChannelRequest>(ChannelRequestFactory.Query(endpoint, queryParameters));
		}

		/// <summary>
		/// Only the form body is mapped to fields. Query parameters are copied first into the
		/// unmapped set, so they can never set client_id, code or any other field.
		/// </summary>
		Task<ChannelRequestResult<ICodeFlowAccessTokenRequest>> IServerAccessTokenRequestFlow<ICodeFlowAccessTokenRequest, IAccessToken>.GetTokenRequestAsync(ITokenChannelRequest channelRequest)
		{
			var requestParameters = channelRequest.Form;
			var unmappedTransportParameters = new MutableChannelParameters();
			
			//add query parameters as free parameters
			foreach(var p in channelRequest.Query.Flatten())
			{
				unmappedTransportParameters.Insert(p.Key,p.Value);
			}

			var accessTokenRequest = new MutableCodeFlowAccessTokenRequest { Endpoint = channelRequest.Endpoint };
			var targetMapper = new Dictionary<string, Action<MutableCodeFlowAccessTokenRequest, string>>
			{
				["client_id"] = (target, value) => target.ClientId = value,
				["client_secret"] = (target, value) => target.ClientSecret = value,
				["redirect_uri"] = (target, value) => target.RedirectUri = new Uri(value),
				["grant_type"] = (target, value) => {
					// Any grant_type other than authorization_code is rejected.
					if (value != GrantTypes.AuthorizationCode) {
						throw new InvalidOperationException($"grant_type must be {GrantTypes.AuthorizationCode}");
					}
				},
				["code"] = (target, value) => target.Code = value,
				["code_verifier"] = (target, value) => target.CodeVerifier = value
			};

			var invalidParameters = requestParameters.TryMapSingleValuesToTarget(accessTokenRequest, targetMapper, unmappedTransportParameters);

			if (invalidParameters != null && invalidParameters.Count > 0)
			{
				return Task.FromResult<ChannelRequestResult<ICodeFlowAccessTokenRequest>>(new ChannelRequestResult<ICodeFlowAccessTokenRequest>.Failure("Invalid parameters: " + string.Join(", ", invalidParameters.Select(i => $"{i.Key}({i.Value})"))));
			}

			// Credentials are applied only after all form parameters map cleanly. A mapping
			// Failure is therefore reported before any credentials error.
			if(!accessTokenRequest.TrySetCredentials(channelRequest.Credentials, out var credentialsError))
			{
				// If TrySetCredentials gives no message, the fallback text is used.
				return Task.FromResult<ChannelRequestResult<ICodeFlowAccessTokenRequest>>(new ChannelRequestResult<ICodeFlowAccessTokenRequest>.Failure(credentialsError ?? "Unable to set credentials"));
			}

			return Task.FromResult<ChannelRequestResult<ICodeFlowAccessTokenRequest>>(new ChannelRequestResult<ICodeFlowAccessTokenRequest>.Success(accessTokenRequest, unmappedTransportParameters));
		}

		/// <summary>
		/// Copies the token into MutableAccessToken and serializes it as the response body. The
		/// result is always a Success response.
		/// </summary>
		async Task<BackChannelResponse> IServerAccessTokenRequestFlow<ICodeFlowAccessTokenRequest, IAccessToken>.GetTokenResponseAsync(IAccessToken accessToken)
		{
			var tokenResponse = new MutableAccessToken(accessToken);
			var serializer = new Internal.InternalSerializer();
			return new BackChannelResponse.Success(await serializer.SerializeDocumentStringAsync(tokenResponse));
		}
	}
}
