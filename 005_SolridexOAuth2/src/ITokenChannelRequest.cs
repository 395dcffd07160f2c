namespace Solridex.OAuth2
{
	/// <summary>
	/// A back-channel request, which may also carry the client credentials.
	/// </summary>
	public interface ITokenChannelRequest : IChannelRequest
	{
		/// <summary>
		/// Null when the client did not authenticate with credentials.
		/// </summary>
		ClientCredentials Credentials { get; }
	}
}
