/*
 * Converts search, tag, key-value, user-field, workflow folder and log entry models to and from
 * XML elements in the ShadowSync and LegacyUserFields namespaces. Each Read method expects the
 * reader on the model's own start tag. It fills a new object from recognised children in any
 * order, skips everything else, and leaves the reader after the matching end tag. Each Write
 * method emits only the child elements, so the caller must open and close the wrapping element, as
 * these methods do around nested date ranges, patients, names and user fields. Absent values are
 * omitted on write and so keep the new object's defaults on read.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    /// <summary>
    /// Provides serialization methods to serialize/deserialize models to
    /// and from their respective XML representations
    /// </summary>
    public partial class XmlModelSerializer
    {
        /// <summary>
        /// Asynchronously deserializes XML to a <see cref="TranscriptionSearch"/>
        /// </summary>
        /// <param name="xmlReader">The source <see cref="XmlReader"/></param>
        /// <returns>The deserialized object</returns>
        /// <exception cref="InvalidOperationException">The XML is unexpected/invalid</exception>
        public async Task<TranscriptionSearch> ReadTranscriptionSearchAsync(XmlReader xmlReader)
        {
            // The object is created before any checks, so every early return below hands back a
            // fresh instance whose properties hold their constructor defaults.
            var data = new TranscriptionSearch();
            // IsStartElement first moves past whitespace, comments and processing instructions to
            // content. Anything other than a start tag, such as an end tag or the end of input,
            // makes the method throw InvalidOperationException.
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            // The non-short-circuit | evaluates Read even for an empty element, so an empty
            // TranscriptionSearch tag is consumed and the caller lands on the following node with
            // a default model. Read returning false means the input ended right after the start
            // tag, which also yields the default model.
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
                return data;
            // The loop exits only through the EndElement case, so every branch must move the
            // reader forward. A case that left the reader on the same element would dispatch it
            // again without end.
            while (true)
                switch (xmlReader.NodeType)
                {
                    // Child elements are matched on namespace URI plus local name, not on prefix,
                    // so a Client element in another namespace falls to the skip branch.
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            // Order inside this switch does not matter, because any element order
                            // in the input is accepted. The writer below emits AppointmentDate,
                            // DateDictated, Client and so on in a different sequence. A repeated
                            // element simply overwrites the value assigned earlier.
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    case "AdditionalAuthenticator":
                                        // URI-valued children such as AdditionalAuthenticator,
                                        // Client, Clinician, Location and WorkType are all read
                                        // with ReadElementContentAsUri and written back from
                                        // Uri.ToString.
                                        data.AdditionalAuthenticator = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "AppointmentDate":
                                        // ReadDateRangeConstructAsync is called while the reader
                                        // still sits on the AppointmentDate start tag. This
                                        // matches the write side, where the caller writes that tag
                                        // around WriteDateRangeConstructAsync.
                                        data.AppointmentDate = await ReadDateRangeConstructAsync(xmlReader);
                                        break;
                                    case "Client":
                                        data.Client = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Clinician":
                                        data.Clinician = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "DateDictated":
                                        data.DateDictated = await ReadDateRangeConstructAsync(xmlReader);
                                        break;
                                    case "Location":
                                        data.Location = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Patient":
                                        // As with the date ranges, the Patient element itself is
                                        // handed to ReadPatientAsync. The loop relies on that call
                                        // moving the reader past Patient's end tag before the next
                                        // iteration.
                                        data.Patient = await ReadPatientAsync(xmlReader);
                                        break;
                                    case "ReceiptCode":
                                        // ReceiptCode is kept as text. ReadElementContentAsString
                                        // returns an empty string for an empty element, moves past
                                        // the end tag, and throws XmlException if the element
                                        // holds child elements.
                                        data.ReceiptCode = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "TID":
                                        // TID is held as a nullable integer, and the writer emits
                                        // it only when it has a value. For example, TID 42 goes
                                        // out as a TID element with text 42 and comes back here.
                                        data.TID = xmlReader.ReadElementContentAsNullableInt32();
                                        break;
                                    case "WorkType":
                                        data.WorkType = xmlReader.ReadElementContentAsUri();
                                        break;
                                    default:
                                        // Unknown names in the ShadowSync namespace are skipped
                                        // together with any nested content, so extra elements in
                                        // this namespace are ignored rather than rejected.
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            // The legacy user-field block lives in its own namespace, and only its
                            // Data element is recognised here. Data's children must also be in the
                            // legacy namespace for ReadUserFieldsConstructAsync to pick them up.
                            case "http://solridex.com/Transcription/LegacyUserFields":
                                switch (xmlReader.LocalName)
                                {
                                    case "Data":
                                        data.Data = await ReadUserFieldsConstructAsync(xmlReader);
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            default:
                                // Elements from any other namespace are skipped with their whole
                                // subtree.
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    // Reaching an end tag at this depth means the children are done.
                    // ReadEndElement consumes the model's own closing tag, so the caller resumes
                    // on the next sibling, just as it does on the empty-element path above.
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        // Text, whitespace, comments and other non-element nodes between children
                        // land here, and for these SkipAsync advances one node. Because SkipAsync
                        // is an asynchronous XmlReader call, a reader built with XmlReader.Create
                        // needs its Async setting enabled.
                        await xmlReader.SkipAsync();
                        break;
                }
        }
        /// <summary>
        /// Asynchronously serializes a <see cref="TranscriptionSearch"/> as XML
        /// </summary>
        /// <param name="data">The object to serialize</param>
        /// <param name="xmlWriter">The destination <see cref="XmlWriter"/></param>
        /// <returns>The task</returns>
        public async Task WriteTranscriptionSearchAsync(TranscriptionSearch data, XmlWriter xmlWriter)
        {
            // The method assumes data is not null. Each property is written only when set, so a
            // TranscriptionSearch with nothing set produces no child elements and reads back as a
            // fresh instance.
            if (null != data.AppointmentDate)
            {
                // This method opens and closes the AppointmentDate element around the
                // WriteDateRangeConstructAsync call. That is the shape ReadDateRangeConstructAsync
                // is handed when reading.
                xmlWriter.WriteStartElement("AppointmentDate", "http://solridex.com/ShadowSync");
                await WriteDateRangeConstructAsync(data.AppointmentDate, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (null != data.DateDictated)
            {
                xmlWriter.WriteStartElement("DateDictated", "http://solridex.com/ShadowSync");
                await WriteDateRangeConstructAsync(data.DateDictated, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            // URI values are written as their ToString text after passing through
            // RemoveInvalidXmlCharacters. The reader turns the element back into a Uri with
            // ReadElementContentAsUri.
            if (null != data.Client)
                xmlWriter.WriteElementString("Client", "http://solridex.com/ShadowSync", data.Client.ToString().RemoveInvalidXmlCharacters());
            if (null != data.Clinician)
                xmlWriter.WriteElementString("Clinician", "http://solridex.com/ShadowSync", data.Clinician.ToString().RemoveInvalidXmlCharacters());
            if (null != data.Patient)
            {
                // Patient uses the same wrapper pattern, with WritePatientAsync called between the
                // start and end of the Patient element.
                xmlWriter.WriteStartElement("Patient", "http://solridex.com/ShadowSync");
                await WritePatientAsync(data.Patient, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (null != data.Location)
                xmlWriter.WriteElementString("Location", "http://solridex.com/ShadowSync", data.Location.ToString().RemoveInvalidXmlCharacters());
            if (null != data.WorkType)
                xmlWriter.WriteElementString("WorkType", "http://solridex.com/ShadowSync", data.WorkType.ToString().RemoveInvalidXmlCharacters());
            // Data is written in the LegacyUserFields namespace, which matches the separate
            // namespace branch in ReadTranscriptionSearchAsync.
            if (null != data.Data)
            {
                xmlWriter.WriteStartElement("Data", "http://solridex.com/Transcription/LegacyUserFields");
                await WriteUserFieldsConstructAsync(data.Data, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            // Integers are written with Int32.ToString and do not pass through
            // RemoveInvalidXmlCharacters, so a TID of 42 becomes a TID element with text 42.
            if (data.TID.HasValue)
                xmlWriter.WriteElementString("TID", "http://solridex.com/ShadowSync", data.TID.Value.ToString());
            if (null != data.ReceiptCode)
                xmlWriter.WriteElementString("ReceiptCode", "http://solridex.com/ShadowSync", data.ReceiptCode.RemoveInvalidXmlCharacters());
            // AdditionalAuthenticator is the last element written, although it is the first case
            // the reader lists. The reader does not depend on that order.
            if (null != data.AdditionalAuthenticator)
                xmlWriter.WriteElementString("AdditionalAuthenticator", "http://solridex.com/ShadowSync", data.AdditionalAuthenticator.ToString().RemoveInvalidXmlCharacters());
        }
        /// <summary>
        /// Asynchronously deserializes XML to a <see cref="TranscriptionTag"/>
        /// </summary>
        /// <param name="xmlReader">The source <see cref="XmlReader"/></param>
        /// <returns>The deserialized object</returns>
        /// <exception cref="InvalidOperationException">The XML is unexpected/invalid</exception>
        public async Task<TranscriptionTag> ReadTranscriptionTagAsync(XmlReader xmlReader)
        {
            var data = new TranscriptionTag();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            // For an empty tag the | still runs Read, so the reader moves past it and a
            // TranscriptionTag with default properties is returned.
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
                return data;
            // As a trace, take a tag element holding a Name of A and an unknown Other, with
            // children in the ShadowSync namespace. The Read above lands on Name, which sets Name
            // to A and leaves the reader on Other. Other is skipped, then the closing tag hits the
            // EndElement case and the filled object is returned.
            while (true)
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    case "Color":
                                        // Color is stored exactly as read, and no format is
                                        // checked here.
                                        data.Color = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Id":
                                        // Id is parsed as a URI, while Name and Color stay raw
                                        // strings. The writer mirrors this by calling ToString
                                        // only on Id.
                                        data.Id = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Name":
                                        data.Name = xmlReader.ReadElementContentAsString();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
        }
        /// <summary>
        /// Asynchronously serializes a <see cref="TranscriptionTag"/> as XML
        /// </summary>
        /// <param name="data">The object to serialize</param>
        /// <param name="xmlWriter">The destination <see cref="XmlWriter"/></param>
        /// <returns>The task</returns>
        public async Task WriteTranscriptionTagAsync(TranscriptionTag data, XmlWriter xmlWriter)
        {
            // Only these three properties are written, in the order Id, Name, Color.
            // ReadTranscriptionTagAsync accepts them in any order.
            if (null != data.Id)
                xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString().RemoveInvalidXmlCharacters());
            if (null != data.Name)
                xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name.RemoveInvalidXmlCharacters());
            if (null != data.Color)
                xmlWriter.WriteElementString("Color", "http://solridex.com/ShadowSync", data.Color.RemoveInvalidXmlCharacters());
            // The body has no real asynchronous work. Awaiting an already completed
            // Task.FromResult gives the async method an await without yielding, so the returned
            // task is complete by the time the method returns.
            await Task.FromResult(0);
        }
        /// <summary>
        /// Asynchronously deserializes XML to a <see cref="UriKeyValueConstruct"/>
        /// </summary>
        /// <param name="xmlReader">The source <see cref="XmlReader"/></param>
        /// <returns>The deserialized object</returns>
        /// <exception cref="InvalidOperationException">The XML is unexpected/invalid</exception>
        public async Task<UriKeyValueConstruct> ReadUriKeyValueConstructAsync(XmlReader xmlReader)
        {
            var data = new UriKeyValueConstruct();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
                return data;
            while (true)
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            // Key and Value are both optional and both URIs. A missing one leaves
                            // that property at its default, and everything else under the
                            // construct is skipped.
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    case "Key":
                                        data.Key = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Value":
                                        data.Value = xmlReader.ReadElementContentAsUri();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
        }
        /// <summary>
        /// Asynchronously serializes a <see cref="UriKeyValueConstruct"/> as XML
        /// </summary>
        /// <param name="data">The object to serialize</param>
        /// <param name="xmlWriter">The destination <see cref="XmlWriter"/></param>
        /// <returns>The task</returns>
        public async Task WriteUriKeyValueConstructAsync(UriKeyValueConstruct data, XmlWriter xmlWriter)
        {
            // Key is written before Value, and a null Key or Value is simply omitted.
            if (null != data.Key)
                xmlWriter.WriteElementString("Key", "http://solridex.com/ShadowSync", data.Key.ToString().RemoveInvalidXmlCharacters());
            if (null != data.Value)
                xmlWriter.WriteElementString("Value", "http://solridex.com/ShadowSync", data.Value.ToString().RemoveInvalidXmlCharacters());
            // Completes synchronously in the same way as WriteTranscriptionTagAsync.
            await Task.FromResult(0);
        }
        /// <summary>
        /// Asynchronously deserializes XML to a <see cref="UserAppointmentSearch"/>
        /// </summary>
        /// <param name="xmlReader">The source <see cref="XmlReader"/></param>
        /// <returns>The deserialized object</returns>
        /// <exception cref="InvalidOperationException">The XML is unexpected/invalid</exception>
        public async Task<UserAppointmentSearch> ReadUserAppointmentSearchAsync(XmlReader xmlReader)
        {
            // Only AppointmentDate is recognised for this model, and any other child in any
            // namespace is skipped.
            var data = new UserAppointmentSearch();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
                return data;
            while (true)
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    case "AppointmentDate":
                                        // The date range is read from the AppointmentDate element
                                        // itself, which is the counterpart of the wrapper written
                                        // in WriteUserAppointmentSearchAsync.
                                        data.AppointmentDate = await ReadDateRangeConstructAsync(xmlReader);
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
        }
        /// <summary>
        /// Asynchronously serializes a <see cref="UserAppointmentSearch"/> as XML
        /// </summary>
        /// <param name="data">The object to serialize</param>
        /// <param name="xmlWriter">The destination <see cref="XmlWriter"/></param>
        /// <returns>The task</returns>
        public async Task WriteUserAppointmentSearchAsync(UserAppointmentSearch data, XmlWriter xmlWriter)
        {
            // A search without an AppointmentDate writes no children, which the reader turns back
            // into a UserAppointmentSearch with default properties.
            if (null != data.AppointmentDate)
            {
                xmlWriter.WriteStartElement("AppointmentDate", "http://solridex.com/ShadowSync");
                await WriteDateRangeConstructAsync(data.AppointmentDate, xmlWriter);
                xmlWriter.WriteEndElement();
            }
        }
        /// <summary>
        /// Asynchronously deserializes XML to a <see cref="UserFieldsConstruct"/>
        /// </summary>
        /// <param name="xmlReader">The source <see cref="XmlReader"/></param>
        /// <returns>The deserialized object</returns>
        /// <exception cref="InvalidOperationException">The XML is unexpected/invalid</exception>
        public async Task<UserFieldsConstruct> ReadUserFieldsConstructAsync(XmlReader xmlReader)
        {
            // This reader is reached from the Data case of both search readers, with the reader on
            // Data's start tag. It stops after Data's end tag, so the search loop resumes on the
            // next sibling.
            var data = new UserFieldsConstruct();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
                return data;
            while (true)
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            // Unlike the other readers, the namespace recognised here is the
                            // legacy user-field one. A UserField1 in the ShadowSync namespace
                            // would be skipped.
                            case "http://solridex.com/Transcription/LegacyUserFields":
                                switch (xmlReader.LocalName)
                                {
                                    case "OrderNumber":
                                        // All six fields are plain strings read with
                                        // ReadElementContentAsString, so an empty element gives an
                                        // empty string rather than leaving the property untouched.
                                        data.OrderNumber = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField1":
                                        data.UserField1 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField2":
                                        data.UserField2 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField3":
                                        data.UserField3 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField4":
                                        data.UserField4 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField5":
                                        data.UserField5 = xmlReader.ReadElementContentAsString();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
        }
        /// <summary>
        /// Asynchronously serializes a <see cref="UserFieldsConstruct"/> as XML
        /// </summary>
        /// <param name="data">The object to serialize</param>
        /// <param name="xmlWriter">The destination <see cref="XmlWriter"/></param>
        /// <returns>The task</returns>
        public async Task WriteUserFieldsConstructAsync(UserFieldsConstruct data, XmlWriter xmlWriter)
        {
            // Output order is UserField1 through UserField5 and then OrderNumber, while the reader
            // lists OrderNumber first. Order is free because reading dispatches by name.
            if (data.UserField1 != null)
                xmlWriter.WriteElementString("UserField1", "http://solridex.com/Transcription/LegacyUserFields", data.UserField1.RemoveInvalidXmlCharacters());
            if (data.UserField2 != null)
                xmlWriter.WriteElementString("UserField2", "http://solridex.com/Transcription/LegacyUserFields", data.UserField2.RemoveInvalidXmlCharacters());
            if (data.UserField3 != null)
                xmlWriter.WriteElementString("UserField3", "http://solridex.com/Transcription/LegacyUserFields", data.UserField3.RemoveInvalidXmlCharacters());
            if (data.UserField4 != null)
                xmlWriter.WriteElementString("UserField4", "http://solridex.com/Transcription/LegacyUserFields", data.UserField4.RemoveInvalidXmlCharacters());
            if (data.UserField5 != null)
                xmlWriter.WriteElementString("UserField5", "http://solridex.com/Transcription/LegacyUserFields", data.UserField5.RemoveInvalidXmlCharacters());
            if (data.OrderNumber != null)
                xmlWriter.WriteElementString("OrderNumber", "http://solridex.com/Transcription/LegacyUserFields", data.OrderNumber.RemoveInvalidXmlCharacters());
            // Completes synchronously, like the other write methods that call no nested writer.
            await Task.FromResult(0);
        }
        /// <summary>
        /// Asynchronously deserializes XML to a <see cref="WorkflowFolder"/>
        /// </summary>
        /// <param name="xmlReader">The source <see cref="XmlReader"/></param>
        /// <returns>The deserialized object</returns>
        /// <exception cref="InvalidOperationException">The XML is unexpected/invalid</exception>
        public async Task<WorkflowFolder> ReadWorkflowFolderAsync(XmlReader xmlReader)
        {
            // WorkflowFolder mixes strings, URIs, nullable booleans and a nullable count, each
            // read by its own content reader below.
            var data = new WorkflowFolder();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
                return data;
            while (true)
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    case "BracketedFieldBehavior":
                                        data.BracketedFieldBehavior = xmlReader.ReadElementContentAsUri();
                                        break;
                                    // CanCompleteAll, IsEnabled and IsLocationBased are nullable
                                    // booleans, so a missing element leaves the property at
                                    // whatever the constructor set.
                                    case "CanCompleteAll":
                                        data.CanCompleteAll = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;
                                    case "CompleteLabel":
                                        data.CompleteLabel = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "IsEnabled":
                                        data.IsEnabled = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;
                                    case "IsLocationBased":
                                        data.IsLocationBased = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;
                                    case "Name":
                                        data.Name = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Status":
                                        data.Status = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "TranscriptionCount":
                                        // TranscriptionCount uses the same nullable integer reader
                                        // as TID.
                                        data.TranscriptionCount = xmlReader.ReadElementContentAsNullableInt32();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
        }
        /// <summary>
        /// Asynchronously serializes a <see cref="WorkflowFolder"/> as XML
        /// </summary>
        /// <param name="data">The object to serialize</param>
        /// <param name="xmlWriter">The destination <see cref="XmlWriter"/></param>
        /// <returns>The task</returns>
        public async Task WriteWorkflowFolderAsync(WorkflowFolder data, XmlWriter xmlWriter)
        {
            if (null != data.Name)
                xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name.RemoveInvalidXmlCharacters());
            // Boolean.ToString produces True or False with a capital letter, so CanCompleteAll set
            // to true goes out as an element holding True. That is the text
            // ReadElementContentAsNullableBoolean receives on the way back.
            if (data.CanCompleteAll.HasValue)
                xmlWriter.WriteElementString("CanCompleteAll", "http://solridex.com/ShadowSync", data.CanCompleteAll.Value.ToString());
            if (null != data.CompleteLabel)
                xmlWriter.WriteElementString("CompleteLabel", "http://solridex.com/ShadowSync", data.CompleteLabel.RemoveInvalidXmlCharacters());
            if (data.IsEnabled.HasValue)
                xmlWriter.WriteElementString("IsEnabled", "http://solridex.com/ShadowSync", data.IsEnabled.Value.ToString());
            if (data.IsLocationBased.HasValue)
                xmlWriter.WriteElementString("IsLocationBased", "http://solridex.com/ShadowSync", data.IsLocationBased.Value.ToString());
            // A TranscriptionCount of 7 is written as the text 7, and a null count writes nothing.
            if (data.TranscriptionCount.HasValue)
                xmlWriter.WriteElementString("TranscriptionCount", "http://solridex.com/ShadowSync", data.TranscriptionCount.Value.ToString());
            // BracketedFieldBehavior and Status are URIs and, like the other URI properties here,
            // are written from ToString after RemoveInvalidXmlCharacters.
            if (null != data.BracketedFieldBehavior)
                xmlWriter.WriteElementString("BracketedFieldBehavior", "http://solridex.com/ShadowSync", data.BracketedFieldBehavior.ToString().RemoveInvalidXmlCharacters());
            if (null != data.Status)
                xmlWriter.WriteElementString("Status", "http://solridex.com/ShadowSync", data.Status.ToString().RemoveInvalidXmlCharacters());
            await Task.FromResult(0);
        }
        /// <summary>
        /// Asynchronously deserializes XML to a <see cref="WorkflowSearch"/>
        /// </summary>
        /// <param name="xmlReader">The source <see cref="XmlReader"/></param>
        /// <returns>The deserialized object</returns>
        /// <exception cref="InvalidOperationException">The XML is unexpected/invalid</exception>
        public async Task<WorkflowSearch> ReadWorkflowSearchAsync(XmlReader xmlReader)
        {
            // Reads the same child set as ReadTranscriptionSearchAsync except Client. Client has
            // no case here and is skipped like any unknown element.
            var data = new WorkflowSearch();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
                return data;
            while (true)
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    case "AdditionalAuthenticator":
                                        data.AdditionalAuthenticator = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "AppointmentDate":
                                        data.AppointmentDate = await ReadDateRangeConstructAsync(xmlReader);
                                        break;
                                    case "Clinician":
                                        data.Clinician = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "DateDictated":
                                        data.DateDictated = await ReadDateRangeConstructAsync(xmlReader);
                                        break;
                                    case "Location":
                                        data.Location = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Patient":
                                        data.Patient = await ReadPatientAsync(xmlReader);
                                        break;
                                    case "ReceiptCode":
                                        data.ReceiptCode = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "TID":
                                        data.TID = xmlReader.ReadElementContentAsNullableInt32();
                                        break;
                                    case "WorkType":
                                        data.WorkType = xmlReader.ReadElementContentAsUri();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            // As in the transcription search, Data is the only element taken from
                            // the legacy namespace, and it is handed whole to
                            // ReadUserFieldsConstructAsync.
                            case "http://solridex.com/Transcription/LegacyUserFields":
                                switch (xmlReader.LocalName)
                                {
                                    case "Data":
                                        data.Data = await ReadUserFieldsConstructAsync(xmlReader);
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
        }
        /// <summary>
        /// Asynchronously serializes a <see cref="WorkflowSearch"/> as XML
        /// </summary>
        /// <param name="data">The object to serialize</param>
        /// <param name="xmlWriter">The destination <see cref="XmlWriter"/></param>
        /// <returns>The task</returns>
        public async Task WriteWorkflowSearchAsync(WorkflowSearch data, XmlWriter xmlWriter)
        {
            if (null != data.AppointmentDate)
            {
                xmlWriter.WriteStartElement("AppointmentDate", "http://solridex.com/ShadowSync");
                await WriteDateRangeConstructAsync(data.AppointmentDate, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (null != data.DateDictated)
            {
                xmlWriter.WriteStartElement("DateDictated", "http://solridex.com/ShadowSync");
                await WriteDateRangeConstructAsync(data.DateDictated, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            // No Client is written for a WorkflowSearch, which matches its reader.
            if (null != data.Clinician)
                xmlWriter.WriteElementString("Clinician", "http://solridex.com/ShadowSync", data.Clinician.ToString().RemoveInvalidXmlCharacters());
            if (null != data.Patient)
            {
                xmlWriter.WriteStartElement("Patient", "http://solridex.com/ShadowSync");
                await WritePatientAsync(data.Patient, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (null != data.Location)
                xmlWriter.WriteElementString("Location", "http://solridex.com/ShadowSync", data.Location.ToString().RemoveInvalidXmlCharacters());
            // Output order here puts Data before WorkType, unlike WriteTranscriptionSearchAsync.
            // Either order reads back the same because the readers match by name.
            if (null != data.Data)
            {
                xmlWriter.WriteStartElement("Data", "http://solridex.com/Transcription/LegacyUserFields");
                await WriteUserFieldsConstructAsync(data.Data, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (null != data.WorkType)
                xmlWriter.WriteElementString("WorkType", "http://solridex.com/ShadowSync", data.WorkType.ToString().RemoveInvalidXmlCharacters());
            // TID goes out as Int32.ToString text, so 1234 becomes 1234, and it comes back through
            // ReadElementContentAsNullableInt32.
            if (data.TID.HasValue)
                xmlWriter.WriteElementString("TID", "http://solridex.com/ShadowSync", data.TID.Value.ToString());
            if (null != data.ReceiptCode)
                xmlWriter.WriteElementString("ReceiptCode", "http://solridex.com/ShadowSync", data.ReceiptCode.RemoveInvalidXmlCharacters());
            if (null != data.AdditionalAuthenticator)
                xmlWriter.WriteElementString("AdditionalAuthenticator", "http://solridex.com/ShadowSync", data.AdditionalAuthenticator.ToString().RemoveInvalidXmlCharacters());
        }
        /// <summary>
        /// Asynchronously deserializes XML to a <see cref="WorkItemLogEntry"/>
        /// </summary>
        /// <param name="xmlReader">The source <see cref="XmlReader"/></param>
        /// <returns>The deserialized object</returns>
        /// <exception cref="InvalidOperationException">The XML is unexpected/invalid</exception>
        public async Task<WorkItemLogEntry> ReadWorkItemLogEntryAsync(XmlReader xmlReader)
        {
            var data = new WorkItemLogEntry();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
                return data;
            while (true)
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    case "Initials":
                                        // Initials and UserName are plain strings, while Name
                                        // below is a nested construct.
                                        data.Initials = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Name":
                                        // Name is read by ReadNameConstructAsync from the Name
                                        // element itself rather than as text, so it must consume
                                        // that element through its end tag.
                                        data.Name = await ReadNameConstructAsync(xmlReader);
                                        break;
                                    case "UserId":
                                        // UserId is a nullable integer and is written back only
                                        // when it has a value.
                                        data.UserId = xmlReader.ReadElementContentAsNullableInt32();
                                        break;
                                    case "UserName":
                                        data.UserName = xmlReader.ReadElementContentAsString();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
        }
        /// <summary>
        /// Asynchronously serializes a <see cref="WorkItemLogEntry"/> as XML
        /// </summary>
        /// <param name="data">The object to serialize</param>
        /// <param name="xmlWriter">The destination <see cref="XmlWriter"/></param>
        /// <returns>The task</returns>
        public async Task WriteWorkItemLogEntryAsync(WorkItemLogEntry data, XmlWriter xmlWriter)
        {
            // Output order is UserId first, then the string fields, then the Name wrapper. For
            // example, a UserId of 15 is written as the text 15.
            if (data.UserId.HasValue)
                xmlWriter.WriteElementString("UserId", "http://solridex.com/ShadowSync", data.UserId.Value.ToString());
            if (null != data.UserName)
                xmlWriter.WriteElementString("UserName", "http://solridex.com/ShadowSync", data.UserName.RemoveInvalidXmlCharacters());
            if (null != data.Initials)
                xmlWriter.WriteElementString("Initials", "http://solridex.com/ShadowSync", data.Initials.RemoveInvalidXmlCharacters());
            if (null != data.Name)
            {
                // The Name element is opened and closed here around WriteNameConstructAsync. This
                // is the same wrapper pattern used for dates, patients and user fields, and the
                // shape ReadNameConstructAsync is given when reading.
                xmlWriter.WriteStartElement("Name", "http://solridex.com/ShadowSync");
                await WriteNameConstructAsync(data.Name, xmlWriter);
                xmlWriter.WriteEndElement();
            }
        }
    }
}
