/*
 * Two read-only contracts: application identity, and a token variant that requires those four
 * properties plus workstation parameters.
 */
namespace Solridex.ShadowSync.OAuth2
{
    public interface IShadowSyncApplicationParameters
    {
        string Platform { get; }
        string Application { get; }
        string ApplicationVersion { get; }
        string Workstation { get; }
    }

    public interface IShadowSyncTokenParameters
        : IShadowSyncApplicationParameters
    {
        string WorkstationParameters { get; }
    }
}
