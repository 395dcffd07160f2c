/*
 * Round-trips header configuration objects through HeaderConfigurationSerializer and checks which
 * kind of field a source and attribute resolve to. WriteAsync opens a root element in the
 * serializer's namespace and lets the serializer write the object inside it. ReadAsync puts a
 * reader on that root and deserializes from there, so each round-trip test passes one root name to
 * WriteAsync and reads the same object type back. The visitor tests build Field values from raw
 * text and dispatch them through ApplyVisitor to two local visitors: one reports the kind and
 * attribute, the other returns only UnknownField.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Demographics;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.Model.HeaderConfiguration.FieldVisitors;
using Solridex.Model.HeaderConfiguration.Searching;
using Xunit;

namespace Solridex.Model.HeaderConfiguration.Tests
{
    public class HeaderConfigurationTests
    {
        private const string Ns = HeaderConfigurationSerializer.NAMESPACE_HeaderConfiguration;

        private static async Task<string> WriteAsync<T>(T element, string rootName)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Async = true }))
            {
                writer.WriteStartElement(rootName, Ns);
                await ((IXmlSerializer<T>)new HeaderConfigurationSerializer()).SerializeAsync(element, writer);
            }
            // The text is read only after the using block because disposing the XmlWriter closes
            // the still-open root element and flushes into the StringWriter. Read earlier, the
            // document would be unfinished.
            return text.ToString();
        }

        // As 014's HeaderConfigurationModelContentVisitor reads Atom content.
        private static async Task<T> ReadAsync<T>(string xml)
        {
            var serializer = (IXmlSerializer<T>)new HeaderConfigurationSerializer();
            using (var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { Async = true }))
            {
                // Skips the XML declaration that WriteAsync's default settings emit, and any
                // whitespace, so the deserializer starts on the root element.
                await reader.MoveToContentAsync();
                return await serializer.DeserializeAsync(reader);
            }
        }

        [Fact]
        public async Task ConfigurationRoundTripsWithDemographicsAndSearching()
        {
            // The two searching sections differ on purpose. PatientSearching leaves
            // ReadOnlyCriteria unset and ArtifactSearching passes an empty Criteria list, so the
            // asserts show that the unset list reads back null while the empty one reads back
            // empty.
            var configuration = new Configuration
            {
                Name = "Clinic",
                Description = "Clinic header",
                Demographics = new DemographicConfiguration
                {
                    Controls = new List<DemographicControl>
                    {
                        new DemographicControl { Field = PatientField.Id.ToField(), DataType = FieldDataType.Name },
                        new DemographicControl { Field = PatientVisitField.AppointmentDate.ToField(), DataType = FieldDataType.Date, IsReadOnly = true, IsRequired = true, Label = "Visit" },
                    }
                },
                PatientSearching = new SearchingConfiguration
                {
                    Sources = new List<string> { "Patient" },
                    Target = "Patient",
                    Criteria = new List<Criterion> { new Criterion { Field = PatientField.LastName.ToField(), Type = FieldDataType.String, Label = "Surname" } },
                    Columns = new List<Column> { new Column { Field = PatientField.Birthdate.ToField(), Type = FieldDataType.Date } },
                },
                ArtifactSearching = new SearchingConfiguration
                {
                    Sources = new List<string> { "PatientVisit" },
                    Target = "PatientVisit",
                    Criteria = new List<Criterion>(),
                    ReadOnlyCriteria = new List<Criterion> { new Criterion { Field = PatientField.Gender.ToField(), Type = FieldDataType.Text } },
                    Columns = new List<Column> { new Column { Field = PatientVisitField.AppointmentDateAndTime.ToField(), Type = FieldDataType.DateTime } },
                },
            };

            var read = await ReadAsync<Configuration>(await WriteAsync(configuration, "Configuration"));

            Assert.Equal("Clinic", read.Name);
            Assert.Equal("Clinic header", read.Description);
            Assert.Equal(2, read.Demographics.Controls.Count);
            var first = read.Demographics.Controls[0];
            Assert.Equal(PatientField.Id.ToField(), first.Field);
            // This control was written with FieldDataType.Name but reads back as Text, so Name
            // does not survive a round trip. Its unset Label comes back null.
            Assert.Equal(FieldDataType.Text, first.DataType);
            Assert.False(first.IsReadOnly);
            Assert.Null(first.Label);
            var second = read.Demographics.Controls[1];
            Assert.Equal(PatientVisitField.AppointmentDate.ToField(), second.Field);
            Assert.Equal(FieldDataType.Date, second.DataType);
            Assert.True(second.IsReadOnly);
            Assert.True(second.IsRequired);
            Assert.Equal("Visit", second.Label);

            Assert.Equal(new[] { "Patient" }, read.PatientSearching.Sources);
            Assert.Equal("Patient", read.PatientSearching.Target);
            Assert.Equal(PatientField.LastName.ToField(), read.PatientSearching.Criteria[0].Field);
            Assert.Equal("Surname", read.PatientSearching.Criteria[0].Label);
            Assert.Null(read.PatientSearching.ReadOnlyCriteria);
            Assert.Equal(FieldDataType.Date, read.PatientSearching.Columns[0].Type);

            Assert.Empty(read.ArtifactSearching.Criteria);
            Assert.Equal(PatientField.Gender.ToField(), read.ArtifactSearching.ReadOnlyCriteria[0].Field);
            Assert.Equal(PatientVisitField.AppointmentDateAndTime.ToField(), read.ArtifactSearching.Columns[0].Field);
            // Written as FieldDataType.DateTime, the column type reads back as Momental.
            Assert.Equal(FieldDataType.Momental, read.ArtifactSearching.Columns[0].Type);
        }

        [Fact]
        public async Task SearchRowRoundTripsEveryDataKind()
        {
            FieldData Value(IData data) => new FieldData { Field = PatientVisitField.Description.ToField(), Data = data };
            // Covers each IData type plus edge values: an empty text and an unset text, an unset
            // moment and an unset name, a negative integer, and a moment with a non-zero offset.
            // The last FieldData has no Data at all.
            var row = new Row
            {
                Id = new Uri("http://atom.example/PatientVisit/7"),
                Source = "PatientVisit",
                Fields = new List<FieldData>
                {
                    Value(new TextData { Data = "Check-up" }),
                    Value(new TextData { Data = "" }),
                    Value(new TextData()),
                    Value(new DateData { Data = new DateTime(2021, 5, 3) }),
                    Value(new MomentData { Data = new DateTimeOffset(2021, 5, 3, 14, 7, 0, TimeSpan.FromHours(-5)) }),
                    Value(new MomentData()),
                    Value(new TimeData { Data = new TimeSpan(14, 7, 30) }),
                    Value(new NameData()),
                    Value(new IntegerData { Data = -3 }),
                    Value(new UriData { Data = new Uri("http://atom.example/User/1") }),
                    new FieldData { Field = PatientVisitField.OrderNumber.ToField() },
                }
            };

            var read = await ReadAsync<Row>(await WriteAsync(row, "Row"));

            Assert.Equal(row.Id, read.Id);
            Assert.Equal("PatientVisit", read.Source);
            // The lists are compared element by element with FieldData's own Equals. The test
            // passes only if every read entry equals the written one, in the same order, by that
            // definition.
            Assert.Equal(row.Fields, read.Fields);
        }

        /// <summary>
        /// Known kinds print field.ToField().Attribute, the canonical attribute name, while
        /// UnknownField prints the raw source and attribute as given.
        /// </summary>
        private class KindVisitor : IFieldVisitor<string, string>
        {
            public string Visit(HeaderField field, string state) => "Header " + field.ToField().Attribute + " " + state;

            public string Visit(PatientField field, string state) => "Patient " + field.ToField().Attribute + " " + state;

            public string Visit(PatientVisitField field, string state) => "PatientVisit " + field.ToField().Attribute + " " + state;

            public string Visit(OrderField field, string state) => "Order " + field.ToField().Attribute + " " + state;

            public string Visit(UnknownField field, string state) => "Unknown " + field.Source + "/" + field.Attribute + " " + state;
        }

        /// <summary>
        /// Aliases resolve to a canonical attribute: Header/Dictator visits as Author and
        /// PatientVisit/AppointmentQueryDate as AppointmentDate. A source outside the four known
        /// kinds, an unrecognised attribute and even the numeric text "1" all fall through to
        /// UnknownField.
        /// </summary>
        [Theory]
        [InlineData("Header", "Dictator", "Header Author s")]
        [InlineData("Patient", "Fullname", "Patient FullName s")]
        [InlineData("PatientVisit", "AppointmentQueryDate", "PatientVisit AppointmentDate s")]
        [InlineData("Order", "OrderNumber", "Order OrderNumber s")]
        [InlineData("Billing", "Code", "Unknown Billing/Code s")]
        [InlineData("Patient", "Shoe size", "Unknown Patient/Shoe size s")]
        [InlineData("Patient", "1", "Unknown Patient/1 s")]
        public void FieldVisitorGetsTheKindOfFieldItsSourceNames(string source, string attribute, string expected)
        {
            var field = new Field { Source = source, Attribute = attribute };

            // ApplyVisitor passes the state "s" unchanged to whichever Visit overload it picks,
            // which is why every expected string ends in " s".
            Assert.Equal(expected, field.ApplyVisitor(new KindVisitor(), "s"));
        }

        [Fact]
        public void FieldsNamingOnePropertyAreEqualAndShareAKey()
        {
            // The Field built from "DisplayName" equals PatientField.FullName.ToField() and
            // differs from FirstName. StringHashFieldVisitor keys it as Patient.FullName, so both
            // spellings share one key.
            var sent = new Field { Source = "Patient", Attribute = "DisplayName" };

            Assert.Equal(PatientField.FullName.ToField(), sent);
            Assert.NotEqual(PatientField.FirstName.ToField(), sent);
            Assert.Equal("Patient.FullName", sent.ApplyVisitor(new StringHashFieldVisitor()));
        }

        [Fact]
        public async Task UnknownFieldIsKeptAsUnknownField()
        {
            // A minimal Row with no Id. Its single field has a source and an attribute that match
            // no known kind, and the attribute contains a space.
            var xml =
                "<Row xmlns='" + Ns + "'><Source>Patient</Source><Fields>" +
                "<FieldData><Field><Source>Billing</Source><Attribute>Plan code</Attribute></Field><Text>B7</Text></FieldData>" +
                "</Fields></Row>";

            var row = await ReadAsync<Row>(xml);
            var field = row.Fields[0].Field;

            // UnknownFieldVisitor returns non-null only from its UnknownField overload, so reading
            // Source and Attribute here also proves the field resolved to UnknownField.
            var unknown = field.ApplyVisitor(new UnknownFieldVisitor());
            Assert.Equal("Billing", unknown.Source);
            Assert.Equal("Plan code", unknown.Attribute);
            // For an unknown field the key is the raw source and attribute joined by a dot, with
            // the space kept.
            Assert.Equal("Billing.Plan code", field.ApplyVisitor(new StringHashFieldVisitor()));
            // After a second write and read the fields must still be equal, so the unknown field
            // keeps its text through serialization.
            var again = await ReadAsync<Row>(await WriteAsync(row, "Row"));
            Assert.Equal(row.Fields, again.Fields);
        }

        private class UnknownFieldVisitor : IFieldVisitor<UnknownField>
        {
            public UnknownField Visit(HeaderField field) => null;

            public UnknownField Visit(PatientField field) => null;

            public UnknownField Visit(PatientVisitField field) => null;

            public UnknownField Visit(OrderField field) => null;

            public UnknownField Visit(UnknownField field) => field;
        }
    }
}
