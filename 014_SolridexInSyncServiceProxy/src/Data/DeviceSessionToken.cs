namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// The session the service issues to a device; dictations are posted and uploaded with it.
    /// </summary>
    public class DeviceSessionToken : ISessionToken
    {
        public DeviceSessionToken(string token)
        {
            Token = token;
        }

        public SessionTokenType TokenType => SessionTokenType.Solridex;

        public string Token { get; }
    }
}
