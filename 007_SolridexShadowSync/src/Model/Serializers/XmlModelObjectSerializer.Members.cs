/*
 * Builds and keeps the serializers this class hands work to for dates, time spans, enums and lists
 * of model objects, together with the generic list, enum and text helpers they are made from.
 * Every writer here follows one convention: the caller writes an element's start tag, and the
 * serializer writes the content and then closes the element. Every reader consumes the whole
 * element, end tag included. Most list serializers get this class as their item serializer, so
 * each item goes through the class's own per-type method, and the list only adds the wrapping
 * element and the namespace declaration.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;
using Solridex.Core.Injections;
using Solridex.Core.XmlSerializers;

namespace Solridex.ShadowSync.Model.Serializers
{
    public partial class XmlModelObjectSerializer
    {
        // Constants, because the readers use them as case labels.
        private const string NAMESPACE_ShadowSync = "http://solridex.com/ShadowSync";
        private const string NAMESPACE_UserFields = "http://solridex.com/Transcription/LegacyUserFields";

        /// <summary>
        /// Built once in the constructor and reused for every element this instance reads or
        /// writes.
        /// </summary>
        private IXmlSerializer<DateTimeOffset?> rfc3339Serializer;
        private IXmlSerializer<TimeSpan?> timeSpanSerializer;
        /// <summary>
        /// This has the same DateTimeOffset? type as rfc3339Serializer but is a separate instance,
        /// so the type alone does not say which one to use.
        /// </summary>
        private IXmlSerializer<DateTimeOffset?> legacyRfc3339Serializer;
        private IXmlSerializer<RecordingMethod> recordingMethodSerializer;
        private IXmlSerializer<EmulationPromptType> emulationPromptTypeSerializer;

        private IXmlSerializer<List<Associate>> associateListSerializer;
        private IXmlSerializer<List<Authentication>> authenticationListSerializer;
        private IXmlSerializer<List<DeviceFolder>> deviceFolderListSerializer;
        private IXmlSerializer<List<DeviceFolderConfigurationOption>> deviceFolderConfigurationListSerializer;
        private IXmlSerializer<List<DictationOrderInfo>> dictationOrderInfoListSerializer;
        private IXmlSerializer<List<LatentInformation>> latentInformationListSerializer;
        private IXmlSerializer<List<OptionalVariable>> optionalVariableListSerializer;
        private IXmlSerializer<List<PatientOrder>> patientOrderListSerializer;
        private IXmlSerializer<List<QAFeedbackRating>> qaFeedbackRatingListSerializer;
        /// <summary>
        /// Both Uri lists use the same item name, the same namespace and the shared TextSerializer.
        /// </summary>
        private IXmlSerializer<List<Uri>> workItemTypeListSerializer;
        private IXmlSerializer<List<Uri>> localWorkItemListSerializer;
        /// <summary>
        /// The two tag lists differ only in namespace. The first writes and matches Item in the
        /// ShadowSync namespace; the second writes unqualified items and matches Item in any
        /// namespace.
        /// </summary>
        private IXmlSerializer<List<string>> tagListSerializer;
        private IXmlSerializer<List<string>> unqualifiedTagListSerializer;

        /// <summary>
        /// Reads and writes the types that XmlModelSerializer already handles, so that reading is
        /// not written twice.
        /// </summary>
        private XmlModelSerializer modelSerializer;

        /// <summary>
        /// Passing this to ListSerializer compiles only because this class implements
        /// IXmlSerializer for each of those item types. ListSerializer's constructor only stores
        /// the reference.
        /// </summary>
        public XmlModelObjectSerializer()
        {
            this.rfc3339Serializer = new RFC3339Serializer();
            this.timeSpanSerializer = new TimeSpanSerializer();
            this.legacyRfc3339Serializer = new LegacyRFC3339Serializer();
            this.recordingMethodSerializer = new EnumSerializer<RecordingMethod>();
            this.emulationPromptTypeSerializer = new EnumSerializer<EmulationPromptType>();
            this.associateListSerializer = new AssociateListSerializer(this);
            this.authenticationListSerializer = new AuthenticationListSerializer(this);
            this.deviceFolderListSerializer = new DeviceFolderListSerializer(this);
            // Configuration items have no namespace, so on read they match by local name in any
            // namespace.
            this.deviceFolderConfigurationListSerializer = new ListSerializer<DeviceFolderConfigurationOption>(this, "Configuration", null);
            this.dictationOrderInfoListSerializer = new ListSerializer<DictationOrderInfo>(this, "Item", NAMESPACE_ShadowSync);
            this.latentInformationListSerializer = new ListSerializer<LatentInformation>(this, "Item", NAMESPACE_ShadowSync);
            this.optionalVariableListSerializer = new ListSerializer<OptionalVariable>(this, "Item", NAMESPACE_ShadowSync);
            this.patientOrderListSerializer = new ListSerializer<PatientOrder>(this, "Item", NAMESPACE_ShadowSync);
            this.qaFeedbackRatingListSerializer = new ListSerializer<QAFeedbackRating>(this, "Item", NAMESPACE_ShadowSync);
            // One TextSerializer instance serves all four Uri and string lists; it has no fields.
            var textSerializer = new TextSerializer();
            this.workItemTypeListSerializer = new ListSerializer<Uri>(textSerializer, "Item", NAMESPACE_ShadowSync);
            this.localWorkItemListSerializer = new ListSerializer<Uri>(textSerializer, "Item", NAMESPACE_ShadowSync);
            this.tagListSerializer = new ListSerializer<string>(textSerializer, "Item", NAMESPACE_ShadowSync);
            this.unqualifiedTagListSerializer = new ListSerializer<string>(textSerializer, "Item", null);
            this.modelSerializer = new XmlModelSerializer();
        }

        // An enum value is written as its member name. Text that names no member reads as the
        // enum's default.
        private class EnumSerializer<T> : IXmlSerializer<T> where T : struct
        {
            private readonly IReversibleInjection<T, string> injection = EnumToString<T>.Create();

            Task IXmlSerializer<T>.SerializeAsync(T element, XmlWriter xmlWriter)
            {
                // The caller has already written the start tag, and this end tag closes it, so
                // callers must not close it again.
                xmlWriter.WriteString(this.injection.Apply(element));
                xmlWriter.WriteEndElement();
                // The work is synchronous, so an already completed task is returned.
                return Task.FromResult(0);
            }

            Task<T> IXmlSerializer<T>.DeserializeAsync(XmlReader xmlReader)
            {
                T value;
                // The success flag of TryReverse is ignored, and value is whatever the call leaves
                // in it. ReadElementContentAsString also consumes the end tag.
                this.injection.TryReverse(xmlReader.ReadElementContentAsString(), out value);
                return Task.FromResult(value);
            }
        }

        // Same layout as the Associate list, for any item type: one itemName child per entry,
        // null entries dropped on write. A null itemNamespace writes the items unqualified and
        // reads them by local name alone.
        private class ListSerializer<T> : IXmlSerializer<List<T>> where T : class
        {
            private IXmlSerializer<T> itemSerializer;
            private string itemName;
            private string itemNamespace;

            public ListSerializer(IXmlSerializer<T> itemSerializer, string itemName, string itemNamespace)
            {
                this.itemSerializer = itemSerializer;
                this.itemName = itemName;
                this.itemNamespace = itemNamespace;
            }

            async Task IXmlSerializer<List<T>>.SerializeAsync(List<T> element, XmlWriter xmlWriter)
            {
                // The declaration must come before any child is written, because an attribute can
                // only follow a start tag. The prefix check avoids repeating a binding that is
                // already in scope.
                if (this.itemNamespace != null && xmlWriter.LookupPrefix(this.itemNamespace) == null)
                {
                    // For example, if the parent has no binding for the ShadowSync URI, the list
                    // element gains xmlns:ShadowSync, and each Item written after it resolves to
                    // that prefix.
                    xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, this.itemNamespace);
                }
                foreach (var __item in element)
                {
                    // For example, the list [a, null, b] writes two Item elements, a then b. The
                    // null leaves no marker, so a later read returns [a, b].
                    if (__item != null)
                    {
                        xmlWriter.WriteStartElement(this.itemName, this.itemNamespace);
                        // The item serializer closes the Item element itself, which is why no
                        // WriteEndElement follows here.
                        await this.itemSerializer.SerializeAsync(__item, xmlWriter);
                    }
                }
                // Closes the list element whose start tag the caller wrote.
                xmlWriter.WriteEndElement();
            }

            async Task<List<T>> IXmlSerializer<List<T>>.DeserializeAsync(XmlReader xmlReader)
            {
                var data = new List<T>();
                if (!xmlReader.IsStartElement())
                {
                    throw new InvalidOperationException();
                }
                // This is captured before Read, because after Read the reader sits on the next
                // node. An empty list element, or the end of input, gives an empty list.
                var isEmpty = xmlReader.IsEmptyElement;
                if (!xmlReader.Read() || isEmpty)
                {
                    return data;
                }
                while (true)
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // For example, reading
                            // <Tags><Item>x</Item><Other/><Item>y</Item></Tags> returns [x, y],
                            // and Other is skipped.
                            if (xmlReader.LocalName == this.itemName
                                && (this.itemNamespace == null || xmlReader.NamespaceURI == this.itemNamespace))
                            {
                                // The item reader leaves the reader past the item, so the loop
                                // goes on without calling Skip.
                                data.Add(await this.itemSerializer.DeserializeAsync(xmlReader));
                                continue;
                            }
                            break;
                        // Items are consumed whole, so the first end tag met at this level belongs
                        // to the list itself.
                        case XmlNodeType.EndElement:
                            xmlReader.ReadEndElement();
                            return data;
                    }
                    // Passes over text, whitespace, comments and any element that does not match.
                    await xmlReader.SkipAsync();
                }
            }
        }

        // The items of the Uri and string lists: the value is the element's text.
        private class TextSerializer : IXmlSerializer<Uri>, IXmlSerializer<string>
        {
            Task IXmlSerializer<Uri>.SerializeAsync(Uri element, XmlWriter xmlWriter)
            {
                // ListSerializer drops null entries before calling here, so on that path element
                // is not null.
                xmlWriter.WriteString(element.ToString().RemoveInvalidXmlCharacters());
                xmlWriter.WriteEndElement();
                return Task.FromResult(0);
            }

            Task<Uri> IXmlSerializer<Uri>.DeserializeAsync(XmlReader xmlReader)
            {
                // Consumes the end tag too, matching the writer, which closes the element itself.
                return Task.FromResult(xmlReader.ReadElementContentAsUri());
            }

            Task IXmlSerializer<string>.SerializeAsync(string element, XmlWriter xmlWriter)
            {
                xmlWriter.WriteString(element.RemoveInvalidXmlCharacters());
                xmlWriter.WriteEndElement();
                return Task.FromResult(0);
            }

            Task<string> IXmlSerializer<string>.DeserializeAsync(XmlReader xmlReader)
            {
                return Task.FromResult(xmlReader.ReadElementContentAsString());
            }
        }

        private partial class DeviceFolderListSerializer
        {
            /// <summary>
            /// Reads the "Folder" children by local name, as the writer leaves them unqualified.
            /// </summary>
            async Task<List<DeviceFolder>> IXmlSerializer<List<DeviceFolder>>.DeserializeAsync(XmlReader xmlReader)
            {
                // Same loop as ListSerializer.DeserializeAsync, except that the item name is fixed
                // to Folder and there is no namespace check.
                var data = new List<DeviceFolder>();
                if (!xmlReader.IsStartElement())
                {
                    throw new InvalidOperationException();
                }
                var isEmpty = xmlReader.IsEmptyElement;
                if (!xmlReader.Read() || isEmpty)
                {
                    return data;
                }
                while (true)
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xmlReader.LocalName == "Folder")
                            {
                                // Each Folder is read through the parent's DeviceFolder reader.
                                // That reader must consume the whole element so that continue
                                // lands on the next sibling.
                                data.Add(await ((IXmlSerializer<DeviceFolder>)parent).DeserializeAsync(xmlReader));
                                continue;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            xmlReader.ReadEndElement();
                            return data;
                    }
                    await xmlReader.SkipAsync();
                }
            }
        }
    }
}
