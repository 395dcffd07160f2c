namespace Solridex.OAuth2
{
	/// <summary>
	/// Base of the token requests: the grant type and the client's id and secret.
	/// </summary>
	public class MutableAccessTokenRequest : IAccessTokenRequest
	{
		public string GrantType { get; set; }
		public string ClientId { get; set; }
		public string ClientSecret { get; set; }

		/// <summary>
		/// Takes the client id and secret from the credentials of the request. Fails, naming the
		/// parameter, when the form already gave a different value; null credentials change nothing.
		/// </summary>
		public bool TrySetCredentials(ClientCredentials credentials, out string error)
		{
			error = null;
			if (credentials == null)
			{
				return true;
			}

			if (ClientId != null && ClientId != credentials.ClientId)
			{
				error = "Form and credentials provided different values for client_id";
				return false;
			}

			if (ClientSecret != null && ClientSecret != credentials.ClientSecret)
			{
				error = "Form and credentials provided different values for client_secret";
				return false;
			}

			ClientId = credentials.ClientId;
			ClientSecret = credentials.ClientSecret;
			return true;
		}
	}
}
