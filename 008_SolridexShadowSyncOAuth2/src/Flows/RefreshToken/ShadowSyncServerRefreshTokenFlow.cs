/*
 * Server side of the refresh_token grant. The shared base refresh flow parses the incoming channel
 * request first. The extension parameters it returns are then mapped onto the ShadowSync fields of
 * a new request, and any left unmapped make the whole request fail. Token responses are produced
 * by serializing a ShadowSyncAccessToken into a successful back-channel body. The class keeps no
 * instance state; its only shared member is the static base flow.
 */
namespace Solridex.ShadowSync.OAuth2.Flows.RefreshToken
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Solridex.Core.Json;
    using Solridex.OAuth2;
    using Solridex.OAuth2.Flows;
    using Solridex.ShadowSync.OAuth2.Serializers;

    public class ShadowSyncServerRefreshTokenFlow : IServerAccessTokenRequestFlow<ShadowSyncRefreshTokenFlowTokenRequest, ShadowSyncAccessToken>
    {
        public static IServerAccessTokenRequestFlow<ShadowSyncRefreshTokenFlowTokenRequest, ShadowSyncAccessToken> Create() => new ShadowSyncServerRefreshTokenFlow();

        /// <summary>
        /// Created once and shared by all instances. Its result supplies the standard refresh
        /// fields, and its ExtensionParameters are the source for the ShadowSync fields mapped
        /// below.
        /// </summary>
        private static readonly IServerAccessTokenRequestFlow<IRefreshTokenFlowAccessTokenRequest, IAccessToken> refreshTokenServerFlow
            = ServerRefreshTokenFlow.Create();

        public async Task<ChannelRequestResult<ShadowSyncRefreshTokenFlowTokenRequest>> GetTokenRequestAsync(ITokenChannelRequest tokenChannelRequest)
        {
            var request = await refreshTokenServerFlow.GetTokenRequestAsync(tokenChannelRequest);

            switch (request)
            {
                case ChannelRequestResult<IRefreshTokenFlowAccessTokenRequest>.Success success:
                    {
                        var r = success.Request;
                        var p = success.ExtensionParameters;

                        // Standard fields are copied from the base result. The ShadowSync
                        // properties start null and are set only by the mapping below, so a
                        // parameter that was not sent leaves its property null.
                        var sr = new ShadowSyncRefreshTokenFlowTokenRequest
                        {
                            ClientId = r.ClientId,
                            ClientSecret = r.ClientSecret,
                            RefreshToken = r.RefreshToken,
                            Scopes = r.Scopes,
                            Endpoint = r.Endpoint,
                            GrantType = r.GrantType,
                            Platform = null,
                            ApplicationVersion = null,
                            Workstation = null,
                            WorkstationParameters = null,
                        };

                        // Each key names an accepted parameter and the setter that stores its
                        // value on sr; TryMapSingleValuesToTarget applies this table to p.
                        var allowedParameters = new Dictionary<string, Action<ShadowSyncRefreshTokenFlowTokenRequest, string>>
                        {
                            ["platform"] = (target, value) => target.Platform = value,
                            ["application"] = (target, value) => target.Application = value,
                            ["application_version"] = (target, value) => target.ApplicationVersion = value,
                            ["workstation"] = (target, value) => target.Workstation = value,
                            ["workstation_parameters"] = (target, value) => target.WorkstationParameters = value
                        };

                        // A fresh collection is passed to the mapping call. It is what the Success
                        // result carries, in place of the base flow's extension parameters p.
                        var extensionParameters = new MutableChannelParameters();

                        var unhandledParameters = p.TryMapSingleValuesToTarget(
                            sr,
                            allowedParameters,
                            extensionParameters);

                        // The null-conditional test treats a null return as nothing unhandled.
                        // Otherwise every leftover is listed; for example, foo=bar and x=1 give
                        // "Invalid parameters: foo(bar), x(1)".
                        if (unhandledParameters?.Count > 0)
                        {
                            var unhandledList = unhandledParameters.Select(i => $"{i.Key}({i.Value})");
                            return new ChannelRequestResult<ShadowSyncRefreshTokenFlowTokenRequest>.Failure(
                                "Invalid parameters: " + string.Join(", ", unhandledList));
                        }

                        return new ChannelRequestResult<ShadowSyncRefreshTokenFlowTokenRequest>.Success(
                            sr,
                            extensionParameters);
                    }

                // A base-flow failure keeps its reason behind a prefix; any other result type ends
                // in the default Failure.
                case ChannelRequestResult<IRefreshTokenFlowAccessTokenRequest>.Failure failure:
                    return new ChannelRequestResult<ShadowSyncRefreshTokenFlowTokenRequest>.Failure(
                        "Failure result when parsing refresh flow token request: " + failure.Reason);

                default:
                    return new ChannelRequestResult<ShadowSyncRefreshTokenFlowTokenRequest>.Failure(
                        "Unexpected result when parsing refresh flow token request");
            }
        }

        /// <summary>
        /// Returns a Success response on every completed call. The serialized token, including any
        /// error fields it holds, becomes the response body.
        /// </summary>
        public async Task<BackChannelResponse> GetTokenResponseAsync(ShadowSyncAccessToken accessToken)
        {
            var content = await new ShadowSyncAccessTokenSerializer().SerializeDocumentStringAsync(accessToken);

            var response = new BackChannelResponse.Success(
                content);

            return response;
        }
    }
}
