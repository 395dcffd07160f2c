/*
 * Turns ShadowSync visit and order records into XML elements and back, one child element per
 * property, all in the ShadowSync namespace. The serializers assume the caller has already opened
 * the enclosing element. They write only the non-null properties, in a fixed order, and then close
 * that element. The deserializers expect the reader on the enclosing start tag and consume
 * everything through its end tag, so both kinds of calls can be nested. Dates go through the
 * shared rfc3339Serializer, and a visit's Target goes through this same class's EncounterTarget
 * serializer, so all nested values follow the same open-by-caller, close-by-callee contract.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    public partial class XmlModelObjectSerializer : 
        IXmlSerializer<PatientVisit>,
        IXmlSerializer<PatientVisit_WITHPATIENT>,
        IXmlSerializer<PatientOrder>,
        IXmlSerializer<AddressConstruct>,
        IXmlSerializer<UriKeyValueConstruct>,
        IXmlSerializer<DateRangeConstruct>,
        IXmlSerializer<Associate>,
        IXmlSerializer<AssociateType>,
        IXmlSerializer<AdditionalAuthenticator>,
        IXmlSerializer<AuthorGroup>,
        IXmlSerializer<CDASection>,
        IXmlSerializer<CompanySupportInformation>,
        IXmlSerializer<PoolCounts>,
        IXmlSerializer<Ticket>,
        IXmlSerializer<EncounterSearch>,
        IXmlSerializer<LocationResource>,
        IXmlSerializer<ProgramVersion>,
        IXmlSerializer<CorrectionItem>,
        IXmlSerializer<CompanyClientRelationship>,
        IXmlSerializer<CompanyUserSettings>,
        IXmlSerializer<Company>,
        IXmlSerializer<ClientSettings>,
        IXmlSerializer<ClientUserSettings>,
        IXmlSerializer<Encounter>,
        IXmlSerializer<EncounterTarget>,
        IXmlSerializer<PatientLetter>,
        IXmlSerializer<FeedbackCounts>,
        IXmlSerializer<AccountLink>,
        IXmlSerializer<TranscriptionCounts>,
        IXmlSerializer<TranscriptionReportSearch>,
        IXmlSerializer<TranscriptionReportEntry>,
        IXmlSerializer<TranscriptionLogSearch>,
        IXmlSerializer<TranscriptionLogEntry>,
        IXmlSerializer<DocumentTypeGroup>,
        IXmlSerializer<DocumentTypeSettings>,
        IXmlSerializer<ProblemListCategory>,
        IXmlSerializer<Authentication>,
        IXmlSerializer<Attestation>,
        IXmlSerializer<TranscriptionAppends>,
        IXmlSerializer<DictationTemplateInfo>,
        IXmlSerializer<DocumentTemplateInfo>,
        IXmlSerializer<QARatingSettings>,
        IXmlSerializer<QAFeedbackRating>,
        IXmlSerializer<QACategory>,
        IXmlSerializer<OptionalVariable>,
        IXmlSerializer<PoolSettings>,
        IXmlSerializer<QAProgram>,
        IXmlSerializer<QARating>,
        IXmlSerializer<Resource>,
        IXmlSerializer<UserFieldsConstruct>,
        IXmlSerializer<NameConstruct>,
        IXmlSerializer<Appointment>,
        IXmlSerializer<AppointmentSearch>,
        IXmlSerializer<Checkout>,
        IXmlSerializer<ClientLabels>,
        IXmlSerializer<Patient>,
        IXmlSerializer<PasswordComplexitySettings>,
        IXmlSerializer<Transcription>,
        IXmlSerializer<TranscriptionSearch>,
        IXmlSerializer<TranscriptionTag>,
        IXmlSerializer<CDAOptions>,
        IXmlSerializer<WorkflowFolder>,
        IXmlSerializer<WorkItemLogEntry>,
        IXmlSerializer<WorkItem>,
        IXmlSerializer<Client>,
        IXmlSerializer<ClientUser>,
        IXmlSerializer<CompanyUser>,
        IXmlSerializer<CompanyUserContactInfo>,
        IXmlSerializer<DocumentType>,
        IXmlSerializer<Location>,
        IXmlSerializer<Emulation>,
        IXmlSerializer<EmulationPrompt>,
        IXmlSerializer<EmulationListenPrompt>,
        IXmlSerializer<DictationInfo>,
        IXmlSerializer<DictationOrderInfo>,
        IXmlSerializer<Program>,
        IXmlSerializer<TicketAttachment>,
        IXmlSerializer<DocumentServiceJob>,
        IXmlSerializer<Device>,
        IXmlSerializer<DeviceFolder>,
        IXmlSerializer<DeviceFolderConfigurationOption>,
        IXmlSerializer<Notification>,
        IXmlSerializer<ClientSupportInformation>,
        IXmlSerializer<WorkflowSearch>,
        IXmlSerializer<UserAppointmentSearch>,
        IXmlSerializer<AddressConfiguration>,
        IXmlSerializer<ClientUserContactInfo>,
        IXmlSerializer<InTouchUser>,
        IXmlSerializer<LatentInformation>,
        IXmlSerializer<DictationLatents>
    {
        // Builds a PatientVisit from the element the reader is positioned on, matching child
        // elements by local name in any order. It returns only after the enclosing end tag has
        // been consumed, leaving the reader on whatever follows, which is what lets a caller read
        // the next sibling straight away.
        async Task<PatientVisit> IXmlSerializer<PatientVisit>.DeserializeAsync(XmlReader xmlReader)
        {
            // Created before any checks so that an empty element still yields an object whose
            // properties all keep the values a new PatientVisit starts with.
            var retVal = new PatientVisit();

            // Precondition: the reader must be on a start tag; IsStartElement also moves past any
            // whitespace or comments in front of it, and anything else is rejected with
            // InvalidOperationException.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            
            // Captured before Read, because once the reader has moved it reports on the next node,
            // not on this start tag.
            var isEmptyElement = xmlReader.IsEmptyElement;

            // For a self-closing tag such as <Visit/> there are no children and no separate end
            // tag, so the Read that stepped past it is all the consuming needed. For
            // <Visit></Visit>, Read lands on the end tag and the loop's EndElement case consumes
            // it.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return retVal;
            }

            // Each pass consumes at least one node, either a whole child element or a skipped
            // node, so the loop only ends at the end tag of the visit element or through an
            // exception from the reader.
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            // Elements from other namespaces are never mapped to properties, even
                            // if their local name matches one of the cases below.
                            if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
                            {
                                // A repeated element simply overwrites the earlier value, so the
                                // last occurrence wins. A property whose element never appears
                                // keeps its initial value rather than being set to null.
                                switch (xmlReader.LocalName)
                                {
                                    // Each ReadElementContent call reads the whole element, start
                                    // tag through end tag, so the reader is already on the next
                                    // sibling when the switch breaks.
                                    case "Id":
                                        retVal.Id = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Type":
                                        retVal.Type = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Location":
                                        retVal.Location = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Patient":
                                        retVal.Patient = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "AppointmentDate":
                                        // The reader is handed over while still on the
                                        // AppointmentDate start tag, and the date serializer is
                                        // left to consume that element.
                                        retVal.AppointmentDate = await rfc3339Serializer.DeserializeAsync(xmlReader);
                                        break;
                                    case "Description":
                                        // ReadElementContentAsString throws XmlException if the
                                        // element holds child elements, so the string fields must
                                        // carry text only. An empty element reads back as an empty
                                        // string, not null.
                                        retVal.Description = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "OrderNumber":
                                        retVal.OrderNumber = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField1":
                                        retVal.UserField1 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField2":
                                        retVal.UserField2 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField3":
                                        retVal.UserField3 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField4":
                                        retVal.UserField4 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField5":
                                        retVal.UserField5 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AdmitDate":
                                        retVal.AdmitDate = await rfc3339Serializer.DeserializeAsync(xmlReader);
                                        break;
                                    case "DischargeDate":
                                        retVal.DischargeDate = await rfc3339Serializer.DeserializeAsync(xmlReader);
                                        break;
                                    case "AccountNumber":
                                        retVal.AccountNumber = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Room":
                                        retVal.Room = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Bed":
                                        retVal.Bed = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Floor":
                                        retVal.Floor = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Facility":
                                        retVal.Facility = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientLocation":
                                        retVal.PatientLocation = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientClass":
                                        retVal.PatientClass = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientType":
                                        retVal.PatientType = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "ReferringPhysician":
                                        retVal.ReferringPhysician = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AttendingPhysician":
                                        retVal.AttendingPhysician = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "ConsultingPhysician":
                                        retVal.ConsultingPhysician = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AdmittingPhysician":
                                        retVal.AdmittingPhysician = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PrimaryCarePhysician":
                                        retVal.PrimaryCarePhysician = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AppointmentStatusID":
                                        retVal.AppointmentStatusID = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AppointmentClientCode":
                                        retVal.AppointmentClientCode = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "DictationCount":
                                        // Counts are read through the nullable Int32 helper rather
                                        // than as strings, matching the writer, which emits them
                                        // only when they have a value.
                                        retVal.DictationCount = xmlReader.ReadElementContentAsNullableInt32();
                                        break;
                                    case "TranscriptionCount":
                                        retVal.TranscriptionCount = xmlReader.ReadElementContentAsNullableInt32();
                                        break;
                                    case "ScheduleResource":
                                        retVal.ScheduleResource = xmlReader.ReadElementContentAsUri();
                                        break;
                                    default:
                                        // Unknown names in the ShadowSync namespace are skipped
                                        // with their whole subtree, so added elements from a newer
                                        // writer do not break reading.
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                            }
                            else
                            {
                                // Foreign-namespace elements are stepped over in the same way,
                                // subtree included.
                                await xmlReader.SkipAsync();
                            }
                        }
                        break;
                    // Because every child element is consumed in full, the only end tag the loop
                    // can reach is the visit element's own.
                    case XmlNodeType.EndElement:
                        {
                            // Moving past the end tag here completes the contract that the
                            // deserializer owns the whole element, including its closing tag.
                            xmlReader.ReadEndElement();
                        }
                        return retVal;
                    default:
                        {
                            // Text, whitespace, comments and processing instructions between
                            // children carry no data here. SkipAsync moves past them one node at a
                            // time.
                            await xmlReader.SkipAsync();
                        }
                        break;
                }
            }
        }
        
        // Writes the content of a PatientVisit_WITHPATIENT into an element the caller has already
        // started, then closes that element itself. The child order here is the order a reader
        // sees, though the deserializer accepts any order.
        async Task IXmlSerializer<PatientVisit_WITHPATIENT>.SerializeAsync(PatientVisit_WITHPATIENT element, XmlWriter xmlWriter)
        {
            // The namespace declaration is written as an attribute, so it is only valid while the
            // caller's start tag is still open. It must stay before the first child element, and
            // it is added only when no prefix is already bound, so nested calls do not repeat it.
            if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }
            
            // Uri-valued properties are written through ToString and passed through
            // RemoveInvalidXmlCharacters; a null reference omits the element entirely, and reading
            // back then leaves the property at its initial value.
            if (null != element.Id)
            {
                xmlWriter.WriteElementString("Id", NAMESPACE_ShadowSync, element.Id.ToString().RemoveInvalidXmlCharacters());
            }

            if (null != element.Type)
            {
                xmlWriter.WriteElementString("Type", NAMESPACE_ShadowSync, element.Type.ToString().RemoveInvalidXmlCharacters());
            }

            if (null != element.Location)
            {
                xmlWriter.WriteElementString("Location", NAMESPACE_ShadowSync, element.Location.ToString().RemoveInvalidXmlCharacters());
            }

            if (null != element.Patient)
            {
                xmlWriter.WriteElementString("Patient", NAMESPACE_ShadowSync, element.Patient.ToString().RemoveInvalidXmlCharacters());
            }

            // No WriteEndElement follows the date; closing the AppointmentDate element is left to
            // the rfc3339Serializer call, the same contract this method keeps for its own element.
            if (element.AppointmentDate != null)
            {
                xmlWriter.WriteStartElement("AppointmentDate", NAMESPACE_ShadowSync);
                await rfc3339Serializer.SerializeAsync(element.AppointmentDate, xmlWriter);
            }

            // Only null suppresses a string element. An empty string still writes an element, and
            // the reader returns it as an empty string, so null and empty stay distinct across a
            // round trip.
            if (element.Description != null)
            {
                xmlWriter.WriteElementString("Description", NAMESPACE_ShadowSync, element.Description.RemoveInvalidXmlCharacters());
            }

            if (element.OrderNumber != null)
            {
                xmlWriter.WriteElementString("OrderNumber", NAMESPACE_ShadowSync, element.OrderNumber.RemoveInvalidXmlCharacters());
            }

            if (element.UserField1 != null)
            {
                xmlWriter.WriteElementString("UserField1", NAMESPACE_ShadowSync, element.UserField1.RemoveInvalidXmlCharacters());
            }

            if (element.UserField2 != null)
            {
                xmlWriter.WriteElementString("UserField2", NAMESPACE_ShadowSync, element.UserField2.RemoveInvalidXmlCharacters());
            }

            if (element.UserField3 != null)
            {
                xmlWriter.WriteElementString("UserField3", NAMESPACE_ShadowSync, element.UserField3.RemoveInvalidXmlCharacters());
            }

            if (element.UserField4 != null)
            {
                xmlWriter.WriteElementString("UserField4", NAMESPACE_ShadowSync, element.UserField4.RemoveInvalidXmlCharacters());
            }

            if (element.UserField5 != null)
            {
                xmlWriter.WriteElementString("UserField5", NAMESPACE_ShadowSync, element.UserField5.RemoveInvalidXmlCharacters());
            }

            // Same open-here, close-in-callee pattern as AppointmentDate; the order of AdmitDate
            // before DischargeDate matches the reader's case list.
            if (element.AdmitDate != null)
            {
                xmlWriter.WriteStartElement("AdmitDate", NAMESPACE_ShadowSync);
                await rfc3339Serializer.SerializeAsync(element.AdmitDate, xmlWriter);
            }

            if (element.DischargeDate != null)
            {
                xmlWriter.WriteStartElement("DischargeDate", NAMESPACE_ShadowSync);
                await rfc3339Serializer.SerializeAsync(element.DischargeDate, xmlWriter);
            }

            if (element.AccountNumber != null)
            {
                xmlWriter.WriteElementString("AccountNumber", NAMESPACE_ShadowSync, element.AccountNumber.RemoveInvalidXmlCharacters());
            }

            if (element.Room != null)
            {
                xmlWriter.WriteElementString("Room", NAMESPACE_ShadowSync, element.Room.RemoveInvalidXmlCharacters());
            }

            if (element.Bed != null)
            {
                xmlWriter.WriteElementString("Bed", NAMESPACE_ShadowSync, element.Bed.RemoveInvalidXmlCharacters());
            }

            if (element.Floor != null)
            {
                xmlWriter.WriteElementString("Floor", NAMESPACE_ShadowSync, element.Floor.RemoveInvalidXmlCharacters());
            }

            if (element.Facility != null)
            {
                xmlWriter.WriteElementString("Facility", NAMESPACE_ShadowSync, element.Facility.RemoveInvalidXmlCharacters());
            }

            if (element.PatientLocation != null)
            {
                xmlWriter.WriteElementString("PatientLocation", NAMESPACE_ShadowSync, element.PatientLocation.RemoveInvalidXmlCharacters());
            }

            if (element.PatientClass != null)
            {
                xmlWriter.WriteElementString("PatientClass", NAMESPACE_ShadowSync, element.PatientClass.RemoveInvalidXmlCharacters());
            }

            if (element.PatientType != null)
            {
                xmlWriter.WriteElementString("PatientType", NAMESPACE_ShadowSync, element.PatientType.RemoveInvalidXmlCharacters());
            }

            if (element.ReferringPhysician != null)
            {
                xmlWriter.WriteElementString("ReferringPhysician", NAMESPACE_ShadowSync, element.ReferringPhysician.RemoveInvalidXmlCharacters());
            }

            if (element.AttendingPhysician != null)
            {
                xmlWriter.WriteElementString("AttendingPhysician", NAMESPACE_ShadowSync, element.AttendingPhysician.RemoveInvalidXmlCharacters());
            }

            if (element.ConsultingPhysician != null)
            {
                xmlWriter.WriteElementString("ConsultingPhysician", NAMESPACE_ShadowSync, element.ConsultingPhysician.RemoveInvalidXmlCharacters());
            }

            if (element.AdmittingPhysician != null)
            {
                xmlWriter.WriteElementString("AdmittingPhysician", NAMESPACE_ShadowSync, element.AdmittingPhysician.RemoveInvalidXmlCharacters());
            }

            if (element.PrimaryCarePhysician != null)
            {
                xmlWriter.WriteElementString("PrimaryCarePhysician", NAMESPACE_ShadowSync, element.PrimaryCarePhysician.RemoveInvalidXmlCharacters());
            }

            if (element.AppointmentStatusID != null)
            {
                xmlWriter.WriteElementString("AppointmentStatusID", NAMESPACE_ShadowSync, element.AppointmentStatusID.RemoveInvalidXmlCharacters());
            }

            if (element.AppointmentClientCode != null)
            {
                xmlWriter.WriteElementString("AppointmentClientCode", NAMESPACE_ShadowSync, element.AppointmentClientCode.RemoveInvalidXmlCharacters());
            }

            // Counts are nullable integers. HasValue decides whether the element appears, so a
            // count of zero is still written, as "0".
            if (element.DictationCount != null)
            {
                // The integer text is written without RemoveInvalidXmlCharacters, unlike the
                // string properties.
                xmlWriter.WriteElementString("DictationCount", NAMESPACE_ShadowSync, element.DictationCount.Value.ToString());
            }

            if (element.TranscriptionCount != null)
            {
                xmlWriter.WriteElementString("TranscriptionCount", NAMESPACE_ShadowSync, element.TranscriptionCount.Value.ToString());
            }

            // ScheduleResource is the last property shared with PatientVisit; only Target follows
            // it.
            if (null != element.ScheduleResource)
            {
                xmlWriter.WriteElementString("ScheduleResource", NAMESPACE_ShadowSync, element.ScheduleResource.ToString().RemoveInvalidXmlCharacters());
            }

            // The nested target is written last, after all the flat properties.
            if (element.Target != null)
            {
                // Only the start tag is written here; the EncounterTarget serializer fills it in
                // and is expected to close it, the same way this method closes the element its own
                // caller opened.
                xmlWriter.WriteStartElement("Target", NAMESPACE_ShadowSync);
                // The explicit interface implementations are reachable only through the interface,
                // hence the cast on this to pick the EncounterTarget overload.
                await ((IXmlSerializer<EncounterTarget>)this).SerializeAsync(element.Target, xmlWriter);
            }

            // Closes the element the caller opened, not one opened in this method; every nested
            // start written above has already been closed by its callee by this point.
            xmlWriter.WriteEndElement();
        }
        
        // Same reading loop and edge cases as the PatientVisit deserializer, with one more
        // recognised child, Target, which holds a nested EncounterTarget. An empty or self-closing
        // element returns an object with Target and every other property still at its initial
        // value.
        async Task<PatientVisit_WITHPATIENT> IXmlSerializer<PatientVisit_WITHPATIENT>.DeserializeAsync(XmlReader xmlReader)
        {
            var retVal = new PatientVisit_WITHPATIENT();

            // Same precondition: the reader must be on a start tag, or InvalidOperationException
            // is thrown.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            
            // Read before the reader moves, for the same reason as in the PatientVisit
            // deserializer.
            var isEmptyElement = xmlReader.IsEmptyElement;

            // Returns early for a self-closing element or when Read finds nothing more, without
            // entering the loop.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return retVal;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            // Only ShadowSync-namespace children are mapped; anything else is
                            // skipped below, subtree included.
                            if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Id":
                                        retVal.Id = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Type":
                                        retVal.Type = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Location":
                                        retVal.Location = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Patient":
                                        retVal.Patient = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "AppointmentDate":
                                        // The reader is on the AppointmentDate start tag and the
                                        // date serializer consumes the element; AdmitDate and
                                        // DischargeDate below work the same way.
                                        retVal.AppointmentDate = await rfc3339Serializer.DeserializeAsync(xmlReader);
                                        break;
                                    case "Description":
                                        retVal.Description = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "OrderNumber":
                                        retVal.OrderNumber = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField1":
                                        retVal.UserField1 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField2":
                                        retVal.UserField2 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField3":
                                        retVal.UserField3 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField4":
                                        retVal.UserField4 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "UserField5":
                                        retVal.UserField5 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AdmitDate":
                                        retVal.AdmitDate = await rfc3339Serializer.DeserializeAsync(xmlReader);
                                        break;
                                    case "DischargeDate":
                                        retVal.DischargeDate = await rfc3339Serializer.DeserializeAsync(xmlReader);
                                        break;
                                    case "AccountNumber":
                                        retVal.AccountNumber = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Room":
                                        retVal.Room = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Bed":
                                        retVal.Bed = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Floor":
                                        retVal.Floor = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Facility":
                                        retVal.Facility = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientLocation":
                                        retVal.PatientLocation = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientClass":
                                        retVal.PatientClass = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientType":
                                        retVal.PatientType = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "ReferringPhysician":
                                        retVal.ReferringPhysician = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AttendingPhysician":
                                        retVal.AttendingPhysician = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "ConsultingPhysician":
                                        retVal.ConsultingPhysician = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AdmittingPhysician":
                                        retVal.AdmittingPhysician = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PrimaryCarePhysician":
                                        retVal.PrimaryCarePhysician = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AppointmentStatusID":
                                        retVal.AppointmentStatusID = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AppointmentClientCode":
                                        retVal.AppointmentClientCode = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "DictationCount":
                                        // Read with the nullable Int32 helper, mirroring the
                                        // writer, which emits counts only when they have a value.
                                        retVal.DictationCount = xmlReader.ReadElementContentAsNullableInt32();
                                        break;
                                    case "TranscriptionCount":
                                        retVal.TranscriptionCount = xmlReader.ReadElementContentAsNullableInt32();
                                        break;
                                    case "ScheduleResource":
                                        retVal.ScheduleResource = xmlReader.ReadElementContentAsUri();
                                        break;
                                    // The nested deserializer is entered on the Target start tag
                                    // and consumes it through its end tag, exactly as this method
                                    // does for its own element, so the reader is left on the next
                                    // sibling.
                                    case "Target":
                                        // Cast on this as in the serializer, since the
                                        // EncounterTarget methods are explicit interface
                                        // implementations.
                                        retVal.Target = await ((IXmlSerializer<EncounterTarget>)this).DeserializeAsync(xmlReader);
                                        break;
                                    default:
                                        // Unknown ShadowSync elements are skipped with their
                                        // subtree, as in the PatientVisit deserializer.
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                            }
                            else
                            {
                                await xmlReader.SkipAsync();
                            }
                        }
                        break;
                    // The only end tag reachable here is this element's own, because every child
                    // was consumed whole.
                    case XmlNodeType.EndElement:
                        {
                            // Consuming the end tag leaves the reader positioned after this
                            // element for the caller.
                            xmlReader.ReadEndElement();
                        }
                        return retVal;
                    default:
                        {
                            // Non-element nodes between children are stepped over one at a time.
                            await xmlReader.SkipAsync();
                        }
                        break;
                }
            }
        }
        
        // Writes a PatientOrder's properties into an element the caller has already started and
        // then closes it, under the same contract as the visit serializer. Each property is
        // written only when non-null.
        async Task IXmlSerializer<PatientOrder>.SerializeAsync(PatientOrder element, XmlWriter xmlWriter)
        {
            // Must come before any child element, while the caller's start tag is still open, and
            // only when the ShadowSync prefix is not already in scope.
            if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }
            
            // The three Uri references, Id, Patient and Appointment, come first and are written
            // through ToString.
            if (null != element.Id)
            {
                xmlWriter.WriteElementString("Id", NAMESPACE_ShadowSync, element.Id.ToString().RemoveInvalidXmlCharacters());
            }

            if (null != element.Patient)
            {
                xmlWriter.WriteElementString("Patient", NAMESPACE_ShadowSync, element.Patient.ToString().RemoveInvalidXmlCharacters());
            }

            if (null != element.Appointment)
            {
                xmlWriter.WriteElementString("Appointment", NAMESPACE_ShadowSync, element.Appointment.ToString().RemoveInvalidXmlCharacters());
            }

            // String fields are cleaned with RemoveInvalidXmlCharacters. An empty string still
            // produces an element; only null omits it.
            if (element.AccountNumber != null)
            {
                xmlWriter.WriteElementString("AccountNumber", NAMESPACE_ShadowSync, element.AccountNumber.RemoveInvalidXmlCharacters());
            }

            if (element.OrderNumber != null)
            {
                xmlWriter.WriteElementString("OrderNumber", NAMESPACE_ShadowSync, element.OrderNumber.RemoveInvalidXmlCharacters());
            }

            if (element.AccessionNumber != null)
            {
                xmlWriter.WriteElementString("AccessionNumber", NAMESPACE_ShadowSync, element.AccessionNumber.RemoveInvalidXmlCharacters());
            }

            if (element.OrderStatusCode != null)
            {
                xmlWriter.WriteElementString("OrderStatusCode", NAMESPACE_ShadowSync, element.OrderStatusCode.RemoveInvalidXmlCharacters());
            }

            // Both dates are opened here and left to the rfc3339Serializer to fill and close;
            // DateObserved is written before DateRequested.
            if (element.DateObserved != null)
            {
                xmlWriter.WriteStartElement("DateObserved", NAMESPACE_ShadowSync);
                await rfc3339Serializer.SerializeAsync(element.DateObserved, xmlWriter);
            }

            if (element.DateRequested != null)
            {
                xmlWriter.WriteStartElement("DateRequested", NAMESPACE_ShadowSync);
                await rfc3339Serializer.SerializeAsync(element.DateRequested, xmlWriter);
            }

            // ItemCode, Description and Notes follow the dates, and the five user fields come
            // after them, in numeric order.
            if (element.ItemCode != null)
            {
                xmlWriter.WriteElementString("ItemCode", NAMESPACE_ShadowSync, element.ItemCode.RemoveInvalidXmlCharacters());
            }

            if (element.Description != null)
            {
                xmlWriter.WriteElementString("Description", NAMESPACE_ShadowSync, element.Description.RemoveInvalidXmlCharacters());
            }

            if (element.Notes != null)
            {
                xmlWriter.WriteElementString("Notes", NAMESPACE_ShadowSync, element.Notes.RemoveInvalidXmlCharacters());
            }

            if (element.UserField1 != null)
            {
                xmlWriter.WriteElementString("UserField1", NAMESPACE_ShadowSync, element.UserField1.RemoveInvalidXmlCharacters());
            }

            if (element.UserField2 != null)
            {
                xmlWriter.WriteElementString("UserField2", NAMESPACE_ShadowSync, element.UserField2.RemoveInvalidXmlCharacters());
            }

            if (element.UserField3 != null)
            {
                xmlWriter.WriteElementString("UserField3", NAMESPACE_ShadowSync, element.UserField3.RemoveInvalidXmlCharacters());
            }

            if (element.UserField4 != null)
            {
                xmlWriter.WriteElementString("UserField4", NAMESPACE_ShadowSync, element.UserField4.RemoveInvalidXmlCharacters());
            }

            if (element.UserField5 != null)
            {
                xmlWriter.WriteElementString("UserField5", NAMESPACE_ShadowSync, element.UserField5.RemoveInvalidXmlCharacters());
            }

            // OrderingPhysician is the last child; nothing nested follows it.
            if (element.OrderingPhysician != null)
            {
                xmlWriter.WriteElementString("OrderingPhysician", NAMESPACE_ShadowSync, element.OrderingPhysician.RemoveInvalidXmlCharacters());
            }

            // Closes the caller's element, which must still be open when this method is called.
            xmlWriter.WriteEndElement();
        }
    }
}
