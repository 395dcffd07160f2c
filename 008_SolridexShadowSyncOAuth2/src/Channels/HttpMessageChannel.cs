using Solridex.OAuth2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Solridex.ShadowSync.OAuth2.Channels
{
    /// <summary>
    /// Front-channel server side: turns an incoming web request into a channel request and answers
    /// a channel request with an uncached 302 redirect.
    /// </summary>
    public class HttpMessageChannel : IAuthorizationChannel
    {
        private HttpRequestMessage requestMessage;
        private HttpResponseMessage responseMessage;

        /// <summary>
        /// Both messages are used as given; the response is only mutated by SendAsync, so the
        /// caller must return that same instance.
        /// </summary>
        public HttpMessageChannel(HttpRequestMessage requestMessage, HttpResponseMessage responseMessage)
        {
            this.requestMessage = requestMessage;
            this.responseMessage = responseMessage;
        }

        /// <summary>
        /// A POST always yields a form request, even with an empty body; any other method yields a
        /// query request when the query has entries, else a plain URI request.
        /// </summary>
        public async Task<IChannelRequest> ReceiveAsync()
        {
            // Extract the request endpoint.
            // See: https://stackoverflow.com/questions/24826431/get-the-uri-without-query-string
            Uri endpoint = new Uri(requestMessage.RequestUri.GetLeftPart(UriPartial.Path));

            // Extract the query.
            ChannelParameters queryChannelParameters = ChannelParameters

                .Convert(
                    requestMessage.GetQueryNameValuePairs(),
                    i => (i.Key, new List<string> { i.Value })
                );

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

                // Return the form-based request.
                return ChannelRequestFactory.Form(endpoint, queryChannelParameters, formChannelParameters);
            }
            else
            {
                // An empty query maps to a URI-only request, so callers can tell "no parameters"
                // apart from "empty parameters".
                return queryChannelParameters != null && queryChannelParameters.Count > 0
                    ? ChannelRequestFactory.Query(endpoint, queryChannelParameters)
                    : ChannelRequestFactory.Uri(endpoint);
                }
            }

        /// <summary>
        /// Only redirect requests are answered; a request carrying form data, or with no endpoint,
        /// throws before any status or location is set, though the cache headers are already added.
        /// </summary>
        public Task SendAsync(IChannelRequest request)
        {
            // Disable caching.
            responseMessage.Headers.CacheControl = new CacheControlHeaderValue { NoStore = true };
            responseMessage.Headers.Add("Pragma", "no-cache");

            // Check the request, generate the response.
            if (request.Form != null)
            {
                // Not supported: Only the back channel supports forms.
                throw new InvalidOperationException("Invalid request channel: Form");
            }
            else if (request.Endpoint != null)
            {
                // Perform currently defined redirection: Build and set the location.
                var query = new StringBuilder();

                if (request.Query != null)
                {
                    // Encode each parameter name and value.
                    // IMPORTANT: Use data escaping (spaces as %20), NOT URL encoding!
                    foreach (var p in request.Query.Flatten())
                    {
                        // Pairs with a null name or value are dropped entirely rather than sent as
                        // an empty value.
                        if (p.Key != null && p.Value != null)
                        {
                            string decodedKey = Uri.EscapeDataString(p.Key);
                            string decodedValue = Uri.EscapeDataString(p.Value);

                            // Separator only between pairs, so one pair gives "a=b" and two give
                            // "a=b&c=d".
                            string prefix = query.Length > 0 ? "&" : "";

                            query.Append(prefix + decodedKey + "=" + decodedValue);
                        }
                    }
                }

                // Set the location based on the built URI.
                UriBuilder uriBuilder = new UriBuilder(request.Endpoint);
                // Null clears any query on the endpoint, so no bare "?" is left when nothing was
                // added.
                uriBuilder.Query = query.Length > 0 ? query.ToString() : null;

                responseMessage.StatusCode = HttpStatusCode.Found;
                responseMessage.Headers.Location = uriBuilder.Uri;

                // Done.
                return Task.CompletedTask;
            }
            else
            {
                // Not supported: No endpoint.
                throw new InvalidOperationException("No endpoint specified for request channel");
            }
        }
    }
}
