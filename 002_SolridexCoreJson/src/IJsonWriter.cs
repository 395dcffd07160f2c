/*
 * The token-level JSON output that IJsonSerializer.SerializeAsync writes a value through, with
 * start and end calls for objects and arrays and one call per scalar.
 */
namespace Solridex.Core
{
    public interface IJsonWriter
    {
        void WriteStartObject();
        void WriteEndObject();
        void WriteStartArray();
        void WriteEndArray();
        void WritePropertyName(string name);
        void WriteNull();
        void WriteString(string value);
        void WriteBoolean(bool? value);
        void WriteNumber(int? value);
        void WriteNumber(long? value);
        void WriteNumber(double? value);
    }
}
