/*
 * The single error code defined for UserInfo requests.
 */
namespace Solridex.OAuth2.Errors
{
	/// <summary>
	/// https://openid.net/specs/openid-connect-core-1_0.html#UserInfoError
	/// </summary>
	public enum OpenIdUserInfoError
	{
		InvalidToken,
	}
}
