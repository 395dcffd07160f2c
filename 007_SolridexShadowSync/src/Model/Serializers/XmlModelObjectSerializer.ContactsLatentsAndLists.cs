/*
 * Converts a set of model objects, and lists of them, to and from XML. Each type has an explicit
 * interface implementation on the shared XmlModelObjectSerializer class. Every serializer expects
 * the caller to have opened the element already. It writes an optional ShadowSync xmlns
 * declaration and one child per non-null member, then closes that element. Every deserializer
 * starts on the element's start tag and reads known children by local name, skipping unknown ones.
 * It then consumes the end tag, so the reader lands on the next sibling. Nested objects and lists
 * are handed to other implementations on this class or to helper serializer fields, and the nested
 * list classes reach those implementations through a stored parent reference.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;

using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    public partial class XmlModelObjectSerializer :     IXmlSerializer<AddressConstruct>,     IXmlSerializer<UriKeyValueConstruct>,     IXmlSerializer<DateRangeConstruct>,     IXmlSerializer<Associate>,     IXmlSerializer<AssociateType>,     IXmlSerializer<AdditionalAuthenticator>,     IXmlSerializer<AuthorGroup>,     IXmlSerializer<CDASection>,     IXmlSerializer<CompanySupportInformation>,     IXmlSerializer<PoolCounts>,     IXmlSerializer<Ticket>,     IXmlSerializer<EncounterSearch>,     IXmlSerializer<LocationResource>,     IXmlSerializer<ProgramVersion>,     IXmlSerializer<CorrectionItem>,     IXmlSerializer<CompanyClientRelationship>,     IXmlSerializer<CompanyUserSettings>,     IXmlSerializer<Company>,     IXmlSerializer<ClientSettings>,     IXmlSerializer<ClientUserSettings>,     IXmlSerializer<Encounter>,     IXmlSerializer<EncounterTarget>,     IXmlSerializer<PatientLetter>,     IXmlSerializer<FeedbackCounts>,     IXmlSerializer<AccountLink>,     IXmlSerializer<TranscriptionCounts>,     IXmlSerializer<TranscriptionReportSearch>,     IXmlSerializer<TranscriptionReportEntry>,     IXmlSerializer<TranscriptionLogSearch>,     IXmlSerializer<TranscriptionLogEntry>,     IXmlSerializer<DocumentTypeGroup>,     IXmlSerializer<DocumentTypeSettings>,     IXmlSerializer<ProblemListCategory>,     IXmlSerializer<Authentication>,     IXmlSerializer<Attestation>,     IXmlSerializer<TranscriptionAppends>,     IXmlSerializer<DictationTemplateInfo>,     IXmlSerializer<DocumentTemplateInfo>,     IXmlSerializer<QARatingSettings>,     IXmlSerializer<QAFeedbackRating>,     IXmlSerializer<QACategory>,     IXmlSerializer<OptionalVariable>,     IXmlSerializer<PoolSettings>,     IXmlSerializer<QAProgram>,     IXmlSerializer<QARating>,     IXmlSerializer<Resource>,     IXmlSerializer<UserFieldsConstruct>,     IXmlSerializer<NameConstruct>,     IXmlSerializer<Appointment>,     IXmlSerializer<AppointmentSearch>,     IXmlSerializer<Checkout>,     IXmlSerializer<ClientLabels>,     IXmlSerializer<Patient>,     IXmlSerializer<PasswordComplexitySettings>,     IXmlSerializer<Transcription>,     IXmlSerializer<TranscriptionSearch>,     IXmlSerializer<TranscriptionTag>,     IXmlSerializer<CDAOptions>,     IXmlSerializer<WorkflowFolder>,     IXmlSerializer<WorkItemLogEntry>,     IXmlSerializer<WorkItem>,     IXmlSerializer<Client>,     IXmlSerializer<ClientUser>,     IXmlSerializer<CompanyUser>,     IXmlSerializer<CompanyUserContactInfo>,     IXmlSerializer<DocumentType>,     IXmlSerializer<Location>,     IXmlSerializer<Emulation>,     IXmlSerializer<EmulationPrompt>,     IXmlSerializer<EmulationListenPrompt>,     IXmlSerializer<PatientVisit>,     IXmlSerializer<PatientVisit_WITHPATIENT>,     IXmlSerializer<PatientOrder>,     IXmlSerializer<DictationInfo>,     IXmlSerializer<DictationOrderInfo>,     IXmlSerializer<Program>,     IXmlSerializer<TicketAttachment>,     IXmlSerializer<DocumentServiceJob>,     IXmlSerializer<Device>,     IXmlSerializer<DeviceFolder>,     IXmlSerializer<DeviceFolderConfigurationOption>,     IXmlSerializer<Notification>,     IXmlSerializer<ClientSupportInformation>,     IXmlSerializer<WorkflowSearch>,     IXmlSerializer<UserAppointmentSearch>,     IXmlSerializer<AddressConfiguration>,     IXmlSerializer<ClientUserContactInfo>,     IXmlSerializer<InTouchUser>,     IXmlSerializer<LatentInformation>,     IXmlSerializer<DictationLatents>
    {
        // Writes the children of a UserAppointmentSearch into an element the caller has already
        // opened, then closes it. The caller must call WriteStartElement first and must not call
        // WriteEndElement for this object itself.
        async System.Threading.Tasks.Task IXmlSerializer<UserAppointmentSearch>.SerializeAsync(UserAppointmentSearch element, XmlWriter xmlWriter)
        {
            // The ShadowSync prefix is declared only when no enclosing element in the writer's
            // scope has already bound it, so an object nested inside another ShadowSync object
            // adds no repeat xmlns attribute. This has to run before any child is written, because
            // attributes can only follow an open start tag.
            if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }
            // A null AppointmentDate writes nothing, so on read the property keeps whatever the
            // constructor gave it.
            if(element.AppointmentDate != null)
            {
                // Only the start tag is written here; the DateRangeConstruct serializer writes the
                // content and closes the tag, following the same contract as this method.
                xmlWriter.WriteStartElement("AppointmentDate", NAMESPACE_ShadowSync);
                await ((IXmlSerializer<DateRangeConstruct>)this).SerializeAsync(element.AppointmentDate, xmlWriter);
            }
            // Closes the element opened by the caller, not AppointmentDate, which the nested call
            // has already closed.
            xmlWriter.WriteEndElement();
        }

        // Reads one element from its start tag to just past its end tag, so a caller can go
        // straight on to the next sibling without moving the reader.
        async Task<UserAppointmentSearch> IXmlSerializer<UserAppointmentSearch>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new UserAppointmentSearch();
            // IsStartElement first moves past whitespace, comments and processing instructions. If
            // the reader then sits on anything but a start tag, such as text or an end tag, the
            // call fails with InvalidOperationException.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            // Captured before Read, because after Read the reader sits on the next node and
            // IsEmptyElement no longer describes this element.
            var isEmpty = xmlReader.IsEmptyElement;
            // For a self-closing element, Read moves past the whole element, so returning here
            // leaves the reader where the EndElement branch would. A false Read means the input
            // ended, and the new object is returned as it is.
            if (!xmlReader.Read() || isEmpty)
            {
                return data;
            }
            // Each pass looks at the current node. A branch that consumes a child jumps back with
            // continue; anything else falls out of the switches to SkipAsync.
            while(true)
            {
                switch(xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        // Matching uses the namespace URI and local name, not the prefix, so any
                        // prefix bound to the ShadowSync URI is accepted.
                        var namespaceUri = xmlReader.NamespaceURI;
                        var localName = xmlReader.LocalName;
                        switch(namespaceUri)
                        {
                            case NAMESPACE_ShadowSync:
                                switch (localName)
                                {
                                    case "AppointmentDate":
                                        // The nested deserializer consumes the whole
                                        // AppointmentDate element and leaves the reader on the
                                        // next node. continue re-examines that node instead of
                                        // skipping it, which would lose a sibling.
                                        data.AppointmentDate = await ((IXmlSerializer<DateRangeConstruct>)this).DeserializeAsync(xmlReader);
                                        continue;
                                    default:
                                        // An unknown local name, or an element in another
                                        // namespace, leaves all the switches and is skipped with
                                        // its subtree below, so extra content doesn't fail the
                                        // read.
                                        break;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                    // Only this element's own end tag can reach here, since every child is either
                    // consumed or skipped whole. ReadEndElement moves past the tag so the caller
                    // resumes at the following node.
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    // Text, whitespace, comments and similar nodes between children land here.
                    // SkipAsync on a non-element node just advances by one node.
                    default:
                        break;
                }
                // On an element, SkipAsync moves past its whole subtree to the node after its end
                // tag.
                await xmlReader.SkipAsync();
            }
        }

        // Writes up to eight address label strings as ShadowSync children, leaving out each one
        // that is null, then closes the element the caller opened.
        async System.Threading.Tasks.Task IXmlSerializer<AddressConfiguration>.SerializeAsync(AddressConfiguration element, XmlWriter xmlWriter)
        {
            if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }
            if(element.Address1Label != null)
            {
                // WriteElementString with an empty string still writes the element, so "" comes
                // back as "" on read, while null is left out and comes back as null. The text is
                // passed through RemoveInvalidXmlCharacters first, so what is read back is that
                // result, not necessarily the original string.
                xmlWriter.WriteElementString("Address1Label", NAMESPACE_ShadowSync, element.Address1Label.RemoveInvalidXmlCharacters());
            }
            if(element.Address2Label != null)
            {
                xmlWriter.WriteElementString("Address2Label", NAMESPACE_ShadowSync, element.Address2Label.RemoveInvalidXmlCharacters());
            }
            if(element.Address3Label != null)
            {
                xmlWriter.WriteElementString("Address3Label", NAMESPACE_ShadowSync, element.Address3Label.RemoveInvalidXmlCharacters());
            }
            if(element.CityLabel != null)
            {
                xmlWriter.WriteElementString("CityLabel", NAMESPACE_ShadowSync, element.CityLabel.RemoveInvalidXmlCharacters());
            }
            if(element.StateLabel != null)
            {
                xmlWriter.WriteElementString("StateLabel", NAMESPACE_ShadowSync, element.StateLabel.RemoveInvalidXmlCharacters());
            }
            if(element.ZipLabel != null)
            {
                xmlWriter.WriteElementString("ZipLabel", NAMESPACE_ShadowSync, element.ZipLabel.RemoveInvalidXmlCharacters());
            }
            if(element.CompanyLabel != null)
            {
                xmlWriter.WriteElementString("CompanyLabel", NAMESPACE_ShadowSync, element.CompanyLabel.RemoveInvalidXmlCharacters());
            }
            if(element.CountryLabel != null)
            {
                xmlWriter.WriteElementString("CountryLabel", NAMESPACE_ShadowSync, element.CountryLabel.RemoveInvalidXmlCharacters());
            }
            xmlWriter.WriteEndElement();
        }

        // Reads the label children in any order. A label missing from the input stays null, and a
        // label repeated in the input keeps its last value.
        async Task<AddressConfiguration> IXmlSerializer<AddressConfiguration>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new AddressConfiguration();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
            {
                return data;
            }
            while(true)
            {
                switch(xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        var namespaceUri = xmlReader.NamespaceURI;
                        var localName = xmlReader.LocalName;
                        switch(namespaceUri)
                        {
                            case NAMESPACE_ShadowSync:
                                switch (localName)
                                {
                                    case "Address1Label":
                                        // ReadElementContentAsString returns the element's text
                                        // and leaves the reader after its end tag, which is why
                                        // continue follows instead of SkipAsync. A label element
                                        // that holds child elements makes it throw an
                                        // XmlException.
                                        data.Address1Label = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "Address2Label":
                                        data.Address2Label = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "Address3Label":
                                        data.Address3Label = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "CityLabel":
                                        data.CityLabel = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "StateLabel":
                                        data.StateLabel = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "ZipLabel":
                                        data.ZipLabel = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "CompanyLabel":
                                        data.CompanyLabel = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "CountryLabel":
                                        data.CountryLabel = xmlReader.ReadElementContentAsString();
                                        continue;
                                    // Anything other than the eight labels, including a ShadowSync
                                    // element with a different local name, is skipped below.
                                    default:
                                        break;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                    case XmlNodeType.EndElement:
                        // Consumes the AddressConfiguration end tag, so the reader is positioned
                        // exactly as the caller's loop expects after a nested read.
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        break;
                }
                await xmlReader.SkipAsync();
            }
        }

        // Writes Email as a ShadowSync child only when it is not null, then closes the caller's
        // element.
        async System.Threading.Tasks.Task IXmlSerializer<ClientUserContactInfo>.SerializeAsync(ClientUserContactInfo element, XmlWriter xmlWriter)
        {
            if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }
            if(element.Email != null)
            {
                xmlWriter.WriteElementString("Email", NAMESPACE_ShadowSync, element.Email.RemoveInvalidXmlCharacters());
            }
            xmlWriter.WriteEndElement();
        }

        // Follows the same read loop as the types above; Email is the only recognised child, so
        // every other element is skipped with its subtree.
        async Task<ClientUserContactInfo> IXmlSerializer<ClientUserContactInfo>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new ClientUserContactInfo();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
            {
                return data;
            }
            while(true)
            {
                switch(xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        var namespaceUri = xmlReader.NamespaceURI;
                        var localName = xmlReader.LocalName;
                        switch(namespaceUri)
                        {
                            case NAMESPACE_ShadowSync:
                                switch (localName)
                                {
                                    case "Email":
                                        // A self-closing <Email/> yields an empty string, not
                                        // null; only a missing Email element leaves the property
                                        // null.
                                        data.Email = xmlReader.ReadElementContentAsString();
                                        continue;
                                    default:
                                        break;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        break;
                }
                await xmlReader.SkipAsync();
            }
        }

        // Writes the InTouchUser children with no namespace and no xmlns declaration, unlike the
        // ShadowSync-qualified types above. Optional members are left out when null or without a
        // value. UserId is always written because it is a plain value.
        async System.Threading.Tasks.Task IXmlSerializer<InTouchUser>.SerializeAsync(InTouchUser element, XmlWriter xmlWriter)
        {
            if(element.Id != null)
            {
                // Id is written as its ToString text and read back below with
                // ReadElementContentAsUri, so the two sides must agree on that text form.
                xmlWriter.WriteElementString("Id", null, element.Id.ToString().RemoveInvalidXmlCharacters());
            }
            if(element.Name != null)
            {
                // Opens Name with no namespace; the NameConstruct serializer fills it and writes
                // its end tag.
                xmlWriter.WriteStartElement("Name", null);
                await ((IXmlSerializer<NameConstruct>)this).SerializeAsync(element.Name, xmlWriter);
            }
            if(element.ClientCode != null)
            {
                xmlWriter.WriteElementString("ClientCode", null, element.ClientCode.RemoveInvalidXmlCharacters());
            }
            if(element.DictationId != null)
            {
                xmlWriter.WriteElementString("DictationId", null, element.DictationId.RemoveInvalidXmlCharacters());
            }
            if(element.UserName != null)
            {
                xmlWriter.WriteElementString("UserName", null, element.UserName.RemoveInvalidXmlCharacters());
            }
            // Nullable numbers are written only when HasValue is true. A DictationEmulationId of 5
            // gives <DictationEmulationId>5</DictationEmulationId>, while null writes no element
            // at all.
            if(element.DictationEmulationId.HasValue)
            {
                xmlWriter.WriteElementString("DictationEmulationId", null, element.DictationEmulationId.Value.ToString());
            }
            if(element.InTouchDID != null)
            {
                xmlWriter.WriteElementString("InTouchDID", null, element.InTouchDID.RemoveInvalidXmlCharacters());
            }
            if(element.InTouchReviewPIN.HasValue)
            {
                xmlWriter.WriteElementString("InTouchReviewPIN", null, element.InTouchReviewPIN.Value.ToString());
            }
            if(element.InTouchId != null)
            {
                xmlWriter.WriteElementString("InTouchId", null, element.InTouchId.RemoveInvalidXmlCharacters());
            }
            // Always written, so a UserId of 0 still appears as <UserId>0</UserId> and is read
            // back as 0.
            xmlWriter.WriteElementString("UserId", null, element.UserId.ToString());
            if(element.LocationId.HasValue)
            {
                xmlWriter.WriteElementString("LocationId", null, element.LocationId.Value.ToString());
            }
            if(element.InTouchGreeting != null)
            {
                xmlWriter.WriteElementString("InTouchGreeting", null, element.InTouchGreeting.RemoveInvalidXmlCharacters());
            }
            xmlWriter.WriteEndElement();
        }

        // The namespace switch has only a default branch, so children are matched by local name in
        // any namespace or none, which covers the unqualified elements the serializer above
        // writes.
        async Task<InTouchUser> IXmlSerializer<InTouchUser>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new InTouchUser();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
            {
                return data;
            }
            while(true)
            {
                switch(xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        var namespaceUri = xmlReader.NamespaceURI;
                        var localName = xmlReader.LocalName;
                        switch(namespaceUri)
                        {
                            default:
                                switch (localName)
                                {
                                    case "Id":
                                        // Id is read with ReadElementContentAsUri, the counterpart
                                        // of the ToString text written above.
                                        data.Id = xmlReader.ReadElementContentAsUri();
                                        continue;
                                    case "Name":
                                        // The NameConstruct deserializer consumes the whole Name
                                        // element, so the loop continues on the node after it.
                                        data.Name = await ((IXmlSerializer<NameConstruct>)this).DeserializeAsync(xmlReader);
                                        continue;
                                    case "ClientCode":
                                        data.ClientCode = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "DictationId":
                                        data.DictationId = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "UserName":
                                        data.UserName = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "DictationEmulationId":
                                        // The optional numeric children use
                                        // ReadElementContentAsNullableInt32, and its result is
                                        // stored directly into the nullable property.
                                        data.DictationEmulationId = xmlReader.ReadElementContentAsNullableInt32();
                                        continue;
                                    case "InTouchDID":
                                        data.InTouchDID = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "InTouchReviewPIN":
                                        data.InTouchReviewPIN = xmlReader.ReadElementContentAsNullableInt32();
                                        continue;
                                    case "InTouchId":
                                        data.InTouchId = xmlReader.ReadElementContentAsString();
                                        continue;
                                    case "UserId":
                                        // ReadElementContentAsInt throws an XmlException on empty
                                        // or non-integer text, so one bad UserId fails the whole
                                        // InTouchUser read. A missing UserId element leaves the
                                        // constructor's value in place.
                                        data.UserId = xmlReader.ReadElementContentAsInt();
                                        continue;
                                    case "LocationId":
                                        data.LocationId = xmlReader.ReadElementContentAsNullableInt32();
                                        continue;
                                    case "InTouchGreeting":
                                        data.InTouchGreeting = xmlReader.ReadElementContentAsString();
                                        continue;
                                    default:
                                        // Unmatched local names fall through to SkipAsync,
                                        // whatever their namespace.
                                        break;
                                }
                                break;
                        }
                    }
                    break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        // Consuming this end tag matters to callers such as a list reader, which
                        // look at the next node right after this method returns.
                        return data;
                    default:
                        break;
                }
                await xmlReader.SkipAsync();
            }
        }

        // Writes the latent fields with no namespace and no xmlns declaration. Each field is
        // written only when it has a value, so an all-null LatentInformation becomes an element
        // with no children.
        async System.Threading.Tasks.Task IXmlSerializer<LatentInformation>.SerializeAsync(LatentInformation element, XmlWriter xmlWriter)
        {
            if(element.LatentID.HasValue)
            {
                xmlWriter.WriteElementString("LatentID", null, element.LatentID.Value.ToString());
            }
            if(element.Start.HasValue)
            {
                // Start and End go through timeSpanSerializer, which must close the element
                // opened here, as the in-class serializers do.
                xmlWriter.WriteStartElement("Start", null);
                await timeSpanSerializer.SerializeAsync(element.Start, xmlWriter);
            }
            if(element.End.HasValue)
            {
                xmlWriter.WriteStartElement("End", null);
                await timeSpanSerializer.SerializeAsync(element.End, xmlWriter);
            }
            if(element.SpeedupFactor.HasValue)
            {
                // SpeedupFactor is written with ToString and read back below with
                // ReadElementContentAsNullableInt32, so the text written must be one that reader
                // accepts.
                xmlWriter.WriteElementString("SpeedupFactor", null, element.SpeedupFactor.Value.ToString());
            }
            xmlWriter.WriteEndElement();
        }

        // Like InTouchUser, this matches children by local name only, regardless of namespace,
        // since the serializer above writes them unqualified.
        async Task<LatentInformation> IXmlSerializer<LatentInformation>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new LatentInformation();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
            {
                return data;
            }
            while(true)
            {
                switch(xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        var namespaceUri = xmlReader.NamespaceURI;
                        var localName = xmlReader.LocalName;
                        switch(namespaceUri)
                        {
                            default:
                                switch (localName)
                                {
                                    case "LatentID":
                                        data.LatentID = xmlReader.ReadElementContentAsNullableInt32();
                                        continue;
                                    case "Start":
                                        // timeSpanSerializer must consume the whole Start element,
                                        // as the in-class deserializers do, because continue
                                        // assumes the reader has already moved past it.
                                        data.Start = await timeSpanSerializer.DeserializeAsync(xmlReader);
                                        continue;
                                    case "End":
                                        data.End = await timeSpanSerializer.DeserializeAsync(xmlReader);
                                        continue;
                                    case "SpeedupFactor":
                                        // An empty or missing SpeedupFactor leaves the property as
                                        // the nullable reader or the constructor sets it.
                                        data.SpeedupFactor = xmlReader.ReadElementContentAsNullableInt32();
                                        continue;
                                    default:
                                        break;
                                }
                                break;
                        }
                    }
                    break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        break;
                }
                await xmlReader.SkipAsync();
            }
        }

        // The list is delegated to latentInformationListSerializer, which writes the list's children and
        // closes the "Latents" element opened here.
        async System.Threading.Tasks.Task IXmlSerializer<DictationLatents>.SerializeAsync(DictationLatents element, XmlWriter xmlWriter)
        {
            // Declaring the prefix on the DictationLatents element lets nested ShadowSync elements
            // written inside it find the binding through LookupPrefix, so they add no declaration
            // of their own.
            if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }
            // A null list writes no Latents element, so the property keeps its default on read. An
            // empty list still writes a Latents element, and what comes back for it is decided by
            // latentInformationListSerializer.
            if(element.Latents != null)
            {
                xmlWriter.WriteStartElement("Latents", NAMESPACE_ShadowSync);
                await latentInformationListSerializer.SerializeAsync(element.Latents, xmlWriter);
            }
            xmlWriter.WriteEndElement();
        }

        // Only a ShadowSync-qualified Latents child is recognised. An unqualified Latents, or any
        // other child, is skipped whole.
        async Task<DictationLatents> IXmlSerializer<DictationLatents>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new DictationLatents();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
            {
                return data;
            }
            while(true)
            {
                switch(xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        var namespaceUri = xmlReader.NamespaceURI;
                        var localName = xmlReader.LocalName;
                        switch(namespaceUri)
                        {
                            case NAMESPACE_ShadowSync:
                                switch (localName)
                                {
                                    case "Latents":
                                        // The list deserializer consumes the whole Latents
                                        // element, including its end tag, before the loop
                                        // continues.
                                        data.Latents = await latentInformationListSerializer.DeserializeAsync(xmlReader);
                                        continue;
                                    default:
                                        break;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        break;
                }
                await xmlReader.SkipAsync();
            }
        }

        // Serializes a List<Associate> as a run of Item children, handing each item to the outer
        // class's Associate implementation. Those implementations are explicit interface members,
        // so they are reached only by casting parent to the interface.
        private class AssociateListSerializer : IXmlSerializer<List<Associate>>
        {
            /// <summary>
            /// Set once by the constructor and used for every item in both directions.
            /// </summary>
            private XmlModelObjectSerializer parent;

            public AssociateListSerializer(XmlModelObjectSerializer parent)
            {
                this.parent = parent;
            }
            
            async Task IXmlSerializer<List<Associate>>.SerializeAsync(List<Associate> element, XmlWriter xmlWriter)
            {
                // NAMESPACE_ShadowSync is a constant of the outer class, which the nested class
                // can use without qualifying it.
                if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
                {
                    xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
                }
                // The list itself must not be null; a foreach over a null list throws
                // NullReferenceException.
                foreach(var __item in element)
                {
                    // Null entries are dropped with no placeholder. The list [a, null, b] writes
                    // two Item elements and reads back as a list of two, with b moved from index 2
                    // to index 1.
                    if (__item != null)
                    {
                        xmlWriter.WriteStartElement("Item", NAMESPACE_ShadowSync);
                        await ((IXmlSerializer<Associate>)parent).SerializeAsync(__item, xmlWriter);
                    }
                }
                // Closes the list element opened by the caller, after all items.
                xmlWriter.WriteEndElement();
            }

            /// <summary>
            /// Returns a new list in every normal case, never null. A self-closing list element, or
            /// one with no Item children, gives an empty list, and items are added in document
            /// order.
            /// </summary>
            async Task<List<Associate>> IXmlSerializer<List<Associate>>.DeserializeAsync(XmlReader xmlReader)
            {
                var data = new List<Associate>();
                if (!xmlReader.IsStartElement())
                {
                    throw new InvalidOperationException();
                }
                var isEmpty = xmlReader.IsEmptyElement;
                if (!xmlReader.Read() || isEmpty)
                {
                    return data;
                }
                while(true)
                {
                    switch(xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                        {
                            var namespaceUri = xmlReader.NamespaceURI;
                            var localName = xmlReader.LocalName;
                            switch(namespaceUri)
                            {
                                case NAMESPACE_ShadowSync:
                                    switch (localName)
                                    {
                                        case "Item":
                                            // Each Item element is consumed whole by the Associate
                                            // deserializer before being appended, so continue
                                            // lands on the next sibling.
                                            var __item = await ((IXmlSerializer<Associate>)parent).DeserializeAsync(xmlReader);
                                            data.Add(__item);
                                            continue;
                                        default:
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                        case XmlNodeType.EndElement:
                            xmlReader.ReadEndElement();
                            return data;
                        default:
                            break;
                    }
                    await xmlReader.SkipAsync();
                }
            }
        }

        // Works like AssociateListSerializer, but for Authentication items, which are also wrapped
        // in ShadowSync Item elements.
        private class AuthenticationListSerializer : IXmlSerializer<List<Authentication>>
        {
            private XmlModelObjectSerializer parent;

            public AuthenticationListSerializer(XmlModelObjectSerializer parent)
            {
                this.parent = parent;
            }
            
            async Task IXmlSerializer<List<Authentication>>.SerializeAsync(List<Authentication> element, XmlWriter xmlWriter)
            {
                if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
                {
                    xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
                }
                foreach(var __item in element)
                {
                    if (__item != null)
                    {
                        // Only non-null entries get an Item element, so nulls in the list are lost
                        // on a round trip.
                        xmlWriter.WriteStartElement("Item", NAMESPACE_ShadowSync);
                        await ((IXmlSerializer<Authentication>)parent).SerializeAsync(__item, xmlWriter);
                    }
                }
                xmlWriter.WriteEndElement();
            }

            async Task<List<Authentication>> IXmlSerializer<List<Authentication>>.DeserializeAsync(XmlReader xmlReader)
            {
                var data = new List<Authentication>();
                if (!xmlReader.IsStartElement())
                {
                    throw new InvalidOperationException();
                }
                var isEmpty = xmlReader.IsEmptyElement;
                if (!xmlReader.Read() || isEmpty)
                {
                    return data;
                }
                while(true)
                {
                    switch(xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                        {
                            var namespaceUri = xmlReader.NamespaceURI;
                            var localName = xmlReader.LocalName;
                            switch(namespaceUri)
                            {
                                case NAMESPACE_ShadowSync:
                                    switch (localName)
                                    {
                                        case "Item":
                                            // Items come back in document order, each read by the
                                            // outer class's Authentication implementation.
                                            var __item = await ((IXmlSerializer<Authentication>)parent).DeserializeAsync(xmlReader);
                                            data.Add(__item);
                                            continue;
                                        default:
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                        case XmlNodeType.EndElement:
                            xmlReader.ReadEndElement();
                            return data;
                        default:
                            break;
                    }
                    await xmlReader.SkipAsync();
                }
            }
        }

        // CDASection lists use AvailableSection as the item element name instead of Item, and both
        // directions agree on it. An Item child found on read would be skipped.
        private class CDASectionListSerializer : IXmlSerializer<List<CDASection>>
        {
            private XmlModelObjectSerializer parent;

            public CDASectionListSerializer(XmlModelObjectSerializer parent)
            {
                this.parent = parent;
            }
            
            async Task IXmlSerializer<List<CDASection>>.SerializeAsync(List<CDASection> element, XmlWriter xmlWriter)
            {
                if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
                {
                    xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
                }
                foreach(var __item in element)
                {
                    if (__item != null)
                    {
                        // The CDASection serializer closes each AvailableSection element it is
                        // handed.
                        xmlWriter.WriteStartElement("AvailableSection", NAMESPACE_ShadowSync);
                        await ((IXmlSerializer<CDASection>)parent).SerializeAsync(__item, xmlWriter);
                    }
                }
                xmlWriter.WriteEndElement();
            }

            async Task<List<CDASection>> IXmlSerializer<List<CDASection>>.DeserializeAsync(XmlReader xmlReader)
            {
                var data = new List<CDASection>();
                if (!xmlReader.IsStartElement())
                {
                    throw new InvalidOperationException();
                }
                var isEmpty = xmlReader.IsEmptyElement;
                if (!xmlReader.Read() || isEmpty)
                {
                    return data;
                }
                while(true)
                {
                    switch(xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                        {
                            var namespaceUri = xmlReader.NamespaceURI;
                            var localName = xmlReader.LocalName;
                            switch(namespaceUri)
                            {
                                case NAMESPACE_ShadowSync:
                                    switch (localName)
                                    {
                                        case "AvailableSection":
                                            // Only ShadowSync AvailableSection children become
                                            // list entries; anything else is skipped by SkipAsync.
                                            var __item = await ((IXmlSerializer<CDASection>)parent).DeserializeAsync(xmlReader);
                                            data.Add(__item);
                                            continue;
                                        default:
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                        case XmlNodeType.EndElement:
                            xmlReader.ReadEndElement();
                            return data;
                        default:
                            break;
                    }
                    await xmlReader.SkipAsync();
                }
            }
        }

        private partial class DeviceFolderListSerializer : IXmlSerializer<List<DeviceFolder>>
        {
            /// <summary>
            /// The outer serializer, whose DeviceFolder implementation writes each folder's
            /// contents.
            /// </summary>
            private XmlModelObjectSerializer parent;

            public DeviceFolderListSerializer(XmlModelObjectSerializer parent)
            {
                this.parent = parent;
            }
            
            /// <summary>
            /// Writes each non-null folder as an unqualified Folder element, with no xmlns
            /// declaration, then closes the list element the caller opened. An empty list leaves
            /// that element with no children.
            /// </summary>
            async Task IXmlSerializer<List<DeviceFolder>>.SerializeAsync(List<DeviceFolder> element, XmlWriter xmlWriter)
            {
                foreach(var __item in element)
                {
                    if (__item != null)
                    {
                        // The DeviceFolder serializer fills this Folder element and writes its end
                        // tag, so the loop opens the next one cleanly.
                        xmlWriter.WriteStartElement("Folder", null);
                        await ((IXmlSerializer<DeviceFolder>)parent).SerializeAsync(__item, xmlWriter);
                    }
                }
                xmlWriter.WriteEndElement();
            }
        }
    }
}
