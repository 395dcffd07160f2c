#pragma warning disable CS0168

using System;
using System.Xml;
using System.Threading.Tasks;
using Solridex.Core;
using Solridex.ShadowSync.Model;

namespace Solridex.ShadowSync.Model.Serializers
{
    /// <summary>XmlModelObjectSerializer</summary>
    public partial class XmlModelObjectSerializer:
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
        IXmlSerializer<PatientVisit>,
        IXmlSerializer<PatientVisit_WITHPATIENT>,
        IXmlSerializer<PatientOrder>,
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

        // Explicit interface implementation, so it is reached only through an
        // IXmlSerializer<Emulation> reference. It expects the reader at or before the Emulation
        // start element and returns with the reader just past its end tag, which lets a parent
        // loop like this one carry on after a nested call. SkipAsync needs a reader created with
        // XmlReaderSettings.Async set to true; otherwise it throws InvalidOperationException.
        async Task<Emulation> IXmlSerializer<Emulation>.DeserializeAsync(XmlReader xmlReader)
        {
        	// Created up front so that an empty or truncated element still yields an object, with
        	// every property left at its default.
        	var data = new Emulation();
        	// IsStartElement first moves past whitespace, comments and processing instructions;
        	// landing on text or an end tag means the reader was positioned wrongly, so this
        	// throws rather than returning a blank object.
        	if (!xmlReader.IsStartElement())
        		throw new InvalidOperationException();
        	// Captured before Read because Read moves off the element, and IsEmptyElement would
        	// then describe the next node. For a self-closing <Emulation/> this is true, so the
        	// method returns right after stepping past that tag with nothing left to consume.
        	var isEmpty = xmlReader.IsEmptyElement;
        	// Read returning false means the stream ended right after the start tag; the
        	// still-empty object is returned instead of throwing.
        	if (!xmlReader.Read() || isEmpty)
        		return data;
        	// Each branch either consumes a whole node or returns, so the loop needs no Read of
        	// its own. Example: <Emulation><EmulationId>7</EmulationId><x:Other/></Emulation> sets
        	// EmulationId to 7, and the content read moves to the next node. The loop then skips
        	// the foreign element, reaches the end tag and returns.
        	while (true)
        	{
        		switch (xmlReader.NodeType)
        		{
					case XmlNodeType.Element:
						// Only children in the ShadowSync namespace are mapped; an element with a
						// matching local name in another namespace is skipped whole. Child order
						// does not matter, and if a name appears twice the later value overwrites
						// the earlier one.
						if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
						{
							switch (xmlReader.LocalName)
							{
								case "EmulationId":
									// The ReadElementContentAs calls read the text and leave the
									// reader on the node after this child's end tag, which is why
									// each case only breaks and the loop goes on.
									data.EmulationId = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "Description":
									data.Description = xmlReader.ReadElementContentAsString();
									break;
								case "KeyHearInfo":
									data.KeyHearInfo = xmlReader.ReadElementContentAsString();
									break;
								case "KeyRecord":
									data.KeyRecord = xmlReader.ReadElementContentAsString();
									break;
								case "KeyPlay":
									data.KeyPlay = xmlReader.ReadElementContentAsString();
									break;
								case "KeyStop":
									data.KeyStop = xmlReader.ReadElementContentAsString();
									break;
								case "KeyRewind":
									data.KeyRewind = xmlReader.ReadElementContentAsString();
									break;
								case "KeyFastForward":
									data.KeyFastForward = xmlReader.ReadElementContentAsString();
									break;
								case "KeyInsert":
									data.KeyInsert = xmlReader.ReadElementContentAsString();
									break;
								case "KeyToStart":
									data.KeyToStart = xmlReader.ReadElementContentAsString();
									break;
								case "KeyToEnd":
									data.KeyToEnd = xmlReader.ReadElementContentAsString();
									break;
								case "KeyHelp":
									data.KeyHelp = xmlReader.ReadElementContentAsString();
									break;
								case "KeyCancel":
									data.KeyCancel = xmlReader.ReadElementContentAsString();
									break;
								case "KeyDone":
									data.KeyDone = xmlReader.ReadElementContentAsString();
									break;
								case "KeyCommand":
									data.KeyCommand = xmlReader.ReadElementContentAsString();
									break;
								case "KeyA":
									data.KeyA = xmlReader.ReadElementContentAsString();
									break;
								case "KeyB":
									data.KeyB = xmlReader.ReadElementContentAsString();
									break;
								case "KeyC":
									data.KeyC = xmlReader.ReadElementContentAsString();
									break;
								case "KeyD":
									data.KeyD = xmlReader.ReadElementContentAsString();
									break;
								case "KeyInsertMode":
									data.KeyInsertMode = xmlReader.ReadElementContentAsString();
									break;
								case "KeyOverwrite":
									data.KeyOverwrite = xmlReader.ReadElementContentAsString();
									break;
								case "KeyPending":
									data.KeyPending = xmlReader.ReadElementContentAsString();
									break;
								case "KeyNextPatient":
									data.KeyNextPatient = xmlReader.ReadElementContentAsString();
									break;
								case "UseWorkType":
									data.UseWorkType = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "UsePatientID":
									data.UsePatientID = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "RequireWorkType":
									data.RequireWorkType = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "ExtraPrompt":
									data.ExtraPrompt = xmlReader.ReadElementContentAsString();
									break;
								case "ExtraPromptTag":
									data.ExtraPromptTag = xmlReader.ReadElementContentAsString();
									break;
								case "UseLocation":
									data.UseLocation = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "IsDictationReviewEnabled":
									data.IsDictationReviewEnabled = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "WorkTypeSort":
									data.WorkTypeSort = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "LocationSort":
									data.LocationSort = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "PatientIDSort":
									data.PatientIDSort = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "ExtraPromptSort":
									data.ExtraPromptSort = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "DefaultRecordingMethod":
									// Handed to the recordingMethodSerializer field with the
									// reader still on the DefaultRecordingMethod start tag. That
									// serializer must consume the element through its end tag, or
									// this loop would see the wrong node next.
									data.DefaultRecordingMethod = await recordingMethodSerializer.DeserializeAsync(xmlReader);
									break;
								case "MenuDelaySeconds":
									data.MenuDelaySeconds = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "IsMenuBeepEnabled":
									data.IsMenuBeepEnabled = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "KeyContinuousRewind":
									data.KeyContinuousRewind = xmlReader.ReadElementContentAsString();
									break;
								case "KeyContinuousFastForward":
									data.KeyContinuousFastForward = xmlReader.ReadElementContentAsString();
									break;
								case "RewindSeconds":
									data.RewindSeconds = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "FastForwardSeconds":
									data.FastForwardSeconds = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "IsMenuEnabled":
									data.IsMenuEnabled = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "IsStopPromptEnabled":
									data.IsStopPromptEnabled = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "MinimumToneLengthMilliseconds":
									data.MinimumToneLengthMilliseconds = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "StopOnAllTones":
									data.StopOnAllTones = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "PlayReceiptCode":
									data.PlayReceiptCode = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "PromptForListenLocation":
									data.PromptForListenLocation = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "RecordingSilenceSeconds":
									data.RecordingSilenceSeconds = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "RecordingTrimSilence":
									data.RecordingTrimSilence = xmlReader.ReadElementContentAsNullableBoolean();
									break;
								case "RecordingGainControl":
									data.RecordingGainControl = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "RecordingVolume":
									data.RecordingVolume = xmlReader.ReadElementContentAsNullableInt32();
									break;
								// Child names this switch does not know are skipped with their
								// whole subtree, so unexpected elements are tolerated rather than
								// failing the read.
								default:
									await xmlReader.SkipAsync();
									break;
							}
						}
						else
							await xmlReader.SkipAsync();
						// Returns to the top of the while loop; the break statements above only
						// leave the inner switch.
						continue;
					case XmlNodeType.EndElement:
						// Consumes the Emulation end tag itself so the caller finds the reader on
						// the following node.
						xmlReader.ReadEndElement();
						return data;
					default:
						// Text, whitespace, comments and similar nodes between children are
						// stepped over one at a time, so any non-whitespace text placed directly
						// inside Emulation is dropped.
						await xmlReader.SkipAsync();
						continue;
				}
			}
		}

