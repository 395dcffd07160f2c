namespace Solridex.OAuth2.OpenId
{
	/// <summary>
	/// A token response that also carries the id_token.
	/// </summary>
	public interface IOpenIdAccessToken : IAccessToken
	{
		string IdToken { get; }
	}
}
