/*
 * Converts OpenID user-info objects and their nested address objects to and from JSON. Both types
 * follow one pattern: writing emits each member under its claim name only when it is non-null, and
 * reading maps known claim names to properties and skips the rest. The user-info methods delegate
 * the address claim to the address methods on this same instance through an interface cast,
 * because both are explicit interface implementations. String claims, URI claims and the two
 * nullable verification flags each go through their own shared serializer instance.
 */
using Solridex.Core;
using Solridex.Core.Json;
using Solridex.Core.Json.Serializers;
using System.Threading.Tasks;

namespace Solridex.OAuth2.OpenId.UserInfo
{
	/// <summary>
	/// Implementing both interfaces lets the UserInfo methods reach the address logic without a
	/// second serializer object.
	/// </summary>
	public class UserInfoSerializer : IJsonSerializer<AddressInfo>, IJsonSerializer<UserInfo>
	{
		public UserInfoSerializer()
		{
		}

		async Task IJsonSerializer<AddressInfo>.SerializeAsync(AddressInfo element, IJsonWriter jsonWriter)
		{
			// A null address writes JSON null, which the matching reader turns back into null.
			if (element == null) { jsonWriter.WriteNull(); return; }
			jsonWriter.WriteStartObject();
			{
				var value = element.Formatted;
				// Null strings produce no member at all, so an absent member and a null property
				// look the same after a round trip.
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"formatted");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.StreetAddress;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"street_address");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Locality;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"locality");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Region;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"region");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.PostalCode;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"postal_code");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Country;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"country");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			jsonWriter.WriteEndObject();
			await Task.CompletedTask;
		}
		async Task<AddressInfo> IJsonSerializer<AddressInfo>.DeserializeAsync(IJsonReader jsonReader)
		{
			// Checking the current token first lets an "address": null claim come back as a null
			// Address instead of an empty one.
			if (jsonReader.TokenType == JsonToken.Null)
			{
				return null;
			}
			// Address members not present in the JSON stay at their defaults on the new
			// AddressInfo.
			var data = new AddressInfo();
			await jsonReader.DeserializePropertiesAsync(async (propertyName, _) =>
			{
				switch (propertyName)
				{
					case @"formatted":
						data.Formatted = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"street_address":
						data.StreetAddress = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"locality":
						data.Locality = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"region":
						data.Region = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"postal_code":
						data.PostalCode = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"country":
						data.Country = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					default:
						// Unrecognized address members are skipped so their values are consumed
						// before the next name is read.
						await jsonReader.SkipAsync();
						break;
				}
			});
			return data;
		}

		async Task IJsonSerializer<UserInfo>.SerializeAsync(UserInfo element, IJsonWriter jsonWriter)
		{
			// The user-info object follows the same null rule as the address.
			if (element == null) { jsonWriter.WriteNull(); return; }
			jsonWriter.WriteStartObject();
			{
				var value = element.Sub;
				// Each block writes the name only when a value follows, so the writer never holds
				// a property name without its value.
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"sub");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Name;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"name");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Nickname;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"nickname");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.GivenName;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"given_name");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.MiddleName;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"middle_name");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.FamilyName;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"family_name");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Profile;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"profile");
					// Profile, Picture and Website go through AbsoluteUriSerializer, unlike the
					// plain-string claims around them.
					await AbsoluteUriSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Zoneinfo;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"zoneinfo");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Locale;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"locale");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				// created_at and updated_at are kept as strings on both sides; this class does no
				// date parsing.
				var value = element.CreatedAt;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"created_at");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.UpdatedAt;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"updated_at");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Email;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"email");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.EmailVerified;
				// Only an unset value is skipped: EmailVerified = false still writes
				// "email_verified": false.
				if (value.HasValue)
				{
					jsonWriter.WritePropertyName(@"email_verified");
					// The nullable value itself is passed on, since NullableBooleanSerializer
					// takes that type.
					await NullableBooleanSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.PhoneNumber;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"phone_number");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.PhoneNumberVerified;
				// Same rule as email_verified: false is written, an unset value is left out.
				if (value.HasValue)
				{
					jsonWriter.WritePropertyName(@"phone_number_verified");
					await NullableBooleanSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Address;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"address");
					// The cast is needed because the address method is an explicit interface
					// implementation; it writes a nested object under the address member.
					await ((IJsonSerializer<AddressInfo>)this).SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.PreferredUserName;
				if (value != null)
				{
					// The claim string appears in both the writer and the reader, so a rename must
					// be made in both places.
					jsonWriter.WritePropertyName(@"preferred_username");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Picture;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"picture");
					await AbsoluteUriSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Website;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"website");
					await AbsoluteUriSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Gender;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"gender");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				var value = element.Birthdate;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"birthdate");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			{
				// Members are written in the order of these blocks, ending with user_id.
				var value = element.UserId;
				if (value != null)
				{
					jsonWriter.WritePropertyName(@"user_id");
					await StringSerializer.Instance.SerializeAsync(value, jsonWriter);
				}
			}
			jsonWriter.WriteEndObject();
			await Task.CompletedTask;
		}
		async Task<UserInfo> IJsonSerializer<UserInfo>.DeserializeAsync(IJsonReader jsonReader)
		{
			// A Null token yields a null UserInfo without reading further.
			if (jsonReader.TokenType == JsonToken.Null)
			{
				return null;
			}
			// Claims absent from the JSON leave the matching UserInfo properties at their
			// defaults.
			var data = new UserInfo();
			// Each known claim is assigned from its own serializer; a claim repeated in the JSON
			// is read each time, so the last value wins.
			await jsonReader.DeserializePropertiesAsync(async (propertyName, _) =>
			{
				switch (propertyName)
				{
					case @"sub":
						data.Sub = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"name":
						data.Name = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"nickname":
						data.Nickname = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"given_name":
						data.GivenName = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"middle_name":
						data.MiddleName = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"family_name":
						data.FamilyName = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"profile":
						data.Profile = await AbsoluteUriSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"zoneinfo":
						data.Zoneinfo = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"locale":
						data.Locale = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"created_at":
						data.CreatedAt = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"updated_at":
						data.UpdatedAt = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"email":
						data.Email = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"email_verified":
						// The result is stored as a nullable flag; when it has no value, the
						// writer above leaves email_verified out.
						data.EmailVerified = await NullableBooleanSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"phone_number":
						data.PhoneNumber = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"phone_number_verified":
						data.PhoneNumberVerified = await NullableBooleanSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"address":
						// The nested address goes through the same instance, so its own null check
						// and skipping rules apply inside the address object.
						data.Address = await ((IJsonSerializer<AddressInfo>)this).DeserializeAsync(jsonReader);
						break;
					case @"preferred_username":
						data.PreferredUserName = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"picture":
						data.Picture = await AbsoluteUriSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"website":
						data.Website = await AbsoluteUriSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"gender":
						data.Gender = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"birthdate":
						data.Birthdate = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					case @"user_id":
						data.UserId = await StringSerializer.Instance.DeserializeAsync(jsonReader);
						break;
					default:
						// Unknown claims are skipped rather than collected, so custom claims are
						// lost on a round trip through this class.
						await jsonReader.SkipAsync();
						break;
				}
			});
			return data;
		}
	}
}
