using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ServiceProxy.Extensions;

namespace Solridex.InSync.ServiceProxy.ResponseSinks
{
    internal static class UploadHelper
    {
        /// <summary>
        /// PUTs the stream as it is, with the given Content-Type, to an edit-media link (AtomPub);
        /// true when the service answers with a success status.
        /// </summary>
        internal static async Task<bool> UploadFileAsync(HttpClient httpClient, ISessionToken sessionToken, Uri uploadUri, string contentType, Stream stream)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, uploadUri))
            {
                request.SetAuthenticationHeader(sessionToken);
                request.Content = new StreamContent(stream);
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);

                using (HttpResponseMessage response = await httpClient.SendAsync(request))
                {
                    return response.IsSuccessStatusCode;
                }
            }
        }
    }
}
