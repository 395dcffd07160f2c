using Solridex.Core.Http;
using Solridex.Core.Json;
using Solridex.OAuth2;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Solridex.ShadowSync.OAuth2.Channels
{
    /// <summary>
    ///   Implements the server-side of the back channel.
    ///   
    ///   The back channel is responsible for allowing the client to connect directly to
    ///   the server, for example to obtain tokens.
    ///   
    ///   <para>
    ///     Supports <b>GET</b> and <b>POST</b> operations, with form data read only for <b>POST</b> requests.
    ///   </para>
    /// </summary>
    public class HttpMessageTokenChannel : ITokenChannelServer
    {
        /// <summary>
        /// Back-channel counterpart of HttpMessageChannel: same request parsing, plus basic client
        /// credentials, and replies with JSON instead of a redirect.
        /// </summary>
        private HttpRequestMessage requestMessage;
        private HttpResponseMessage responseMessage;

        public HttpMessageTokenChannel(HttpRequestMessage requestMessage, HttpResponseMessage responseMessage)
        {
            this.requestMessage = requestMessage;
            this.responseMessage = responseMessage;
        }

        /// <summary>
        /// Returns false, with null credentials, when there is no Authorization header or the
        /// header does not parse as a basic user and password pair.
        /// </summary>
        private bool TryGetClientCredentials(HttpRequestMessage requestMessage, out ClientCredentials clientCredentials)
        {
            // Extract client credentials if provided via authorization HTTP header. 
            var authHeader = requestMessage.Headers.Authorization;
            if (authHeader != null)
            {
                // The scheme and parameter are rejoined with one space so the full header text can
                // be parsed back, e.g. "Basic dXNlcjpwYXNz".
                string headerValue = authHeader.Scheme + " " + authHeader.Parameter;

                // See: https://tools.ietf.org/html/rfc2617
                if (BasicAuthorizationStringInjection.Instance.TryReverse(
                        headerValue, out var basicAuthorization
                    )
                    && basicAuthorization.HasValue
                )
                {
                    // For convenience.
                    var baValues = basicAuthorization.Value;

                    clientCredentials = new ClientCredentials(baValues.User, baValues.Pass);
                    return true;
                }
            }

            clientCredentials = null;
            return false;
        }

        public async Task<ITokenChannelRequest> ReceiveAsync()
        {
            // Extract the request endpoint.
            // See: https://stackoverflow.com/questions/24826431/get-the-uri-without-query-string
            Uri endpoint = new Uri(requestMessage.RequestUri.GetLeftPart(UriPartial.Path));

            // Extract the query.
            ChannelParameters queryChannelParameters = ChannelParameters

                .Convert(
                    requestMessage.GetQueryNameValuePairs(),
                    i => (i.Key, new List<string>{ i.Value })
                );

            // Extract client credentials via authorization HTTP header.
            if (!TryGetClientCredentials(requestMessage, out var clientCredentials))
            {
                // Missing or unreadable credentials are not an error here; the request goes on
                // with null credentials and it is left to later steps to decide.
                clientCredentials = null;
            }

            // Parse the request with the appropriate channel request type.
            if (requestMessage.Method == HttpMethod.Post)
            {
                // Extract the form data.
                ChannelParameters formChannelParameters = ChannelParameters

                    .Convert(
                        await requestMessage.Content.ReadAsFormDataAsync(),
                        i => i.AllKeys,
                        (i, key) => i.GetValues(key)
                    );

                // Return the form-based token request.
                return ChannelRequestFactory

                    .Form(endpoint, queryChannelParameters, formChannelParameters)
                    .AsTokenChannelRequest(clientCredentials);
            }
            else
            {
                // Return the query-based request or URI-based request
                return queryChannelParameters != null && queryChannelParameters.Count > 0
                    ? ChannelRequestFactory.Query(endpoint, queryChannelParameters).AsTokenChannelRequest(clientCredentials)
                    : ChannelRequestFactory.Uri(endpoint).AsTokenChannelRequest(clientCredentials);
            }
        }

        /// <summary>
        /// Only a success response is written; any other response type throws.
        /// </summary>
        public Task SendAsync(BackChannelResponse response)
        {
            // Disable caching.
            responseMessage.Headers.CacheControl = new CacheControlHeaderValue { NoStore = true };
            responseMessage.Headers.Add("Pragma", "no-cache");

            // Generate the response
            if (response is BackChannelResponse.Success success)
            {
                // Create and set the content based on the JSON response value.
                responseMessage.Content = new JsonReaderContent(
                    success.JsonReader,
                    i => new NewtonsoftJsonWriter(i)
                );
                // The content type is set after the content is created so it takes precedence over
                // any default set by that content.
                responseMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                return Task.CompletedTask;
            }
            else
            {
                // Not supported: Only success responses.
                throw new InvalidOperationException("No endpoint specified for request channel");
            }
        }
    }
}
