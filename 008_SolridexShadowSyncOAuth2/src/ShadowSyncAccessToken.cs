/*
 * Access token that adds a settable user endpoint URI to the library's mutable token.
 */
using Solridex.ShadowSync.OAuth2;
using System;

namespace Solridex.ShadowSync.OAuth2
{
    public class ShadowSyncAccessToken : Solridex.OAuth2.MutableAccessToken
    {
        public Uri UserEndpoint { get; set; }
    }
}
