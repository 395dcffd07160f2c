/*
 * Adapts a Newtonsoft JsonTextWriter to the IJsonWriter interface, so serializers emit tokens
 * without depending on the library. Each interface method forwards to the matching inner writer
 * call. The Stream factory wraps the stream in a UTF-8 StreamWriter that leaves the stream open.
 * The constructor disables CloseOutput, so the underlying TextWriter's lifetime stays with whoever
 * created it.
 */
using System.IO;
using Newtonsoft.Json;

namespace Solridex.Core.Json
{
    public class NewtonsoftJsonWriter : IJsonWriter
    {
        private TextWriter textWriter;

        JsonWriter innerWriter;

        public NewtonsoftJsonWriter(TextWriter textWriter)
        {
            var jsonWriter = new JsonTextWriter(textWriter);
            // With CloseOutput false, closing the JSON writer does not close the TextWriter it
            // writes to.
            jsonWriter.CloseOutput = false;

            this.textWriter = textWriter;
            this.innerWriter = jsonWriter;
        }

        /// <summary>
        /// leaveOpen: true means disposing the StreamWriter leaves the caller's stream open. The
        /// 1024-character buffer holds output until the writer is flushed.
        /// </summary>
        public static NewtonsoftJsonWriter Create(Stream stream)
        {
            var textWriter = new StreamWriter(
                stream,
                TextEncodings.UTF8,
                bufferSize: 1024,
                leaveOpen: true);

            return new NewtonsoftJsonWriter(textWriter);
        }

        void IJsonWriter.WriteEndObject()
        {
            this.innerWriter.WriteEndObject();
        }

        void IJsonWriter.WriteNull()
        {
            this.innerWriter.WriteNull();
        }

        void IJsonWriter.WritePropertyName(string name)
        {
            this.innerWriter.WritePropertyName(name);
        }

        void IJsonWriter.WriteStartObject()
        {
            this.innerWriter.WriteStartObject();
        }

        /// <summary>
        /// The nullable overloads of WriteValue write a JSON null when the argument has no value,
        /// so these methods accept null without a separate check.
        /// </summary>
        void IJsonWriter.WriteNumber(int? value)
        {
            this.innerWriter.WriteValue(value);
        }

        void IJsonWriter.WriteNumber(long? value)
        {
            this.innerWriter.WriteValue(value);
        }

        void IJsonWriter.WriteNumber(double? value)
        {
            this.innerWriter.WriteValue(value);
        }

        void IJsonWriter.WriteString(string value)
        {
            this.innerWriter.WriteValue(value);
        }

        void IJsonWriter.WriteBoolean(bool? value)
        {
            this.innerWriter.WriteValue(value);
        }

        void IJsonWriter.WriteStartArray()
        {
            this.innerWriter.WriteStartArray();
        }

        void IJsonWriter.WriteEndArray()
        {
            this.innerWriter.WriteEndArray();
        }
    }
}
