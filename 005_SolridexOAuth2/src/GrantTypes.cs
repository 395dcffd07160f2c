/*
 * grant_type values that the server token flows require, one per grant.
 */
namespace Solridex.OAuth2
{
	public static class GrantTypes
	{
		public const string AuthorizationCode = "authorization_code";
		public const string RefreshToken = "refresh_token";
	}
}
