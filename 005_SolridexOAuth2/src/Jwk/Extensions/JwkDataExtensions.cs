/*
 * Converts RSA keys between JWK form, where key material sits base64url-encoded in
 * KeyTypeParameters, and .NET RSAParameters byte arrays, and builds Microsoft.IdentityModel
 * signing objects from a JWK. Reading decodes each named member and writing encodes each
 * RSAParameters field, and an absent or null member raises InvalidOperationException naming it.
 * Only RSA keys with the RS256 algorithm are turned into a SecurityKey or SigningCredentials;
 * anything else raises NotImplementedException.
 */
using System;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

namespace Solridex.OAuth2.Jwk.Extensions
{
    public static class JwkDataExtensions
    {
        /// <summary>
        /// JWK member names for the RSA modulus, exponent and private components; both directions
        /// use these constants, so reading and writing stay in step.
        /// </summary>
        private const string RSA_MODULUS = "n";
        private const string RSA_EXPONENT = "e";
        private const string RSA_D = "d";
        private const string RSA_DP = "dp";
        private const string RSA_DQ = "dq";
        private const string RSA_QI = "qi";
        private const string RSA_P = "p";
        private const string RSA_Q = "q";

        /// <summary>
        /// Key type must be exactly RSA (ordinal comparison, so rsa is rejected); only n and e are
        /// read, so a private JWK also yields public-only parameters.
        /// </summary>
        public static RSAParameters GetPublicRSAParameters(this JwkData jwk)
        {
            if (!string.Equals(jwk.KeyType, "RSA", StringComparison.Ordinal))
            {
                throw new ArgumentException($"JWK key type must be RSA instead of {jwk.KeyType}", nameof(jwk));
            }

            var modulus = jwk.ExtractKeyTypeParameter(RSA_MODULUS);
            var exponent = jwk.ExtractKeyTypeParameter(RSA_EXPONENT);

            return new RSAParameters
            {
                Modulus = modulus,
                Exponent = exponent
            };
        }

        /// <summary>
        /// Does not check KeyType itself and requires all eight members, so a public-only JWK fails
        /// at d.
        /// </summary>
        public static RSAParameters GetPrivateRSAParameters(this JwkData jwk)
        {
            var modulus = jwk.ExtractKeyTypeParameter(RSA_MODULUS);
            var exponent = jwk.ExtractKeyTypeParameter(RSA_EXPONENT);
            var d = jwk.ExtractKeyTypeParameter(RSA_D);
            var dp = jwk.ExtractKeyTypeParameter(RSA_DP);
            var dq = jwk.ExtractKeyTypeParameter(RSA_DQ);
            var qi = jwk.ExtractKeyTypeParameter(RSA_QI);
            var p = jwk.ExtractKeyTypeParameter(RSA_P);
            var q = jwk.ExtractKeyTypeParameter(RSA_Q);

            return new RSAParameters
            {
                Modulus = modulus,
                Exponent = exponent,
                D = d,
                DP = dp,
                DQ = dq,
                InverseQ = qi,
                P = p,
                Q = q
            };
        }

        /// <summary>
        /// The output always declares alg RS256 and carries no key id; the exponent is extracted
        /// before the modulus, so parameters missing both report Exponent.
        /// </summary>
        public static JwkData GetPublicJwkData(this RSAParameters rsa)
        {
            return new JwkData
            {
                KeyType = "RSA",
                Algorithm = "RS256",
                KeyTypeParameters =
                {
                    [RSA_EXPONENT] = ExtractRSAParameter(rsa, i => i.Exponent, nameof(RSAParameters.Exponent)),
                    [RSA_MODULUS] = ExtractRSAParameter(rsa, i => i.Modulus, nameof(RSAParameters.Modulus))
                }
            };
        }

