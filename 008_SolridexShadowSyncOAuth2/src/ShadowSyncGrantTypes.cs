/*
 * Names the custom grant type value for the user-session token flow.
 */
namespace Solridex.ShadowSync.OAuth2
{
    public static class ShadowSyncGrantTypes
    {
        public const string UserSession = "user_session";
    }
}
