using System.Collections.Generic;

namespace Solridex.OAuth2
{
	/// <summary>
	/// From //https://tools.ietf.org/html/rfc6749#section-4.1.4
	/// </summary>
	public interface IAccessToken
	{
		string AccessToken { get; }
		string TokenType { get; }
		/// <summary>
		/// Null means the lifetime was not sent.
		/// </summary>
		int? ExpiresIn { get; } //RECOMMENDED although not always included
		string RefreshToken { get; }
		List<string> Scopes { get; }

		//error
		string Error { get; }
		string ErrorDescription { get; }
	}
}
