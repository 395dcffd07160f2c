/*
 * Handles the server side of the refresh token grant in the same way ServerCodeFlow handles token
 * requests. Form fields map through a name-to-setter dictionary, and query parameters pass through
 * as unmapped parameters. Credentials are applied after mapping succeeds, and the issued token is
 * serialized into a Success response. Unlike ServerCodeFlow, its members are public, so they can
 * be called on the class directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solridex.Core;
using Solridex.Core.Json;

namespace Solridex.OAuth2.Flows
{
	public class ServerRefreshTokenFlow : IServerAccessTokenRequestFlow<IRefreshTokenFlowAccessTokenRequest, IAccessToken>
	{
		public static IServerAccessTokenRequestFlow<IRefreshTokenFlowAccessTokenRequest, IAccessToken> Create()
		{
			return new ServerRefreshTokenFlow();
		}

		/// <summary>
		/// Only form fields set the request. A rejected parameter yields a Failure that lists each
		/// one as key(value).
		/// </summary>
		public Task<ChannelRequestResult<IRefreshTokenFlowAccessTokenRequest>> GetTokenRequestAsync(ITokenChannelRequest channelRequest)
		{
			var requestParameters = channelRequest.Form;
			var unmappedTransportParameters = new MutableChannelParameters();

			//add query parameters as free parameters
			foreach (var p in channelRequest.Query.Flatten())
			{
				unmappedTransportParameters.Insert(p.Key, p.Value);
			}

			var accessTokenRequest = new MutableRefreshTokenFlowAccessTokenRequest { Endpoint = channelRequest.Endpoint };
			var targetMapper = new Dictionary<string, Action<MutableRefreshTokenFlowAccessTokenRequest, string>>
			{
				["client_id"] = (target, value) => target.ClientId = value,
				["client_secret"] = (target, value) => target.ClientSecret = value,
				["refresh_token"] = (target, value) => target.RefreshToken = value,
				["grant_type"] = (target, value) => {
					// Any grant_type other than refresh_token is rejected.
					if (value != GrantTypes.RefreshToken)
					{
						throw new InvalidOperationException($"grant_type must be {GrantTypes.RefreshToken}");
					}
				},
				["scope"] = (target, value) => {
					// The scope value is parsed as space-delimited names. If parsing fails, the
					// setter throws with the message shown.
					if (!SpaceDelimitedStringInjection.Instance.TryReverse(value, out var scopes))
					{
						throw new InvalidOperationException("scope is missing");
					}

					target.Scopes = scopes;
				}
			};

			var invalidParameters = requestParameters.TryMapSingleValuesToTarget(accessTokenRequest, targetMapper, unmappedTransportParameters);

			if (invalidParameters != null && invalidParameters.Count > 0)
			{
				return Task.FromResult<ChannelRequestResult<IRefreshTokenFlowAccessTokenRequest>>(new ChannelRequestResult<IRefreshTokenFlowAccessTokenRequest>.Failure("Invalid parameters: " + string.Join(", ", invalidParameters.Select(i => $"{i.Key}({i.Value})"))));
			}

			// If the credentials cannot be applied, the result is a Failure, using the fallback
			// message when no error text comes back.
			if (!accessTokenRequest.TrySetCredentials(channelRequest.Credentials, out var credentialsError))
			{
				return Task.FromResult<ChannelRequestResult<IRefreshTokenFlowAccessTokenRequest>>(new ChannelRequestResult<IRefreshTokenFlowAccessTokenRequest>.Failure(credentialsError ?? "Unable to set credentials"));
			}

			return Task.FromResult<ChannelRequestResult<IRefreshTokenFlowAccessTokenRequest>>(new ChannelRequestResult<IRefreshTokenFlowAccessTokenRequest>.Success(accessTokenRequest,unmappedTransportParameters));
		}

		/// <summary>
		/// Copies the token into MutableAccessToken and serializes it as the response body.
		/// </summary>
		public async Task<BackChannelResponse> GetTokenResponseAsync(IAccessToken accessToken)
		{
			var tokenResponse = new MutableAccessToken(accessToken);
			var serializer = new Internal.InternalSerializer();
			return new BackChannelResponse.Success(await serializer.SerializeDocumentStringAsync(tokenResponse));
		}
	}
}
