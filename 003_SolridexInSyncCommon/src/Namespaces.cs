/*
 * Holds two constant namespace strings, a general InSync one and a versioned users one.
 */
namespace Solridex.InSync.Common
{
    public static class Namespaces
    {
        public const string InSyncDefault = "http://solridex.com/InSync";
        public const string UsersV1 = "http://solridex.com/ShadowSync/InSync/Users/v1";
    }
}