        /// <summary>
        /// Requires every private field as well, so parameters exported without the private part,
        /// for example by RSA.ExportParameters(false), fail at D.
        /// </summary>
        public static JwkData GetPrivateJwkData(this RSAParameters rsa)
        {
            return new JwkData
            {
                KeyType = "RSA",
                Algorithm = "RS256",
                KeyTypeParameters =
                {
                    [RSA_EXPONENT] = ExtractRSAParameter(rsa, i => i.Exponent, nameof(RSAParameters.Exponent)),
                    [RSA_MODULUS] = ExtractRSAParameter(rsa, i => i.Modulus, nameof(RSAParameters.Modulus)),
                    
                    [RSA_D] = ExtractRSAParameter(rsa, i => i.D, nameof(RSAParameters.D)),
                    [RSA_DP] = ExtractRSAParameter(rsa, i => i.DP, nameof(RSAParameters.DP)),
                    [RSA_DQ] = ExtractRSAParameter(rsa, i => i.DQ, nameof(RSAParameters.DQ)),
                    [RSA_P] = ExtractRSAParameter(rsa, i => i.P, nameof(RSAParameters.P)),
                    [RSA_Q] = ExtractRSAParameter(rsa, i => i.Q, nameof(RSAParameters.Q)),
                    [RSA_QI] = ExtractRSAParameter(rsa, i => i.InverseQ, nameof(RSAParameters.InverseQ))
                }
            };
        }

        /// <summary>
        /// Key type is compared case-sensitively but the algorithm case-insensitively, so alg rs256
        /// is accepted while kty rsa is not; a null Algorithm fails the comparison and throws. The
        /// JWK key id is copied onto the key.
        /// </summary>
        public static SecurityKey GetPublicSecurityKey(this JwkData jwkData)
        {
            if (string.Equals(jwkData.KeyType, "RSA", StringComparison.Ordinal))
            {
                if (string.Equals(jwkData.Algorithm, "RS256", StringComparison.InvariantCultureIgnoreCase))
                {
                    var signingKey = new RsaSecurityKey(jwkData.GetPublicRSAParameters())
                    {
                        KeyId = jwkData.KeyId
                    };
                    return signingKey;
                }
                throw new NotImplementedException("Alg must be RS256 instead of " + jwkData.Algorithm);
            }
            throw new NotImplementedException("Key must be RSA instead of " + jwkData.KeyType);
        }

        /// <summary>
        /// Same checks as GetPublicSecurityKey, but builds the key from the private parameters and
        /// pairs it with the RS256 algorithm for signing.
        /// </summary>
        public static SigningCredentials GetPrivateSigningCredentials(this JwkData jwkData)
        {
            if (string.Equals(jwkData.KeyType, "RSA", StringComparison.Ordinal))
            {
                if (string.Equals(jwkData.Algorithm, "RS256", StringComparison.InvariantCultureIgnoreCase))
                {
                    var signingKey = new RsaSecurityKey(jwkData.GetPrivateRSAParameters())
                    {
                        KeyId = jwkData.KeyId
                    };
                    return new SigningCredentials(signingKey, "RS256");
                }
                throw new NotImplementedException($"Alg must be RS256 instead of {jwkData.Algorithm}");
            }
            throw new NotImplementedException($"Key must be RSA instead of {jwkData.KeyType}");
        }

        /// <summary>
        /// Fails with the member name when the member is absent or decoding yields null.
        /// </summary>
        private static byte[] ExtractKeyTypeParameter(this JwkData jwk, string key)
        {
            return jwk.KeyTypeParameters.TryGetValue(key, out var encoded) && Base64UrlEncoder.DecodeBytes(encoded) is var tmp && !(tmp is null) ? tmp : throw new InvalidOperationException($"JWK RSA key did not contain a valid ({key}) parameter");
        }

        /// <summary>
        /// Mirror of ExtractKeyTypeParameter: a null field or null encoding throws with the
        /// RSAParameters member name.
        /// </summary>
        private static string ExtractRSAParameter(this RSAParameters rsa,
            Func<RSAParameters, byte[]> getter, string memberName)

        {
            var rsaParameter = getter(rsa) is var getterResult && !(getterResult is null) &&
                               Base64UrlEncoder.Encode(getterResult) is var encodeResult && !(encodeResult is null)
                ? encodeResult
                : throw new InvalidOperationException($"RSA Key does not contains a valid ({memberName}) parameter");

            return rsaParameter;
        }
    }
}
