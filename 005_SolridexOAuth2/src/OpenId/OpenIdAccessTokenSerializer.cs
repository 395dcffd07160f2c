/*
 * Converts a MutableOpenIdAccessToken to and from a JSON object whose property names follow the
 * OAuth 2.0 token response (token_type, access_token, expires_in and so on), plus id_token.
 * Writing emits one property per non-null value in a fixed order, and writes JSON null for a null
 * token. Reading accepts properties in any order, fills a fresh instance and skips names it does
 * not know. Both directions share one scopes serializer built in the constructor, which maps the
 * scope list to the single "scope" property.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solridex.Core;
using Solridex.Core.Json;
using Solridex.Core.Json.Serializers;

namespace Solridex.OAuth2.OpenId
{
    public class OpenIdAccessTokenSerializer : IJsonSerializer<MutableOpenIdAccessToken>
    {
        /// <summary>
        /// Created once per serializer instance and reused for both writing and reading the "scope"
        /// property.
        /// </summary>
        private readonly IJsonSerializer<List<string>> scopesSerializer;

        public OpenIdAccessTokenSerializer()
        {
            scopesSerializer = new SpaceDelimitedStringSerializer();
        }

        async Task IJsonSerializer<MutableOpenIdAccessToken>.SerializeAsync(MutableOpenIdAccessToken element,
            IJsonWriter jsonWriter)
        {
            if (element == null)
            {
                jsonWriter.WriteNull();
                return;
            }

            jsonWriter.WriteStartObject();
            // Each block writes a property only when its value is present, so absent values are
            // left out of the object instead of appearing as JSON null. For example, a token with
            // only TokenType and AccessToken set yields just those two properties.
            if (element.TokenType is string tokenType)
            {
                jsonWriter.WritePropertyName("token_type");
                await StringSerializer.Instance.SerializeAsync(tokenType, jsonWriter);
            }

            if (element.AccessToken is string accessToken)
            {
                jsonWriter.WritePropertyName("access_token");
                await StringSerializer.Instance.SerializeAsync(accessToken, jsonWriter);
            }

            // ExpiresIn is nullable and the pattern unwraps it, so zero is still written while
            // null is omitted.
            if (element.ExpiresIn is int expiresIn)
            {
                jsonWriter.WritePropertyName("expires_in");
                await NullableInt32Serializer.Instance.SerializeAsync(expiresIn, jsonWriter);
            }

            if (element.RefreshToken is string refreshToken)
            {
                jsonWriter.WritePropertyName("refresh_token");
                await StringSerializer.Instance.SerializeAsync(refreshToken, jsonWriter);
            }

            if (element.Scopes is List<string> scopes)
            {
                jsonWriter.WritePropertyName("scope");
                await scopesSerializer.SerializeAsync(scopes, jsonWriter);
            }

            if (element.Error is string error)
            {
                jsonWriter.WritePropertyName("error");
                await StringSerializer.Instance.SerializeAsync(error, jsonWriter);
            }

            if (element.ErrorDescription is string errorDescription)
            {
                jsonWriter.WritePropertyName("error_description");
                await StringSerializer.Instance.SerializeAsync(errorDescription, jsonWriter);
            }

            if (element.IdToken is string idToken)
            {
                jsonWriter.WritePropertyName("id_token");
                await StringSerializer.Instance.SerializeAsync(idToken, jsonWriter);
            }

            jsonWriter.WriteEndObject();
            await Task.CompletedTask;
        }

        async Task<MutableOpenIdAccessToken> IJsonSerializer<MutableOpenIdAccessToken>.DeserializeAsync(
            IJsonReader jsonReader)
        {
            // A JSON null token maps back to a null result, matching the null case of the writer.
            if (jsonReader.TokenType == JsonToken.Null) return null;
            var data = new MutableOpenIdAccessToken();
            // The callback runs per property, and each branch reads that property's value from the
            // shared reader or skips it, so the reader is ready for the next property. Properties
            // missing from the JSON leave their fields unset on the new instance.
            await jsonReader.DeserializePropertiesAsync(async (propertyName, _) =>
            {
                switch (propertyName)
                {
                    case "token_type":
                        data.TokenType = await StringSerializer.Instance.DeserializeAsync(jsonReader);
                        break;
                    case "access_token":
                        data.AccessToken = await StringSerializer.Instance.DeserializeAsync(jsonReader);
                        break;
                    case "expires_in":
                        data.ExpiresIn = await NullableInt32Serializer.Instance.DeserializeAsync(jsonReader);
                        break;
                    case "refresh_token":
                        data.RefreshToken = await StringSerializer.Instance.DeserializeAsync(jsonReader);
                        break;
                    case "scope":
                        data.Scopes =
                            await scopesSerializer.DeserializeAsync(jsonReader);
                        break;
                    case "error":
                        data.Error = await StringSerializer.Instance.DeserializeAsync(jsonReader);
                        break;
                    case "error_description":
                        data.ErrorDescription = await StringSerializer.Instance.DeserializeAsync(jsonReader);
                        break;
                    case "id_token":
                        data.IdToken = await StringSerializer.Instance.DeserializeAsync(jsonReader);
                        break;
                    // Unknown properties are skipped rather than rejected, so extra fields in a
                    // response do not break parsing.
                    default:
                        await jsonReader.SkipAsync();
                        break;
                }
            });
            return data;
        }
    }
}