        // Writes the EmulationPrompt fields as child elements of an element the caller has already
        // started, and leaves that element open for the caller to close. Because it may add an
        // xmlns attribute, it must be called before any content is written to that element, while
        // attributes are still allowed.
        async Task IXmlSerializer<EmulationPrompt>.SerializeAsync(EmulationPrompt element, XmlWriter xmlWriter)
        {
        	// When no prefix is bound to the namespace in scope, it is declared as
        	// xmlns:ShadowSync on the current element so the children below are written under that
        	// prefix; when an ancestor already declared it, nothing is added.
        	if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
				xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
			// Null properties are left out entirely; the reader then leaves them at their defaults
			// because it only assigns properties for elements it finds.
			if (element.EmulationId != null)
			{
				xmlWriter.WriteElementString("EmulationId", NAMESPACE_ShadowSync, element.EmulationId.Value.ToString());
			}
			if (element.EmulationPromptId != null)
			{
				xmlWriter.WriteElementString("EmulationPromptId", NAMESPACE_ShadowSync, element.EmulationPromptId.Value.ToString());
			}
			if (element.Name != null)
			{
				// Strings pass through RemoveInvalidXmlCharacters before writing; whatever it
				// returns is what a later read gets back, so the round trip reproduces the
				// original only when the text was left unchanged.
				xmlWriter.WriteElementString("Name", NAMESPACE_ShadowSync, element.Name.RemoveInvalidXmlCharacters());
			}
			if (element.TagName != null)
			{
				xmlWriter.WriteElementString("TagName", NAMESPACE_ShadowSync, element.TagName.RemoveInvalidXmlCharacters());
			}
			if (element.SortOrder != null)
			{
				xmlWriter.WriteElementString("SortOrder", NAMESPACE_ShadowSync, element.SortOrder.Value.ToString());
			}
			// Unlike the fields above, the prompt type element has no null check, so it is always
			// written; its content comes from emulationPromptTypeSerializer, which writes into the
			// open element before it is closed here.
			xmlWriter.WriteStartElement("EmulationPromptType", NAMESPACE_ShadowSync);
			await emulationPromptTypeSerializer.SerializeAsync(element.EmulationPromptType, xmlWriter);
			xmlWriter.WriteEndElement();
		}

