/*
 * Converts several sync model types to and from XML through the explicit IXmlSerializer<T>
 * implementations of a partial serializer class. It covers a PatientOrder reader, writer and
 * reader pairs for DictationInfo, DictationOrderInfo, Program, TicketAttachment and
 * DocumentServiceJob, and a Device writer. Each writer assumes the caller has already opened the
 * element's start tag. It adds attributes or namespace declarations first, then child elements for
 * non-null values, and finally closes that tag with WriteEndElement. Each reader starts on the
 * element's start tag, reads children in any order by local name, skips anything it does not
 * recognize, and consumes the end tag before returning, so the caller resumes at the next sibling.
 * For each element handled by a helper member (rfc3339Serializer, legacyRfc3339Serializer,
 * timeSpanSerializer or a list serializer), the writer and the reader of a pair call the same
 * helper.
 */
namespace Solridex.ShadowSync.Model.Serializers
{
    using System;
    using System.Threading.Tasks;
    using System.Xml;
    using Solridex.Core;
    
    public partial class XmlModelObjectSerializer : IXmlSerializer<AddressConstruct>, IXmlSerializer<UriKeyValueConstruct>, IXmlSerializer<DateRangeConstruct>, IXmlSerializer<Associate>, IXmlSerializer<AssociateType>, IXmlSerializer<AdditionalAuthenticator>, IXmlSerializer<AuthorGroup>, IXmlSerializer<CDASection>, IXmlSerializer<CompanySupportInformation>, IXmlSerializer<PoolCounts>, IXmlSerializer<Ticket>, IXmlSerializer<EncounterSearch>, IXmlSerializer<LocationResource>, IXmlSerializer<ProgramVersion>, IXmlSerializer<CorrectionItem>, IXmlSerializer<CompanyClientRelationship>, IXmlSerializer<CompanyUserSettings>, IXmlSerializer<Company>, IXmlSerializer<ClientSettings>, IXmlSerializer<ClientUserSettings>, IXmlSerializer<Encounter>, IXmlSerializer<EncounterTarget>, IXmlSerializer<PatientLetter>, IXmlSerializer<FeedbackCounts>, IXmlSerializer<AccountLink>, IXmlSerializer<TranscriptionCounts>, IXmlSerializer<TranscriptionReportSearch>, IXmlSerializer<TranscriptionReportEntry>, IXmlSerializer<TranscriptionLogSearch>, IXmlSerializer<TranscriptionLogEntry>, IXmlSerializer<DocumentTypeGroup>, IXmlSerializer<DocumentTypeSettings>, IXmlSerializer<ProblemListCategory>, IXmlSerializer<Authentication>, IXmlSerializer<Attestation>, IXmlSerializer<TranscriptionAppends>, IXmlSerializer<DictationTemplateInfo>, IXmlSerializer<DocumentTemplateInfo>, IXmlSerializer<QARatingSettings>, IXmlSerializer<QAFeedbackRating>, IXmlSerializer<QACategory>, IXmlSerializer<OptionalVariable>, IXmlSerializer<PoolSettings>, IXmlSerializer<QAProgram>, IXmlSerializer<QARating>, IXmlSerializer<Resource>, IXmlSerializer<UserFieldsConstruct>, IXmlSerializer<NameConstruct>, IXmlSerializer<Appointment>, IXmlSerializer<AppointmentSearch>, IXmlSerializer<Checkout>, IXmlSerializer<ClientLabels>, IXmlSerializer<Patient>, IXmlSerializer<PasswordComplexitySettings>, IXmlSerializer<Transcription>, IXmlSerializer<TranscriptionSearch>, IXmlSerializer<TranscriptionTag>, IXmlSerializer<CDAOptions>, IXmlSerializer<WorkflowFolder>, IXmlSerializer<WorkItemLogEntry>, IXmlSerializer<WorkItem>, IXmlSerializer<Client>, IXmlSerializer<ClientUser>, IXmlSerializer<CompanyUser>, IXmlSerializer<CompanyUserContactInfo>, IXmlSerializer<DocumentType>, IXmlSerializer<Location>, IXmlSerializer<Emulation>, IXmlSerializer<EmulationPrompt>, IXmlSerializer<EmulationListenPrompt>, IXmlSerializer<PatientVisit>, IXmlSerializer<PatientVisit_WITHPATIENT>, IXmlSerializer<PatientOrder>, IXmlSerializer<DictationInfo>, IXmlSerializer<DictationOrderInfo>, IXmlSerializer<Program>, IXmlSerializer<TicketAttachment>, IXmlSerializer<DocumentServiceJob>, IXmlSerializer<Device>, IXmlSerializer<DeviceFolder>, IXmlSerializer<DeviceFolderConfigurationOption>, IXmlSerializer<Notification>, IXmlSerializer<ClientSupportInformation>, IXmlSerializer<WorkflowSearch>, IXmlSerializer<UserAppointmentSearch>, IXmlSerializer<AddressConfiguration>, IXmlSerializer<ClientUserContactInfo>, IXmlSerializer<InTouchUser>, IXmlSerializer<LatentInformation>, IXmlSerializer<DictationLatents>
    {
        // Builds a PatientOrder from the element the reader is positioned on. Fields absent from
        // the XML keep whatever new PatientOrder() gave them. A repeated child overwrites the
        // earlier value, because each case simply assigns. Only children in the ShadowSync
        // namespace are recognized; the same local names in any other namespace are skipped.
        async Task<PatientOrder> IXmlSerializer<PatientOrder>.DeserializeAsync(XmlReader xmlReader)
        {
            // The object is created before any checks so the empty-element path can return it
            // without further work.
            PatientOrder data = new PatientOrder();
            // The reader must sit on a start tag. IsStartElement first moves past whitespace,
            // comments and processing instructions, so leading filler is tolerated, but text or an
            // end tag at this point throws.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            // The flag must be captured before Read, because Read moves to the next node and
            // IsEmptyElement would then describe that node instead.
            bool isEmptyElement = xmlReader.IsEmptyElement;
            // Example: for <PatientOrder/>, Read moves past the self-closing tag and the captured
            // flag is true, so a default PatientOrder is returned with the reader already on the
            // following node. The same return happens if Read reaches the end of input.
            if (!(xmlReader.Read() && !isEmptyElement))
            {
                return data;
            }
            // Each pass handles one node. Recognized and skipped elements use continue, which goes
            // back to the top with the reader already past that element. Only nodes that are
            // neither elements nor end tags fall through to the SkipAsync at the bottom.
            while (true)
            {
                XmlNodeType nodeType = xmlReader.NodeType;
                if (nodeType != XmlNodeType.Element)
                {
                    // An end tag seen here belongs to the PatientOrder element itself, since every
                    // child element is consumed whole. ReadEndElement consumes it so the caller
                    // continues at the next sibling.
                    if (nodeType == XmlNodeType.EndElement)
                    {
                        xmlReader.ReadEndElement();
                        return data;
                    }
                }
                else
                {
                    // Namespace is compared before local name, so an Id or Notes element from a
                    // foreign namespace goes to the else branch and is skipped.
                    if ((xmlReader.NamespaceURI == NAMESPACE_ShadowSync))
                    {
                        switch (xmlReader.LocalName)
                        {
                            case "Id":
                                // Each case relies on its read call consuming the whole child,
                                // including its end tag. ReadElementContentAsString does this, and
                                // the Uri reader must behave the same way, or the next pass would
                                // mistake the child's end tag for the parent's and return early.
                                data.Id = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "Patient":
                                data.Patient = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "Appointment":
                                data.Appointment = xmlReader.ReadElementContentAsUri();
                                continue;
                            case "AccountNumber":
                                data.AccountNumber = xmlReader.ReadElementContentAsString();
                                continue;
                            case "OrderNumber":
                                data.OrderNumber = xmlReader.ReadElementContentAsString();
                                continue;
                            case "AccessionNumber":
                                data.AccessionNumber = xmlReader.ReadElementContentAsString();
                                continue;
                            case "OrderStatusCode":
                                data.OrderStatusCode = xmlReader.ReadElementContentAsString();
                                continue;
                            case "DateObserved":
                                // Both date children go through rfc3339Serializer, which starts on
                                // the child's start tag. It must leave the reader past that
                                // child's end tag, because continue skips the loop's own advance.
                                data.DateObserved = await this.rfc3339Serializer.DeserializeAsync(xmlReader);
                                continue;
                            case "DateRequested":
                                data.DateRequested = await this.rfc3339Serializer.DeserializeAsync(xmlReader);
                                continue;
                            case "ItemCode":
                                data.ItemCode = xmlReader.ReadElementContentAsString();
                                continue;
                            case "Description":
                                data.Description = xmlReader.ReadElementContentAsString();
                                continue;
                            case "Notes":
                                data.Notes = xmlReader.ReadElementContentAsString();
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
                            case "OrderingPhysician":
                                data.OrderingPhysician = xmlReader.ReadElementContentAsString();
                                continue;
                            default:
                                // Any unknown element should simply be ignored for forward compatibility purposes.
                                await xmlReader.SkipAsync();
                                continue;
                        }
                    }
                    else
                    {
                        // Any unknown element should simply be ignored for forward compatibility purposes.
                        await xmlReader.SkipAsync();
                        continue;
                    }
                }
                // Reached only for nodes such as whitespace, text or comments between children,
                // where SkipAsync just moves to the next node. Any async call requires an
                // XmlReader created with async support enabled; otherwise it throws
                // InvalidOperationException.
                await xmlReader.SkipAsync();
            }
        }

