namespace Solridex.OAuth2.Validation
{
	/// <summary>
	/// The registered client that a token request is checked against.
	/// </summary>
	public interface ITokenRequestClientData
	{
		string ClientId { get; }
		string ClientSecret { get; }

		/// <summary>
		/// True when the client was already authenticated by other means than its secret.
		/// </summary>
		bool IsAuthenticated { get; }
		bool IsConfidential { get; }
	}
}
