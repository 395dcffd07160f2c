using System.Collections.Generic;

namespace Solridex.OAuth2
{
	/// <summary>
	/// A token response, or an error response of the token endpoint.
	/// </summary>
	public class MutableAccessToken : IAccessToken
	{
		public MutableAccessToken()
		{
		}

		/// <summary>
		/// Copies the token fields; the Scopes list is shared with the source.
		/// </summary>
		public MutableAccessToken(IAccessToken accessToken)
		{
			AccessToken = accessToken.AccessToken;
			TokenType = accessToken.TokenType;
			ExpiresIn = accessToken.ExpiresIn;
			RefreshToken = accessToken.RefreshToken;
			Scopes = accessToken.Scopes;
			Error = accessToken.Error;
			ErrorDescription = accessToken.ErrorDescription;
		}

		public string AccessToken { get; set; }
		public string TokenType { get; set; }
		public int? ExpiresIn { get; set; }
		public string RefreshToken { get; set; }
		public List<string> Scopes { get; set; }
		public string Error { get; set; }
		public string ErrorDescription { get; set; }

		/// <summary>
		/// Members of the response that have no property of their own.
		/// </summary>
		public Dictionary<string, string> ExtensionParameters { get; set; } = new Dictionary<string, string>();
	}
}