        // Writes the children of a DictationInfo into a start tag the caller has already opened,
        // then closes that tag. Null strings, null Uris and empty nullable values are left out
        // entirely rather than written as empty elements, so the reader leaves those properties
        // untouched. Children are written in a fixed order, but the reader accepts any order.
        async Task IXmlSerializer<DictationInfo>.SerializeAsync(DictationInfo element, XmlWriter xmlWriter)
        {
            // Namespace declarations are attributes, so they must be written while the caller's
            // start tag is still open and before any child element. The check skips the
            // declaration when an enclosing element has already bound a prefix to this namespace.
            if ((xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null))
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }
            if ((xmlWriter.LookupPrefix(NAMESPACE_UserFields) == null))
            {
                // The UserFields namespace is declared because the Data child is written in it.
                // The declaration is added even when Data is null.
                xmlWriter.WriteAttributeString("xmlns", "UserFields", null, NAMESPACE_UserFields);
            }
            if ((element.AccountNumber != null))
            {
                xmlWriter.WriteElementString("AccountNumber", NAMESPACE_ShadowSync, element.AccountNumber.RemoveInvalidXmlCharacters());
            }
            if ((null != element.Appointment))
            {
                // Uri-valued properties such as Appointment, Client and Location are written
                // through ToString and read back with ReadElementContentAsUri. String properties
                // are written directly after RemoveInvalidXmlCharacters.
                xmlWriter.WriteElementString("Appointment", NAMESPACE_ShadowSync, element.Appointment.ToString().RemoveInvalidXmlCharacters());
            }
            if (element.AppointmentDate.HasValue)
            {
                // This method opens the AppointmentDate start tag, and legacyRfc3339Serializer
                // writes the value and closes the tag. The reader uses the same legacy serializer
                // for this element and for DateDictated.
                xmlWriter.WriteStartElement("AppointmentDate", NAMESPACE_ShadowSync);
                await this.legacyRfc3339Serializer.SerializeAsync(element.AppointmentDate, xmlWriter);
            }
            if ((element.AudioFilePath != null))
            {
                xmlWriter.WriteElementString("AudioFilePath", NAMESPACE_ShadowSync, element.AudioFilePath.RemoveInvalidXmlCharacters());
            }
            if ((null != element.Client))
            {
                xmlWriter.WriteElementString("Client", NAMESPACE_ShadowSync, element.Client.ToString().RemoveInvalidXmlCharacters());
            }
            if ((element.Data != null))
            {
                // Data is opened in the UserFields namespace and filled by this class's own
                // UserFieldsConstruct serializer, reached through an interface cast because the
                // implementations are explicit. That serializer must close Data itself; otherwise
                // the final WriteEndElement would close Data instead of the DictationInfo element.
                xmlWriter.WriteStartElement("Data", NAMESPACE_UserFields);
                await ((IXmlSerializer<UserFieldsConstruct>)this).SerializeAsync(element.Data, xmlWriter);
            }
            if (element.DateDictated.HasValue)
            {
                xmlWriter.WriteStartElement("DateDictated", NAMESPACE_ShadowSync);
                await this.legacyRfc3339Serializer.SerializeAsync(element.DateDictated, xmlWriter);
            }
            if (element.DictationLength.HasValue)
            {
                xmlWriter.WriteStartElement("DictationLength", NAMESPACE_ShadowSync);
                // DictationLength follows the same hand-off: timeSpanSerializer writes the content
                // and the end tag, and the reader calls the same serializer for this element.
                await this.timeSpanSerializer.SerializeAsync(element.DictationLength, xmlWriter);
            }
            if ((null != element.DictationSource))
            {
                xmlWriter.WriteElementString("DictationSource", NAMESPACE_ShadowSync, element.DictationSource.ToString().RemoveInvalidXmlCharacters());
            }
            if ((null != element.DocumentType))
            {
                xmlWriter.WriteElementString("DocumentType", NAMESPACE_ShadowSync, element.DocumentType.ToString().RemoveInvalidXmlCharacters());
            }
            if (element.Id.HasValue)
            {
                // Id is a nullable int written from its Value. It is the only numeric child, and
                // its digits need no character filtering.
                xmlWriter.WriteElementString("Id", NAMESPACE_ShadowSync, element.Id.Value.ToString());
            }
            if ((element.InTouchFileRateId != null))
            {
                xmlWriter.WriteElementString("InTouchFileRateId", NAMESPACE_ShadowSync, element.InTouchFileRateId.RemoveInvalidXmlCharacters());
            }
            if (element.IsStat.HasValue)
            {
                // bool.ToString writes True or False. The reader restores the value with
                // ReadElementContentAsNullableBoolean.
                xmlWriter.WriteElementString("IsStat", NAMESPACE_ShadowSync, element.IsStat.Value.ToString());
            }
            if ((null != element.Location))
            {
                xmlWriter.WriteElementString("Location", NAMESPACE_ShadowSync, element.Location.ToString().RemoveInvalidXmlCharacters());
            }
            if ((element.Patient != null))
            {
                // Patient is a string in DictationInfo, unlike the Uri-typed Patient of
                // PatientOrder, and the reader also reads it as a string.
                xmlWriter.WriteElementString("Patient", NAMESPACE_ShadowSync, element.Patient.RemoveInvalidXmlCharacters());
            }
            if ((null != element.PatientVisit))
            {
                xmlWriter.WriteElementString("PatientVisit", NAMESPACE_ShadowSync, element.PatientVisit.ToString().RemoveInvalidXmlCharacters());
            }
            if ((element.ReceiptCode != null))
            {
                xmlWriter.WriteElementString("ReceiptCode", NAMESPACE_ShadowSync, element.ReceiptCode.RemoveInvalidXmlCharacters());
            }
            if ((element.SourceMachineName != null))
            {
                xmlWriter.WriteElementString("SourceMachineName", NAMESPACE_ShadowSync, element.SourceMachineName.RemoveInvalidXmlCharacters());
            }
            if ((null != element.User))
            {
                xmlWriter.WriteElementString("User", NAMESPACE_ShadowSync, element.User.ToString().RemoveInvalidXmlCharacters());
            }
            if ((element.Comment != null))
            {
                xmlWriter.WriteElementString("Comment", NAMESPACE_ShadowSync, element.Comment.RemoveInvalidXmlCharacters());
            }
            if ((element.Orders != null))
            {
                xmlWriter.WriteStartElement("Orders", NAMESPACE_ShadowSync);
                // The Orders collection is written through dictationOrderInfoListSerializer, and the reader
                // uses the same one. The two must stay paired so the element layout matches on
                // both sides.
                await this.dictationOrderInfoListSerializer.SerializeAsync(element.Orders, xmlWriter);
            }
            // Closes the start tag the caller opened for this DictationInfo. Every nested child
            // has already been closed by its own serializer, so this end tag pairs only with the
            // caller's.
            xmlWriter.WriteEndElement();
        }

