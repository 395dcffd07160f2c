/*
 * Reads and writes the JSON form of an access token reply, mapping token_type, access_token,
 * expires_in, refresh_token, scope, error and error_description onto MutableAccessToken. scope
 * travels as one space-delimited string, and SpaceDelimitedStringSerializer converts it to and
 * from a list. Any other member read from JSON is kept as a string in ExtensionParameters. Those
 * entries are written back as top-level properties, so unknown members survive a read followed by
 * a write.
 */
using System.Threading.Tasks;
using Solridex.Core;
using Solridex.Core.Json;
using Solridex.Core.Json.Serializers;

namespace Solridex.OAuth2.Internal
{
    public class InternalSerializer : IJsonSerializer<MutableAccessToken>
    {
        /// <summary>
        /// Created once per instance and shared by both directions, so scope is split and joined
        /// the same way.
        /// </summary>
        private readonly IJsonSerializer<System.Collections.Generic.List<string>> scopeSerializer;

        public InternalSerializer()
        {
            scopeSerializer = new SpaceDelimitedStringSerializer();
        }

        /// <summary>
        /// A null token becomes JSON null; otherwise an object is written with only the members
        /// that are set, so a token with just AccessToken produces an object holding only
        /// access_token, with no null entries.
        /// </summary>
        async Task IJsonSerializer<MutableAccessToken>.SerializeAsync(MutableAccessToken element, IJsonWriter jsonWriter)
        {
            if (element is null)
            {
                jsonWriter.WriteNull();
            }
            else
            {
                jsonWriter.WriteStartObject();
                if (element.TokenType is var tokenType && !(tokenType is null))
                {
                    jsonWriter.WritePropertyName("token_type");
                    await StringSerializer.Instance.SerializeAsync(tokenType, jsonWriter).ConfigureAwait(false);
                }
                if (element.AccessToken is var accessToken && !(accessToken is null))
                {
                    jsonWriter.WritePropertyName("access_token");
                    await StringSerializer.Instance.SerializeAsync(accessToken, jsonWriter).ConfigureAwait(false);
                }
                // expires_in is written only when ExpiresIn has a value; the unwrapped int is
                // passed to the nullable serializer.
                if (element.ExpiresIn.HasValue is var hasExpiresIn && hasExpiresIn && element.ExpiresIn.Value is var expiresIn)
                {
                    jsonWriter.WritePropertyName("expires_in");
                    await NullableInt32Serializer.Instance.SerializeAsync(expiresIn, jsonWriter).ConfigureAwait(false);
                }
                if (element.RefreshToken is var refreshToken && !(refreshToken is null))
                {
                    jsonWriter.WritePropertyName("refresh_token");
                    await StringSerializer.Instance.SerializeAsync(refreshToken, jsonWriter).ConfigureAwait(false);
                }
                if (element.Scopes is var scopes && !(scopes is null))
                {
                    jsonWriter.WritePropertyName("scope");
                    await scopeSerializer.SerializeAsync(scopes, jsonWriter);
                }
                if (element.Error is var error && !(error is null))
                {
                    jsonWriter.WritePropertyName("error");
                    await StringSerializer.Instance.SerializeAsync(error, jsonWriter).ConfigureAwait(false);
                }
                if (element.ErrorDescription is var errorDescription && !(errorDescription is null))
                {
                    jsonWriter.WritePropertyName("error_description");
                    await StringSerializer.Instance.SerializeAsync(errorDescription, jsonWriter).ConfigureAwait(false);
                }
                // Extension entries follow the standard members as plain string properties, in
                // their enumeration order.
                if (element.ExtensionParameters is var extensionParameters && !(extensionParameters is null))
                {
                    foreach (var item in extensionParameters)
                    {
                        await jsonWriter.WritePropertyAsync(item.Key, item.Value, StringSerializer.Instance).ConfigureAwait(false);
                    }
                }
                jsonWriter.WriteEndObject();
            }
        }

        /// <summary>
        /// A JSON null yields a null token rather than an empty one. Each property is handed to the
        /// callback by name, and its value is read with the matching serializer. For example,
        /// expires_in 3600 plus an unknown member x with value y gives ExpiresIn 3600 and an
        /// ExtensionParameters entry mapping x to y.
        /// </summary>
        async Task<MutableAccessToken> IJsonSerializer<MutableAccessToken>.DeserializeAsync(IJsonReader jsonReader)
        {
            if (jsonReader.TokenType == JsonToken.Null)
            {
                return default;
            }
            // Members absent from the JSON leave the corresponding fields at their defaults.
            var data = new MutableAccessToken();
            await jsonReader.DeserializePropertiesAsync(async (propertyName, _) =>
            {
                switch (propertyName)
                {
                    case "token_type":
                        data.TokenType = await StringSerializer.Instance.DeserializeAsync(jsonReader).ConfigureAwait(false);
                        break;
                    case "access_token":
                        data.AccessToken = await StringSerializer.Instance.DeserializeAsync(jsonReader).ConfigureAwait(false);
                        break;
                    case "expires_in":
                        data.ExpiresIn = await NullableInt32Serializer.Instance.DeserializeAsync(jsonReader).ConfigureAwait(false);
                        break;
                    case "refresh_token":
                        data.RefreshToken = await StringSerializer.Instance.DeserializeAsync(jsonReader).ConfigureAwait(false);
                        break;
                    case "scope":
                        data.Scopes = await scopeSerializer.DeserializeAsync(jsonReader).ConfigureAwait(false);
                        break;
                    case "error":
                        data.Error = await StringSerializer.Instance.DeserializeAsync(jsonReader).ConfigureAwait(false);
                        break;
                    case "error_description":
                        data.ErrorDescription = await StringSerializer.Instance.DeserializeAsync(jsonReader).ConfigureAwait(false);
                        break;
                    // Every unrecognized member is read with the string serializer and added under
                    // its own name.
                    default:
                        var value = await StringSerializer.Instance.DeserializeAsync(jsonReader).ConfigureAwait(false);
                        data.ExtensionParameters.Add(propertyName, value);
                        break;
                }
            }).ConfigureAwait(false);
            return data;
        }
    }
}
