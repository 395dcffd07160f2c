/*
 * Fields common to every token request: grant type, client identifier and client secret.
 */
namespace Solridex.OAuth2
{
	/// <summary>
	/// From //https://tools.ietf.org/html/rfc6749#section-4.1.3
	/// </summary>
	public interface IAccessTokenRequest
	{
		string GrantType { get; } //https://tools.ietf.org/html/rfc6749#section-4.1.3

		string ClientId { get; }

		string ClientSecret { get; }
	}
}