        // Matches the writer above and uses the same loop as the Emulation reader: the same
        // start-element check, empty-element shortcut and end-tag handling.
        async Task<EmulationPrompt> IXmlSerializer<EmulationPrompt>.DeserializeAsync(XmlReader xmlReader)
        {
        	var data = new EmulationPrompt();
        	if (!xmlReader.IsStartElement())
        		throw new InvalidOperationException();
        	var isEmpty = xmlReader.IsEmptyElement;
        	// For <EmulationPrompt/> this returns an object with none of the six mapped properties
        	// set.
        	if (!xmlReader.Read() || isEmpty)
        		return data;
        	while (true)
        	{
        		switch (xmlReader.NodeType)
        		{
					case XmlNodeType.Element:
						if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
						{
							switch (xmlReader.LocalName)
							{
								case "EmulationId":
									data.EmulationId = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "EmulationPromptId":
									data.EmulationPromptId = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "Name":
									data.Name = xmlReader.ReadElementContentAsString();
									break;
								case "TagName":
									data.TagName = xmlReader.ReadElementContentAsString();
									break;
								case "SortOrder":
									data.SortOrder = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "EmulationPromptType":
									// The nested serializer receives the reader on the
									// EmulationPromptType start tag, the element the writer opens
									// around it, and must leave the reader past that element's end
									// tag.
									data.EmulationPromptType = await emulationPromptTypeSerializer.DeserializeAsync(xmlReader);
									break;
								default:
									await xmlReader.SkipAsync();
									break;
							}
						}
						else
							await xmlReader.SkipAsync();
						continue;
					case XmlNodeType.EndElement:
						xmlReader.ReadEndElement();
						return data;
					default:
						await xmlReader.SkipAsync();
						continue;
				}
			}
		}

        // Same layout as the EmulationPrompt writer, except that the second id is
        // EmulationListenPromptId; the prompt type goes under the same EmulationPromptType element
        // name, which is the name the matching reader below looks for.
        async Task IXmlSerializer<EmulationListenPrompt>.SerializeAsync(EmulationListenPrompt element, XmlWriter xmlWriter)
        {
        	if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
				xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
			if (element.EmulationId != null)
			{
				xmlWriter.WriteElementString("EmulationId", NAMESPACE_ShadowSync, element.EmulationId.Value.ToString());
			}
			if (element.EmulationListenPromptId != null)
			{
				xmlWriter.WriteElementString("EmulationListenPromptId", NAMESPACE_ShadowSync, element.EmulationListenPromptId.Value.ToString());
			}
			if (element.Name != null)
			{
				xmlWriter.WriteElementString("Name", NAMESPACE_ShadowSync, element.Name.RemoveInvalidXmlCharacters());
			}
			if (element.TagName != null)
			{
				xmlWriter.WriteElementString("TagName", NAMESPACE_ShadowSync, element.TagName.RemoveInvalidXmlCharacters());
			}
			if (element.SortOrder != null)
			{
				xmlWriter.WriteElementString("SortOrder", NAMESPACE_ShadowSync, element.SortOrder.Value.ToString());
			}
			xmlWriter.WriteStartElement("EmulationPromptType", NAMESPACE_ShadowSync);
			await emulationPromptTypeSerializer.SerializeAsync(element.EmulationPromptType, xmlWriter);
			xmlWriter.WriteEndElement();
		}

