namespace Solridex.OAuth2
{
	/// <summary>
	/// The client_id and client_secret a client authenticates with.
	/// </summary>
	public class ClientCredentials
	{
		public ClientCredentials(string clientId, string clientSecret)
		{
			ClientId = clientId;
			ClientSecret = clientSecret;
		}

		public string ClientId { get; }
		public string ClientSecret { get; }
	}
}
