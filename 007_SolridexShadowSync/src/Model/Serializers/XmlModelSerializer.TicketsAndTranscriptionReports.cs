/*
 * Converts several ticket, resource and transcription report model types to and from XML child
 * elements in the ShadowSync namespace. Every Read method must be called with the reader on the
 * wrapping start element. It fills a new object from the child elements it recognizes, skips
 * everything else, and returns with the reader just past the wrapper's end tag, so a caller can go
 * straight on to the next sibling. Every Write method emits child elements only for values that
 * are set and leaves the wrapper element to its caller. Where a property is itself a structured
 * value, both directions delegate to the class's matching Read or Write method for that type.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers {
    /// <summary>
    /// See XmlModelObjectSerializer
    /// </summary> 
    public partial class XmlModelSerializer
    {
        /// <summary>
        /// Walks the children of one Resource element. For example, with the reader on
        /// `&lt;Resource&gt;&lt;Name&gt;A&lt;/Name&gt;&lt;Foo/&gt;text&lt;/Resource&gt;` in the
        /// ShadowSync namespace, Name is read and assigned, Foo is skipped as an unknown element,
        /// the text node is skipped by the default branch, and the closing tag returns an object
        /// with only Name set. Children may come in any order, and a repeated child overwrites the
        /// earlier value.
        /// </summary>
        public async Task<Resource> ReadResourceAsync(XmlReader xmlReader)
        {
            // A fresh object is created up front, so any element that is absent leaves that
            // property at its default rather than failing.
            var data = new Resource();
            // IsStartElement first moves past whitespace, comments and processing instructions to
            // the next content node; anything other than a start element there breaks the
            // precondition that the reader is on the wrapper.
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            // The flag must be captured before Read, because after Read the reader describes the
            // following node and no longer the wrapper.
            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing wrapper such as `<Resource/>` has no separate end tag for the loop to
            // find, so after stepping past it the defaults are returned at once. The early return
            // also covers a stream that ends right after the start tag.
            if ((!xmlReader.Read()) || isEmptyElement) return data;
            // The loop exits only through the EndElement branch. Every other branch consumes at
            // least one node, which keeps the reader moving toward the wrapper's end tag.
            while (true) {
                switch (xmlReader.NodeType) {
                    case XmlNodeType.Element: {
                        // The namespace must match exactly. An element with a recognized local
                        // name in any other namespace falls through to the skip below and is
                        // ignored.
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync") {
                            switch (xmlReader.LocalName) {
                                case "Code":
                                    // ReadElementContentAsString consumes the whole element
                                    // including its end tag, so continue re-examines the next node
                                    // without an extra Read. A child that itself contains elements
                                    // makes this call throw.
                                    data.Code = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "Id":
                                    // The Id text is read through ReadElementContentAsUri from
                                    // Solridex.Core. It advances past the element in the same way,
                                    // which the continue relies on.
                                    data.Id = Solridex.Core.XmlReaderExtensions.ReadElementContentAsUri(xmlReader);
                                    continue;
                                case "Name":
                                    data.Name = xmlReader.ReadElementContentAsString();
                                    continue;
                                default:
                                    // Unknown ShadowSync elements are skipped together with their
                                    // whole subtree. This lets newer documents carry extra fields
                                    // without breaking this reader.
                                    await xmlReader.SkipAsync();
                                    continue;
                            }
                        }

                        await xmlReader.SkipAsync();
                        continue;
                    }

                    // Each child element is fully consumed by one of the branches above, so the
                    // first end tag seen at this level belongs to the wrapper itself.
                    // ReadEndElement consumes it and leaves the reader on the wrapper's next
                    // sibling.
                    case XmlNodeType.EndElement: {
                        xmlReader.ReadEndElement();
                        return data;
                    }

                    // Text, whitespace and comments between children land here and are skipped.
                    // break leaves only the switch, so the while loop picks up the next node.
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Id, Code and Name in that order, each one only when it is non-null. Because the
        /// reader accepts children in any order, this order only shapes the output. The caller must
        /// already have opened the Resource element and must close it afterward.
        /// </summary>
        public async Task WriteResourceAsync(Resource data, XmlWriter xmlWriter)
        {
            // The Uri is turned into text with ToString, and that text then goes through
            // StringExtensions.RemoveInvalidXmlCharacters before it is written, the same way as
            // every string and Uri value in this file.
            if (null != data.Id) {
                xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Id.ToString()));
            }
            if (data.Code != null) {
                xmlWriter.WriteElementString("Code", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Code));
            }
            if (data.Name != null) {
                xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Name));
            }
            // Awaiting a task that has already completed continues synchronously, so the whole
            // method runs synchronously and returns a completed task.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads the fourteen recognized Ticket children by the same loop as ReadResourceAsync.
        /// Uri-typed children go through ReadElementContentAsUri, counts through
        /// ReadElementContentAsNullableInt32 and dates through
        /// ReadElementContentAsAtomDateTimeOffset. With
        /// `&lt;Number&gt;42&lt;/Number&gt;&lt;Number&gt;7&lt;/Number&gt;`, both elements are read
        /// and Number ends as 7, because the last occurrence wins.
        /// </summary>
        public async Task<Ticket> ReadTicketAsync(XmlReader xmlReader)
        {
            var data = new Ticket();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            if ((!xmlReader.Read()) || isEmptyElement) return data;
            while (true) {
                switch (xmlReader.NodeType) {
                    case XmlNodeType.Element: {
                        // Only children in the ShadowSync namespace are matched against the names
                        // below; any others are skipped whole by the SkipAsync that follows this
                        // block.
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync") {
                            switch (xmlReader.LocalName) {
                                case "Application":
                                    data.Application = Solridex.Core.XmlReaderExtensions.ReadElementContentAsUri(xmlReader);
                                    continue;
                                case "Assignee":
                                    data.Assignee = Solridex.Core.XmlReaderExtensions.ReadElementContentAsUri(xmlReader);
                                    continue;
                                case "Caller":
                                    data.Caller = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "DateClosed":
                                    // The date children are read with the Atom date reader, which
                                    // pairs with the ToAtomDateString used when a Ticket is
                                    // written.
                                    data.DateClosed = XmlReaderExtensions.ReadElementContentAsAtomDateTimeOffset(xmlReader);
                                    continue;
                                case "DateOpened":
                                    data.DateOpened = XmlReaderExtensions.ReadElementContentAsAtomDateTimeOffset(xmlReader);
                                    continue;
                                case "EmailAddress":
                                    data.EmailAddress = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "Message":
                                    data.Message = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "Number":
                                    // Number is read as a nullable Int32, so the property can stay
                                    // without a value when the element is absent. WriteTicketAsync
                                    // omits the element when there is no value.
                                    data.Number = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "PhoneNumber":
                                    data.PhoneNumber = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "Priority":
                                    data.Priority = Solridex.Core.XmlReaderExtensions.ReadElementContentAsUri(xmlReader);
                                    continue;
                                case "Status":
                                    data.Status = Solridex.Core.XmlReaderExtensions.ReadElementContentAsUri(xmlReader);
                                    continue;
                                case "Submitter":
                                    data.Submitter = Solridex.Core.XmlReaderExtensions.ReadElementContentAsUri(xmlReader);
                                    continue;
                                // The local name match is case-sensitive. This element is
                                // TranscriptionID, whereas the report entry below uses
                                // TranscriptionId, and each reader matches only its own spelling.
                                case "TranscriptionID":
                                    data.TranscriptionID = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "User":
                                    data.User = Solridex.Core.XmlReaderExtensions.ReadElementContentAsUri(xmlReader);
                                    continue;
                                default:
                                    // Any Ticket child not named above is skipped together with
                                    // its subtree, and continue re-examines the node that follows
                                    // it.
                                    await xmlReader.SkipAsync();
                                    continue;
                            }
                        }

                        await xmlReader.SkipAsync();
                        continue;
                    }

                    // The wrapper's closing tag ends the Ticket. ReadEndElement consumes it so the
                    // caller resumes after the whole element.
                    case XmlNodeType.EndElement: {
                        xmlReader.ReadEndElement();
                        return data;
                    }

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Emits the Ticket's children in a fixed order, starting with Number and User. An absent
        /// nullable value or null reference produces no element, so a round trip through
        /// ReadTicketAsync leaves those properties unset.
        /// </summary>
        public async Task WriteTicketAsync(Ticket data, XmlWriter xmlWriter)
        {
            if (data.Number.HasValue) {
                // Int32 values are written with plain ToString and do not pass through
                // RemoveInvalidXmlCharacters, which this file applies only to string and Uri text.
                xmlWriter.WriteElementString("Number", "http://solridex.com/ShadowSync", data.Number.Value.ToString());
            }
            if (null != data.User) {
                // Uri properties are written through ToString, and the resulting text passes
                // through RemoveInvalidXmlCharacters before it reaches the writer.
                xmlWriter.WriteElementString("User", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.User.ToString()));
            }
            if (null != data.Application) {
                xmlWriter.WriteElementString("Application", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Application.ToString()));
            }
            if (null != data.Assignee) {
                xmlWriter.WriteElementString("Assignee", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Assignee.ToString()));
            }
            if (data.Caller != null) {
                xmlWriter.WriteElementString("Caller", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Caller));
            }
            if (data.PhoneNumber != null) {
                xmlWriter.WriteElementString("PhoneNumber", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.PhoneNumber));
            }
            if (data.EmailAddress != null) {
                xmlWriter.WriteElementString("EmailAddress", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.EmailAddress));
            }
            if (data.Message != null) {
                xmlWriter.WriteElementString("Message", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Message));
            }
            if (data.DateOpened.HasValue) {
                // Dates are written with DateTimeOffsetExtensions.ToAtomDateString, the
                // counterpart of the Atom date reader in ReadTicketAsync.
                xmlWriter.WriteElementString("DateOpened", "http://solridex.com/ShadowSync", DateTimeOffsetExtensions.ToAtomDateString(data.DateOpened.Value));
            }
            if (data.DateClosed.HasValue) {
                xmlWriter.WriteElementString("DateClosed", "http://solridex.com/ShadowSync", DateTimeOffsetExtensions.ToAtomDateString(data.DateClosed.Value));
            }
            if (null != data.Submitter) {
                xmlWriter.WriteElementString("Submitter", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Submitter.ToString()));
            }
            if (null != data.Priority) {
                xmlWriter.WriteElementString("Priority", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Priority.ToString()));
            }
            if (null != data.Status) {
                xmlWriter.WriteElementString("Status", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Status.ToString()));
            }
            // TranscriptionID is written last, under the same case-sensitive name that
            // ReadTicketAsync matches.
            if (data.TranscriptionID.HasValue) {
                xmlWriter.WriteElementString("TranscriptionID", "http://solridex.com/ShadowSync", data.TranscriptionID.Value.ToString());
            }
            // Awaiting a completed task lets this async method finish synchronously.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Recognizes only a Name child. Because there is one name to test, it uses a single if
        /// instead of a switch, but it follows the same consume-or-skip loop and stops at the
        /// wrapper's end tag.
        /// </summary>
        public async Task<TicketAttachment> ReadTicketAttachmentAsync(XmlReader xmlReader)
        {
            var data = new TicketAttachment();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            if ((!xmlReader.Read()) || isEmptyElement) return data;
            while (true) {
                switch (xmlReader.NodeType) {
                    case XmlNodeType.Element: {
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync") {
                            // Any other ShadowSync child fails this test and is skipped by the
                            // SkipAsync that follows.
                            if (xmlReader.LocalName == "Name") {
                                data.Name = xmlReader.ReadElementContentAsString();
                                continue;
                            }

                            await xmlReader.SkipAsync();
                            continue;
                        }

                        await xmlReader.SkipAsync();
                        continue;
                    }

                    case XmlNodeType.EndElement: {
                        // Consuming the closing tag here leaves the reader positioned after the
                        // TicketAttachment element for the caller.
                        xmlReader.ReadEndElement();
                        return data;
                    }

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the Name child only when it is non-null, so a TicketAttachment without a name
        /// serializes as an empty wrapper.
        /// </summary>
        public async Task WriteTicketAttachmentAsync(TicketAttachment data, XmlWriter xmlWriter)
        {
            if (data.Name != null) {
                xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Name));
            }
            await Task.FromResult(0);
        }

        /// <summary>
        /// Recognizes a single Count child and reads it as a nullable Int32. An empty or
        /// self-closing wrapper returns an object whose Count has no value.
        /// </summary>
        public async Task<TranscriptionAppends> ReadTranscriptionAppendsAsync(XmlReader xmlReader)
        {
            var data = new TranscriptionAppends();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            if ((!xmlReader.Read()) || isEmptyElement) return data;
            while (true) {
                switch (xmlReader.NodeType) {
                    case XmlNodeType.Element: {
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync") {
                            // Only Count is recognized; every other child, in this namespace or
                            // another, is skipped with its subtree.
                            if (xmlReader.LocalName == "Count") {
                                data.Count = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                continue;
                            }

                            await xmlReader.SkipAsync();
                            continue;
                        }

                        await xmlReader.SkipAsync();
                        continue;
                    }

                    // The first end tag at this level is the wrapper's own, so it is consumed and
                    // the object is returned.
                    case XmlNodeType.EndElement: {
                        xmlReader.ReadEndElement();
                        return data;
                    }

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Count only when it has a value. For example, Count 3 becomes
        /// `&lt;Count&gt;3&lt;/Count&gt;`, while no value writes nothing.
        /// </summary>
        public async Task WriteTranscriptionAppendsAsync(TranscriptionAppends data, XmlWriter xmlWriter)
        {
            if (data.Count.HasValue) {
                xmlWriter.WriteElementString("Count", "http://solridex.com/ShadowSync", data.Count.Value.ToString());
            }
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads ten TranscriptionCounts children: two booleans through
        /// ReadElementContentAsNullableBoolean, one Uri, and seven nullable Int32 counts. Any child
        /// not listed is skipped, and the loop returns at the wrapper's closing tag.
        /// </summary>
        public async Task<TranscriptionCounts> ReadTranscriptionCountsAsync(XmlReader xmlReader)
        {
            var data = new TranscriptionCounts();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            if ((!xmlReader.Read()) || isEmptyElement) return data;
            while (true) {
                switch (xmlReader.NodeType) {
                    case XmlNodeType.Element: {
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync") {
                            // Matching is by exact local name after the namespace test above, so
                            // QTLineCount and TotalLineCount are separate children that fill
                            // separate properties.
                            switch (xmlReader.LocalName) {
                                case "CharacterCountType":
                                    data.CharacterCountType = Solridex.Core.XmlReaderExtensions.ReadElementContentAsUri(xmlReader);
                                    continue;
                                case "CharactersPerUnit":
                                    data.CharactersPerUnit = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "QTCharacterCount":
                                    data.QTCharacterCount = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "QTLineCount":
                                    data.QTLineCount = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "StandardCharacterCount":
                                    data.StandardCharacterCount = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "StandardLineCount":
                                    data.StandardLineCount = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "TotalCharacterCount":
                                    data.TotalCharacterCount = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "TotalLineCount":
                                    data.TotalLineCount = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "UseAAMT":
                                    // Both boolean flags are read as nullable, so a missing
                                    // element stays distinct from an explicit false.
                                    data.UseAAMT = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableBoolean(xmlReader);
                                    continue;
                                case "UseQT":
                                    data.UseQT = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableBoolean(xmlReader);
                                    continue;
                                default:
                                    // Skipped children are consumed whole, so their nested content
                                    // can never be mistaken for a sibling.
                                    await xmlReader.SkipAsync();
                                    continue;
                            }
                        }

                        await xmlReader.SkipAsync();
                        continue;
                    }

                    case XmlNodeType.EndElement: {
                        xmlReader.ReadEndElement();
                        return data;
                    }

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the two flags first, then CharacterCountType, CharactersPerUnit and the line and
        /// character counts, each only when set. For example, TotalLineCount 120 becomes
        /// `&lt;TotalLineCount&gt;120&lt;/TotalLineCount&gt;`.
        /// </summary>
        public async Task WriteTranscriptionCountsAsync(TranscriptionCounts data, XmlWriter xmlWriter)
        {
            if (data.UseAAMT.HasValue) {
                // Boolean values are written with bool.ToString, which produces "True" or "False".
                xmlWriter.WriteElementString("UseAAMT", "http://solridex.com/ShadowSync", data.UseAAMT.Value.ToString());
            }
            if (data.UseQT.HasValue) {
                xmlWriter.WriteElementString("UseQT", "http://solridex.com/ShadowSync", data.UseQT.Value.ToString());
            }
            if (null != data.CharacterCountType) {
                // CharacterCountType is the only Uri here; it alone passes through ToString and
                // RemoveInvalidXmlCharacters.
                xmlWriter.WriteElementString("CharacterCountType", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.CharacterCountType.ToString()));
            }
            if (data.CharactersPerUnit.HasValue) {
                xmlWriter.WriteElementString("CharactersPerUnit", "http://solridex.com/ShadowSync", data.CharactersPerUnit.Value.ToString());
            }
            if (data.TotalLineCount.HasValue) {
                xmlWriter.WriteElementString("TotalLineCount", "http://solridex.com/ShadowSync", data.TotalLineCount.Value.ToString());
            }
            if (data.TotalCharacterCount.HasValue) {
                xmlWriter.WriteElementString("TotalCharacterCount", "http://solridex.com/ShadowSync", data.TotalCharacterCount.Value.ToString());
            }
            if (data.StandardLineCount.HasValue) {
                xmlWriter.WriteElementString("StandardLineCount", "http://solridex.com/ShadowSync", data.StandardLineCount.Value.ToString());
            }
            if (data.StandardCharacterCount.HasValue) {
                xmlWriter.WriteElementString("StandardCharacterCount", "http://solridex.com/ShadowSync", data.StandardCharacterCount.Value.ToString());
            }
            if (data.QTLineCount.HasValue) {
                xmlWriter.WriteElementString("QTLineCount", "http://solridex.com/ShadowSync", data.QTLineCount.Value.ToString());
            }
            if (data.QTCharacterCount.HasValue) {
                xmlWriter.WriteElementString("QTCharacterCount", "http://solridex.com/ShadowSync", data.QTCharacterCount.Value.ToString());
            }
            // The await on a completed task keeps the method async while doing no real
            // asynchronous work.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a log entry's Lines, QTLines, DocumentPrice and a nested Transcription. Numeric
        /// children use the nullable readers; the Transcription subtree is handed to
        /// ReadTranscriptionAsync, the class's reader for that type.
        /// </summary>
        public async Task<TranscriptionLogEntry> ReadTranscriptionLogEntryAsync(XmlReader xmlReader)
        {
            var data = new TranscriptionLogEntry();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            if ((!xmlReader.Read()) || isEmptyElement) return data;
            while (true) {
                switch (xmlReader.NodeType) {
                    case XmlNodeType.Element: {
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync") {
                            switch (xmlReader.LocalName) {
                                case "DocumentPrice":
                                    // DocumentPrice is read as a nullable decimal;
                                    // WriteTranscriptionLogEntryAsync writes it with the invariant
                                    // culture.
                                    data.DocumentPrice = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableDecimal(xmlReader);
                                    continue;
                                case "Lines":
                                    data.Lines = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "QTLines":
                                    data.QTLines = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "Transcription":
                                    // The reader is on the Transcription start element when it is
                                    // passed on. The continue that follows relies on
                                    // ReadTranscriptionAsync, like the Read methods in this file,
                                    // returning with the reader past that element's end tag.
                                    data.Transcription = await this.ReadTranscriptionAsync(xmlReader);
                                    continue;
                                default:
                                    await xmlReader.SkipAsync();
                                    continue;
                            }
                        }

                        await xmlReader.SkipAsync();
                        continue;
                    }

                    // Because the nested Transcription consumes its own end tag, the end tag seen
                    // here is the log entry's own.
                    case XmlNodeType.EndElement: {
                        xmlReader.ReadEndElement();
                        return data;
                    }

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Transcription first, then Lines, QTLines and DocumentPrice. With no Transcription
        /// there is nothing to await, and the method completes synchronously.
        /// </summary>
        public async Task WriteTranscriptionLogEntryAsync(TranscriptionLogEntry data, XmlWriter xmlWriter)
        {
            if (data.Transcription != null) {
                // The Transcription wrapper is opened and closed here because this class's Write
                // methods emit only child elements; without these two calls the nested fields
                // would appear directly under the log entry.
                xmlWriter.WriteStartElement("Transcription", "http://solridex.com/ShadowSync");
                await this.WriteTranscriptionAsync(data.Transcription, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (data.Lines.HasValue) {
                xmlWriter.WriteElementString("Lines", "http://solridex.com/ShadowSync", data.Lines.Value.ToString());
            }
            if (data.QTLines.HasValue) {
                xmlWriter.WriteElementString("QTLines", "http://solridex.com/ShadowSync", data.QTLines.Value.ToString());
            }
            if (data.DocumentPrice.HasValue) {
                // The invariant culture fixes the decimal separator as a period, so a price of
                // 12.5 is written as 12.5 whatever the thread's culture.
                xmlWriter.WriteElementString("DocumentPrice", "http://solridex.com/ShadowSync", data.DocumentPrice.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Reads a log search made of a Client Uri and two date ranges. Each range child is handed
        /// to ReadDateRangeConstructAsync with the reader on its start element.
        /// </summary>
        public async Task<TranscriptionLogSearch> ReadTranscriptionLogSearchAsync(XmlReader xmlReader)
        {
            var data = new TranscriptionLogSearch();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            if ((!xmlReader.Read()) || isEmptyElement) return data;
            while (true) {
                switch (xmlReader.NodeType) {
                    case XmlNodeType.Element: {
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync") {
                            switch (xmlReader.LocalName) {
                                case "Client":
                                    data.Client = Solridex.Core.XmlReaderExtensions.ReadElementContentAsUri(xmlReader);
                                    continue;
                                case "DateDelivered":
                                    // DateDelivered and DateTranscribed share one range reader, so
                                    // only the element name decides which property receives the
                                    // result.
                                    data.DateDelivered = await this.ReadDateRangeConstructAsync(xmlReader);
                                    continue;
                                case "DateTranscribed":
                                    data.DateTranscribed = await this.ReadDateRangeConstructAsync(xmlReader);
                                    continue;
                                default:
                                    // Unrecognized children are skipped whole, so the loop never
                                    // descends into content it does not understand.
                                    await xmlReader.SkipAsync();
                                    continue;
                            }
                        }

                        await xmlReader.SkipAsync();
                        continue;
                    }

                    // The search element's closing tag ends the loop, and consuming it hands the
                    // reader back to the caller at the next node.
                    case XmlNodeType.EndElement: {
                        xmlReader.ReadEndElement();
                        return data;
                    }

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes DateTranscribed, then DateDelivered, each wrapped in its own element around
        /// WriteDateRangeConstructAsync, and finally Client. Absent parts are left out, and the
        /// reader accepts any order.
        /// </summary>
        public async Task WriteTranscriptionLogSearchAsync(TranscriptionLogSearch data, XmlWriter xmlWriter)
        {
            if (data.DateTranscribed != null) {
                xmlWriter.WriteStartElement("DateTranscribed", "http://solridex.com/ShadowSync");
                // Only the range's own children come from WriteDateRangeConstructAsync; the
                // enclosing start and end calls around it give the range its name.
                await this.WriteDateRangeConstructAsync(data.DateTranscribed, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (data.DateDelivered != null) {
                xmlWriter.WriteStartElement("DateDelivered", "http://solridex.com/ShadowSync");
                await this.WriteDateRangeConstructAsync(data.DateDelivered, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (null != data.Client) {
                // Client is a Uri, written as its ToString text after RemoveInvalidXmlCharacters.
                xmlWriter.WriteElementString("Client", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Client.ToString()));
            }
        }

        /// <summary>
        /// Reads twelve report entry children: strings for patient, author, document type, location
        /// and receipt code; nullable Int32 values for the line counts and TranscriptionId; a
        /// nullable decimal for the price; and nullable booleans for the two flags.
        /// </summary>
        public async Task<TranscriptionReportEntry> ReadTranscriptionReportEntryAsync(XmlReader xmlReader)
        {
            var data = new TranscriptionReportEntry();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            if ((!xmlReader.Read()) || isEmptyElement) return data;
            while (true) {
                switch (xmlReader.NodeType) {
                    case XmlNodeType.Element: {
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync") {
                            // Every name below is compared with exact case, after the ShadowSync
                            // namespace check just above.
                            switch (xmlReader.LocalName) {
                                case "Author":
                                    data.Author = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "DocumentPrice":
                                    data.DocumentPrice = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableDecimal(xmlReader);
                                    continue;
                                case "DocumentType":
                                    data.DocumentType = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "IsShadowScribe":
                                    // Flags are nullable booleans, so an element that is absent
                                    // leaves the property without a value rather than false.
                                    data.IsShadowScribe = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableBoolean(xmlReader);
                                    continue;
                                case "IsStat":
                                    data.IsStat = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableBoolean(xmlReader);
                                    continue;
                                case "Lines":
                                    data.Lines = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "Location":
                                    data.Location = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "PatientId":
                                    data.PatientId = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "PatientName":
                                    data.PatientName = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "QTLines":
                                    data.QTLines = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                case "ReceiptCode":
                                    data.ReceiptCode = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "TranscriptionId":
                                    // This spelling, TranscriptionId, is the one
                                    // WriteTranscriptionReportEntryAsync writes. The Ticket
                                    // reader's TranscriptionID would not match it.
                                    data.TranscriptionId = Solridex.Core.XmlReaderExtensions.ReadElementContentAsNullableInt32(xmlReader);
                                    continue;
                                default:
                                    // Any child not listed is skipped together with its subtree,
                                    // so extra report fields do not break the read.
                                    await xmlReader.SkipAsync();
                                    continue;
                            }
                        }

                        await xmlReader.SkipAsync();
                        continue;
                    }

                    // The end tag reached at this level closes the report entry itself; consuming
                    // it returns control to the caller after the element.
                    case XmlNodeType.EndElement: {
                        xmlReader.ReadEndElement();
                        return data;
                    }

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes TranscriptionId, then the patient, document and location text, then the counts,
        /// price and flags. Only fields with a value or a non-null reference appear in the output.
        /// </summary>
        public async Task WriteTranscriptionReportEntryAsync(TranscriptionReportEntry data, XmlWriter xmlWriter)
        {
            if (data.TranscriptionId.HasValue) {
                xmlWriter.WriteElementString("TranscriptionId", "http://solridex.com/ShadowSync", data.TranscriptionId.Value.ToString());
            }
            if (data.PatientId != null) {
                // String fields such as PatientId pass through RemoveInvalidXmlCharacters; numeric
                // and boolean fields are written directly.
                xmlWriter.WriteElementString("PatientId", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.PatientId));
            }
            if (data.PatientName != null) {
                xmlWriter.WriteElementString("PatientName", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.PatientName));
            }
            if (data.Author != null) {
                xmlWriter.WriteElementString("Author", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Author));
            }
            if (data.DocumentType != null) {
                xmlWriter.WriteElementString("DocumentType", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.DocumentType));
            }
            if (data.Location != null) {
                xmlWriter.WriteElementString("Location", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.Location));
            }
            if (data.ReceiptCode != null) {
                xmlWriter.WriteElementString("ReceiptCode", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.ReceiptCode));
            }
            if (data.Lines.HasValue) {
                xmlWriter.WriteElementString("Lines", "http://solridex.com/ShadowSync", data.Lines.Value.ToString());
            }
            if (data.QTLines.HasValue) {
                xmlWriter.WriteElementString("QTLines", "http://solridex.com/ShadowSync", data.QTLines.Value.ToString());
            }
            if (data.DocumentPrice.HasValue) {
                // DocumentPrice uses the invariant culture, as in the log entry writer, so a value
                // of 3.75 always appears as 3.75.
                xmlWriter.WriteElementString("DocumentPrice", "http://solridex.com/ShadowSync", data.DocumentPrice.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (data.IsStat.HasValue) {
                xmlWriter.WriteElementString("IsStat", "http://solridex.com/ShadowSync", data.IsStat.Value.ToString());
            }
            if (data.IsShadowScribe.HasValue) {
                xmlWriter.WriteElementString("IsShadowScribe", "http://solridex.com/ShadowSync", data.IsShadowScribe.Value.ToString());
            }
            // The completed-task await makes this method finish synchronously.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a report search with a ClientCode string and the same two date ranges as the log
        /// search. The log search reads Client as a Uri, whereas this type takes ClientCode as
        /// plain text.
        /// </summary>
        public async Task<TranscriptionReportSearch> ReadTranscriptionReportSearchAsync(XmlReader xmlReader)
        {
            var data = new TranscriptionReportSearch();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            if ((!xmlReader.Read()) || isEmptyElement) return data;
            while (true) {
                switch (xmlReader.NodeType) {
                    case XmlNodeType.Element: {
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync") {
                            switch (xmlReader.LocalName) {
                                case "ClientCode":
                                    data.ClientCode = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "DateDelivered":
                                    // Each range child is delegated with the reader on its start
                                    // element; continue assumes the range reader leaves the reader
                                    // past that element.
                                    data.DateDelivered = await this.ReadDateRangeConstructAsync(xmlReader);
                                    continue;
                                case "DateTranscribed":
                                    data.DateTranscribed = await this.ReadDateRangeConstructAsync(xmlReader);
                                    continue;
                                default:
                                    // Unknown children, including a Client element, are skipped
                                    // here; this type recognizes only ClientCode.
                                    await xmlReader.SkipAsync();
                                    continue;
                            }
                        }

                        await xmlReader.SkipAsync();
                        continue;
                    }

                    case XmlNodeType.EndElement: {
                        xmlReader.ReadEndElement();
                        return data;
                    }

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the two ranges, each wrapped in its own element, before ClientCode. A search with
        /// nothing set writes no children and completes without awaiting.
        /// </summary>
        public async Task WriteTranscriptionReportSearchAsync(TranscriptionReportSearch data, XmlWriter xmlWriter)
        {
            if (data.DateTranscribed != null) {
                xmlWriter.WriteStartElement("DateTranscribed", "http://solridex.com/ShadowSync");
                await this.WriteDateRangeConstructAsync(data.DateTranscribed, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (data.DateDelivered != null) {
                xmlWriter.WriteStartElement("DateDelivered", "http://solridex.com/ShadowSync");
                await this.WriteDateRangeConstructAsync(data.DateDelivered, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (data.ClientCode != null) {
                // ClientCode is plain text and, like the other strings, passes through
                // RemoveInvalidXmlCharacters before it is written.
                xmlWriter.WriteElementString("ClientCode", "http://solridex.com/ShadowSync", StringExtensions.RemoveInvalidXmlCharacters(data.ClientCode));
            }
        }
    }
}
