/*
 * Passes an authorization request to a worker rather than over a network. SendAsync turns the
 * request's endpoint and query into a URI, awaits the worker's resulting URI and stores it.
 * ReceiveAsync wraps whatever URI was last stored, so it must be called after SendAsync completes.
 */
namespace Solridex.InSync.ServiceProxy.Channels
{
  using System;
  using System.Text;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Web;
  using Solridex.OAuth2;

  internal class AuthorizeChannel : IAuthorizationChannel
  {
    private IAuthorizeChannelWorker authorizerChannelWorker;
    private CancellationToken cancellationToken;

    private Uri authorizeResponse;

    private string authorizationId;

    public AuthorizeChannel(IAuthorizeChannelWorker authorizerChannelWorker, string authorizationId, CancellationToken cancellationToken)
    {
      this.authorizerChannelWorker = authorizerChannelWorker;
      this.authorizationId = authorizationId;
      this.cancellationToken = cancellationToken;
    }

    public Task<IChannelRequest> ReceiveAsync() => Task.FromResult(ChannelRequestFactory.Uri(this.authorizeResponse));

    public async Task SendAsync(IChannelRequest request)
    {
      // Only query-string requests are handled, so a request that carries a form body is rejected.
      if (request.Form != null)
      {
        throw new InvalidOperationException("Invalid request channel");
      }

      var uri = this.GetUri(request.Endpoint, request.Query);
      this.authorizeResponse = await this.authorizerChannelWorker.AuthorizeAsync(uri, this.authorizationId, this.cancellationToken);
    }

    private Uri GetUri(Uri endpoint, ChannelParameters query)
    {
      var parameters = new StringBuilder();
      if (query != null)
      {
        // Pairs with a null key or value are skipped, and each kept pair is URL-encoded and joined
        // with '&'. For example, a=1 and b="x y" give a=1&b=x+y.
        foreach (var item in query.Flatten())
        {
          var key = item.Key;
          if (key == null)
            continue;

          var value = item.Value;
          if (value == null)
            continue;

          var formated1 = HttpUtility.UrlEncode(key);
          var formated2 = HttpUtility.UrlEncode(value);
          var separator = parameters.Length > 0 ? "&" : string.Empty;
          parameters.Append(separator + formated1 + "=" + formated2);
        }
      }

      // The endpoint's own query is always replaced: by the built string, or by an empty query
      // when no pair was kept.
      return new UriBuilder(endpoint)
      {
        Query = parameters.Length > 0 ? parameters.ToString() : null
      }.Uri;
    }
  }
}