        // Reads a DictationInfo with the same loop as the PatientOrder reader, but switches on
        // namespace first. ShadowSync children fill most properties, and Data is the only child
        // taken from the UserFields namespace. Example: a Data element in the ShadowSync namespace
        // reaches the inner default case and is skipped, so this method never assigns data.Data.
        async Task<DictationInfo> IXmlSerializer<DictationInfo>.DeserializeAsync(XmlReader xmlReader)
        {
            DictationInfo data = new DictationInfo();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            bool isEmptyElement = xmlReader.IsEmptyElement;
            // Same empty-element rule as before: <DictationInfo/> returns a new DictationInfo with
            // no property set by this method.
            if (!(xmlReader.Read() && !isEmptyElement))
            {
                return data;
            }
            while (true)
            {
                XmlNodeType nodeType = xmlReader.NodeType;
                if (nodeType != XmlNodeType.Element)
                {
                    if (nodeType == XmlNodeType.EndElement)
                    {
                        xmlReader.ReadEndElement();
                        return data;
                    }
                }
                else
                {
                    // NAMESPACE_ShadowSync and NAMESPACE_UserFields are used as case labels, so
                    // they must be compile-time constant strings.
                    switch (xmlReader.NamespaceURI)
                    {
                        case NAMESPACE_ShadowSync:
                            switch (xmlReader.LocalName)
                            {
                                case "AccountNumber":
                                    data.AccountNumber = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "Appointment":
                                    data.Appointment = xmlReader.ReadElementContentAsUri();
                                    continue;
                                case "AppointmentDate":
                                    // The date children use legacyRfc3339Serializer, matching the
                                    // writer, whereas the PatientOrder dates use
                                    // rfc3339Serializer.
                                    data.AppointmentDate = await this.legacyRfc3339Serializer.DeserializeAsync(xmlReader);
                                    continue;
                                case "AudioFilePath":
                                    data.AudioFilePath = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "Client":
                                    data.Client = xmlReader.ReadElementContentAsUri();
                                    continue;
                                case "DateDictated":
                                    data.DateDictated = await this.legacyRfc3339Serializer.DeserializeAsync(xmlReader);
                                    continue;
                                case "DictationLength":
                                    data.DictationLength = await this.timeSpanSerializer.DeserializeAsync(xmlReader);
                                    continue;
                                case "DictationSource":
                                    data.DictationSource = xmlReader.ReadElementContentAsUri();
                                    continue;
                                case "DocumentType":
                                    data.DocumentType = xmlReader.ReadElementContentAsUri();
                                    continue;
                                case "Id":
                                    // Id is read as a nullable Int32, matching the int value the
                                    // writer emits.
                                    data.Id = xmlReader.ReadElementContentAsNullableInt32();
                                    continue;
                                case "InTouchFileRateId":
                                    data.InTouchFileRateId = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "IsStat":
                                    data.IsStat = xmlReader.ReadElementContentAsNullableBoolean();
                                    continue;
                                case "Location":
                                    data.Location = xmlReader.ReadElementContentAsUri();
                                    continue;
                                case "Patient":
                                    data.Patient = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "PatientVisit":
                                    data.PatientVisit = xmlReader.ReadElementContentAsUri();
                                    continue;
                                case "ReceiptCode":
                                    data.ReceiptCode = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "SourceMachineName":
                                    data.SourceMachineName = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "User":
                                    data.User = xmlReader.ReadElementContentAsUri();
                                    continue;
                                case "Comment":
                                    data.Comment = xmlReader.ReadElementContentAsString();
                                    continue;
                                case "Orders":
                                    // Like every case here, the list serializer starts on the
                                    // Orders start tag and must leave the reader past the Orders
                                    // end tag.
                                    data.Orders = await this.dictationOrderInfoListSerializer.DeserializeAsync(xmlReader);
                                    continue;
                                default:
                                    // Any unknown element should simply be ignored for forward compatibility purposes.
                                    await xmlReader.SkipAsync();
                                    continue;
                            }
                        // Only Data is accepted from the UserFields namespace; any other name
                        // there is skipped.
                        case NAMESPACE_UserFields:
                            switch (xmlReader.LocalName)
                            {
                                case "Data":
                                    // This class's UserFieldsConstruct reader is reached through
                                    // an interface cast, because explicit implementations cannot
                                    // be called on this directly.
                                    data.Data = await ((IXmlSerializer<UserFieldsConstruct>)this).DeserializeAsync(xmlReader);
                                    continue;
                                default:
                                    // Any unknown element should simply be ignored for forward compatibility purposes.
                                    await xmlReader.SkipAsync();
                                    continue;
                            }
                        default:
                            // Any unknown element should simply be ignored for forward compatibility purposes.
                            await xmlReader.SkipAsync();
                            continue;
                    }
                }
                // Same fallback as in the PatientOrder reader: it steps over text, whitespace or
                // comments between children.
                await xmlReader.SkipAsync();
            }
        }

