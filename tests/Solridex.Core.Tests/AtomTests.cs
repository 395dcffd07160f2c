/*
 * Checks the Atom serializer by writing feeds and entries to XML text through WriteAsync and
 * reading them back through the IXmlSerializer interfaces for Feed and Entry. One test round-trips
 * a feed with two entries carrying different content kinds. Another reads a feed whose empty entry
 * comes before the feed id. A third expects malformed XML to raise XmlException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Atom;
using Solridex.Atom.Serializer;
using Xunit;

namespace Solridex.Core.Tests
{
    public class AtomTests
    {
        /// <summary>
        /// The XmlWriter is created with Async enabled because SerializeAsync writes
        /// asynchronously, and the text is read only after the using block disposes the writer and
        /// flushes its output.
        /// </summary>
        private static async Task<string> WriteAsync(Document document)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Async = true }))
            {
                await new AtomXmlSerializer().SerializeAsync(document, writer);
            }
            return text.ToString();
        }

        [Fact]
        public async Task FeedAndEntryRoundTrip()
        {
            // One timestamp is shared by the feed and both entries, so each Updated can be
            // compared against it after the round trip.
            var updated = new DateTimeOffset(2020, 1, 2, 10, 30, 0, TimeSpan.FromHours(2));
            var entry = new Entry
            {
                Id = new Uri("http://a.example/entries/1"),
                Title = "First",
                Updated = updated,
                Author = new Person("Ann"),
                Content = new XmlStringContent("application/x+xml", "<Note xmlns=\"urn:n\">hi</Note>"),
            };
            entry.Links.Add(new Link(new Uri("http://a.example/entries/1/edit"), "edit"));
            var feed = new Feed { Id = new Uri("http://a.example/feed"), Title = "Feed", Updated = updated };
            feed.Entries.Add(entry);
            feed.Entries.Add(new Entry { Id = new Uri("http://a.example/entries/2"), Title = "Second", Updated = updated, Content = new TextContent("plain") });

            // The cast selects the Feed form of DeserializeAsync, since the same serializer is
            // also used as an IXmlSerializer of Entry below.
            Feed read = await ((IXmlSerializer<Feed>)new AtomXmlSerializer()).DeserializeAsync(await WriteAsync(feed));

            Assert.Equal(feed.Id, read.Id);
            Assert.Equal("Feed", read.Title.ToString());
            Assert.Equal(updated, read.Updated);
            Assert.Equal(2, read.Entries.Count);
            Entry first = read.Entries[0];
            Assert.Equal(entry.Id, first.Id);
            Assert.Equal("First", first.Title.ToString());
            Assert.Equal("Ann", first.Author.Name);
            Assert.Equal("edit", first.Links[0].Rel);
            Assert.Equal(entry.Links[0].Uri, first.Links[0].Uri);
            var content = Assert.IsType<XmlStringContent>(first.Content);
            Assert.Equal("application/x+xml", content.Type);
            Assert.Contains(">hi</Note>", content.XmlString);
            Assert.Equal("plain", Assert.IsType<TextContent>(read.Entries[1].Content).Text);

            // A lone entry also serializes as a document of its own and reads back through the
            // Entry interface.
            Entry single = await ((IXmlSerializer<Entry>)new AtomXmlSerializer()).DeserializeAsync(await WriteAsync(entry));
            Assert.Equal(entry.Id, single.Id);
            Assert.Equal(updated, single.Updated);
        }

        [Fact]
        public async Task Deserialize_ReadsAFeedWithAnEmptyEntry()
        {
            // The read runs on a thread-pool task and races a five-second delay, so a parser that
            // stalls on the self-closing entry fails the test instead of hanging it.
            var read = Task.Run(() => ((IXmlSerializer<Feed>)new AtomXmlSerializer())
                .DeserializeAsync("<feed xmlns=\"http://www.w3.org/2005/Atom\"><entry/><id>http://a.example/feed</id></feed>"));

            Assert.Same(read, await Task.WhenAny(read, Task.Delay(5000)));
            Assert.Single((await read).Entries);
            Assert.Equal(new Uri("http://a.example/feed"), (await read).Id);
        }

        [Fact]
        public async Task Deserialize_ThrowsOnMalformedXml()
        {
            // The id element is never closed, so the reader meets the feed end tag out of order
            // and throws an XmlException or a subclass of it.
            await Assert.ThrowsAnyAsync<XmlException>(() => ((IXmlSerializer<Feed>)new AtomXmlSerializer())
                .DeserializeAsync("<feed xmlns=\"http://www.w3.org/2005/Atom\"><id>http://a.example/feed</feed>"));
        }
    }
}
