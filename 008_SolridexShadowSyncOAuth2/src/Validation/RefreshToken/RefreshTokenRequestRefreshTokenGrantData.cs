/*
 * Stored refresh-token grant supplied by the callback; the refresh validator rejects it when
 * Subject is null and otherwise returns it unchanged.
 */
using Solridex.OAuth2.Validation;
using System;
using System.Collections.Generic;

namespace Solridex.ShadowSync.OAuth2.Validation.RefreshToken
{
    public class RefreshTokenRequestRefreshTokenGrantData : IRefreshTokenGrantData
    {
        public string RefreshToken { get; set; }
        public DateTimeOffset ExpirationDate { get; set; }
        public long TokenId { get; set; }
        public string Subject { get; set; }
        public List<string> Scopes { get; set; }
    }
}
