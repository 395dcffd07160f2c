namespace Solridex.ShadowSync.OAuth2.Flows.CodeFlow
{
    using Solridex.OAuth2.Flows;

    /// <summary>
    /// Authorization request extended with the login hint and the platform, application and
    /// workstation fields.
    /// </summary>
    public class ShadowSyncCodeFlowAuthorizationRequest : MutableCodeFlowAuthorizationRequest, IShadowSyncApplicationParameters
    {
        public string LoginHint { get; set; }

        public string Platform { get; set; }

        public string Application { get; set; }

        public string ApplicationVersion { get; set; }

        public string Workstation { get; set; }
    }
}
