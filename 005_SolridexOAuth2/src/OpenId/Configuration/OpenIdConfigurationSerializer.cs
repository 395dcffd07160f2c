/*
 * Maps OpenIdConfiguration to and from a discovery JSON object, covering the issuer and five
 * endpoint URIs. Writing skips null properties; reading fills the matching properties and skips
 * every other member, so the supported-value lists in a discovery document are dropped.
 */
using Solridex.Core;
using Solridex.Core.Json;
using Solridex.Core.Json.Serializers;
using System.Threading.Tasks;

namespace Solridex.OAuth2.OpenId.Configuration
{
	public class OpenIdConfigurationSerializer : IJsonSerializer<OpenIdConfiguration>
	{
		public OpenIdConfigurationSerializer()
		{
		}

		async Task IJsonSerializer<OpenIdConfiguration>.SerializeAsync(OpenIdConfiguration element, IJsonWriter jsonWriter)
		{
			// A null configuration is written as JSON null, and reading a Null token returns null,
			// so the two directions agree.
			if (element == null) { jsonWriter.WriteNull(); return; }
			jsonWriter.WriteStartObject();
			{
				var value = element.Issuer;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"issuer");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.AuthorizationEndpoint;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"authorization_endpoint");
					// Endpoint URIs go through AbsoluteUriSerializer in both directions, so
					// reading and writing use the same conversion.
					await AbsoluteUriSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.TokenEndpoint;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"token_endpoint");
					await AbsoluteUriSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.UserInfoEndpoint;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"userinfo_endpoint");
					await AbsoluteUriSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.MfaChallengeEndpoint;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"mfa_challenge_endpoint");
					await AbsoluteUriSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.JWKSUri;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"jwks_uri");
					await AbsoluteUriSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			// Only these six members are emitted; a round trip through this class keeps nothing
			// else.
			jsonWriter.WriteEndObject();
			await Task.CompletedTask;
		}
		async Task<OpenIdConfiguration> IJsonSerializer<OpenIdConfiguration>.DeserializeAsync(IJsonReader jsonReader)
		{
			if (jsonReader.TokenType == JsonToken.Null)
			{
				return null;
			}
			var data = new OpenIdConfiguration();
			// Each case reads the member's value with the matching serializer, and the default
			// case skips it, so every member's value is consumed.
			await jsonReader.DeserializePropertiesAsync(async (propertyName, _) =>
			{
				switch (propertyName)
				{
					case @"issuer":
						data.Issuer = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"authorization_endpoint":
						data.AuthorizationEndpoint = await AbsoluteUriSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"token_endpoint":
						data.TokenEndpoint = await AbsoluteUriSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"userinfo_endpoint":
						data.UserInfoEndpoint = await AbsoluteUriSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"mfa_challenge_endpoint":
						data.MfaChallengeEndpoint = await AbsoluteUriSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"jwks_uri":
						data.JWKSUri = await AbsoluteUriSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					default:
						// Members such as scopes_supported land here and are discarded.
						await jsonReader.SkipAsync();
						break;
				}
			});
			return data;
		}
	}
}
