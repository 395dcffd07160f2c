/*
 * Refresh-token request that adds the ShadowSync client descriptors (platform, application and its
 * version, workstation, workstation parameters) to the base refresh request; both ShadowSync
 * refresh flows use it.
 */
namespace Solridex.ShadowSync.OAuth2.Flows.RefreshToken
{
    using Solridex.OAuth2.Flows;

#pragma warning disable CS0649
    public class ShadowSyncRefreshTokenFlowTokenRequest : MutableRefreshTokenFlowAccessTokenRequest, IShadowSyncTokenParameters
    {
        public string Platform { get; set; }

        public string Workstation { get; set; }

        public string Application { get; set; }

        public string ApplicationVersion { get; set; }

        public string WorkstationParameters { get; set; }
    }
#pragma warning restore CS0649
}
