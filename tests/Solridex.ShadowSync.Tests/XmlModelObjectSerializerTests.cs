/*
 * Tests XmlModelObjectSerializer by writing model objects inside an Atom content element and
 * reading them back, and by feeding it hand-written XML and readers at chosen positions.
 * RoundTripAsync returns both the object read back and the raw XML, so a test can check values as
 * well as the namespaces in the document. The cases cover plain values, nested constructs, lists
 * with a null item, the user-field namespace, skipping unknown or foreign children, and where the
 * reader stands after an empty element or when it is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;
using Solridex.ShadowSync.Model;
using Solridex.ShadowSync.Model.Serializers;
using Xunit;

namespace Solridex.ShadowSync.Tests
{
    public class XmlModelObjectSerializerTests
    {
        /// <summary>
        /// ShadowSync is the model namespace used in the hand-written XML; UserFields is the
        /// namespace user-field elements must be written in.
        /// </summary>
        private const string ShadowSync = "http://solridex.com/ShadowSync";
        private const string UserFields = "http://solridex.com/Transcription/LegacyUserFields";

        // Writes the value as the content of an element in a foreign default namespace, as Atom
        // content holds it, and reads it back from there.
        private static async Task<(T Value, string Xml)> RoundTripAsync<T>(T value)
        {
            // The cast through object lets one serializer instance serve as IXmlSerializer<T> for
            // any model type; it fails at run time if the serializer lacks that interface for T.
            IXmlSerializer<T> serializer = (IXmlSerializer<T>)(object)new XmlModelObjectSerializer();
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                // The content element is left open; disposing the writer closes it and flushes, so
                // the XML is complete only after the using block.
                writer.WriteStartElement("content", "http://www.w3.org/2005/Atom");
                await serializer.SerializeAsync(value, writer);
            }
            return (await serializer.DeserializeAsync(builder.ToString()), builder.ToString());
        }

        private static XmlReader CreateReader(string xml)
        {
            // Async is set because asynchronous read calls throw on a reader created without it;
            // MoveToContent skips leading whitespace or a declaration so the reader starts on the
            // root element.
            var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { Async = true });
            reader.MoveToContent();
            return reader;
        }

        [Fact]
        public async Task PlainValues_RoundTrip()
        {
            var ticket = new Ticket
            {
                Application = new Uri("http://example.test/apps/1"),
                Message = "Mic < broken & \u0001",
                Number = 42,
                DateOpened = new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.FromHours(2)),
            };

            var back = (await RoundTripAsync(ticket)).Value;

            Assert.Equal(ticket.Application, back.Application);
            // The control character cannot appear in XML 1.0 text and does not come back, while
            // the escaped less-than and ampersand do.
            Assert.Equal("Mic < broken & ", back.Message);
            Assert.Equal(42, back.Number);
            Assert.Equal(ticket.DateOpened, back.DateOpened);
            // A property left unset comes back null.
            Assert.Null(back.EmailAddress);
        }

        [Fact]
        public async Task NestedConstruct_RoundTrip()
        {
            var patient = new Patient
            {
                Code = "P-1",
                Name = new NameConstruct { First = "Ann", Last = "Lee", UseCommaBeforeSuffix = false },
                Birthdate = new DateTimeOffset(1970, 1, 2, 0, 0, 0, TimeSpan.Zero),
                Address = new AddressConstruct { City = "Bern" },
                Location = new Location { Id = new Uri("http://example.test/locations/3"), LocationId = 3 },
            };

            // Name, Address and Location are nested constructs; each must be read back with its
            // own values.
            var back = (await RoundTripAsync(patient)).Value;

            Assert.Equal("P-1", back.Code);
            Assert.Equal("Lee", back.Name.Last);
            Assert.False(back.Name.UseCommaBeforeSuffix);
            Assert.Equal(patient.Birthdate, back.Birthdate);
            Assert.Equal("Bern", back.Address.City);
            Assert.Equal(3, back.Location.LocationId);
            Assert.Equal(patient.Location.Id, back.Location.Id);
        }

        [Fact]
        public async Task Lists_RoundTrip()
        {
            var workItem = new WorkItem
            {
                Tags = new List<string> { "a", "b" },
                Associates = new List<Associate> { new Associate { Code = "A1", AssociateTypes = new List<Uri> { new Uri("http://example.test/t/1") } } },
                PatientOrders = new List<PatientOrder> { new PatientOrder { OrderNumber = "O-1" }, null, new PatientOrder { OrderNumber = "O-2" } },
                DictationLength = new TimeSpan(1, 2, 3),
            };
            var group = new DocumentTypeGroup { Name = "G", Users = new List<Uri> { new Uri("http://example.test/users/9") } };

            var backItem = (await RoundTripAsync(workItem)).Value;
            var backGroup = (await RoundTripAsync(group)).Value;

            Assert.Equal(new[] { "a", "b" }, backItem.Tags);
            Assert.Equal("A1", backItem.Associates[0].Code);
            Assert.Equal(workItem.Associates[0].AssociateTypes, backItem.Associates[0].AssociateTypes);
            // Only the two real orders are read back, in their original order.
            Assert.Equal(new[] { "O-1", "O-2" }, backItem.PatientOrders.ConvertAll(o => o.OrderNumber));
            Assert.Equal(workItem.DictationLength, backItem.DictationLength);
            // A list of Uri values on a second model type must also round-trip.
            Assert.Equal(group.Users, backGroup.Users);
        }

        [Fact]
        public async Task UserFields_AreWrittenAndReadInTheirOwnNamespace()
        {
            var appointment = new Appointment { Description = "Visit", Data = new UserFieldsConstruct { UserField1 = "u1", OrderNumber = "O-7" } };

            var result = await RoundTripAsync(appointment);

            Assert.Equal("u1", result.Value.Data.UserField1);
            Assert.Equal("O-7", result.Value.Data.OrderNumber);
            var document = new XmlDocument();
            document.LoadXml(result.Xml);
            var manager = new XmlNamespaceManager(document.NameTable);
            manager.AddNamespace("u", UserFields);
            // The XPath looks for Data and UserField1 in the user-field namespace, so the test
            // fails if they were written in the model namespace even when reading back succeeds.
            Assert.NotNull(document.SelectSingleNode("//u:Data/u:UserField1", manager));
        }

        [Fact]
        public async Task UnknownChildren_AreSkipped()
        {
            // Extra holds its own Code, o:Code is in another namespace and there is stray text;
            // only Code and Gender directly under Patient in the model namespace may be used, so
            // P-1 shows the others, nested content included, were skipped.
            var xml = "<Patient xmlns='" + ShadowSync + "' xmlns:o='urn:other'>"
                + "<Extra><Code>wrong</Code></Extra><o:Code>other</o:Code>text<Code>P-1</Code><Gender>F</Gender></Patient>";
            IXmlSerializer<Patient> serializer = new XmlModelObjectSerializer();

            var patient = await serializer.DeserializeAsync(xml);

            Assert.Equal("P-1", patient.Code);
            Assert.Equal("F", patient.Gender);
        }

        [Fact]
        public async Task EmptyElement_GivesEmptyObjectAndStopsAtTheNextSibling()
        {
            IXmlSerializer<Patient> serializer = new XmlModelObjectSerializer();
            using (var reader = CreateReader("<r xmlns='" + ShadowSync + "'><Patient/><Code>next</Code></r>"))
            {
                // Read moves from the root r onto the empty Patient element.
                reader.Read();

                var patient = await serializer.DeserializeAsync(reader);

                Assert.Null(patient.Code);
                // After the empty element the reader must stand on its next sibling, not past it.
                Assert.Equal("Code", reader.LocalName);
            }
        }

        [Fact]
        public async Task ReaderNotOnAStartElement_IsRefused()
        {
            IXmlSerializer<WorkItem> serializer = new XmlModelObjectSerializer();
            using (var reader = CreateReader("<r><a/></r>"))
            {
                reader.Read();
                // The first Read lands on the empty a, which has no end tag node, so the second
                // lands on the end of r.
                reader.Read();

                Assert.Equal(XmlNodeType.EndElement, reader.NodeType);
                await Assert.ThrowsAsync<InvalidOperationException>(() => serializer.DeserializeAsync(reader));
            }
        }
    }
}
