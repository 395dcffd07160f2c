/*
 * Adapts the shared XmlModelSerializer to the IXmlSerializer<T> interfaces for each model type it
 * handles, so callers can reach every type through one object. Each writing member hands its
 * element to one generic helper. The helper declares the ShadowSync prefix when it is not yet in
 * scope, lets the model serializer write the children, and then closes the element. Each reading
 * member returns the model serializer's reader task unchanged, with no extra handling. The caller
 * must open the element before any writer runs, and must place the reader on the element's start
 * tag before any reader runs.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    // The types below are read and written by XmlModelSerializer. Its readers follow the same
    // contract as the ones here; its writers write only the children, so the end tag of the
    // element the caller opened is written here.
    public partial class XmlModelObjectSerializer
    {
        /// <summary>
        /// T is inferred from element, so the delegate must accept the same type as the element
        /// being written; a mismatched method group fails to compile rather than failing at run
        /// time. The helper keeps no state of its own: everything it writes goes to the writer the
        /// caller passed in, and the call has three steps in a fixed order.
        /// </summary>
        private async Task SerializeWithModelSerializerAsync<T>(T element, XmlWriter xmlWriter, Func<T, XmlWriter, Task> write)
        {
            // LookupPrefix returns null only when no prefix for the namespace is in scope. When
            // this call is nested inside a WorkItem, that writer has already declared ShadowSync
            // on the outer element, so the check finds it and skips the declaration. At the top
            // level the caller's element may carry no binding, and then the branch runs.
            if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
            {
                // This writes xmlns:ShadowSync onto the start tag the caller left open. It must
                // come before write is called, because XmlWriter only accepts attributes while the
                // start tag is still open. Once write emits a child element, adding an attribute
                // throws InvalidOperationException.
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }

            // The children are awaited before the end tag is written. Writing the end tag earlier
            // would close the element while the children were still pending, and they would then
            // be written as its siblings. If write throws, the exception leaves through this await
            // and no end tag is written.
            await write(element, xmlWriter);
            // Without this call the element stays open, and whatever the caller writes next
            // becomes a child of it. If the caller never opened an element, there is nothing for
            // this call to close.
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// These are explicit interface implementations, so they are reached only through an
        /// IXmlSerializer&lt;AddressConstruct&gt; reference. Code inside this class has to cast
        /// this to that interface, as the WorkItem writer does, and callers cannot call them on the
        /// class itself.
        /// </summary>
        Task IXmlSerializer<AddressConstruct>.SerializeAsync(AddressConstruct element, XmlWriter xmlWriter)
        {
            // The model serializer's method group is converted to Func<AddressConstruct,
            // XmlWriter, Task>. The helper's task is returned directly, so this wrapper adds no
            // async state machine of its own.
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteAddressConstructAsync);
        }

        /// <summary>
        /// Reading needs no namespace work, because the reader resolves prefixes from the
        /// declarations already in the input. The reader must sit on the AddressConstruct start
        /// tag, and the returned task completes once the model serializer has consumed the element.
        /// </summary>
        Task<AddressConstruct> IXmlSerializer<AddressConstruct>.DeserializeAsync(XmlReader xmlReader)
        {
            // The task is passed through as it is. Any failure the model serializer reports
            // reaches the caller unchanged, and this member adds nothing to the result.
            return this.modelSerializer.ReadAddressConstructAsync(xmlReader);
        }

        /// <summary>
        /// Each further pair follows the same rule. The writing member sends its element through
        /// the helper, which adds the namespace check and the end tag. The reading member hands the
        /// reader straight to the matching Read method.
        /// </summary>
        Task IXmlSerializer<UriKeyValueConstruct>.SerializeAsync(UriKeyValueConstruct element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteUriKeyValueConstructAsync);
        }

        Task<UriKeyValueConstruct> IXmlSerializer<UriKeyValueConstruct>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadUriKeyValueConstructAsync(xmlReader);
        }

        /// <summary>
        /// To add a model type, write a pair like this one that uses the matching Write and Read
        /// methods, and list IXmlSerializer&lt;T&gt; for that type among the class's interfaces. An
        /// explicit implementation does not compile unless the class declares that interface.
        /// </summary>
        Task IXmlSerializer<DateRangeConstruct>.SerializeAsync(DateRangeConstruct element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteDateRangeConstructAsync);
        }

        /// <summary>
        /// The reader's position is this method's precondition. Calling it between elements, or on
        /// text content, leaves the check that the element is present to the model serializer.
        /// </summary>
        Task<DateRangeConstruct> IXmlSerializer<DateRangeConstruct>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadDateRangeConstructAsync(xmlReader);
        }

        Task IXmlSerializer<Associate>.SerializeAsync(Associate element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteAssociateAsync);
        }

        Task<Associate> IXmlSerializer<Associate>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadAssociateAsync(xmlReader);
        }

        Task IXmlSerializer<AssociateType>.SerializeAsync(AssociateType element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteAssociateTypeAsync);
        }

        Task<AssociateType> IXmlSerializer<AssociateType>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadAssociateTypeAsync(xmlReader);
        }

        Task IXmlSerializer<AdditionalAuthenticator>.SerializeAsync(AdditionalAuthenticator element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteAdditionalAuthenticatorAsync);
        }

        Task<AdditionalAuthenticator> IXmlSerializer<AdditionalAuthenticator>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadAdditionalAuthenticatorAsync(xmlReader);
        }

        Task IXmlSerializer<AuthorGroup>.SerializeAsync(AuthorGroup element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteAuthorGroupAsync);
        }

        Task<AuthorGroup> IXmlSerializer<AuthorGroup>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadAuthorGroupAsync(xmlReader);
        }

        /// <summary>
        /// CDASection is written as children inside the element the caller opened. The name of that
        /// element comes from the caller and not from the model serializer, so the same content can
        /// appear under different element names.
        /// </summary>
        Task IXmlSerializer<CDASection>.SerializeAsync(CDASection element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteCDASectionAsync);
        }

        Task<CDASection> IXmlSerializer<CDASection>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadCDASectionAsync(xmlReader);
        }

        Task IXmlSerializer<CompanySupportInformation>.SerializeAsync(CompanySupportInformation element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteCompanySupportInformationAsync);
        }

        Task<CompanySupportInformation> IXmlSerializer<CompanySupportInformation>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadCompanySupportInformationAsync(xmlReader);
        }

        Task IXmlSerializer<PoolCounts>.SerializeAsync(PoolCounts element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WritePoolCountsAsync);
        }

        Task<PoolCounts> IXmlSerializer<PoolCounts>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadPoolCountsAsync(xmlReader);
        }

        /// <summary>
        /// If the caller opened the element in the ShadowSync namespace with some other prefix,
        /// LookupPrefix still finds a prefix for it. No second declaration is written, and the
        /// children use the prefix already in scope.
        /// </summary>
        Task IXmlSerializer<Ticket>.SerializeAsync(Ticket element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteTicketAsync);
        }

        Task<Ticket> IXmlSerializer<Ticket>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadTicketAsync(xmlReader);
        }

        Task IXmlSerializer<EncounterSearch>.SerializeAsync(EncounterSearch element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteEncounterSearchAsync);
        }

        Task<EncounterSearch> IXmlSerializer<EncounterSearch>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadEncounterSearchAsync(xmlReader);
        }

        Task IXmlSerializer<LocationResource>.SerializeAsync(LocationResource element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteLocationResourceAsync);
        }

        Task<LocationResource> IXmlSerializer<LocationResource>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadLocationResourceAsync(xmlReader);
        }

        Task IXmlSerializer<ProgramVersion>.SerializeAsync(ProgramVersion element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteProgramVersionAsync);
        }

        Task<ProgramVersion> IXmlSerializer<ProgramVersion>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadProgramVersionAsync(xmlReader);
        }

        Task IXmlSerializer<CorrectionItem>.SerializeAsync(CorrectionItem element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteCorrectionItemAsync);
        }

        Task<CorrectionItem> IXmlSerializer<CorrectionItem>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadCorrectionItemAsync(xmlReader);
        }

        Task IXmlSerializer<CompanyClientRelationship>.SerializeAsync(CompanyClientRelationship element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteCompanyClientRelationshipAsync);
        }

        Task<CompanyClientRelationship> IXmlSerializer<CompanyClientRelationship>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadCompanyClientRelationshipAsync(xmlReader);
        }

        Task IXmlSerializer<CompanyUserSettings>.SerializeAsync(CompanyUserSettings element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteCompanyUserSettingsAsync);
        }

        Task<CompanyUserSettings> IXmlSerializer<CompanyUserSettings>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadCompanyUserSettingsAsync(xmlReader);
        }

        /// <summary>
        /// A Company written here can be read back by the Company reader below. This works because
        /// both sides agree on the bounds: the writer covers the caller's start tag through the end
        /// tag, and the reader covers that same element.
        /// </summary>
        Task IXmlSerializer<Company>.SerializeAsync(Company element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteCompanyAsync);
        }

        Task<Company> IXmlSerializer<Company>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadCompanyAsync(xmlReader);
        }

        Task IXmlSerializer<ClientSettings>.SerializeAsync(ClientSettings element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteClientSettingsAsync);
        }

        Task<ClientSettings> IXmlSerializer<ClientSettings>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadClientSettingsAsync(xmlReader);
        }

        Task IXmlSerializer<ClientUserSettings>.SerializeAsync(ClientUserSettings element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteClientUserSettingsAsync);
        }

        Task<ClientUserSettings> IXmlSerializer<ClientUserSettings>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadClientUserSettingsAsync(xmlReader);
        }

        /// <summary>
        /// The helper's namespace declaration lands on the Encounter element itself, so the prefix
        /// stays in scope only for this element and its children. Sibling elements written later
        /// need their own declaration.
        /// </summary>
        Task IXmlSerializer<Encounter>.SerializeAsync(Encounter element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteEncounterAsync);
        }

        Task<Encounter> IXmlSerializer<Encounter>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadEncounterAsync(xmlReader);
        }

        Task IXmlSerializer<EncounterTarget>.SerializeAsync(EncounterTarget element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteEncounterTargetAsync);
        }

        Task<EncounterTarget> IXmlSerializer<EncounterTarget>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadEncounterTargetAsync(xmlReader);
        }

        Task IXmlSerializer<PatientLetter>.SerializeAsync(PatientLetter element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WritePatientLetterAsync);
        }

        Task<PatientLetter> IXmlSerializer<PatientLetter>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadPatientLetterAsync(xmlReader);
        }

        /// <summary>
        /// Counts objects go through the same helper as every other type here. The model serializer
        /// alone decides what their number format looks like on the wire.
        /// </summary>
        Task IXmlSerializer<FeedbackCounts>.SerializeAsync(FeedbackCounts element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteFeedbackCountsAsync);
        }

        Task<FeedbackCounts> IXmlSerializer<FeedbackCounts>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadFeedbackCountsAsync(xmlReader);
        }

        Task IXmlSerializer<AccountLink>.SerializeAsync(AccountLink element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteAccountLinkAsync);
        }

        Task<AccountLink> IXmlSerializer<AccountLink>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadAccountLinkAsync(xmlReader);
        }

        Task IXmlSerializer<TranscriptionCounts>.SerializeAsync(TranscriptionCounts element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteTranscriptionCountsAsync);
        }

        Task<TranscriptionCounts> IXmlSerializer<TranscriptionCounts>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadTranscriptionCountsAsync(xmlReader);
        }

        Task IXmlSerializer<TranscriptionReportSearch>.SerializeAsync(TranscriptionReportSearch element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteTranscriptionReportSearchAsync);
        }

        Task<TranscriptionReportSearch> IXmlSerializer<TranscriptionReportSearch>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadTranscriptionReportSearchAsync(xmlReader);
        }

        Task IXmlSerializer<TranscriptionReportEntry>.SerializeAsync(TranscriptionReportEntry element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteTranscriptionReportEntryAsync);
        }

        Task<TranscriptionReportEntry> IXmlSerializer<TranscriptionReportEntry>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadTranscriptionReportEntryAsync(xmlReader);
        }

        Task IXmlSerializer<TranscriptionLogSearch>.SerializeAsync(TranscriptionLogSearch element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteTranscriptionLogSearchAsync);
        }

        Task<TranscriptionLogSearch> IXmlSerializer<TranscriptionLogSearch>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadTranscriptionLogSearchAsync(xmlReader);
        }

        Task IXmlSerializer<TranscriptionLogEntry>.SerializeAsync(TranscriptionLogEntry element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteTranscriptionLogEntryAsync);
        }

        Task<TranscriptionLogEntry> IXmlSerializer<TranscriptionLogEntry>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadTranscriptionLogEntryAsync(xmlReader);
        }

        /// <summary>
        /// The helper gives DocumentTypeGroup no special treatment: a null element is passed to
        /// WriteDocumentTypeGroupAsync as it is, and that method decides how it is handled.
        /// </summary>
        Task IXmlSerializer<DocumentTypeGroup>.SerializeAsync(DocumentTypeGroup element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteDocumentTypeGroupAsync);
        }

        Task<DocumentTypeGroup> IXmlSerializer<DocumentTypeGroup>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadDocumentTypeGroupAsync(xmlReader);
        }

        Task IXmlSerializer<DocumentTypeSettings>.SerializeAsync(DocumentTypeSettings element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteDocumentTypeSettingsAsync);
        }

        Task<DocumentTypeSettings> IXmlSerializer<DocumentTypeSettings>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadDocumentTypeSettingsAsync(xmlReader);
        }

        Task IXmlSerializer<ProblemListCategory>.SerializeAsync(ProblemListCategory element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteProblemListCategoryAsync);
        }

        Task<ProblemListCategory> IXmlSerializer<ProblemListCategory>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadProblemListCategoryAsync(xmlReader);
        }

        Task IXmlSerializer<Authentication>.SerializeAsync(Authentication element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteAuthenticationAsync);
        }

        Task<Authentication> IXmlSerializer<Authentication>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadAuthenticationAsync(xmlReader);
        }

        Task IXmlSerializer<Attestation>.SerializeAsync(Attestation element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteAttestationAsync);
        }

        Task<Attestation> IXmlSerializer<Attestation>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadAttestationAsync(xmlReader);
        }

        Task IXmlSerializer<TranscriptionAppends>.SerializeAsync(TranscriptionAppends element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteTranscriptionAppendsAsync);
        }

        Task<TranscriptionAppends> IXmlSerializer<TranscriptionAppends>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadTranscriptionAppendsAsync(xmlReader);
        }

        Task IXmlSerializer<DictationTemplateInfo>.SerializeAsync(DictationTemplateInfo element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteDictationTemplateInfoAsync);
        }

        Task<DictationTemplateInfo> IXmlSerializer<DictationTemplateInfo>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadDictationTemplateInfoAsync(xmlReader);
        }

        Task IXmlSerializer<DocumentTemplateInfo>.SerializeAsync(DocumentTemplateInfo element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteDocumentTemplateInfoAsync);
        }

        Task<DocumentTemplateInfo> IXmlSerializer<DocumentTemplateInfo>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadDocumentTemplateInfoAsync(xmlReader);
        }

        /// <summary>
        /// Transcription objects that hold nested types rely on the model serializer to write those
        /// nested types. The helper runs only once, for the outermost element.
        /// </summary>
        Task IXmlSerializer<Transcription>.SerializeAsync(Transcription element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteTranscriptionAsync);
        }

        Task<Transcription> IXmlSerializer<Transcription>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadTranscriptionAsync(xmlReader);
        }

        Task IXmlSerializer<TranscriptionSearch>.SerializeAsync(TranscriptionSearch element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteTranscriptionSearchAsync);
        }

        Task<TranscriptionSearch> IXmlSerializer<TranscriptionSearch>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadTranscriptionSearchAsync(xmlReader);
        }

        Task IXmlSerializer<TranscriptionTag>.SerializeAsync(TranscriptionTag element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteTranscriptionTagAsync);
        }

        Task<TranscriptionTag> IXmlSerializer<TranscriptionTag>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadTranscriptionTagAsync(xmlReader);
        }

        Task IXmlSerializer<CDAOptions>.SerializeAsync(CDAOptions element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteCDAOptionsAsync);
        }

        Task<CDAOptions> IXmlSerializer<CDAOptions>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadCDAOptionsAsync(xmlReader);
        }

        Task IXmlSerializer<WorkflowFolder>.SerializeAsync(WorkflowFolder element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteWorkflowFolderAsync);
        }

        Task<WorkflowFolder> IXmlSerializer<WorkflowFolder>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadWorkflowFolderAsync(xmlReader);
        }

        Task IXmlSerializer<WorkItemLogEntry>.SerializeAsync(WorkItemLogEntry element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteWorkItemLogEntryAsync);
        }

        Task<WorkItemLogEntry> IXmlSerializer<WorkItemLogEntry>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadWorkItemLogEntryAsync(xmlReader);
        }

        /// <summary>
        /// DocumentType here is the full object. The WorkItem writer emits its own DocumentType
        /// member as text from ToString() instead, so it does not come through this member.
        /// </summary>
        Task IXmlSerializer<DocumentType>.SerializeAsync(DocumentType element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteDocumentTypeAsync);
        }

        Task<DocumentType> IXmlSerializer<DocumentType>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadDocumentTypeAsync(xmlReader);
        }

        /// <summary>
        /// Location also has two forms. Here the model serializer writes the full object, while the
        /// WorkItem writer emits its Location member as the text from ToString().
        /// </summary>
        Task IXmlSerializer<Location>.SerializeAsync(Location element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteLocationAsync);
        }

        Task<Location> IXmlSerializer<Location>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadLocationAsync(xmlReader);
        }

        /// <summary>
        /// Options written here are unqualified when the model serializer writes them without a
        /// namespace. The helper still declares ShadowSync, so that nested ShadowSync children have
        /// a prefix ready to use.
        /// </summary>
        Task IXmlSerializer<DeviceFolderConfigurationOption>.SerializeAsync(DeviceFolderConfigurationOption element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteDeviceFolderConfigurationOptionAsync);
        }

        Task<DeviceFolderConfigurationOption> IXmlSerializer<DeviceFolderConfigurationOption>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadDeviceFolderConfigurationOptionAsync(xmlReader);
        }

        Task IXmlSerializer<Notification>.SerializeAsync(Notification element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteNotificationAsync);
        }

        Task<Notification> IXmlSerializer<Notification>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadNotificationAsync(xmlReader);
        }

        Task IXmlSerializer<ClientSupportInformation>.SerializeAsync(ClientSupportInformation element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteClientSupportInformationAsync);
        }

        Task<ClientSupportInformation> IXmlSerializer<ClientSupportInformation>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadClientSupportInformationAsync(xmlReader);
        }

        Task IXmlSerializer<WorkflowSearch>.SerializeAsync(WorkflowSearch element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteWorkflowSearchAsync);
        }

        Task<WorkflowSearch> IXmlSerializer<WorkflowSearch>.DeserializeAsync(XmlReader xmlReader)
        {
            return this.modelSerializer.ReadWorkflowSearchAsync(xmlReader);
        }

        /// <summary>
        /// The WorkItem writer reaches this member after opening a QARatingSettings element. By
        /// then WorkItem has declared the ShadowSync prefix, so the check finds it and only the
        /// children and the end tag are written here.
        /// </summary>
        Task IXmlSerializer<QARatingSettings>.SerializeAsync(QARatingSettings element, XmlWriter xmlWriter)
        {
            return this.SerializeWithModelSerializerAsync(element, xmlWriter, this.modelSerializer.WriteQARatingSettingsAsync);
        }

    }
}
