/*
 * Converts part streams to and from strings, booleans, URIs, dates and XML-serialized objects. The
 * text readers and writers wrap the stream in a StreamReader or StreamWriter and dispose it, which
 * by default also closes the underlying stream, so each stream supports one call. The text written
 * by WriteBoolean and WriteDateTimeOffset is what ReadBoolean and ReadDateTimeOffset parse back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;
using Solridex.Core.XmlSerializers;

namespace Solridex.InSync.Packages
{
  public static class StreamExtensions
  {
    public static string ReadString(Stream stream)
    {
      using (StreamReader streamReader = new StreamReader(stream))
      {
        return streamReader.ReadToEnd();
      }
    }
    /// <summary>
    /// Only absolute URIs are returned; relative or malformed text gives null.
    /// </summary>
    public static Uri ReadUri(Stream stream)
    {
      using (StreamReader streamReader = new StreamReader(stream))
      {
        if (Uri.TryCreate(streamReader.ReadToEnd(), UriKind.Absolute, out var result))
        {
          return result;
        }
      }
      return null;
    }

    public static bool? ReadBoolean(Stream stream)
    {
      using (StreamReader streamReader = new StreamReader(stream))
      {
        // Case-insensitive: "True", "true" and "TRUE" all give true; any other text gives null.
        if (bool.TryParse(streamReader.ReadToEnd(), out var result))
        {
          return result;
        }
      }
      return null;
    }

    public static DateTimeOffset? ReadDateTimeOffset(Stream stream)
    {
      using (StreamReader streamReader = new StreamReader(stream))
      {
        string s = streamReader.ReadToEnd();
        // Empty text gives null instead of being passed to the RFC 3339 parser.
        if (string.IsNullOrEmpty(s))
        {
          return default(DateTimeOffset?);
        }
        return RFC3339Serializer.ParseDateTimeOffset(s);
      }
    }

    /// <summary>
    /// Copies the source from its current position into memory and rewinds the copy to 0; the
    /// source is left open.
    /// </summary>
    public static MemoryStream ReadMemoryStream(Stream stream)
    {
      var retVal = new MemoryStream();
      stream.CopyTo(retVal);
      retVal.Position = 0;
      return retVal;
    }

    public static async Task<List<T>> ReadSerializableListAsync<T>(Stream stream, IXmlSerializer<T> ser) where T : class
    {
      using (XmlReader xmlReader = XmlReader.Create(stream, new XmlReaderSettings() { Async = true }))
      {
        xmlReader.MoveToContent();
        var data = new List<T>();
        // The root element must be a start element, otherwise InvalidOperationException is thrown.
        if (!xmlReader.IsStartElement())
          throw new InvalidOperationException();
        var isEmptyElement = xmlReader.IsEmptyElement;
        // The non-short-circuit | always advances past the root element, so an empty root returns
        // an empty list.
        if (!xmlReader.Read() | isEmptyElement)
        {
          return data;
        }
        else
        {
          while (true)
          {
            switch (xmlReader.NodeType)
            {
              case XmlNodeType.Element:
                // Every child element goes to the serializer, whatever its name or namespace.
                var element = await ser.DeserializeAsync(xmlReader);
                data.Add(element);
                break;
              case XmlNodeType.EndElement:
                xmlReader.ReadEndElement();
                return data;
              default:
                // Non-element nodes such as whitespace and comments are skipped.
                await xmlReader.SkipAsync();
                break;
            }
          }
        }
      }
    }

    public static async Task<T> ReadSerializableAsync<T>(Stream stream, IXmlSerializer<T> ser) where T : class
    {
      using (var reader = XmlReader.Create(stream, new XmlReaderSettings() { Async = true }))
      {
        // Positions the reader on the root element before deserializing.
        reader.MoveToContent();
        return await ser.DeserializeAsync(reader);
      }
    }

    public static void WriteString(Stream stream, string value)
    {
      using (StreamWriter streamWriter = new StreamWriter(stream))
      {
        streamWriter.Write(value);
      }
    }

    public static void WriteBoolean(Stream stream, bool value)
    {
      using (StreamWriter streamWriter = new StreamWriter(stream))
      {
        // Writes "True" or "False", which ReadBoolean parses back.
        streamWriter.Write(value);
      }
    }
    public static void WriteObjectUsingToString(Stream stream, object value)
    {
      using (StreamWriter streamWriter = new StreamWriter(stream))
      {
        // value must not be null, since ToString is called on it.
        streamWriter.Write(value.ToString());
      }
    }
    public static void WriteDateTimeOffset(Stream stream, DateTimeOffset value)
    {
      using (StreamWriter streamWriter = new StreamWriter(stream))
      {
        // Writes RFC 3339 text in the form ReadDateTimeOffset parses.
        streamWriter.Write(RFC3339Serializer.GetString(value));
      }
    }
  }
}
