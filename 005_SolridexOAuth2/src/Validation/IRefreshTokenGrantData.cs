using System;
using System.Collections.Generic;

namespace Solridex.OAuth2.Validation
{
	/// <summary>
	/// The stored grant of an issued refresh token.
	/// </summary>
	public interface IRefreshTokenGrantData
	{
		DateTimeOffset ExpirationDate { get; }
		List<string> Scopes { get; }
	}
}
