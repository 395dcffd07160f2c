/*
 * Converts JWK objects and key sets to and from JSON through the library's IJsonWriter and
 * IJsonReader. The key-set methods hand the keys array to a collection serializer built around
 * this same instance, so each element comes back through the single-key methods. On writing, each
 * known property is emitted under its JWK member name only when non-null, followed by every
 * KeyTypeParameters entry as a top-level string property. On reading, known names fill the typed
 * properties and every other name lands in KeyTypeParameters, so key-type fields survive a round
 * trip.
 */
using Solridex.Core;
using Solridex.Core.Json;
using Solridex.Core.Json.Serializers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Solridex.OAuth2.Jwk
{
	public class JwkDataSerializer : IJsonSerializer<JwkDataList>, IJsonSerializer<JwkData>
	{
		/// <summary>
		/// Element serializer for the keys array; the two string-list fields below are separate
		/// instances with the same configuration.
		/// </summary>
		private IJsonSerializer<IReadOnlyCollection<JwkData>> keyListSerializer;
		private IJsonSerializer<IReadOnlyCollection<string>> keyOperationListSerializer;
		private IJsonSerializer<IReadOnlyCollection<string>> certificateChainSerializer;
		public JwkDataSerializer()
		{
			// Passing this makes the list serializer call back into the JwkData implementation for
			// each element.
			keyListSerializer = ReadOnlyCollectionSerializer.Create<JwkData>(this);
			keyOperationListSerializer = ReadOnlyCollectionSerializer.Create<string>(StringSerializer.Instance);
			certificateChainSerializer = ReadOnlyCollectionSerializer.Create<string>(StringSerializer.Instance);
		}

		async Task IJsonSerializer<JwkDataList>.SerializeAsync(JwkDataList element, IJsonWriter jsonWriter)
		{
			if (element == null) { jsonWriter.WriteNull(); return; }
			jsonWriter.WriteStartObject();
			{
				var value = element.Keys;
				// A null Keys writes no keys member, and reading such an object leaves Keys null
				// again rather than empty.
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"keys");
					await keyListSerializer.SerializeAsync(value, jsonWriter);
				}
			}
			jsonWriter.WriteEndObject();
			await Task.CompletedTask;
		}
		async Task<JwkDataList> IJsonSerializer<JwkDataList>.DeserializeAsync(IJsonReader jsonReader)
		{
			if (jsonReader.TokenType == JsonToken.Null)
			{
				return null;
			}
			var data = new JwkDataList();
			await jsonReader.DeserializePropertiesAsync(async (propertyName, _) =>
			{
				switch (propertyName)
				{
					case @"keys":
						// ToList copies the read-only result into the List type that Keys
						// requires.
						data.Keys = (await keyListSerializer.DeserializeAsync(jsonReader)).ToList();
						break;
					default:
						// Unknown members are skipped so their values are consumed before the next
						// name is read.
						await jsonReader.SkipAsync();
						break;
				}
			});
			return data;
		}

		async Task IJsonSerializer<JwkData>.SerializeAsync(JwkData element, IJsonWriter jsonWriter)
		{
			// A null key is written as JSON null instead of an empty object, matching the Null
			// token check on read.
			if (element == null) { jsonWriter.WriteNull(); return; }
			jsonWriter.WriteStartObject();
			{
				var value = element.KeyType;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"kty");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.KeyId;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"kid");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Use;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"use");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Algorithm;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"alg");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				// The "as" cast writes key_ops whenever the value is a read-only collection of
				// strings, such as a List or an array.
				var value = element.KeyOperations as IReadOnlyCollection<string>;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"key_ops");
					await keyOperationListSerializer.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.CertificateThumbprintSHA1;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"x5t");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.CertificateThumbprintSHA256;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"x5t#S256");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				// Follows the same read-only collection rule as key_ops.
				var value = element.CertificateChain as IReadOnlyCollection<string>;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"x5c");
					await certificateChainSerializer.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.KeyTypeParameters;
				if (value != null)
				{
					// Each entry becomes a sibling string property after the named members; for
					// example the pair ("crv", "P-256") is written as "crv": "P-256".
					foreach (var item in value)
					{
						await jsonWriter.WritePropertyAsync(item.Key, item.Value, StringSerializer.Instance);
					}
				}
			}
			jsonWriter.WriteEndObject();
		}
		async Task<JwkData> IJsonSerializer<JwkData>.DeserializeAsync(IJsonReader jsonReader)
		{
			if (jsonReader.TokenType == JsonToken.Null)
			{
				return null;
			}
			var data = new JwkData();
			await jsonReader.DeserializePropertiesAsync(async (propertyName, _) =>
			{
				switch (propertyName)
				{
					case @"kty":
						data.KeyType = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"kid":
						data.KeyId = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"use":
						data.Use = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"alg":
						data.Algorithm = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"key_ops":
						// A key_ops array is stored as a List, which satisfies the IReadOnlyList
						// property type.
						data.KeyOperations = (await keyOperationListSerializer.DeserializeAsync(jsonReader)).ToList();
						break;
					case @"x5t":
						data.CertificateThumbprintSHA1 = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"x5t#S256":
						data.CertificateThumbprintSHA256 = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"x5c":
						data.CertificateChain = (await certificateChainSerializer.DeserializeAsync(jsonReader)).ToList();
						break;
					default:
						{
							// Any name not matched above is read as a string; Dictionary.Add
							// throws if the same name appears twice in one object.
							var val = await StringSerializer.Instance.DeserializeAsync(jsonReader);
							data.KeyTypeParameters.Add(propertyName, val);
						}
						break;
				}
			});
			return data;
		}
	}
}
