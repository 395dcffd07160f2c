/*
 * Converts ShadowSyncAccessToken to and from a JSON object with snake_case property names, with
 * scopes handled by a separate list serializer. Writing emits only the properties that are not
 * null, in a fixed order, then appends each extension parameter as a string property. Reading maps
 * known names onto typed properties and stores the string value of every other property in
 * ExtensionParameters. Both members are explicit interface implementations, reachable only through
 * IJsonSerializer<ShadowSyncAccessToken>.
 */
namespace Solridex.ShadowSync.OAuth2.Serializers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Solridex.Core;
    using Solridex.Core.Json;
    using Solridex.Core.Json.Serializers;
    using Solridex.OAuth2;

    public class ShadowSyncAccessTokenSerializer : IJsonSerializer<ShadowSyncAccessToken>
    {
        /// <summary>
        /// Created in the constructor for each serializer instance and used for the scope property
        /// in both directions.
        /// </summary>
        private readonly IJsonSerializer<List<string>> scopeSerializer;

        public ShadowSyncAccessTokenSerializer()
        {
            scopeSerializer = new SpaceDelimitedStringSerializer();
        }

        async Task IJsonSerializer<ShadowSyncAccessToken>.SerializeAsync(
            ShadowSyncAccessToken element,
            IJsonWriter jsonWriter)
        {
            // A null token is written as a JSON null rather than an empty object, matching the
            // reader, which returns null when it meets a JSON null.
            if (element == null)
            {
                jsonWriter.WriteNull();
                return;
            }

            jsonWriter.WriteStartObject();

            if (element.TokenType != null)
            {
                jsonWriter.WritePropertyName("token_type");
                await StringSerializer.Instance.SerializeAsync(element.TokenType, jsonWriter);
            }

            if (element.AccessToken != null)
            {
                jsonWriter.WritePropertyName("access_token");
                await StringSerializer.Instance.SerializeAsync(element.AccessToken, jsonWriter);
            }

            // ExpiresIn is nullable, so this check decides whether expires_in appears at all; for
            // example, 3600 writes the key and null writes nothing.
            if (element.ExpiresIn != null)
            {
                jsonWriter.WritePropertyName("expires_in");
                await NullableInt32Serializer.Instance.SerializeAsync(element.ExpiresIn, jsonWriter);
            }

            if (element.RefreshToken != null)
            {
                jsonWriter.WritePropertyName("refresh_token");
                await StringSerializer.Instance.SerializeAsync(element.RefreshToken, jsonWriter);
            }

            if (element.Scopes != null)
            {
                jsonWriter.WritePropertyName("scope");
                await scopeSerializer.SerializeAsync(element.Scopes, jsonWriter);
            }

            if (element.Error != null)
            {
                jsonWriter.WritePropertyName("error");
                await StringSerializer.Instance.SerializeAsync(element.Error, jsonWriter);
            }

            if (element.ErrorDescription != null)
            {
                jsonWriter.WritePropertyName("error_description");
                await StringSerializer.Instance.SerializeAsync(element.ErrorDescription, jsonWriter);
            }

            if (element.UserEndpoint != null)
            {
                jsonWriter.WritePropertyName("user_endpoint");
                await AbsoluteUriSerializer.Instance.SerializeAsync(element.UserEndpoint, jsonWriter);
            }

            // Extension parameters are written after all known properties, each key as its own
            // property with a string value; for example, the entry foo=bar adds "foo":"bar".
            if (element.ExtensionParameters != null)
            {
                foreach (var parameter in element.ExtensionParameters)
                {
                    await jsonWriter.WritePropertyAsync(
                        parameter.Key,
                        parameter.Value,
                        StringSerializer.Instance);
                }
            }

            jsonWriter.WriteEndObject();
        }

        async Task<ShadowSyncAccessToken> IJsonSerializer<ShadowSyncAccessToken>.DeserializeAsync(
            IJsonReader jsonReader)
        {
            // Checked before allocating, so a JSON null yields a null token instead of an empty
            // one.
            if (jsonReader.TokenType == JsonToken.Null)
                return null;

            var data = new ShadowSyncAccessToken();

            // The callback runs for each property name and reads that property's value from the
            // shared jsonReader; its second argument is unused.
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
                    // scope goes through scopeSerializer and is stored as a list, the reverse of
                    // the scope write above.
                    case "scope":
                        data.Scopes = await scopeSerializer.DeserializeAsync(jsonReader);
                        break;
                    case "error":
                        data.Error = await StringSerializer.Instance.DeserializeAsync(jsonReader);
                        break;
                    case "error_description":
                        data.ErrorDescription = await StringSerializer.Instance.DeserializeAsync(jsonReader);
                        break;
                    case "user_endpoint":
                        data.UserEndpoint = await AbsoluteUriSerializer.Instance.DeserializeAsync(jsonReader);
                        break;
                    // Any unrecognised name is read as a string and added to ExtensionParameters.
                    // For example, {"token_type":"bearer","tenant":"a"} gives TokenType bearer and
                    // an extension entry tenant=a.
                    default:
                        var extensionValue = await StringSerializer.Instance.DeserializeAsync(jsonReader);
                        data.ExtensionParameters.Add(propertyName, extensionValue);
                        break;
                }
            });

            return data;
        }
    }
}
