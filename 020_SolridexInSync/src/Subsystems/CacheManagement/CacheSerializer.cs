/*
 * Turns dictation and order records into XML child elements and reads them back for the cache
 * subsystem. Both record kinds follow one contract. The caller writes the record's start tag, and
 * the serialize method writes one child element per non-null field and then closes that outer tag.
 * The deserialize method expects the reader on the record's start tag and consumes everything
 * through its end tag. Date/time and duration fields go to two nested serializers created in the
 * constructor, and a dictation's order list goes to a private list serializer that calls back into
 * this instance for each order. Absent fields are omitted on write and keep their defaults on
 * read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Solridex.Core;
using Solridex.InSync.Subsystems;

namespace Solridex.InSync.Subsystems.CacheManagement
{
    /// <summary>
    /// Both interfaces are implemented explicitly, so callers, including the nested list
    /// serializer, must cast to IXmlSerializer&lt;InSyncDictationInfo&gt; or
    /// IXmlSerializer&lt;InSyncOrderInfo&gt; to choose which record shape is written or read.
    /// </summary>
    public class CacheSerializer : IXmlSerializer<InSyncDictationInfo>, IXmlSerializer<InSyncOrderInfo>
    {
        /// <summary>
        /// Shared by every nullable DateTimeOffset field of both record types: DateDictated,
        /// AppointmentDate, DateSent and DateStatusUpdated on dictations, and DateObserved and
        /// DateRequested on orders.
        /// </summary>
        private IXmlSerializer<DateTimeOffset?> dateTimeOffsetSerializer = null;

        /// <summary>
        /// Used only for the dictation's DictationLength field.
        /// </summary>
        private IXmlSerializer<TimeSpan?> timeSpanSerializer = null;

        /// <summary>
        /// Handles the Orders child of a dictation; it keeps a reference back to this instance so
        /// each order reuses the order serializer defined below.
        /// </summary>
        private IXmlSerializer<List<InSyncOrderInfo>> orderListSerializer = null;

        public CacheSerializer()
        {
            this.dateTimeOffsetSerializer = new SimpleDateTimeOffsetSerializer();
            this.timeSpanSerializer = new SimpleTimeSpanSerializer();
            // Given this instance, forming a parent/child pair: the list serializer delegates
            // every single order to this object's IXmlSerializer<InSyncOrderInfo> implementation.
            this.orderListSerializer = new OrderListSerializer(this);
        }

        /// <summary>
        /// Writes the dictation's fields, in a fixed order, as children of an element the caller
        /// has already opened, skipping each null field. Example: with Id 42, AudioFilePath
        /// "a.wav", IsRecordingComplete false and everything else null, it writes
        /// &lt;Id&gt;42&lt;/Id&gt;&lt;AudioFilePath&gt;a.wav&lt;/AudioFilePath&gt;&lt;IsRecordingComplete&gt;false&lt;/IsRecordingComplete&gt;
        /// and then closes the caller's element.
        /// </summary>
        async Task IXmlSerializer<InSyncDictationInfo>.SerializeAsync(InSyncDictationInfo element, XmlWriter xmlWriter)
        {
            // Id is a nullable integer written through Value.ToString; numeric and boolean fields
            // skip RemoveInvalidXmlCharacters because their text comes from ToString, while string
            // and Uri fields are passed through it.
            if (element.Id != null)
            {
                xmlWriter.WriteElementString("Id", null, element.Id.Value.ToString());
            }

            if (element.AudioFilePath != null)
            {
                xmlWriter.WriteElementString("AudioFilePath", null, element.AudioFilePath.RemoveInvalidXmlCharacters());
            }

            if (null != element.Client)
            {
                xmlWriter.WriteElementString("Client", null, element.Client.ToString().RemoveInvalidXmlCharacters());
            }

            if (null != element.User)
            {
                xmlWriter.WriteElementString("User", null, element.User.ToString().RemoveInvalidXmlCharacters());
            }

            if (null != element.DocumentType)
            {
                xmlWriter.WriteElementString("DocumentType", null, element.DocumentType.ToString().RemoveInvalidXmlCharacters());
            }

            if (null != element.Location)
            {
                xmlWriter.WriteElementString("Location", null, element.Location.ToString().RemoveInvalidXmlCharacters());
            }

            if (null != element.DictationSource)
            {
                xmlWriter.WriteElementString("DictationSource", null, element.DictationSource.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.SourceMachineName != null)
            {
                xmlWriter.WriteElementString("SourceMachineName", null, element.SourceMachineName.RemoveInvalidXmlCharacters());
            }

            if (element.DateDictated != null)
            {
                // The start tag is opened here and nothing in this method closes it, so closing
                // DateDictated is left to the nested serializer, matching the caller-opens,
                // callee-closes contract this class keeps; the same applies to each
                // WriteStartElement below that is followed by a nested serializer call.
                xmlWriter.WriteStartElement("DateDictated", null);
                await this.dateTimeOffsetSerializer.SerializeAsync(element.DateDictated, xmlWriter);
            }

            if (null != element.Appointment)
            {
                xmlWriter.WriteElementString("Appointment", null, element.Appointment.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.DictationLength != null)
            {
                xmlWriter.WriteStartElement("DictationLength", null);
                await this.timeSpanSerializer.SerializeAsync(element.DictationLength, xmlWriter);
            }

            if (element.AppointmentDate != null)
            {
                xmlWriter.WriteStartElement("AppointmentDate", null);
                await this.dateTimeOffsetSerializer.SerializeAsync(element.AppointmentDate, xmlWriter);
            }

            if (element.IsStat != null)
            {
                // Nullable flags are written with bool.ToString, giving "True" or "False" with a
                // capital letter, unlike IsRecordingComplete at the end, which is lower-cased.
                xmlWriter.WriteElementString("IsStat", null, element.IsStat.Value.ToString());
            }

            if (element.FilePath != null)
            {
                xmlWriter.WriteElementString("FilePath", null, element.FilePath.RemoveInvalidXmlCharacters());
            }

            if (element.DateSent != null)
            {
                xmlWriter.WriteStartElement("DateSent", null);
                await this.dateTimeOffsetSerializer.SerializeAsync(element.DateSent, xmlWriter);
            }

            if (element.DateStatusUpdated != null)
            {
                xmlWriter.WriteStartElement("DateStatusUpdated", null);
                await this.dateTimeOffsetSerializer.SerializeAsync(element.DateStatusUpdated, xmlWriter);
            }

            if (element.ReceiptCode != null)
            {
                xmlWriter.WriteElementString("ReceiptCode", null, element.ReceiptCode.RemoveInvalidXmlCharacters());
            }

            if (null != element.PatientID)
            {
                xmlWriter.WriteElementString("PatientID", null, element.PatientID.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.DictationStatus != null)
            {
                xmlWriter.WriteElementString("DictationStatus", null, element.DictationStatus.RemoveInvalidXmlCharacters());
            }

            if (null != element.TranscriptionUri)
            {
                xmlWriter.WriteElementString("TranscriptionUri", null, element.TranscriptionUri.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.TranscriptionID != null)
            {
                xmlWriter.WriteElementString("TranscriptionID", null, element.TranscriptionID.Value.ToString());
            }

            if (null != element.DictationUri)
            {
                xmlWriter.WriteElementString("DictationUri", null, element.DictationUri.ToString().RemoveInvalidXmlCharacters());
            }

            if (null != element.DictationFileUri)
            {
                xmlWriter.WriteElementString("DictationFileUri", null, element.DictationFileUri.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.Deleted != null)
            {
                xmlWriter.WriteElementString("Deleted", null, element.Deleted.Value.ToString());
            }

            if (element.IsPrimary != null)
            {
                xmlWriter.WriteElementString("IsPrimary", null, element.IsPrimary.Value.ToString());
            }

            if (element.DeviceIdentifier != null)
            {
                xmlWriter.WriteElementString("DeviceIdentifier", null, element.DeviceIdentifier.RemoveInvalidXmlCharacters());
            }

            if (element.ContentType != null)
            {
                xmlWriter.WriteElementString("ContentType", null, element.ContentType.RemoveInvalidXmlCharacters());
            }

            if (element.IsInternalRecording != null)
            {
                xmlWriter.WriteElementString("IsInternalRecording", null, element.IsInternalRecording.Value.ToString());
            }

            if (element.OrderNumber != null)
            {
                xmlWriter.WriteElementString("OrderNumber", null, element.OrderNumber.RemoveInvalidXmlCharacters());
            }

            if (element.UserField1 != null)
            {
                xmlWriter.WriteElementString("UserField1", null, element.UserField1.RemoveInvalidXmlCharacters());
            }

            if (element.UserField2 != null)
            {
                xmlWriter.WriteElementString("UserField2", null, element.UserField2.RemoveInvalidXmlCharacters());
            }

            if (element.UserField3 != null)
            {
                xmlWriter.WriteElementString("UserField3", null, element.UserField3.RemoveInvalidXmlCharacters());
            }

            if (element.UserField4 != null)
            {
                xmlWriter.WriteElementString("UserField4", null, element.UserField4.RemoveInvalidXmlCharacters());
            }

            if (element.UserField5 != null)
            {
                xmlWriter.WriteElementString("UserField5", null, element.UserField5.RemoveInvalidXmlCharacters());
            }

            if (element.PatientFullName != null)
            {
                xmlWriter.WriteElementString("PatientFullName", null, element.PatientFullName.RemoveInvalidXmlCharacters());
            }

            if (element.PatientCode != null)
            {
                // PatientCode is stored under the element name "Patient", and the reader matches
                // on "Patient" as well, so both sides must be changed together.
                xmlWriter.WriteElementString("Patient", null, element.PatientCode.RemoveInvalidXmlCharacters());
            }

            if (element.AccountNumber != null)
            {
                xmlWriter.WriteElementString("AccountNumber", null, element.AccountNumber.RemoveInvalidXmlCharacters());
            }

            if (element.Orders != null)
            {
                // Opens <Orders>; the list serializer writes one <Order> per non-null order and
                // then closes <Orders> itself.
                xmlWriter.WriteStartElement("Orders", null);
                await this.orderListSerializer.SerializeAsync(element.Orders, xmlWriter);
            }

            // Written unconditionally and lower-cased to "true" or "false"; the reader parses it
            // with bool.Parse.
            xmlWriter.WriteElementString("IsRecordingComplete", null, element.IsRecordingComplete.ToString().ToLowerInvariant());

            // Closes the record element the caller opened, not any element opened in this method,
            // so the caller must have written that start tag first.
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads one dictation starting from its start tag and returns it with the reader just past
        /// its end tag. Children may come in any order and are matched by local name only. A
        /// repeated child overwrites the earlier value, unknown children are skipped, and missing
        /// ones keep the InSyncDictationInfo defaults.
        /// </summary>
        async Task<InSyncDictationInfo> IXmlSerializer<InSyncDictationInfo>.DeserializeAsync(XmlReader xmlReader)
        {
            InSyncDictationInfo data = new InSyncDictationInfo();
            // IsStartElement moves past whitespace and similar nodes to the next content node and
            // checks that it is a start tag; any other position is rejected.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            // IsEmptyElement describes the current node, so it must be captured before Read moves
            // on to the next node.
            bool isEmpty = xmlReader.IsEmptyElement;
            // A self-closing <X/> has no end tag to consume, so an all-default object is returned
            // here, with Read having already moved past it; Read returning false at end of input
            // also ends here.
            if (!xmlReader.Read() || isEmpty)
            {
                return data;
            }

            // Each iteration consumes one node or one whole child subtree, and the loop exits only
            // at the outer end tag; the continue statements in the inner switch restart this loop.
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        string namespaceUri = xmlReader.NamespaceURI;
                        string localName = xmlReader.LocalName;

                        // Each ReadElementContentAs call and each nested deserializer consumes the
                        // whole child element, including its end tag, leaving the reader on the
                        // next sibling for the next iteration.
                        switch (localName)
                        {
                            case "Id":
                                data.Id = xmlReader.ReadElementContentAsNullableInt32();
                                continue;
                            case "AudioFilePath":
                                data.AudioFilePath = xmlReader.ReadElementContentAsString();
                                continue;
                            case "Client":
                                data.Client = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "User":
                                data.User = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "DocumentType":
                                data.DocumentType = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "Location":
                                data.Location = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "DictationSource":
                                data.DictationSource = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "SourceMachineName":
                                data.SourceMachineName = xmlReader.ReadElementContentAsString();
                                continue;
                            case "DateDictated":
                                data.DateDictated = await this.dateTimeOffsetSerializer.DeserializeAsync(xmlReader);
                                continue;
                            case "Appointment":
                                data.Appointment = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "DictationLength":
                                data.DictationLength = await this.timeSpanSerializer.DeserializeAsync(xmlReader);
                                continue;
                            case "AppointmentDate":
                                data.AppointmentDate = await this.dateTimeOffsetSerializer.DeserializeAsync(xmlReader);
                                continue;
                            case "IsStat":
                                data.IsStat = xmlReader.ReadElementContentAsNullableBoolean();
                                continue;
                            case "FilePath":
                                data.FilePath = xmlReader.ReadElementContentAsString();
                                continue;
                            case "DateSent":
                                data.DateSent = await this.dateTimeOffsetSerializer.DeserializeAsync(xmlReader);
                                continue;
                            case "DateStatusUpdated":
                                data.DateStatusUpdated = await this.dateTimeOffsetSerializer.DeserializeAsync(xmlReader);
                                continue;
                            case "ReceiptCode":
                                data.ReceiptCode = xmlReader.ReadElementContentAsString();
                                continue;
                            case "PatientID":
                                data.PatientID = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "DictationStatus":
                                data.DictationStatus = xmlReader.ReadElementContentAsString();
                                continue;
                            case "TranscriptionUri":
                                data.TranscriptionUri = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "TranscriptionID":
                                data.TranscriptionID = xmlReader.ReadElementContentAsNullableInt32();
                                continue;
                            case "DictationUri":
                                data.DictationUri = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "DictationFileUri":
                                data.DictationFileUri = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "Deleted":
                                data.Deleted = xmlReader.ReadElementContentAsNullableBoolean();
                                continue;
                            case "IsPrimary":
                                data.IsPrimary = xmlReader.ReadElementContentAsNullableBoolean();
                                continue;
                            case "DeviceIdentifier":
                                data.DeviceIdentifier = xmlReader.ReadElementContentAsString();
                                continue;
                            case "ContentType":
                                data.ContentType = xmlReader.ReadElementContentAsString();
                                continue;
                            case "IsInternalRecording":
                                data.IsInternalRecording = xmlReader.ReadElementContentAsNullableBoolean();
                                continue;
                            case "OrderNumber":
                                data.OrderNumber = xmlReader.ReadElementContentAsString();
                                continue;
                            case "UserField1":
                                data.UserField1 = xmlReader.ReadElementContentAsString();
                                continue;
                            case "UserField2":
                                data.UserField2 = xmlReader.ReadElementContentAsString();
                                continue;
                            case "UserField3":
                                data.UserField3 = xmlReader.ReadElementContentAsString();
                                continue;
                            case "UserField4":
                                data.UserField4 = xmlReader.ReadElementContentAsString();
                                continue;
                            case "UserField5":
                                data.UserField5 = xmlReader.ReadElementContentAsString();
                                continue;
                            case "PatientFullName":
                                data.PatientFullName = xmlReader.ReadElementContentAsString();
                                continue;
                            // The "Patient" element fills PatientCode, mirroring the name used on
                            // the write side.
                            case "Patient":
                                data.PatientCode = xmlReader.ReadElementContentAsString();
                                continue;
                            case "AccountNumber":
                                data.AccountNumber = xmlReader.ReadElementContentAsString();
                                continue;
                            // The list serializer consumes the Orders element itself, including
                            // its end tag.
                            case "Orders":
                                data.Orders = await this.orderListSerializer.DeserializeAsync(xmlReader);
                                continue;
                            case "IsRecordingComplete":
                                // bool.Parse ignores case, so "true", "True" and "TRUE" all read
                                // back; any other text, including an empty element, throws
                                // FormatException.
                                data.IsRecordingComplete = bool.Parse(xmlReader.ReadElementContentAsString());
                                continue;
                            // SkipAsync moves past the unknown child together with all its
                            // descendants, so extra elements in a cached file do not stop reading.
                            default:
                                await xmlReader.SkipAsync();
                                continue;
                        }
                    // Only the outer record's end tag can reach here, because every child element
                    // is consumed whole above; ReadEndElement moves past it so the caller can
                    // continue with the next sibling.
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    // Text, whitespace, comments and other non-element nodes between children are
                    // passed over.
                    default:
                        await xmlReader.SkipAsync();
                        continue;
                }
            }
        }

        /// <summary>
        /// Same contract as the dictation writer: one child per non-null field in a fixed order,
        /// then the caller's start tag is closed. No field here is written unconditionally, so an
        /// order whose fields are all null serializes as an empty element.
        /// </summary>
        async Task IXmlSerializer<InSyncOrderInfo>.SerializeAsync(InSyncOrderInfo element, XmlWriter xmlWriter)
        {
            if (element.AccessionNumber != null)
            {
                xmlWriter.WriteElementString("AccessionNumber", null, element.AccessionNumber.RemoveInvalidXmlCharacters());
            }

            if (element.AccountNumber != null)
            {
                xmlWriter.WriteElementString("AccountNumber", null, element.AccountNumber.RemoveInvalidXmlCharacters());
            }

            if (element.DateObserved != null)
            {
                xmlWriter.WriteStartElement("DateObserved", null);
                await this.dateTimeOffsetSerializer.SerializeAsync(element.DateObserved, xmlWriter);
            }

            if (element.DateRequested != null)
            {
                xmlWriter.WriteStartElement("DateRequested", null);
                await this.dateTimeOffsetSerializer.SerializeAsync(element.DateRequested, xmlWriter);
            }

            if (element.Description != null)
            {
                xmlWriter.WriteElementString("Description", null, element.Description.RemoveInvalidXmlCharacters());
            }

            if (null != element.Id)
            {
                // The order Id is a Uri written through ToString, unlike the dictation's integer
                // Id; the reader parses it back with ReadElementContentAsUri.
                xmlWriter.WriteElementString("Id", null, element.Id.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.ItemCode != null)
            {
                xmlWriter.WriteElementString("ItemCode", null, element.ItemCode.RemoveInvalidXmlCharacters());
            }

            if (element.Notes != null)
            {
                xmlWriter.WriteElementString("Notes", null, element.Notes.RemoveInvalidXmlCharacters());
            }

            if (element.OrderingPhysician != null)
            {
                xmlWriter.WriteElementString("OrderingPhysician", null, element.OrderingPhysician.RemoveInvalidXmlCharacters());
            }

            if (element.OrderStatusCode != null)
            {
                xmlWriter.WriteElementString("OrderStatusCode", null, element.OrderStatusCode.RemoveInvalidXmlCharacters());
            }

            if (element.UserField1 != null)
            {
                xmlWriter.WriteElementString("UserField1", null, element.UserField1.RemoveInvalidXmlCharacters());
            }

            if (element.UserField2 != null)
            {
                xmlWriter.WriteElementString("UserField2", null, element.UserField2.RemoveInvalidXmlCharacters());
            }

            if (element.UserField3 != null)
            {
                xmlWriter.WriteElementString("UserField3", null, element.UserField3.RemoveInvalidXmlCharacters());
            }

            if (element.UserField4 != null)
            {
                xmlWriter.WriteElementString("UserField4", null, element.UserField4.RemoveInvalidXmlCharacters());
            }

            if (element.UserField5 != null)
            {
                xmlWriter.WriteElementString("UserField5", null, element.UserField5.RemoveInvalidXmlCharacters());
            }

            if (element.OrderNumber != null)
            {
                xmlWriter.WriteElementString("OrderNumber", null, element.OrderNumber.RemoveInvalidXmlCharacters());
            }

            // Closes the element opened by the caller, which is <Order> when this is called from
            // the list serializer.
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Mirrors the dictation reader: the reader starts on the order's start tag, children may
        /// come in any order, the last duplicate wins, unknown children are skipped, and the reader
        /// is left after the end tag.
        /// </summary>
        async Task<InSyncOrderInfo> IXmlSerializer<InSyncOrderInfo>.DeserializeAsync(XmlReader xmlReader)
        {
            InSyncOrderInfo data = new InSyncOrderInfo();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            bool isEmpty = xmlReader.IsEmptyElement;
            // An empty <Order/> yields an order with every field at its default, which is what the
            // writer produces for an order whose fields are all null.
            if (!xmlReader.Read() || isEmpty)
            {
                return data;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        string namespaceUri = xmlReader.NamespaceURI;
                        string localName = xmlReader.LocalName;

                        switch (localName)
                        {
                            case "AccessionNumber":
                                data.AccessionNumber = xmlReader.ReadElementContentAsString();
                                continue;
                            case "AccountNumber":
                                data.AccountNumber = xmlReader.ReadElementContentAsString();
                                continue;
                            case "DateObserved":
                                data.DateObserved = await this.dateTimeOffsetSerializer.DeserializeAsync(xmlReader);
                                continue;
                            case "DateRequested":
                                data.DateRequested = await this.dateTimeOffsetSerializer.DeserializeAsync(xmlReader);
                                continue;
                            case "Description":
                                data.Description = xmlReader.ReadElementContentAsString();
                                continue;
                            case "Id":
                                data.Id = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "ItemCode":
                                data.ItemCode = xmlReader.ReadElementContentAsString();
                                continue;
                            case "Notes":
                                data.Notes = xmlReader.ReadElementContentAsString();
                                continue;
                            case "OrderingPhysician":
                                data.OrderingPhysician = xmlReader.ReadElementContentAsString();
                                continue;
                            case "OrderStatusCode":
                                data.OrderStatusCode = xmlReader.ReadElementContentAsString();
                                continue;
                            case "UserField1":
                                data.UserField1 = xmlReader.ReadElementContentAsString();
                                continue;
                            case "UserField2":
                                data.UserField2 = xmlReader.ReadElementContentAsString();
                                continue;
                            case "UserField3":
                                data.UserField3 = xmlReader.ReadElementContentAsString();
                                continue;
                            case "UserField4":
                                data.UserField4 = xmlReader.ReadElementContentAsString();
                                continue;
                            case "UserField5":
                                data.UserField5 = xmlReader.ReadElementContentAsString();
                                continue;
                            case "OrderNumber":
                                data.OrderNumber = xmlReader.ReadElementContentAsString();
                                continue;
                            default:
                                await xmlReader.SkipAsync();
                                continue;
                        }
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        continue;
                }
            }
        }

        /// <summary>
        /// Writes and reads the body of a dictation's Orders element as a sequence of Order
        /// children, delegating each item's fields to the owning CacheSerializer.
        /// </summary>
        private class OrderListSerializer : IXmlSerializer<List<InSyncOrderInfo>>
        {
            /// <summary>
            /// Needed because the order methods are explicit interface implementations on the
            /// parent, reachable only through an interface cast.
            /// </summary>
            private CacheSerializer parent;

            public OrderListSerializer(CacheSerializer parent)
            {
                this.parent = parent;
            }

            /// <summary>
            /// Null entries are dropped, so a list of three orders with one null writes two Order
            /// elements and reads back as a list of two. An empty list produces an Orders element
            /// with no children, which reads back as an empty list through the empty-element
            /// branch.
            /// </summary>
            async Task IXmlSerializer<List<InSyncOrderInfo>>.SerializeAsync(List<InSyncOrderInfo> element, XmlWriter xmlWriter)
            {
                foreach (InSyncOrderInfo x in element)
                {
                    if (x != null)
                    {
                        xmlWriter.WriteStartElement("Order", null);
                        // The parent's order serializer closes this Order element, which is why no
                        // WriteEndElement appears inside the loop.
                        await ((IXmlSerializer<InSyncOrderInfo>)this.parent).SerializeAsync(x, xmlWriter);
                    }
                }

                // Closes the <Orders> element opened by the dictation writer.
                xmlWriter.WriteEndElement();
            }

            /// <summary>
            /// Collects the Order children in document order into a new list; an empty or
            /// child-less Orders element yields an empty list, never null.
            /// </summary>
            async Task<List<InSyncOrderInfo>> IXmlSerializer<List<InSyncOrderInfo>>.DeserializeAsync(XmlReader xmlReader)
            {
                List<InSyncOrderInfo> data = new List<InSyncOrderInfo>();
                if (!xmlReader.IsStartElement())
                {
                    throw new InvalidOperationException();
                }

                bool isEmpty = xmlReader.IsEmptyElement;
                if (!xmlReader.Read() || isEmpty)
                {
                    return data;
                }

                while (true)
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            string namespaceUri = xmlReader.NamespaceURI;
                            string localName = xmlReader.LocalName;

                            // Only Order children become items, and the parent's order reader
                            // consumes each one whole, including its end tag.
                            if (localName == "Order")
                            {
                                InSyncOrderInfo element = await ((IXmlSerializer<InSyncOrderInfo>)this.parent).DeserializeAsync(xmlReader);
                                data.Add(element);
                                continue;
                            }

                            // Any other child element is skipped along with its subtree.
                            await xmlReader.SkipAsync();
                            continue;
                        // The Orders end tag is consumed so the dictation reader resumes at the
                        // next sibling.
                        case XmlNodeType.EndElement:
                            xmlReader.ReadEndElement();
                            return data;
                        default:
                            await xmlReader.SkipAsync();
                            continue;
                    }
                }
            }
        }
    }
}
