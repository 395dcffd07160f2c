/*
 * Tests the JSON writer and reader helpers through SampleSerializer, an object serializer for a
 * class with a string, a nullable date, a nullable enum, a space-delimited list and an array of
 * nullable integers. One test serializes a sample, compares the exact text, then reads back a
 * document that also holds a comment and an unknown property. A theory expects
 * InvalidOperationException from documents that are unparseable or hold invalid values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Solridex.Core.Json;
using Solridex.Core.Json.Serializers;
using Xunit;

namespace Solridex.Core.Tests
{
    public class JsonTests
    {
        public enum Color { Red, Green }

        public class Sample
        {
            public string Name;
            public DateTimeOffset? When;
            public Color? Color;
            public List<string> Scopes;
            public IReadOnlyCollection<int?> Counts;
        }

        /// <summary>
        /// An object serializer in the style of the program's own, over 002's helpers.
        /// </summary>
        private class SampleSerializer : IJsonSerializer<Sample>
        {
            /// <summary>
            /// Being static, this enum serializer is created once and shared by all
            /// SampleSerializer instances.
            /// </summary>
            private static readonly IJsonSerializer<Color?> ColorSerializer = EnumSerializer.CreateNullable<Color>();
            /// <summary>
            /// Scopes travel as one space-separated string, as the expected output "openid profile"
            /// shows.
            /// </summary>
            private readonly IJsonSerializer<List<string>> scopes = new SpaceDelimitedStringSerializer();

            public async Task SerializeAsync(Sample element, IJsonWriter writer)
            {
                // Properties are written in a fixed order, and the exact-text assertion in
                // DocumentRoundTrip depends on that order.
                writer.WriteStartObject();
                await writer.WritePropertyAsync("name", element.Name, StringSerializer.Instance);
                await writer.WritePropertyAsync("when", element.When, RFC3339DateTimeOffsetSerializer.Instance);
                await writer.WritePropertyAsync("color", element.Color, ColorSerializer);
                await writer.WritePropertyAsync("scope", element.Scopes, scopes);
                // Passing the element serializer for a collection writes a JSON array with nulls
                // kept in place, giving [1,null,3] for the sample.
                await writer.WritePropertyAsync("counts", element.Counts, NullableInt32Serializer.Instance);
                writer.WriteEndObject();
            }

            public async Task<Sample> DeserializeAsync(IJsonReader reader)
            {
                var sample = new Sample();
                // DeserializePropertiesAsync calls the callback once per property with its name
                // and a reader for its value. Each branch consumes that value, and the default
                // branch skips unknown properties, nested ones included, so the next name is read
                // from the right place.
                await reader.DeserializePropertiesAsync(async (name, r) =>
                {
                    switch (name)
                    {
                        case "name": sample.Name = await r.DeserializeStringAsync(); break;
                        case "when": sample.When = await r.DeserializeNullableDateTimeOffsetAsync(); break;
                        case "color": sample.Color = await ColorSerializer.DeserializeAsync(r); break;
                        case "scope": sample.Scopes = await scopes.DeserializeAsync(r); break;
                        case "counts": sample.Counts = await r.DeserializeArrayAsync(NullableInt32Serializer.Instance); break;
                        default: await r.SkipAsync(); break;
                    }
                });
                return sample;
            }
        }

        [Fact]
        public async Task DocumentRoundTrip()
        {
            var sample = new Sample
            {
                Name = "n",
                When = new DateTimeOffset(2020, 1, 2, 10, 30, 0, 250, TimeSpan.FromHours(2)),
                Color = Color.Green,
                Scopes = new List<string> { "openid", "profile" },
                Counts = new List<int?> { 1, null, 3 },
            };

            string json = await new SampleSerializer().SerializeDocumentStringAsync(sample);
            Assert.Equal("{\"name\":\"n\",\"when\":\"2020-01-02T10:30:00.25+02:00\",\"color\":\"Green\","
                + "\"scope\":\"openid profile\",\"counts\":[1,null,3]}", json);

            // The input starts with a comment and an unknown nested property, so reading checks
            // that both are passed over before the known fields.
            Sample read = await new SampleSerializer().DeserializeDocumentStringAsync(
                "{/*c*/\"extra\":{\"a\":[1]},\"name\":\"n\",\"when\":\"2020-01-02T10:30:00.25+02:00\",\"color\":\"Green\","
                + "\"scope\":\"openid profile\",\"counts\":[1,null,3]}");
            Assert.Equal(sample.Name, read.Name);
            Assert.Equal(sample.When, read.When);
            Assert.Equal(sample.Color, read.Color);
            Assert.Equal(sample.Scopes, read.Scopes);
            // Assert.Equal compares the collections element by element, so the null in the middle
            // of Counts has to survive the round trip.
            Assert.Equal(sample.Counts, read.Counts);
        }

        [Theory]
        [InlineData("{\"color\":\"Purple\"}")]
        [InlineData("{\"when\":\"2020-01-02T10:30:00\"}")]
        [InlineData("{\"name\":\"n\"")]
        [InlineData("")]
        public async Task Deserialize_ThrowsOnBadDocument(string json)
        {
            await Assert.ThrowsAsync<InvalidOperationException>(() => new SampleSerializer().DeserializeDocumentStringAsync(json));
        }
    }
}
