/*
 * Builds PKCE code verifiers and picks a code challenge generator by method name.
 * GenerateCodeVerifier checks the requested length, then asks the random number generator for a
 * base64url string of enough random bytes. CreateCodeChallengeGenerator maps "S256" to a SHA-256
 * generator, and maps "plain" or null to a generator that returns the verifier unchanged.
 */
using Solridex.Core;
using System;
using System.Text;

namespace Solridex.OAuth2.CodeChallenges
{
	public static class CodeChallengeFactory
	{
		public const int MINIMUM_CODE_VERIFIER_LENGTH = 43;
		public const int MAXIMUM_CODE_VERIFIER_LENGTH = 128;

		public static string GenerateCodeVerifier(System.Security.Cryptography.RandomNumberGenerator randomNumberGenerator, int codeVerifierLength)
		{
			// The limits are inclusive, so 43 and 128 both pass. Any other length throws before
			// any random bytes are drawn.
			if(codeVerifierLength < MINIMUM_CODE_VERIFIER_LENGTH || codeVerifierLength > MAXIMUM_CODE_VERIFIER_LENGTH)
			{
				throw new InvalidOperationException($"Invalid code verifier Length: {codeVerifierLength}");
			}

			// The decimal math keeps the fraction until Floor, so 128 chars gives 96 bytes.
			var numberOfRandomBytes = (int)Math.Floor(codeVerifierLength * 3M / 4M);

			//N bytes maps to 4n/3 chars. found by reversing floor(43 * 3 / 4) = 32 (for 43 chars)

			return randomNumberGenerator.GetRandomString(numberOfRandomBytes, RandomStringRange.Base64URL);
		}

		public static ICodeChallengeGenerator CreateCodeChallengeGenerator(string codeChallengeMethod)
		{
			// Matching is case-sensitive. Any unrecognised method returns null, so callers must
			// check the result.
			switch (codeChallengeMethod)
			{
				case "S256":
					return new SHA256CodeChallengeGenerator();

				case "plain":
				case null:
					return new PlainCodeChallengeGenerator();

				default:
					return null;
			}
		}
	}

	class PlainCodeChallengeGenerator : ICodeChallengeGenerator
	{
		public string CodeChallengeMethod=> "plain";

		public string GenerateCodeChallenge(string codeVerifier)
		{
			 return codeVerifier;
		}
	}

	class SHA256CodeChallengeGenerator : ICodeChallengeGenerator
	{
		private System.Text.Encoding encoding = new System.Text.ASCIIEncoding();

		public string CodeChallengeMethod => "S256";

		public string GenerateCodeChallenge(string codeVerifier)
		{
			// ASCIIEncoding turns any non-ASCII character into '?' before hashing.
			var bytes = encoding.GetBytes(codeVerifier);
			using (var sha256 = new System.Security.Cryptography.SHA256CryptoServiceProvider())
			{
				var hash = sha256.ComputeHash(bytes);
				// The 32-byte digest encodes to 43 base64url characters with no padding.
				return Microsoft.AspNetCore.WebUtilities.Base64UrlTextEncoder.Encode(hash);
			}
		}
	}
}
