/*
 * Streams a JSON document into an HTTP body by replaying each token from the given reader onto a
 * writer that the factory wraps around a UTF-8 StreamWriter. Nothing is buffered as a whole:
 * tokens are read forward and written while HttpClient serializes the content. So the length is
 * never known up front and no Content-Length is computed.
 */
using Solridex.Core;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solridex.ShadowSync.OAuth2.Channels
{
    /// <summary>
    /// HTTP content that copies a JSON document token by token from a reader to a writer over the
    /// response stream, as UTF-8.
    /// </summary>
    public class JsonReaderContent : HttpContent
    {
        private readonly IJsonReader jsonReader;
        private readonly Func<TextWriter, IJsonWriter> createJsonWriter;

        /// <summary>
        /// Only stores the reader and the writer factory; no token is read until the content is
        /// serialized.
        /// </summary>
        public JsonReaderContent(IJsonReader jsonReader, Func<TextWriter, IJsonWriter> createJsonWriter)
        {
            this.jsonReader = jsonReader;
            this.createJsonWriter = createJsonWriter;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            // leaveOpen keeps the response stream usable after this writer is disposed, since the
            // stream belongs to the caller of SerializeToStreamAsync; 1024 is the writer's buffer
            // size.
            using (var textWriter = new StreamWriter(stream, TextEncodings.UTF8, 1024, leaveOpen: true))
            {
                var jsonWriter = createJsonWriter(textWriter);

                while (await jsonReader.ReadAsync())
                {
                    // The value is read once and cast per token type. A PropertyName or String
                    // token whose value is not a string throws InvalidCastException partway
                    // through the body. Token types not listed in the switch are dropped without
                    // output.
                    var value = jsonReader.Value;
                    switch (jsonReader.TokenType)
                    {
                        case JsonToken.StartObject:
                            jsonWriter.WriteStartObject();
                            break;
                        case JsonToken.EndObject:
                            jsonWriter.WriteEndObject();
                            break;
                        case JsonToken.StartArray:
                            jsonWriter.WriteStartArray();
                            break;
                        case JsonToken.EndArray:
                            jsonWriter.WriteEndArray();
                            break;
                        case JsonToken.PropertyName:
                            jsonWriter.WritePropertyName((string)value);
                            break;
                        case JsonToken.String:
                            jsonWriter.WriteString((string)value);
                            break;
                        // Integers arrive as long, anything else is written as a double.
                        case JsonToken.Number:
                            if (value is long longValue)
                            {
                                jsonWriter.WriteNumber(longValue);
                            }
                            else
                            {
                                // Any non-long value is converted, for example a decimal 1.5m is
                                // written as the double 1.5; a null value converts to 0.
                                jsonWriter.WriteNumber(Convert.ToDouble(value));
                            }
                            break;
                        case JsonToken.Boolean:
                            jsonWriter.WriteBoolean((bool)value);
                            break;
                        case JsonToken.Null:
                            jsonWriter.WriteNull();
                            break;
                    }
                }

                // Writes the last buffered characters asynchronously before the using block
                // disposes the writer.
                await textWriter.FlushAsync();
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            // -1 with false tells HttpClient the size is unknown, because the bytes exist only
            // once the tokens are written.
            length = -1;
            return false;
        }
    }
}
