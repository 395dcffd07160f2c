/*
 * Builds and signs a compact JWT from TokenParameters. Required values are checked first, each
 * failure throwing InvalidOperationException. Subject, auth_time, an optional nonce and the custom
 * claims are then collected and handed with issuer, audience and times to JwtPayload, and
 * JwtSecurityTokenHandler serializes the signed token.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Solridex.Core;
using Microsoft.IdentityModel.Tokens;

namespace Solridex.OAuth2.Tokens
{
    public static class TokenFactory
    {
        public static string GenerateToken(TokenParameters parameters, SigningCredentials signingCredentials)
        {
            if (parameters == null) throw new InvalidOperationException("Parameters are invalid");

            if (parameters.Issuer is string issuer)
            {
            }
            else
                throw new InvalidOperationException("Invalid Issuer");

            if (parameters.Subject is string subject)
            {
            }
            else
                throw new InvalidOperationException("Invalid subject");

            if (parameters.Audience is string audience)
            {
            }
            else
                throw new InvalidOperationException("Invalid audience");

            if (parameters.AuthenticationTime is DateTimeOffset authenticationTime)
            {
            }
            else
                throw new InvalidOperationException("Missing authentication time");

            if (parameters.ExpirationTime is DateTimeOffset expirationTime)
            {
            }
            else
                throw new InvalidOperationException("Missing expiration time");

            var notBeforeTime = parameters.NotBeforeTime;

            // Not-before is optional; when given it must not be later than expiration, and equal
            // times are accepted.
            if (notBeforeTime != null && expirationTime < notBeforeTime)
                throw new InvalidOperationException("Expiration precedes not before time");

            // auth_time is stored as Unix seconds typed Integer64; for example, an authentication
            // time 90 seconds after the Unix epoch gives "90".
            var claims = new List<Claim>
            {
                new Claim(JwtRegisteredClaimNames.Sub, subject),
                new Claim(JwtRegisteredClaimNames.AuthTime, authenticationTime.ToUnixTimeSeconds().ToString(),
                    ClaimValueTypes.Integer64)
            };
            if (parameters.Nonce is string nonce)
                claims.Add(new Claim("nonce", nonce));

            // Entries whose key or value is null, empty or whitespace are dropped silently rather
            // than causing an error.
            foreach (var i in parameters.CustomClaims)
            {
                if (i.Key is var key && i.Value is var value && value != null &&
                    !string.IsNullOrWhiteSpace(key)
                    && !string.IsNullOrWhiteSpace(value))
                    claims.Add(new Claim(key, value));
            }

            // The last JwtPayload argument is the issued-at time, so iat is set from the
            // authentication time rather than the current clock.
            var jwtSecurityToken = new JwtSecurityToken(new JwtHeader(signingCredentials),
                new JwtPayload(issuer, audience, claims,
                    notBeforeTime.MapValueOrDefault(i => i.UtcDateTime),
                    expirationTime.UtcDateTime,
                    authenticationTime.UtcDateTime));

            return new JwtSecurityTokenHandler().WriteToken(jwtSecurityToken);
        }
    }
}