        // Writes an order reference with a single Id child, then closes the caller's start tag. If
        // Id is null, the element holds at most a namespace declaration and is written without
        // content. The reader then takes the empty-element path and returns an order whose Id was
        // never set.
        async Task IXmlSerializer<DictationOrderInfo>.SerializeAsync(DictationOrderInfo element, XmlWriter xmlWriter)
        {
            if ((xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null))
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }
            if ((null != element.Id))
            {
                // Id is a Uri written through ToString and read back with ReadElementContentAsUri.
                xmlWriter.WriteElementString("Id", NAMESPACE_ShadowSync, element.Id.ToString().RemoveInvalidXmlCharacters());
            }
            xmlWriter.WriteEndElement();
        }

        // Reads only the Id child. Any other child, or an Id in another namespace, is skipped, so
        // unexpected order fields do not cause a failure.
        async Task<DictationOrderInfo> IXmlSerializer<DictationOrderInfo>.DeserializeAsync(XmlReader xmlReader)
        {
            DictationOrderInfo data = new DictationOrderInfo();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            bool isEmptyElement = xmlReader.IsEmptyElement;
            // An empty order element returns here, leaving Id as the constructor set it.
            if (!(xmlReader.Read() && !isEmptyElement))
            {
                return data;
            }
            while (true)
            {
                XmlNodeType nodeType = xmlReader.NodeType;
                if (nodeType != XmlNodeType.Element)
                {
                    if (nodeType == XmlNodeType.EndElement)
                    {
                        xmlReader.ReadEndElement();
                        return data;
                    }
                }
                else
                {
                    if ((xmlReader.NamespaceURI == NAMESPACE_ShadowSync))
                    {
                        switch (xmlReader.LocalName)
                        {
                            case "Id":
                                data.Id = xmlReader.ReadElementContentAsUri();
                                continue;
                            default:
                                // Any unknown element should simply be ignored for forward compatibility purposes.
                                await xmlReader.SkipAsync();
                                continue;
                        }
                    }
                    else
                    {
                        // Any unknown element should simply be ignored for forward compatibility purposes.
                        await xmlReader.SkipAsync();
                        continue;
                    }
                }
                await xmlReader.SkipAsync();
            }
        }

        // Writes only the Name child, qualified with the ShadowSync namespace. The namespace is
        // declared on the caller's start tag when it is not already in scope.
        async Task IXmlSerializer<Program>.SerializeAsync(Program element, XmlWriter xmlWriter)
        {
            if ((xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null))
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }
            if ((element.Name != null))
            {
                xmlWriter.WriteElementString("Name", NAMESPACE_ShadowSync, element.Name.RemoveInvalidXmlCharacters());
            }
            xmlWriter.WriteEndElement();
        }

        // Mirrors the Program writer: only Name in the ShadowSync namespace is read. A Program
        // element with no recognized child comes back exactly as new Program() built it.
        async Task<Program> IXmlSerializer<Program>.DeserializeAsync(XmlReader xmlReader)
        {
            Program data = new Program();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            bool isEmptyElement = xmlReader.IsEmptyElement;
            if (!(xmlReader.Read() && !isEmptyElement))
            {
                return data;
            }
            while (true)
            {
                XmlNodeType nodeType = xmlReader.NodeType;
                if (nodeType != XmlNodeType.Element)
                {
                    if (nodeType == XmlNodeType.EndElement)
                    {
                        xmlReader.ReadEndElement();
                        return data;
                    }
                }
                else
                {
                    if ((xmlReader.NamespaceURI == NAMESPACE_ShadowSync))
                    {
                        switch (xmlReader.LocalName)
                        {
                            case "Name":
                                data.Name = xmlReader.ReadElementContentAsString();
                                continue;
                            default:
                                // Any unknown element should simply be ignored for forward compatibility purposes.
                                await xmlReader.SkipAsync();
                                continue;
                        }
                    }
                    else
                    {
                        // Any unknown element should simply be ignored for forward compatibility purposes.
                        await xmlReader.SkipAsync();
                        continue;
                    }
                }
                await xmlReader.SkipAsync();
            }
        }

        // Has the same shape as the Program writer and writes just the Name child of a
        // TicketAttachment.
        async Task IXmlSerializer<TicketAttachment>.SerializeAsync(TicketAttachment element, XmlWriter xmlWriter)
        {
            if ((xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null))
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }
            if ((element.Name != null))
            {
                xmlWriter.WriteElementString("Name", NAMESPACE_ShadowSync, element.Name.RemoveInvalidXmlCharacters());
            }
            xmlWriter.WriteEndElement();
        }

        // Has the same shape as the Program reader and fills only Name from a ShadowSync-qualified
        // child.
        async Task<TicketAttachment> IXmlSerializer<TicketAttachment>.DeserializeAsync(XmlReader xmlReader)
        {
            TicketAttachment data = new TicketAttachment();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            bool isEmptyElement = xmlReader.IsEmptyElement;
            if (!(xmlReader.Read() && !isEmptyElement))
            {
                return data;
            }
            while (true)
            {
                XmlNodeType nodeType = xmlReader.NodeType;
                if (nodeType != XmlNodeType.Element)
                {
                    if (nodeType == XmlNodeType.EndElement)
                    {
                        xmlReader.ReadEndElement();
                        return data;
                    }
                }
                else
                {
                    if ((xmlReader.NamespaceURI == NAMESPACE_ShadowSync))
                    {
                        switch (xmlReader.LocalName)
                        {
                            case "Name":
                                data.Name = xmlReader.ReadElementContentAsString();
                                continue;
                            default:
                                // Any unknown element should simply be ignored for forward compatibility purposes.
                                await xmlReader.SkipAsync();
                                continue;
                        }
                    }
                    else
                    {
                        // Any unknown element should simply be ignored for forward compatibility purposes.
                        await xmlReader.SkipAsync();
                        continue;
                    }
                }
                await xmlReader.SkipAsync();
            }
        }

        // Unlike the other writers here, this one passes a null namespace for every child and
        // declares no prefix. No prefix is written, and the children take whatever default
        // namespace is in scope where the caller opened the element.
        async Task IXmlSerializer<DocumentServiceJob>.SerializeAsync(DocumentServiceJob element, XmlWriter xmlWriter)
        {
            if ((null != element.Id))
            {
                // Id, Client, User, DocumentType, Location and Artifact are Uris written through
                // ToString. The reader parses each one back with ReadElementContentAsUri.
                xmlWriter.WriteElementString("Id", null, element.Id.ToString().RemoveInvalidXmlCharacters());
            }
            if ((null != element.Client))
            {
                xmlWriter.WriteElementString("Client", null, element.Client.ToString().RemoveInvalidXmlCharacters());
            }
            if ((null != element.User))
            {
                xmlWriter.WriteElementString("User", null, element.User.ToString().RemoveInvalidXmlCharacters());
            }
            if ((null != element.DocumentType))
            {
                xmlWriter.WriteElementString("DocumentType", null, element.DocumentType.ToString().RemoveInvalidXmlCharacters());
            }
            if ((null != element.Location))
            {
                xmlWriter.WriteElementString("Location", null, element.Location.ToString().RemoveInvalidXmlCharacters());
            }
            if ((null != element.Artifact))
            {
                xmlWriter.WriteElementString("Artifact", null, element.Artifact.ToString().RemoveInvalidXmlCharacters());
            }
            if ((element.ReceiptCode != null))
            {
                xmlWriter.WriteElementString("ReceiptCode", null, element.ReceiptCode.RemoveInvalidXmlCharacters());
            }
            if (element.IsMarkedForClientReview.HasValue)
            {
                // The review flag is written only when it has a value, as True or False, and is
                // read back as a nullable Boolean.
                xmlWriter.WriteElementString("IsMarkedForClientReview", null, element.IsMarkedForClientReview.Value.ToString());
            }
            if ((element.Comment != null))
            {
                xmlWriter.WriteElementString("Comment", null, element.Comment.RemoveInvalidXmlCharacters());
            }
            if ((element.Tags != null))
            {
                // The Tags start tag is written here, and unqualifiedTagListSerializer writes its content
                // and the end tag. The reader uses the same serializer for the same element.
                xmlWriter.WriteStartElement("Tags", null);
                await this.unqualifiedTagListSerializer.SerializeAsync(element.Tags, xmlWriter);
            }
            // Closes the caller's DocumentServiceJob start tag. Tags has already been closed by
            // its list serializer.
            xmlWriter.WriteEndElement();
        }

        // Switches on local name alone and never checks the namespace. Id, Client and the other
        // children are accepted whether they are unqualified or carry any namespace, which suits a
        // writer that does not choose one.
        async Task<DocumentServiceJob> IXmlSerializer<DocumentServiceJob>.DeserializeAsync(XmlReader xmlReader)
        {
            DocumentServiceJob data = new DocumentServiceJob();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            bool isEmptyElement = xmlReader.IsEmptyElement;
            if (!(xmlReader.Read() && !isEmptyElement))
            {
                return data;
            }
            while (true)
            {
                XmlNodeType nodeType = xmlReader.NodeType;
                if (nodeType != XmlNodeType.Element)
                {
                    if (nodeType == XmlNodeType.EndElement)
                    {
                        xmlReader.ReadEndElement();
                        return data;
                    }
                }
                else
                {
                    string localName;
                    // Because only LocalName is consulted, two children with the same local name
                    // in different namespaces both land in the same case, and the later one wins.
                    localName = xmlReader.LocalName;
                    switch (localName)
                    {
                        case "Id":
                            data.Id = xmlReader.ReadElementContentAsUri();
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
                        case "Artifact":
                            data.Artifact = xmlReader.ReadElementContentAsUri();
                            continue;
                        case "ReceiptCode":
                            data.ReceiptCode = xmlReader.ReadElementContentAsString();
                            continue;
                        case "IsMarkedForClientReview":
                            data.IsMarkedForClientReview = xmlReader.ReadElementContentAsNullableBoolean();
                            continue;
                        case "Comment":
                            data.Comment = xmlReader.ReadElementContentAsString();
                            continue;
                        case "Tags":
                            // unqualifiedTagListSerializer must leave the reader after the Tags
                            // end tag so the loop resumes at the next sibling.
                            data.Tags = await this.unqualifiedTagListSerializer.DeserializeAsync(xmlReader);
                            continue;
                        default:
                            // Any unknown element should simply be ignored for forward compatibility purposes.
                            await xmlReader.SkipAsync();
                            continue;
                    }
                }
                // Same fallback as in the other readers, stepping over non-element nodes between
                // children.
                await xmlReader.SkipAsync();
            }
        }

        // Writes a Device into a start tag the caller has opened. It writes two optional
        // attributes first, then the Identifier, root folder and two flag children, each with a
        // null namespace argument, and finally closes the tag.
        async Task IXmlSerializer<Device>.SerializeAsync(Device element, XmlWriter xmlWriter)
        {
            // Attributes can only be added while the start tag is still open, so type and
            // configured must come before any child element; XmlWriter throws if an attribute
            // follows content. Example: TypeId 3 and IsConfigured true produce type="3"
            // configured="True".
            if (element.TypeId.HasValue)
            {
                xmlWriter.WriteAttributeString("type", null, element.TypeId.Value.ToString());
            }
            if (element.IsConfigured.HasValue)
            {
                xmlWriter.WriteAttributeString("configured", null, element.IsConfigured.Value.ToString());
            }
            if ((element.Identifier != null))
            {
                xmlWriter.WriteElementString("Identifier", null, element.Identifier.RemoveInvalidXmlCharacters());
            }
            if ((element.RootFolder != null))
            {
                // The root folder is written as an element named Folder, not RootFolder. This
                // class's DeviceFolder serializer fills it and must close it, since no end tag
                // follows here.
                xmlWriter.WriteStartElement("Folder", null);
                await ((IXmlSerializer<DeviceFolder>)this).SerializeAsync(element.RootFolder, xmlWriter);
            }
            if (element.ShowsDictationLog.HasValue)
            {
                // The two dictation-log flags are written only when set, each as True or False.
                xmlWriter.WriteElementString("ShowsDictationLog", null, element.ShowsDictationLog.Value.ToString());
            }
            if (element.PrintsDictationLog.HasValue)
            {
                xmlWriter.WriteElementString("PrintsDictationLog", null, element.PrintsDictationLog.Value.ToString());
            }
            // Closes the caller's Device start tag. With no Identifier, folder or flags, the
            // result is an element carrying only the attributes that were set.
            xmlWriter.WriteEndElement();
        }
    }
}
