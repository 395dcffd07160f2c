namespace Solridex.ShadowSync.OAuth2.Flows.CodeFlow
{
    using Solridex.OAuth2.Flows;

    /// <summary>
    /// Code grant token request extended with the platform, application and workstation fields.
    /// </summary>
    public class ShadowSyncCodeFlowTokenRequest : MutableCodeFlowAccessTokenRequest, IShadowSyncTokenParameters
    {
        public string Platform { get; set; }

        public string Workstation { get; set; }

        public string Application { get; set; }

        public string ApplicationVersion { get; set; }

        public string WorkstationParameters { get; set; }
    }
}
