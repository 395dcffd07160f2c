/*
 * Checks the XML extension helpers by writing a document with plain XmlWriter calls plus
 * ToAtomDateString, RemoveInvalidXmlCharacters and WriteList. The document is then read back
 * element by element with the matching ReadElementContentAs helpers. Further theories check that
 * RFC3339Serializer parses and formats timestamps consistently, and that malformed integers and
 * dates throw FormatException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Solridex.Core.XmlSerializers;
using Xunit;

namespace Solridex.Core.Tests
{
    public class XmlTests
    {
        private const string Ns = "urn:test";

        /// <summary>
        /// ReaderOn creates an async-enabled reader and moves it to the first content node, so each
        /// test starts on the root element rather than on whitespace or a declaration.
        /// </summary>
        private static XmlReader ReaderOn(string xml)
        {
            var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { Async = true });
            reader.MoveToContent();
            return reader;
        }

        [Fact]
        public void ValuesAndListRoundTripThroughTheHelpers()
        {
            var uris = new List<Uri> { new Uri("http://a.example/1"), new Uri("http://a.example/2") };
            var date = new DateTimeOffset(2020, 1, 2, 10, 30, 0, TimeSpan.FromHours(2));
            var text = new StringWriter();
            using (var w = XmlWriter.Create(text))
            {
                w.WriteStartElement("Root", Ns);
                // true.ToString() gives "True", so the nullable boolean reader is shown to accept
                // that capitalized form.
                w.WriteElementString("Flag", Ns, true.ToString());
                w.WriteElementString("Count", Ns, "42");
                w.WriteElementString("Price", Ns, 1.25m.ToString(System.Globalization.CultureInfo.InvariantCulture));
                w.WriteElementString("Date", Ns, date.ToAtomDateString());
                w.WriteElementString("Day", Ns, new DateTimeOffset(2020, 1, 2, 0, 0, 0, TimeSpan.Zero).ToAtomDateString());
                // A length over a day is written as 26:05:00 and must read back as 26 hours 5
                // minutes, so the time-span reader accepts hour counts of 24 and more.
                w.WriteElementString("Length", Ns, "26:05:00");
                // XmlWriter would reject the control character, so it is stripped before writing
                // and the reader sees "ab".
                w.WriteElementString("Name", Ns, "a\u0001b".RemoveInvalidXmlCharacters());
                w.WriteStartElement("Items", Ns);
                // WriteList writes one Item element per URI, using WriteUri for each value, inside
                // the Items element opened just above.
                w.WriteList(uris, "Item", Ns, XmlWriterExtensions.WriteUri);
                w.WriteEndElement();
                // This empty element must read back as null, not zero, through the nullable
                // integer reader.
                w.WriteElementString("Empty", Ns, "");
                w.WriteEndElement();
            }

            using (var r = ReaderOn(text.ToString()))
            {
                // Reads follow the order of the writes, and each ReadElementContentAs call
                // consumes its element and moves on to the next sibling.
                r.ReadStartElement("Root", Ns);
                Assert.True(r.ReadElementContentAsNullableBoolean());
                Assert.Equal(42, r.ReadElementContentAsNullableInt32());
                Assert.Equal(1.25m, r.ReadElementContentAsNullableDecimal());
                Assert.Equal(date, r.ReadElementContentAsAtomDateTimeOffset());
                Assert.Equal(new DateTimeOffset(2020, 1, 2, 0, 0, 0, TimeSpan.Zero), r.ReadElementContentAsAtomDateTimeOffset());
                Assert.Equal(new TimeSpan(26, 5, 0), r.ReadElementContentAsAtomTimeSpan());
                Assert.Equal("ab", r.ReadElementContentAsString());
                Assert.Equal(uris, r.ReadElementContentAsList("Item", Ns, xr => xr.ReadElementContentAsUri()));
                Assert.Null(r.ReadElementContentAsNullableInt32());
                // After the last child the reader stands on the Root end tag, which shows that no
                // helper read too far or too little.
                Assert.Equal(XmlNodeType.EndElement, r.NodeType);
            }
        }

        /// <summary>
        /// The last row shows that a +00:00 offset is formatted back as Z, while the other rows
        /// keep their offset and fractional digits as given.
        /// </summary>
        [Theory]
        [InlineData("2020-01-02T10:30:00Z", "2020-01-02T10:30:00Z")]
        [InlineData("2020-01-02T10:30:00.25+02:00", "2020-01-02T10:30:00.25+02:00")]
        [InlineData("2020-01-02T10:30:00.1234567-05:30", "2020-01-02T10:30:00.1234567-05:30")]
        [InlineData("2020-01-02T10:30:00+00:00", "2020-01-02T10:30:00Z")]
        public void RFC3339_ParsesAndFormats(string text, string expected)
        {
            var parsed = RFC3339Serializer.ParseDateTimeOffset(text).Value;

            Assert.Equal(expected, RFC3339Serializer.GetString(parsed));
            // Parsing the formatted text again must give an equal value, so formatting drops
            // nothing that ParseDateTimeOffset reads.
            Assert.Equal(parsed, RFC3339Serializer.ParseDateTimeOffset(expected));
        }

        [Theory]
        [InlineData("<a>abc</a>")]
        [InlineData("<a>1.5</a>")]
        public void NullableInt32_RejectsNonIntegerText(string xml)
        {
            using (var r = ReaderOn(xml))
            {
                Assert.Throws<FormatException>(() => r.ReadElementContentAsNullableInt32());
            }
        }

        [Theory]
        [InlineData("2020-01-02T10:30:00")]
        [InlineData("2020-13-02T10:30:00Z")]
        [InlineData("yesterday")]
        public void RFC3339_RejectsDatesWithoutOffsetOrOutOfRange(string text)
        {
            Assert.Throws<FormatException>(() => RFC3339Serializer.ParseDateTimeOffset(text));
        }
    }
}
