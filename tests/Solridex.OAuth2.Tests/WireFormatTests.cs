/*
 * Pins the wire format of the OAuth and OpenID types. Every value of each error enum must map to a
 * snake_case code and a non-empty description. Each access token serializer must write an exact
 * JSON string and write the same string again after reading it back. Local generic helpers run the
 * same checks for every type.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Solridex.Core;
using Solridex.Core.Json;
using Solridex.OAuth2.Errors;
using Solridex.OAuth2.Internal;
using Solridex.OAuth2.OpenId;
using Solridex.ShadowSync.OAuth2;
using Solridex.ShadowSync.OAuth2.Serializers;
using Xunit;

namespace Solridex.OAuth2.Tests
{
	public class WireFormatTests
	{
		[Fact]
		public void EveryErrorHasItsSnakeCaseCodeAndADescription()
		{
			Check<OAuthAuthorizationError>(i => i.GetErrorCode(), i => i.GetDescription());
			Check<OAuthTokenError>(i => i.GetErrorCode(), i => i.GetDescription());
			Check<OpenIdAuthorizationError>(i => i.GetErrorCode(), i => i.GetDescription());
			Check<OpenIdTokenError>(i => i.GetErrorCode(), i => i.GetDescription());
			Check<OpenIdUserInfoError>(i => i.GetErrorCode(), i => i.GetDescription());

			void Check<T>(Func<T, string> getErrorCode, Func<T, string> getDescription) where T : struct, Enum
			{
				foreach (T error in Enum.GetValues(typeof(T)))
				{
					// The expected code puts an underscore before each capital letter but the
					// first and lowercases the result, so InvalidGrant must map to invalid_grant;
					// this holds only for PascalCase enum names.
					Assert.Equal(Regex.Replace(error.ToString(), "(?<!^)([A-Z])", "_$1").ToLowerInvariant(), getErrorCode(error));
					Assert.False(string.IsNullOrEmpty(getDescription(error)));
				}
			}
		}

		[Fact]
		public async Task AccessTokenSerializersRoundTrip()
		{
			// The strings are compared exactly, so member order matters: scopes are joined by a
			// space into one scope member, and extension parameters come as top-level members
			// after the known ones.
			await RoundTrip<MutableAccessToken>(new InternalSerializer(),
				new MutableAccessToken { TokenType = "Bearer", AccessToken = "at", ExpiresIn = 60, RefreshToken = "rt", Scopes = new List<string> { "a", "b" }, ExtensionParameters = { ["tenant"] = "t1" } },
				"{\"token_type\":\"Bearer\",\"access_token\":\"at\",\"expires_in\":60,\"refresh_token\":\"rt\",\"scope\":\"a b\",\"tenant\":\"t1\"}");
			await RoundTrip<MutableOpenIdAccessToken>(new OpenIdAccessTokenSerializer(),
				new MutableOpenIdAccessToken { Error = "invalid_grant", ErrorDescription = "expired", IdToken = "x.y.z" },
				"{\"error\":\"invalid_grant\",\"error_description\":\"expired\",\"id_token\":\"x.y.z\"}");
			await RoundTrip<ShadowSyncAccessToken>(new ShadowSyncAccessTokenSerializer(),
				new ShadowSyncAccessToken { AccessToken = "at", Scopes = new List<string> { "shadowsync" }, UserEndpoint = new Uri("https://api.example/User/7"), ExtensionParameters = { ["tenant"] = "t1" } },
				"{\"access_token\":\"at\",\"scope\":\"shadowsync\",\"user_endpoint\":\"https://api.example/User/7\",\"tenant\":\"t1\"}");

			// Serializing, reading back and serializing again must give the same string, so a
			// member lost or reordered when reading shows up as a difference.
			async Task RoundTrip<T>(IJsonSerializer<T> serializer, T token, string json)
			{
				Assert.Equal(json, await serializer.SerializeDocumentStringAsync(token));
				Assert.Equal(json, await serializer.SerializeDocumentStringAsync(await serializer.DeserializeDocumentStringAsync(json)));
			}
		}
	}
}
