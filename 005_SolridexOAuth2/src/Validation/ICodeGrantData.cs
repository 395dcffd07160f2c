using System;

namespace Solridex.OAuth2.Validation
{
	/// <summary>
	/// The stored grant of an issued authorization code.
	/// </summary>
	public interface ICodeGrantData
	{
		Uri OriginalRedirectUri { get; }
		DateTimeOffset ExpirationDate { get; }
		string CodeChallengeMethod { get; }
		string CodeChallenge { get; }
	}
}
