/*
 * Reads and writes a device upload package as a zip archive. Scalar metadata is stored as
 * plain-text entries, dictation and order details as XML entries, and three endpoint URIs as
 * package relationships. The dictation audio is stored as an uncompressed entry whose content type
 * carries the audio type. LoadMetadataAsync reads everything except the audio, and
 * LoadDictationStreamAsync returns a stream over the audio entry alone. SaveAsync declares all
 * parts and relationships, calls PrepareForWritingAsync, and then writes content: first the text
 * entries, then the audio, DictationInfo and orders. The entry names and relationship types below
 * must match between loading and saving.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Solridex.OpenPackagingConventions;
using Solridex.Core;
using Solridex.ShadowSync.Model.Serializers;
using System.Xml;
using Solridex.ShadowSync.Model;
using System.Collections.Generic;
using System.IO.Compression;

namespace Solridex.InSync.Packages
{
    public class DeviceUploadPackage
    {
        public DictationInfo DictationInfo { get; set; }

        /// <summary>
        /// Stored in the OrdersInfo entry, one Order element per list item, in list order.
        /// </summary>
        public List<PatientOrder> OrderInfo { get; set; }

        public string ReceiptCode { get; set; }

        public DateTimeOffset? DateSent { get; set; }

        /// <summary>
        /// DictationFileUri, TranscriptionUri and DictationUri are stored as internal
        /// relationships, not as entries.
        /// </summary>
        public Uri DictationFileUri { get; set; }

        public Uri TranscriptionUri { get; set; }

        public Uri DictationUri { get; set; }

        public string DeviceIdentifier { get; set; }

        public Uri PatientUri { get; set; }

        /// <summary>
        /// Nullable so that a missing entry can be told apart from false.
        /// </summary>
        public bool? IsInternalRecording { get; set; }

        /// <summary>
        /// Not stored as its own entry: SaveAsync uses it as the content type of the Dictation
        /// part, and LoadMetadataAsync reads it back from that part.
        /// </summary>
        public string DictationAudioType { get; set; }
    }

    public static class DeviceUploadZipArchive
    {
        // Part Paths
        private const string DEVICE_IDENTIFIER_ENTRY = "DeviceIdentifier";
        private const string DICTATION_ENTRY = "Dictation";
        private const string DATE_SENT_ENTRY = "DateSent";
        private const string DICTATION_INFO_ENTRY = "DictationInfo";
        private const string ORDERS_INFO_ENTRY = "OrdersInfo";
        /// <summary>
        /// This exact string is the entry name used both to read and to write; changing it would
        /// stop existing packages from loading the receipt code.
        /// </summary>
        private const string RECEIPT_CODE_ENTRY = "RecieptCode";
        private const string INTERNAL_RECORDING_ENTRY = "IsInternalRecording";
        /// <summary>
        /// Read by LoadMetadataAsync only; SaveAsync never writes this entry.
        /// </summary>
        [Obsolete("This is being loaded into UserField 4 for backwards compatibility")]
        private const string PACS_ACCESSION_NUMBERS_ENTRY = "PacsAccensionNumbers";
        private const string PATIENT_URI_ENTRY = "PatientUri";
        private const string RELATIONSHIPS_ENTRY = "_rels/.rels";

        // Relationships
        #region Relationships
        private static readonly string DictationFileEndpointId = "DictationFileEndpoint";
        /// <summary>
        /// Relationships are added with an Id but looked up on load by this type URI.
        /// </summary>
        private static readonly string DictationFileEndpointRelationship = "http://solridex.com/DictationFileEndpoint";

        private static readonly string TranscriptionEndpointId = "TranscriptionEndpoint";
        private static readonly string TranscriptionEndpointRelationship = "http://solridex.com/TranscriptionEndpoint";

        private static readonly string DictationEndpointId = "DictationEndpoint";
        private static readonly string DictationEndpointRelationship = "http://solridex.com/DictationEndpoint";
        #endregion

        // Content Types
        private const string ZIPARCHIVE_PLAIN_TEXT_FORMAT = "text/plain";
        private const string ZIPARCHIVE_XML_FORMAT = "text/xml";

        public static async Task<DeviceUploadPackage> LoadMetadataAsync(Stream stream)
        {
            using (var package = new Package())
            {
                // The caller keeps ownership of the stream; only the archive wrapper is disposed
                // at the end of the using block.
                await package.OpenAsync(stream, ZipArchiveMode.Read, shouldLeaveOpen: true);

                var model = new DeviceUploadPackage();

                model.ReceiptCode = package.TryDeserialize(entryName: RECEIPT_CODE_ENTRY,
                                                            deserialize: StreamExtensions.ReadString);

                model.DateSent = package.TryDeserializeStruct(entryName: DATE_SENT_ENTRY,
                                                            deserialize: StreamExtensions.ReadDateTimeOffset);

                model.DeviceIdentifier = package.TryDeserialize(entryName: DEVICE_IDENTIFIER_ENTRY,
                                                            deserialize: StreamExtensions.ReadString);

                model.PatientUri = package.TryDeserialize(entryName: PATIENT_URI_ENTRY,
                                                           deserialize: StreamExtensions.ReadUri);
                
                model.IsInternalRecording = package.TryDeserializeStruct(entryName: INTERNAL_RECORDING_ENTRY,
                                                            deserialize: StreamExtensions.ReadBoolean);

                // Each endpoint is looked up by relationship type, so the Id used when saving
                // plays no part in loading.
                model.DictationFileUri = package.TryGetRelationshipUri(DictationFileEndpointRelationship);
                model.TranscriptionUri = package.TryGetRelationshipUri(TranscriptionEndpointRelationship);

                model.DictationUri = package.TryGetRelationshipUri(DictationEndpointRelationship);

                var dictationInfoPart = package.GetPartFromEntryName(DICTATION_INFO_ENTRY);

                if (dictationInfoPart != null)
                {
                    IXmlSerializer<DictationInfo> ser = new XmlModelObjectSerializer();
                    // The part is read as one DictationInfo through the shared XML model
                    // serializer.
                    model.DictationInfo = await package.DeserializeAsync(dictationInfoPart, async s => await StreamExtensions.ReadSerializableAsync(s, ser));
                }

                var ordersInfoPart = package.GetPartFromEntryName(ORDERS_INFO_ENTRY);

                if (ordersInfoPart != null)
                {
                    IXmlSerializer<PatientOrder> ser = new XmlModelObjectSerializer();
                    // The part is read as a list of PatientOrder through the same serializer type
                    // as DictationInfo.
                    model.OrderInfo = await package.DeserializeAsync(ordersInfoPart, async s => await StreamExtensions.ReadSerializableListAsync(s, ser));                    
                }

                // This runs after DictationInfo is loaded, so a present accession entry overwrites
                // any UserField4 read from the DictationInfo part.
                var accessionNumbers = package.TryDeserialize(PACS_ACCESSION_NUMBERS_ENTRY, StreamExtensions.ReadString);

                if (accessionNumbers != null)
                {
                    // Missing containers are created. For example, a package with only an
                    // accession entry holding "A1" yields a new DictationInfo whose
                    // Data.UserField4 is "A1".
                    if (model.DictationInfo == null)
                        model.DictationInfo = new DictationInfo();

                    if (model.DictationInfo.Data == null)
                        model.DictationInfo.Data = new UserFieldsConstruct();

                    model.DictationInfo.Data.UserField4 = accessionNumbers;
                }

                var dictationPart = package.GetPartFromEntryName(DICTATION_ENTRY);

                // With no Dictation entry the audio type is null; otherwise it is that part's
                // content type.
                switch (dictationPart == null)
                {
                    case true:
                        model.DictationAudioType = null;
                        break;
                    default:
                        model.DictationAudioType = dictationPart.ContentType;
                        break;
                }

                return model;
            }
        }

        public static async Task<Stream> LoadDictationStreamAsync(Stream stream)
        {
            var package = new Package();
            // Unlike the other methods, this one does not wrap the package in a using block; the
            // returned stream is opened from one of its parts.
            await package.OpenAsync(stream, ZipArchiveMode.Read, shouldLeaveOpen: true);

            var dictationPart = package.GetPartFromEntryName(DICTATION_ENTRY);

            // Returns null rather than throwing when the package has no audio entry.
            if (dictationPart == null) return null;

            // The part's readable stream is wrapped together with the part's Length.
            return new WrappedDeflateStream(package.OpenReadableStream(dictationPart), dictationPart.Length);
        }

        public static async Task SaveAsync(Stream stream, Stream dictationStream, DeviceUploadPackage model)
        {
            // DeviceIdentifier is the one required field. The check runs before OpenAsync, so
            // nothing is written to the target stream when it fails.
            if (model.DeviceIdentifier == null)
                throw new InvalidOperationException("No Device Identifier");

            using (var package = new Package())
            {
                await package.OpenAsync(stream, System.IO.Compression.ZipArchiveMode.Create, shouldLeaveOpen: true);

                var receiptCodePart = model.ReceiptCode == null
                                      ? null :
                                      package.CreatePartWithoutRelationship(
                                            entryName: RECEIPT_CODE_ENTRY,
                                            contentType: ZIPARCHIVE_PLAIN_TEXT_FORMAT);

                var dateSentPart = model.DateSent == null
                                      ? null :
                                      package.CreatePartWithoutRelationship(
                                            entryName: DATE_SENT_ENTRY,
                                            contentType: ZIPARCHIVE_PLAIN_TEXT_FORMAT);

                var deviceIdentifierPart = model.DeviceIdentifier == null
                                      ? null :
                                      package.CreatePartWithoutRelationship(
                                            entryName: DEVICE_IDENTIFIER_ENTRY,
                                            contentType: ZIPARCHIVE_PLAIN_TEXT_FORMAT);

                var patientUriPart = model.PatientUri == null
                                      ? null :
                                      package.CreatePartWithoutRelationship(
                                            entryName: PATIENT_URI_ENTRY,
                                            contentType: ZIPARCHIVE_PLAIN_TEXT_FORMAT);

                var isInternalRecordingPart = model.IsInternalRecording == null
                                      ? null :
                                      package.CreatePartWithoutRelationship(
                                            entryName: INTERNAL_RECORDING_ENTRY,
                                            contentType: ZIPARCHIVE_PLAIN_TEXT_FORMAT);

                var dictationInfoPart = model.DictationInfo == null
                                      ? null :
                                      package.CreatePartWithoutRelationship(
                                            entryName: DICTATION_INFO_ENTRY,
                                            contentType: ZIPARCHIVE_XML_FORMAT);

                var ordersInfoPart = model.OrderInfo == null
                                      ? null :
                                      package.CreatePartWithoutRelationship(
                                            entryName: ORDERS_INFO_ENTRY,
                                            contentType: ZIPARCHIVE_XML_FORMAT);

                // The audio is stored without compression, and its part content type comes from
                // DictationAudioType.
                var dictationStreamPart = dictationStream == null
                                      ? null :
                                      package.CreatePartWithoutRelationship(
                                            entryName: DICTATION_ENTRY,
                                            contentType: model.DictationAudioType,
                                            compressionLevel: CompressionLevel.NoCompression);

                package.TryAddRelationship(
                                            id: DictationFileEndpointId,
                                            targetUri: model.DictationFileUri,
                                            relationshipType: DictationFileEndpointRelationship,
                                            targetMode: RelationshipMode.Internal);

                package.TryAddRelationship(
                                            id: TranscriptionEndpointId,
                                            targetUri: model.TranscriptionUri,
                                            relationshipType: TranscriptionEndpointRelationship,
                                            targetMode: RelationshipMode.Internal);
                
                package.TryAddRelationship(
                                            id: DictationEndpointId,
                                            targetUri: model.DictationUri,
                                            relationshipType: DictationEndpointRelationship,
                                            targetMode: RelationshipMode.Internal);

                // Every part and relationship is declared above this call, and content is written
                // only after it; a new entry must follow the same order.
                await package.PrepareForWritingAsync();

                package.TrySerialize(part: receiptCodePart,
                                    model: model.ReceiptCode,
                                    serialize: StreamExtensions.WriteString);

                package.TrySerialize(part: dateSentPart,
                                    model: model.DateSent,
                                    serialize: StreamExtensions.WriteDateTimeOffset);

                package.TrySerialize(part: deviceIdentifierPart,
                                    model: model.DeviceIdentifier,
                                    serialize: StreamExtensions.WriteString);

                package.TrySerialize(part: patientUriPart,
                                    model: model.PatientUri,
                                    serialize: StreamExtensions.WriteObjectUsingToString);

                package.TrySerialize(part: isInternalRecordingPart,
                                    model: model.IsInternalRecording,
                                    serialize: StreamExtensions.WriteBoolean);

                if (dictationStreamPart != null)
                    await package.SerializeAsync(dictationStreamPart, dictationStream, async (recordedStream, partStream) => await recordedStream.CopyToAsync(partStream));

                if (dictationInfoPart != null)
                    await package.SerializeAsync(dictationInfoPart, model.DictationInfo, async (value, dictationInfoEntryStream) =>
                   {
                       // Async = true is needed so the serializer may use the writer's async
                       // methods, which XmlWriter otherwise rejects. Disposing the writer flushes
                       // it into the part stream.
                       using (var xmlWriter = XmlWriter.Create(dictationInfoEntryStream, new XmlWriterSettings() { Async = true }))
                       {
                           IXmlSerializer<DictationInfo> ser = new XmlModelObjectSerializer();
                           // The root element is named after the entry and is placed in the
                           // ShadowSync namespace.
                           xmlWriter.WriteStartElement(DICTATION_INFO_ENTRY, "http://solridex.com/ShadowSync");
                           await ser.SerializeAsync(value, xmlWriter);
                       }
                   });

                if (ordersInfoPart != null)
                {
                    await package.SerializeAsync(ordersInfoPart, model.OrderInfo, async (value, ordersInfoEntryStream) =>
                    {
                        using (var xmlWriter = XmlWriter.Create(ordersInfoEntryStream, new XmlWriterSettings() { Async = true }))
                        {
                            IXmlSerializer<PatientOrder> ser = new XmlModelObjectSerializer();
                            xmlWriter.WriteStartElement(ORDERS_INFO_ENTRY, "http://solridex.com/ShadowSync");
                            foreach (var patientOrder in value)
                            {
                                // Each order gets its own Order element in the same namespace
                                // before the model serializer writes its content.
                                xmlWriter.WriteStartElement("Order", "http://solridex.com/ShadowSync");
                                await ser.SerializeAsync(patientOrder, xmlWriter);
                            }
                            // Closes the OrdersInfo root opened above.
                            xmlWriter.WriteEndElement();
                        }
                    });
                }
            }
        }
    }
}
