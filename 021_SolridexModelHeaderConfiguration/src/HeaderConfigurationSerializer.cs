/*
 * Maps four model types to XML and back through two families of helper methods. Each
 * SerializeAsync puts a namespace declaration on the caller's open element, writes children
 * through WriteString, WriteElement and WriteList, then closes that element. Each DeserializeAsync
 * hands the reader to a Read method built on ReadElement, whose per-type callback picks children
 * by local name. FieldData values go out through DataTextVisitor as one element named by their
 * kind and come back through ReadFieldData. That read tells an empty element, which is a null
 * value, from a missing one, which is a null Data. The class holds no state of its own beyond
 * constants and one stateless visitor.
 */
using Solridex.Core;
using Solridex.Model.HeaderConfiguration.Demographics;
using Solridex.Model.HeaderConfiguration.Searching;
using Solridex.Model.Metadata;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// Reads and writes header configurations, search queries, search result rows and selection
    /// criteria as XML in the HeaderConfiguration namespace. The caller starts the element;
    /// SerializeAsync writes its content and ends it, DeserializeAsync expects the reader on it and
    /// leaves it past its end. Null values and lists are left out and read back as null; elements
    /// of other names or namespaces are skipped. A field is written as its Source and Attribute, so
    /// a field this model doesn't know comes back unchanged. A value is one element named by its
    /// kind (Text, Date, Moment, Time, Name, Integer, Uri); an empty element is a null value.
    /// </summary>
    public class HeaderConfigurationSerializer :
        IXmlSerializer<Configuration>,
        IXmlSerializer<Row>,
        IXmlSerializer<Query>,
        IXmlSerializer<SelectionCriteria>
    {
        /// <summary>
        /// Every element written goes into this namespace. ReadElement hands only children in it to
        /// the per-type callbacks, so XML in any other namespace reads as objects with nothing set.
        /// </summary>
        public const string NAMESPACE_HeaderConfiguration = "http://solridex.com/HeaderConfiguration";

        /// <summary>
        /// Used for both writing and parsing Date values. Only the calendar date is kept, so a time
        /// of day is lost on the way out and reads back as midnight.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd";

        #region IXmlSerializer Members

        /// <summary>
        /// The body runs synchronously. The returned task is already complete, and an exception
        /// surfaces through the task rather than at the call.
        /// </summary>
        async Task IXmlSerializer<Configuration>.SerializeAsync(Configuration element, XmlWriter xmlWriter)
        {
            // This must come before any child is written, because an attribute can only go onto a
            // start tag that is still open.
            DeclareNamespace(xmlWriter);
            WriteConfiguration(xmlWriter, element);
            // Closes the element the caller started, so the caller must not end it again.
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The reader must be on the element's start tag, or on whitespace or comments before it.
        /// On return it is past the matching end tag.
        /// </summary>
        async Task<Configuration> IXmlSerializer<Configuration>.DeserializeAsync(XmlReader xmlReader)
        {
            return ReadConfiguration(xmlReader);
        }

        async Task IXmlSerializer<Row>.SerializeAsync(Row element, XmlWriter xmlWriter)
        {
            DeclareNamespace(xmlWriter);
            // Same three steps as for Configuration: declare the namespace, write the children,
            // close the caller's element.
            WriteRow(xmlWriter, element);
            xmlWriter.WriteEndElement();
        }

        async Task<Row> IXmlSerializer<Row>.DeserializeAsync(XmlReader xmlReader)
        {
            return ReadRow(xmlReader);
        }

        async Task IXmlSerializer<Query>.SerializeAsync(Query element, XmlWriter xmlWriter)
        {
            DeclareNamespace(xmlWriter);
            WriteQuery(xmlWriter, element);
            xmlWriter.WriteEndElement();
        }

        async Task<Query> IXmlSerializer<Query>.DeserializeAsync(XmlReader xmlReader)
        {
            return ReadQuery(xmlReader);
        }

        async Task IXmlSerializer<SelectionCriteria>.SerializeAsync(SelectionCriteria element, XmlWriter xmlWriter)
        {
            DeclareNamespace(xmlWriter);
            WriteSelectionCriteria(xmlWriter, element);
            xmlWriter.WriteEndElement();
        }

        async Task<SelectionCriteria> IXmlSerializer<SelectionCriteria>.DeserializeAsync(XmlReader xmlReader)
        {
            return ReadSelectionCriteria(xmlReader);
        }

        #endregion

        #region Writing

        /// <summary>
        /// Declared with a prefix, so that it holds whatever namespace the caller's element is in.
        /// </summary>
        private static void DeclareNamespace(XmlWriter xmlWriter)
        {
            // LookupPrefix returns null when the namespace is not in scope. An element already in
            // it, or under an ancestor that declares it, gets no second declaration.
            if (xmlWriter.LookupPrefix(NAMESPACE_HeaderConfiguration) == null)
            {
                // Writes xmlns:hc. Child elements written in the namespace then take the hc
                // prefix, while the caller's element keeps its own namespace.
                xmlWriter.WriteAttributeString("xmlns", "hc", null, NAMESPACE_HeaderConfiguration);
            }
        }

        /// <summary>
        /// Children are written in a fixed order, but the reader matches them by name in any order.
        /// A null member writes nothing and reads back null.
        /// </summary>
        private static void WriteConfiguration(XmlWriter xmlWriter, Configuration element)
        {
            WriteString(xmlWriter, "Name", element.Name);
            WriteString(xmlWriter, "Description", element.Description);
            WriteElement(xmlWriter, "Demographics", element.Demographics, WriteDemographicConfiguration);
            WriteElement(xmlWriter, "PatientSearching", element.PatientSearching, WriteSearchingConfiguration);
            WriteElement(xmlWriter, "ArtifactSearching", element.ArtifactSearching, WriteSearchingConfiguration);
        }

        private static void WriteDemographicConfiguration(XmlWriter xmlWriter, DemographicConfiguration element)
        {
            WriteList(xmlWriter, "Controls", "Control", element.Controls, WriteDemographicControl);
        }

        private static void WriteDemographicControl(XmlWriter xmlWriter, DemographicControl element)
        {
            WriteElement(xmlWriter, "Field", element.Field, WriteField);
            // The enum goes out as its name. ReadFieldDataType maps a name it can't parse to Text
            // rather than failing.
            WriteString(xmlWriter, "DataType", EnumNames<FieldDataType>.GetName(element.DataType));
            // Booleans are always written, as "true" or "false". On reading, a null result is
            // taken as false.
            WriteString(xmlWriter, "IsReadOnly", XmlConvert.ToString(element.IsReadOnly));
            WriteString(xmlWriter, "IsRequired", XmlConvert.ToString(element.IsRequired));
            WriteString(xmlWriter, "Label", element.Label);
        }

        private static void WriteSearchingConfiguration(XmlWriter xmlWriter, SearchingConfiguration element)
        {
            // Each source string becomes one Source element; WriteList drops null strings.
            WriteList(xmlWriter, "Sources", "Source", element.Sources, WriteText);
            WriteString(xmlWriter, "Target", element.Target);
            WriteList(xmlWriter, "Criteria", "Criterion", element.Criteria, WriteCriterion);
            // Uses the same item name as Criteria, so only the container element tells the two
            // lists apart.
            WriteList(xmlWriter, "ReadOnlyCriteria", "Criterion", element.ReadOnlyCriteria, WriteCriterion);
            WriteList(xmlWriter, "Columns", "Column", element.Columns, WriteColumn);
        }

        private static void WriteCriterion(XmlWriter xmlWriter, Criterion element)
        {
            WriteElement(xmlWriter, "Field", element.Field, WriteField);
            WriteString(xmlWriter, "Type", EnumNames<FieldDataType>.GetName(element.Type));
            WriteString(xmlWriter, "Label", element.Label);
        }

        private static void WriteColumn(XmlWriter xmlWriter, Column element)
        {
            WriteElement(xmlWriter, "Field", element.Field, WriteField);
            WriteString(xmlWriter, "Type", EnumNames<FieldDataType>.GetName(element.Type));
            WriteString(xmlWriter, "Label", element.Label);
        }

        private static void WriteRow(XmlWriter xmlWriter, Row element)
        {
            // OriginalString keeps a relative Id as it was given; a null Id writes no element.
            WriteString(xmlWriter, "Id", element.Id?.OriginalString);
            WriteString(xmlWriter, "Source", element.Source);
            WriteList(xmlWriter, "Fields", "FieldData", element.Fields, WriteFieldData);
        }

        private static void WriteQuery(XmlWriter xmlWriter, Query element)
        {
            WriteList(xmlWriter, "Sources", "Source", element.Sources, WriteText);
            // Query columns are bare fields, each a Field element with Source and Attribute. This
            // differs from the labelled Column elements of a SearchingConfiguration.
            WriteList(xmlWriter, "Columns", "Field", element.Columns, WriteField);
            // Parameters and filters share one layout. The reader decides the type, creating
            // QueryParameterFieldData for parameters and plain FieldData for filters.
            WriteList(xmlWriter, "Parameters", "Parameter", element.Parameters, WriteFieldData);
            WriteList(xmlWriter, "Filters", "Filter", element.Filters, WriteFieldData);
        }

        private static void WriteSelectionCriteria(XmlWriter xmlWriter, SelectionCriteria element)
        {
            // Each of the four URIs is written as its OriginalString and left out when null.
            WriteString(xmlWriter, "Client", element.Client?.OriginalString);
            WriteString(xmlWriter, "User", element.User?.OriginalString);
            WriteString(xmlWriter, "DocumentType", element.DocumentType?.OriginalString);
            WriteString(xmlWriter, "Location", element.Location?.OriginalString);
        }

        /// <summary>
        /// Only the two strings are written, so a field this model doesn't know reads back with the
        /// same Source and Attribute.
        /// </summary>
        private static void WriteField(XmlWriter xmlWriter, Field element)
        {
            WriteString(xmlWriter, "Source", element.Source);
            WriteString(xmlWriter, "Attribute", element.Attribute);
        }

        private static void WriteFieldData(XmlWriter xmlWriter, FieldData element)
        {
            WriteElement(xmlWriter, "Field", element.Field, WriteField);
            // Reading has three outcomes. No value element leaves Data null. An empty element
            // gives a data object with a null value. A filled element gives its parsed value.
            if (element.Data != null)
            {
                // The visitor picks the element name from the data's runtime type; for example, an
                // IntegerData holding 7 gives ("Integer", "7").
                var (name, value) = element.Data.ApplyVisitor(DataTextVisitor.Instance);
                xmlWriter.WriteStartElement(name, NAMESPACE_HeaderConfiguration);
                if (value == null)
                {
                    // With no content written, the writer closes the tag in short form, such as
                    // <Text/>, which ReadValue reads back as null.
                    xmlWriter.WriteEndElement();
                }
                else
                {
                    // A full end tag, so that an empty text stays apart from a null one.
                    xmlWriter.WriteString(value);
                    // For an empty string this writes <Text></Text>, which reads back as an empty
                    // string rather than null.
                    xmlWriter.WriteFullEndElement();
                }
            }
        }

        private static void WriteText(XmlWriter xmlWriter, string value)
        {
            // Only reached for items that are not null, since WriteList filters out nulls before
            // calling it.
            xmlWriter.WriteString(value.RemoveInvalidXmlCharacters());
        }

        private static void WriteString(XmlWriter xmlWriter, string localName, string value)
        {
            if (value != null)
            {
                // A null value writes nothing. An empty string still writes an element, which
                // reads back as an empty string rather than null.
                xmlWriter.WriteElementString(localName, NAMESPACE_HeaderConfiguration, value.RemoveInvalidXmlCharacters());
            }
        }

        private static void WriteElement<T>(XmlWriter xmlWriter, string localName, T element, Action<XmlWriter, T> writeContent)
            where T : class
        {
            // A null child is left out, so reading leaves that member as the newly created object
            // holds it.
            if (element != null)
            {
                xmlWriter.WriteStartElement(localName, NAMESPACE_HeaderConfiguration);
                writeContent(xmlWriter, element);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Null items are dropped.
        /// </summary>
        private static void WriteList<T>(XmlWriter xmlWriter, string localName, string itemName, List<T> items, Action<XmlWriter, T> writeItem)
            where T : class
        {
            // A null list writes nothing, while an empty list writes an empty container element,
            // so the two stay distinct in the XML.
            if (items != null)
            {
                xmlWriter.WriteStartElement(localName, NAMESPACE_HeaderConfiguration);
                // Because of this filter, a list holding nulls comes back shorter, with the nulls
                // gone.
                xmlWriter.WriteList(items.Where(i => i != null), itemName, NAMESPACE_HeaderConfiguration, writeItem);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Gives each data kind its element name and its value as text (null for a null value).
        /// </summary>
        private class DataTextVisitor : IDataVisitor<(string Name, string Value)>
        {
            /// <summary>
            /// The visitor has no fields, so one shared instance serves every call.
            /// </summary>
            public static readonly DataTextVisitor Instance = new DataTextVisitor();

            public (string Name, string Value) Visit(TextData textData) => ("Text", textData.Data.RemoveInvalidXmlCharacters());

            /// <summary>
            /// Invariant culture keeps the Gregorian calendar and plain digits whatever the
            /// thread's culture is. A null date gives a null value and so an empty element.
            /// </summary>
            public (string Name, string Value) Visit(DateData dateData) => ("Date", dateData.Data?.ToString(DateFormat, CultureInfo.InvariantCulture));

            /// <summary>
            /// XmlConvert writes ISO 8601 text including the offset, which
            /// XmlConvert.ToDateTimeOffset reads back.
            /// </summary>
            public (string Name, string Value) Visit(MomentData momentData) => ("Moment", momentData.Data.HasValue ? XmlConvert.ToString(momentData.Data.Value) : null);

            /// <summary>
            /// A TimeSpan goes out as an XML duration; ninety minutes becomes PT1H30M, read back by
            /// XmlConvert.ToTimeSpan.
            /// </summary>
            public (string Name, string Value) Visit(TimeData timeData) => ("Time", timeData.Data.HasValue ? XmlConvert.ToString(timeData.Data.Value) : null);

            /// <summary>
            /// Only the kind is carried: the Name element is always empty, and reading builds a
            /// fresh NameData.
            /// </summary>
            public (string Name, string Value) Visit(NameData nameData) => ("Name", null);

            /// <summary>
            /// XmlConvert writes invariant digits; -42 becomes "-42".
            /// </summary>
            public (string Name, string Value) Visit(IntegerData integerData) => ("Integer", integerData.Data.HasValue ? XmlConvert.ToString(integerData.Data.Value) : null);

            /// <summary>
            /// OriginalString keeps a relative URI relative, and reading parses it with
            /// UriKind.RelativeOrAbsolute.
            /// </summary>
            public (string Name, string Value) Visit(UriData uriData) => ("Uri", uriData.Data?.OriginalString);
        }

        #endregion

        #region Reading

        private static Configuration ReadConfiguration(XmlReader xmlReader)
        {
            return ReadElement(xmlReader, new Configuration(), (reader, data) =>
            {
                // A case that returns true must have consumed its whole element, since ReadElement
                // continues from wherever the reader is left. Returning false leaves the element
                // for ReadElement to skip.
                switch (reader.LocalName)
                {
                    case "Name":
                        // An empty element reads as an empty string; only a missing element leaves
                        // Name null.
                        data.Name = reader.ReadElementContentAsString();
                        return true;
                    case "Description":
                        data.Description = reader.ReadElementContentAsString();
                        return true;
                    case "Demographics":
                        // The nested read consumes the child up to and including its end tag.
                        data.Demographics = ReadDemographicConfiguration(reader);
                        return true;
                    case "PatientSearching":
                        data.PatientSearching = ReadSearchingConfiguration(reader);
                        return true;
                    case "ArtifactSearching":
                        data.ArtifactSearching = ReadSearchingConfiguration(reader);
                        return true;
                    default:
                        return false;
                }
            });
        }

        private static DemographicConfiguration ReadDemographicConfiguration(XmlReader xmlReader)
        {
            return ReadElement(xmlReader, new DemographicConfiguration(), (reader, data) =>
            {
                switch (reader.LocalName)
                {
                    case "Controls":
                        // The list extension reads the Control items in this namespace and passes
                        // each one to ReadDemographicControl.
                        data.Controls = ReadList(reader, "Control", ReadDemographicControl);
                        return true;
                    default:
                        return false;
                }
            });
        }

        private static DemographicControl ReadDemographicControl(XmlReader xmlReader)
        {
            return ReadElement(xmlReader, new DemographicControl(), (reader, data) =>
            {
                switch (reader.LocalName)
                {
                    case "Field":
                        data.Field = ReadField(reader);
                        return true;
                    case "DataType":
                        data.DataType = ReadFieldDataType(reader);
                        return true;
                    case "IsReadOnly":
                        // ReadElementContentAsNullableBoolean may return null, and that is taken
                        // as false.
                        data.IsReadOnly = reader.ReadElementContentAsNullableBoolean() ?? false;
                        return true;
                    case "IsRequired":
                        data.IsRequired = reader.ReadElementContentAsNullableBoolean() ?? false;
                        return true;
                    case "Label":
                        data.Label = reader.ReadElementContentAsString();
                        return true;
                    default:
                        return false;
                }
            });
        }

        private static SearchingConfiguration ReadSearchingConfiguration(XmlReader xmlReader)
        {
            return ReadElement(xmlReader, new SearchingConfiguration(), (reader, data) =>
            {
                switch (reader.LocalName)
                {
                    case "Sources":
                        // An empty Source element reads as an empty string, not null.
                        data.Sources = ReadList(reader, "Source", i => i.ReadElementContentAsString());
                        return true;
                    case "Target":
                        data.Target = reader.ReadElementContentAsString();
                        return true;
                    case "Criteria":
                        data.Criteria = ReadList(reader, "Criterion", ReadCriterion);
                        return true;
                    case "ReadOnlyCriteria":
                        data.ReadOnlyCriteria = ReadList(reader, "Criterion", ReadCriterion);
                        return true;
                    case "Columns":
                        data.Columns = ReadList(reader, "Column", ReadColumn);
                        return true;
                    default:
                        return false;
                }
            });
        }

        private static Criterion ReadCriterion(XmlReader xmlReader)
        {
            return ReadElement(xmlReader, new Criterion(), (reader, data) =>
            {
                switch (reader.LocalName)
                {
                    case "Field":
                        data.Field = ReadField(reader);
                        return true;
                    case "Type":
                        data.Type = ReadFieldDataType(reader);
                        return true;
                    case "Label":
                        data.Label = reader.ReadElementContentAsString();
                        return true;
                    default:
                        return false;
                }
            });
        }

        private static Column ReadColumn(XmlReader xmlReader)
        {
            return ReadElement(xmlReader, new Column(), (reader, data) =>
            {
                switch (reader.LocalName)
                {
                    case "Field":
                        data.Field = ReadField(reader);
                        return true;
                    case "Type":
                        data.Type = ReadFieldDataType(reader);
                        return true;
                    case "Label":
                        data.Label = reader.ReadElementContentAsString();
                        return true;
                    default:
                        return false;
                }
            });
        }

        private static Row ReadRow(XmlReader xmlReader)
        {
            return ReadElement(xmlReader, new Row(), (reader, data) =>
            {
                switch (reader.LocalName)
                {
                    case "Id":
                        // A missing Id element leaves Id as the new Row holds it.
                        data.Id = reader.ReadElementContentAsUri();
                        return true;
                    case "Source":
                        data.Source = reader.ReadElementContentAsString();
                        return true;
                    case "Fields":
                        // The lambda makes a new FieldData for each item, so items never share an
                        // object.
                        data.Fields = ReadList(reader, "FieldData", i => ReadFieldData(i, new FieldData()));
                        return true;
                    default:
                        return false;
                }
            });
        }

        private static Query ReadQuery(XmlReader xmlReader)
        {
            return ReadElement(xmlReader, new Query(), (reader, data) =>
            {
                switch (reader.LocalName)
                {
                    case "Sources":
                        data.Sources = ReadList(reader, "Source", i => i.ReadElementContentAsString());
                        return true;
                    case "Columns":
                        data.Columns = ReadList(reader, "Field", ReadField);
                        return true;
                    case "Parameters":
                        // Parameters are built as QueryParameterFieldData, but only Field and the
                        // value element are read into them.
                        data.Parameters = ReadList(reader, "Parameter", i => ReadFieldData(i, new QueryParameterFieldData()));
                        return true;
                    case "Filters":
                        data.Filters = ReadList(reader, "Filter", i => ReadFieldData(i, new FieldData()));
                        return true;
                    default:
                        return false;
                }
            });
        }

        private static SelectionCriteria ReadSelectionCriteria(XmlReader xmlReader)
        {
            return ReadElement(xmlReader, new SelectionCriteria(), (reader, data) =>
            {
                switch (reader.LocalName)
                {
                    case "Client":
                        // Each URI is read by the extension method, and a missing element is
                        // simply not assigned.
                        data.Client = reader.ReadElementContentAsUri();
                        return true;
                    case "User":
                        data.User = reader.ReadElementContentAsUri();
                        return true;
                    case "DocumentType":
                        data.DocumentType = reader.ReadElementContentAsUri();
                        return true;
                    case "Location":
                        data.Location = reader.ReadElementContentAsUri();
                        return true;
                    default:
                        return false;
                }
            });
        }

        private static Field ReadField(XmlReader xmlReader)
        {
            return ReadElement(xmlReader, new Field(), (reader, data) =>
            {
                switch (reader.LocalName)
                {
                    case "Source":
                        // Strings are kept as read, with no check against the known sources, so
                        // unknown fields survive a round trip.
                        data.Source = reader.ReadElementContentAsString();
                        return true;
                    case "Attribute":
                        data.Attribute = reader.ReadElementContentAsString();
                        return true;
                    default:
                        return false;
                }
            });
        }

        private static T ReadFieldData<T>(XmlReader xmlReader, T fieldData)
            where T : FieldData
        {
            // Filling the instance passed in lets each caller choose the FieldData subtype. If
            // several value elements appear, the last one read replaces the earlier Data.
            return ReadElement(xmlReader, fieldData, (reader, data) =>
            {
                // An empty element is a null value.
                string ReadValue()
                {
                    // This must be read before ReadElementContentAsString moves the reader, after
                    // which IsEmptyElement describes the next node. <Text/> gives null, and
                    // <Text></Text> gives an empty string.
                    bool isEmptyElement = reader.IsEmptyElement;
                    string value = reader.ReadElementContentAsString();
                    return isEmptyElement ? null : value;
                }

                switch (reader.LocalName)
                {
                    case "Field":
                        data.Field = ReadField(reader);
                        return true;
                    case "Text":
                        data.Data = new TextData { Data = ReadValue() };
                        return true;
                    case "Date":
                        var date = ReadValue();
                        // ParseExact needs exactly the yyyy-MM-dd shape and throws FormatException
                        // otherwise; the result has DateTimeKind.Unspecified.
                        data.Data = new DateData { Data = date == null ? (DateTime?)null : DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture) };
                        return true;
                    case "Moment":
                        var moment = ReadValue();
                        // Malformed text throws a FormatException out of the deserializer.
                        data.Data = new MomentData { Data = moment == null ? (DateTimeOffset?)null : XmlConvert.ToDateTimeOffset(moment) };
                        return true;
                    case "Time":
                        var time = ReadValue();
                        data.Data = new TimeData { Data = time == null ? (TimeSpan?)null : XmlConvert.ToTimeSpan(time) };
                        return true;
                    case "Name":
                        // The content is read only to move past the element; NameData takes
                        // nothing from it.
                        ReadValue();
                        data.Data = new NameData();
                        return true;
                    case "Integer":
                        var integer = ReadValue();
                        // XmlConvert.ToInt32 throws OverflowException for text beyond the int
                        // range, such as 2147483648, and FormatException for text that isn't a
                        // number.
                        data.Data = new IntegerData { Data = integer == null ? (int?)null : XmlConvert.ToInt32(integer) };
                        return true;
                    case "Uri":
                        var uri = ReadValue();
                        // RelativeOrAbsolute accepts both kinds, matching what OriginalString
                        // wrote; an empty element gives a null Uri.
                        data.Data = new UriData { Data = uri == null ? null : new Uri(uri, UriKind.RelativeOrAbsolute) };
                        return true;
                    default:
                        return false;
                }
            });
        }

        /// <summary>
        /// A type name this model doesn't know reads as Text.
        /// </summary>
        private static FieldDataType ReadFieldDataType(XmlReader xmlReader)
        {
            // A Type element holding a name that is not in FieldDataType reads as Text, so the
            // rest of the read goes on.
            return EnumNames<FieldDataType>.TryParse(xmlReader.ReadElementContentAsString(), out var dataType) ? dataType : FieldDataType.Text;
        }

        private static List<T> ReadList<T>(XmlReader xmlReader, string itemName, Func<XmlReader, T> readItem)
        {
            // The item callback is passed on unchanged, and each call must consume one whole item
            // element.
            return xmlReader.ReadElementContentAsList(itemName, NAMESPACE_HeaderConfiguration, readItem);
        }

        /// <summary>
        /// Reads the element the reader is on into data: readChild reads each child element in
        /// this namespace that it knows (returning true) and leaves the others to be skipped.
        /// </summary>
        private static T ReadElement<T>(XmlReader xmlReader, T data, Func<XmlReader, T, bool> readChild)
        {
            // IsStartElement first moves past whitespace, comments and processing instructions, so
            // those may come before the element. Any other node throws.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            // Captured before Read, because after Read IsEmptyElement describes the next node.
            bool wasEmptyElement = xmlReader.IsEmptyElement;
            // An empty element has no end tag, so Read alone has consumed it. Read returning false
            // means the document ended.
            if (!xmlReader.Read() || wasEmptyElement)
            {
                return data;
            }
            // Nested elements are consumed whole, either by their readers or by Skip, so the first
            // EndElement met here is this element's own.
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Elements from another namespace are skipped unread, even when their
                        // local name matches a case.
                        if (xmlReader.NamespaceURI != NAMESPACE_HeaderConfiguration || !readChild(xmlReader, data))
                        {
                            // Skip moves past the element together with its whole subtree.
                            xmlReader.Skip();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Consumes this element's end tag, leaving the reader on the following
                        // node for the caller.
                        xmlReader.ReadEndElement();
                        return data;
                    case XmlNodeType.None:
                        // Reaching None here means the input ended inside this element.
                        throw new XmlException("Unexpected end of document.");
                    default:
                        // Text, whitespace and comments between children are skipped, so any text
                        // directly inside these elements is dropped.
                        xmlReader.Skip();
                        break;
                }
            }
        }

        #endregion
    }
}
