using System.Net.Http;
using System.Net.Http.Headers;
using Solridex.InSync.ServiceProxy.Data;

namespace Solridex.InSync.ServiceProxy.Extensions
{
    internal static class HttpRequestMessageExtensions
    {
        /// <summary>
        /// Sets "Authorization: &lt;scheme&gt; &lt;token&gt;", the scheme taken from the token type
        /// ("SolridexSession" or "Bearer").
        /// </summary>
        internal static void SetAuthenticationHeader(this HttpRequestMessage request, ISessionToken sessionToken)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue(sessionToken.TokenType.ToAuthenticationScheme(), sessionToken.Token);
        }
    }
}
