using System;
using System.Collections.Generic;

namespace Solridex.OAuth2.Validation
{
	/// <summary>
	/// The registered client that an authorization request is checked against.
	/// </summary>
	public interface IAuthorizationRequestClientData
	{
		string ClientId { get; }
		bool IsAuthenticated { get; }
		bool IsConfidential { get; }
		List<Uri> Redirects { get; }
		List<string> Scopes { get; }

		/// <summary>
		/// Null permits S256 only.
		/// </summary>
		List<string> CodeChallengeMethods { get; }
	}
}
