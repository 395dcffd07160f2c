/*
 * Server side of the user_session grant. It rebuilds a MutableUserSessionAccessTokenRequest from
 * an incoming channel request by copying every query parameter into the extension parameters and
 * mapping recognised form fields through a table of setters. It then rejects leftover form fields
 * and merges Authorization-header credentials. The token response path serializes a
 * ShadowSyncAccessToken into a Success body, as the refresh server flow does.
 */
namespace Solridex.ShadowSync.OAuth2.Flows.UserSession
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Solridex.Core;
    using Solridex.Core.Json;
    using Solridex.OAuth2;
    using Solridex.ShadowSync.OAuth2.Serializers;

    public class ServerUserSessionFlow : IServerAccessTokenRequestFlow<IUserSessionAccessTokenRequest, ShadowSyncAccessToken>
    {
        public static IServerAccessTokenRequestFlow<IUserSessionAccessTokenRequest, ShadowSyncAccessToken> Create() => new ServerUserSessionFlow();

        /// <summary>
        /// Not async: every outcome is built synchronously and wrapped with Task.FromResult.
        /// </summary>
        public Task<ChannelRequestResult<IUserSessionAccessTokenRequest>> GetTokenRequestAsync(ITokenChannelRequest channelRequest)
        {
            var parameters = channelRequest.Form;

            var extensionParameters = new MutableChannelParameters();

            // Query parameters are never mapped onto the request; each flattened key/value pair
            // goes straight into the extension parameters that the Success result returns.
            foreach (var flattenedParameter in channelRequest.Query.Flatten())
            {
                extensionParameters.Insert(flattenedParameter.Key, flattenedParameter.Value);
            }

            var request = new MutableUserSessionAccessTokenRequest
            {
                Endpoint = channelRequest.Endpoint,
            };

            // The grant_type entry only validates, since the constructor already sets
            // user_session; any other value throws InvalidOperationException. scope is split with
            // SpaceDelimitedStringInjection.TryReverse, and a value it cannot reverse also throws.
            var allowedParameters = new Dictionary<string, Action<MutableUserSessionAccessTokenRequest, string>>
            {
                ["client_id"] = (target, value) => target.ClientId = value,
                ["client_secret"] = (target, value) => target.ClientSecret = value,
                ["grant_type"] = (_, value) =>
                {
                    if (value != "user_session")
                    {
                        throw new InvalidOperationException("grant_type must be user_session");
                    }
                },
                ["session_key"] = (target, value) => target.SessionKey = value,
                ["platform"] = (target, value) => target.Platform = value,
                ["application"] = (target, value) => target.Application = value,
                ["application_version"] = (target, value) => target.ApplicationVersion = value,
                ["workstation"] = (target, value) => target.Workstation = value,
                ["workstation_parameters"] = (target, value) => target.WorkstationParameters = value,
                ["scope"] = (target, value) =>
                {
                    if (!SpaceDelimitedStringInjection.Instance.TryReverse(value, out var scopes))
                        throw new InvalidOperationException();

                    target.Scopes = scopes;
                }
            };

            var unhandledParameters = parameters.TryMapSingleValuesToTarget(
                request,
                allowedParameters,
                extensionParameters);

            // A null return counts as nothing unhandled; otherwise, for example, a form field
            // foo=bar yields "Invalid parameters: foo(bar)".
            if (unhandledParameters?.Count > 0)
            {
                return Task.FromResult<ChannelRequestResult<IUserSessionAccessTokenRequest>>(
                    new ChannelRequestResult<IUserSessionAccessTokenRequest>.Failure(
                        $"Invalid parameters: {string.Join(", ", unhandledParameters.Select(i => $"{i.Key}({i.Value})"))}"));
            }

            string conflictingParameter;

            // Runs after form mapping, so any client_id from the form is already on the request.
            // When TrySetCredentials returns false, the Failure reports that the form and the
            // Authorization header gave different client_id values.
            if (!request.TrySetCredentials(channelRequest.Credentials, out conflictingParameter))
            {
                return Task.FromResult<ChannelRequestResult<IUserSessionAccessTokenRequest>>(
                    new ChannelRequestResult<IUserSessionAccessTokenRequest>.Failure(
                        "Form and Authorization header provided different values for client_id"));
            }

            return Task.FromResult<ChannelRequestResult<IUserSessionAccessTokenRequest>>(
                new ChannelRequestResult<IUserSessionAccessTokenRequest>.Success(request, extensionParameters));
        }

        /// <summary>
        /// Wraps the serialized token as a Success body on every completed call; error fields
        /// inside the token do not change the response type.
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
