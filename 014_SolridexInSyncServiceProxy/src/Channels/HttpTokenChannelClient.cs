namespace Solridex.InSync.ServiceProxy.Channels
{
  using System;
  using System.Net;
  using System.Net.Http;
  using System.Threading.Tasks;
  using Solridex.Core.Http;
  using Solridex.OAuth2;

  /// <summary>
  /// The client end of the OAuth back channel over HTTP: posts the token request's form
  /// (application/x-www-form-urlencoded) to its endpoint, with HTTP Basic client credentials when
  /// the request carries them. 200 is a token reply, 400 and 401 an error reply (RFC 6749 5.1 and
  /// 5.2); any other status throws.
  /// </summary>
  internal class HttpTokenChannelClient : ITokenChannelClient
  {
    private readonly HttpClient httpClient;

    public HttpTokenChannelClient(HttpClient httpClient)
    {
      this.httpClient = httpClient;
    }

    public async Task<BackChannelResponse> PostAsync(ITokenChannelRequest request)
    {
      using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, request.Endpoint))
      {
        requestMessage.Content = new FormUrlEncodedContent(request.Form.Flatten());

        var credentials = request.Credentials;
        if (credentials != null)
        {
          requestMessage.Headers.TryAddWithoutValidation("Authorization", BasicAuthorizationStringInjection.Instance.Apply(new BasicAuthorization(credentials.ClientId, credentials.ClientSecret)));
        }

        using (var responseMessage = await this.httpClient.SendAsync(requestMessage))
        {
          var json = await responseMessage.Content.ReadAsStringAsync();
          switch (responseMessage.StatusCode)
          {
            case HttpStatusCode.OK:
              return new BackChannelResponse.Success(json);
            case HttpStatusCode.BadRequest:
            case HttpStatusCode.Unauthorized:
              return new BackChannelResponse.Error(json);
            default:
              throw new InvalidOperationException($"Unexpected Status Code {responseMessage.StatusCode}");
          }
        }
      }
    }
  }
}
