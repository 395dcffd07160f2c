/*
 * Parameter names used in user-session token requests; look values up by these keys.
 */
namespace Solridex.ShadowSync.OAuth2
{
    public static class ShadowSyncTokenParameters
    {
        public const string SessionKey = "session_key";
        public const string WorkstationParameters = "workstation_parameters";
        public const string UserEndpoint = "user_endpoint";
    }
}
