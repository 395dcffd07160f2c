/*
 * Checks that an ID token signed by TokenFactory with a fresh RSA key passes OpenIdTokenValidator
 * only while its payload is untouched and its nonce matches, and that RSA keys survive conversion
 * to JWK form and through the JWK JSON serializer. The validator gets the public key, audience,
 * issuer and expected nonce from the nested Callback. Callback builds its public JWK from the same
 * private JWK that signed the token, so a valid case also needs matching key ids and the same
 * audience and issuer strings on both sides.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using Solridex.Core;
using Solridex.Core.Json;
using Solridex.OAuth2.Jwk;
using Solridex.OAuth2.Jwk.Extensions;
using Solridex.OAuth2.OpenId;
using Solridex.OAuth2.Tokens;
using Solridex.OAuth2.Validation;
using Xunit;

namespace Solridex.OAuth2.Tests
{
	public class TokenTests
	{
		/// <summary>
		/// Rows: an untouched token with the signed nonce is valid, a tampered payload fails, and
		/// an expected nonce other than the one signed in fails even though the signature holds.
		/// </summary>
		[Theory]
		[InlineData(false, "n-1", true)]
		[InlineData(true, "n-1", false)]
		[InlineData(false, "n-2", false)]
		public async Task TokenFactoryJwtIsAcceptedByOpenIdTokenValidatorUntilTampered(bool tamper, string expectedNonce, bool valid)
		{
			JwkData privateJwk;
			// The key pair is exported with its private part inside the using block, before the
			// provider is disposed.
			using (var rsa = new RSACryptoServiceProvider(2048))
			{
				privateJwk = rsa.ExportParameters(true).GetPrivateJwkData();
			}
			// The key id is set so Callback can match it against the key id the validator asks
			// for.
			privateJwk.KeyId = "k1";
			var now = DateTimeOffset.Now;
			var parameters = new TokenParameters
			{
				Issuer = "https://auth.example",
				Subject = "user-1",
				Audience = "insync",
				AuthenticationTime = now,
				ExpirationTime = now.AddMinutes(5),
				Nonce = "n-1",
			};
			var idToken = TokenFactory.GenerateToken(parameters, privateJwk.GetPrivateSigningCredentials());
			if (tamper)
			{
				var parts = idToken.Split('.');
				// Only the decoded payload segment has its subject rewritten and re-encoded;
				// header and signature stay as signed, so only the signature check can catch the
				// change.
				parts[1] = Base64UrlEncoder.Encode(Base64UrlEncoder.Decode(parts[1]).Replace("user-1", "user-2"));
				idToken = string.Join(".", parts);
			}

			var result = await OpenIdTokenValidator.ValidateAsync(new MutableOpenIdAccessToken { IdToken = idToken }, new Callback(privateJwk, expectedNonce));

			Assert.Equal(valid, result is OpenIdTokenValidationResult.Success);
			if (valid)
			{
				// On success the subject read from the validated token must still be the one
				// signed in.
				Assert.Equal("user-1", ((OpenIdTokenValidationResult.Success)result).JwtSecurityToken.Subject);
			}
		}

		[Fact]
		public async Task JwkDataConvertsToAndFromRsaParameters()
		{
			RSAParameters rsa;
			using (var provider = new RSACryptoServiceProvider(2048))
			{
				rsa = provider.ExportParameters(true);
			}
			IJsonSerializer<JwkData> serializer = new JwkDataSerializer();

			// The private JWK goes to a JSON string and back before conversion, so the comparison
			// covers the serializer as well as the RSA conversion.
			var jwk = await serializer.DeserializeDocumentStringAsync(await serializer.SerializeDocumentStringAsync(rsa.GetPrivateJwkData()));
			var back = jwk.GetPrivateRSAParameters();
			var publicJwk = rsa.GetPublicJwkData();

			// All eight RSA components, private ones included, must come back byte for byte.
			Assert.Equal(
				new[] { rsa.Modulus, rsa.Exponent, rsa.D, rsa.DP, rsa.DQ, rsa.InverseQ, rsa.P, rsa.Q },
				new[] { back.Modulus, back.Exponent, back.D, back.DP, back.DQ, back.InverseQ, back.P, back.Q });
			// A public JWK must carry just the exponent and modulus parameters; ordering the keys
			// makes the check independent of dictionary order.
			Assert.Equal(new[] { "e", "n" }, publicJwk.KeyTypeParameters.Keys.OrderBy(i => i));
			Assert.Equal(rsa.Modulus, publicJwk.GetPublicRSAParameters().Modulus);
		}

		class Callback : IOpenIdTokenValidatorCallback
		{
			private readonly JwkData publicJwk;
			private readonly string nonce;

			public Callback(JwkData privateJwk, string nonce)
			{
				// The public JWK is derived from the private JWK's RSA parameters, and the key id
				// is set on the new object so lookups by id still match.
				publicJwk = privateJwk.GetPrivateRSAParameters().GetPublicJwkData();
				publicJwk.KeyId = privateJwk.KeyId;
				this.nonce = nonce;
			}

			public Task<SecurityKey> GetPublicSigningKeyAsync(string keyId)
				=> Task.FromResult(keyId == publicJwk.KeyId ? publicJwk.GetPublicSecurityKey() : null);

			public string GetAudience() => "insync";
			public string GetIssuer() => "https://auth.example";
			public string GetNonce() => nonce;
		}
	}
}