        // Accepts the same children as the EmulationPrompt reader, with EmulationListenPromptId in
        // place of EmulationPromptId; an EmulationPromptId element arriving here falls to the
        // default case and is skipped.
        async Task<EmulationListenPrompt> IXmlSerializer<EmulationListenPrompt>.DeserializeAsync(XmlReader xmlReader)
        {
        	var data = new EmulationListenPrompt();
        	if (!xmlReader.IsStartElement())
        		throw new InvalidOperationException();
        	var isEmpty = xmlReader.IsEmptyElement;
        	if (!xmlReader.Read() || isEmpty)
        		return data;
        	while (true)
        	{
        		switch (xmlReader.NodeType)
        		{
					case XmlNodeType.Element:
						if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
						{
							switch (xmlReader.LocalName)
							{
								case "EmulationId":
									data.EmulationId = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "EmulationListenPromptId":
									data.EmulationListenPromptId = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "Name":
									data.Name = xmlReader.ReadElementContentAsString();
									break;
								case "TagName":
									data.TagName = xmlReader.ReadElementContentAsString();
									break;
								case "SortOrder":
									data.SortOrder = xmlReader.ReadElementContentAsNullableInt32();
									break;
								case "EmulationPromptType":
									data.EmulationPromptType = await emulationPromptTypeSerializer.DeserializeAsync(xmlReader);
									break;
								default:
									await xmlReader.SkipAsync();
									break;
							}
						}
						else
							await xmlReader.SkipAsync();
						continue;
					case XmlNodeType.EndElement:
						xmlReader.ReadEndElement();
						return data;
					default:
						await xmlReader.SkipAsync();
						continue;
				}
			}
		}

                // Writes the visit fields as child elements of an element the caller opened,
                // declaring the namespace prefix first if needed. Text properties are cleaned with
                // RemoveInvalidXmlCharacters, the two counts are written as numbers, and each
                // property that is null is left out.
                async Task IXmlSerializer<PatientVisit>.SerializeAsync(PatientVisit element, XmlWriter xmlWriter)
        {
        	if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
				xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
			if (element.Id != null)
			{
				// Id, Type, Location, Patient and ScheduleResource are written as the text of
				// their ToString(), so the element holds whatever that returns rather than a
				// nested structure.
				xmlWriter.WriteElementString("Id", NAMESPACE_ShadowSync, element.Id.ToString().RemoveInvalidXmlCharacters());
			}
			if (element.Type != null)
			{
				xmlWriter.WriteElementString("Type", NAMESPACE_ShadowSync, element.Type.ToString().RemoveInvalidXmlCharacters());
			}
			if (element.Location != null)
			{
				xmlWriter.WriteElementString("Location", NAMESPACE_ShadowSync, element.Location.ToString().RemoveInvalidXmlCharacters());
			}
			if (element.Patient != null)
			{
				xmlWriter.WriteElementString("Patient", NAMESPACE_ShadowSync, element.Patient.ToString().RemoveInvalidXmlCharacters());
			}
			if (element.AppointmentDate != null)
			{
				// Dates are not written as plain text: the element is opened here and its content
				// is produced by rfc3339Serializer on the same writer.
				xmlWriter.WriteStartElement("AppointmentDate", NAMESPACE_ShadowSync);
				await rfc3339Serializer.SerializeAsync(element.AppointmentDate, xmlWriter);
			}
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
			if (element.DictationCount != null)
			{
				// Counts are written with Value.ToString(), so a DictationCount of 3 becomes a
				// DictationCount element in the ShadowSync namespace with the text 3.
				xmlWriter.WriteElementString("DictationCount", NAMESPACE_ShadowSync, element.DictationCount.Value.ToString());
			}
			if (element.TranscriptionCount != null)
			{
				xmlWriter.WriteElementString("TranscriptionCount", NAMESPACE_ShadowSync, element.TranscriptionCount.Value.ToString());
			}
			if (element.ScheduleResource != null)
			{
				xmlWriter.WriteElementString("ScheduleResource", NAMESPACE_ShadowSync, element.ScheduleResource.ToString().RemoveInvalidXmlCharacters());
			}
			xmlWriter.WriteEndElement();
		}
    }
}
