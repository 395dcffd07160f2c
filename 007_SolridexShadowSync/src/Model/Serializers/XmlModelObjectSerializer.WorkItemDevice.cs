/*
 * Writes WorkItem and Emulation objects as XML children, reads and writes Device objects and their
 * folder trees, and handles the empty CompanyUserContactInfo type. The writers follow one pattern:
 * declare any namespace that is not yet in scope, write each non-null member as a child, and close
 * the element the caller opened. For nested objects and lists, a writer opens the child element
 * and then passes it to another serializer, which writes the content and the end tag. The readers
 * check that they are on a start tag, read any attributes, and then loop over the children until
 * the closing tag. Children with unknown names are skipped, and readers leave the reader
 * positioned just past the element.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    public partial class XmlModelObjectSerializer
    {
        // Writes what the WorkItem reader reads, under the same contract as the other writers:
        // the caller opens the element, null members are left out, and the end tag is written
        // here.
        async Task IXmlSerializer<WorkItem>.SerializeAsync(WorkItem element, XmlWriter xmlWriter)
        {
            // Both namespace declarations are written before any child, while the WorkItem start
            // tag is still open. After the first WriteElementString the writer would reject new
            // attributes with InvalidOperationException.
            if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }

            // UserFields is declared even when Data is null, because the check looks at scope and
            // not at whether a UserFields child will be written.
            if (xmlWriter.LookupPrefix(NAMESPACE_UserFields) == null)
            {
                xmlWriter.WriteAttributeString("xmlns", "UserFields", null, NAMESPACE_UserFields);
            }

            // Nullable members are omitted entirely when null, so a missing child means null and
            // not a default value. bool.ToString() gives "True" or "False" whatever the culture.
            if (element.IsCompleted != null)
            {
                xmlWriter.WriteElementString("IsCompleted", NAMESPACE_ShadowSync, element.IsCompleted.Value.ToString());
            }

            if (element.IsInvalidated != null)
            {
                xmlWriter.WriteElementString("IsInvalidated", NAMESPACE_ShadowSync, element.IsInvalidated.Value.ToString());
            }

            if (element.IsRepooled != null)
            {
                xmlWriter.WriteElementString("IsRepooled", NAMESPACE_ShadowSync, element.IsRepooled.Value.ToString());
            }

            if (element.IsModified != null)
            {
                xmlWriter.WriteElementString("IsModified", NAMESPACE_ShadowSync, element.IsModified.Value.ToString());
            }

            if (element.Client != null)
            {
                // Client and the other members like it are written as text taken from ToString(),
                // not as nested objects. The text passes through RemoveInvalidXmlCharacters before
                // WriteElementString writes it.
                xmlWriter.WriteElementString("Client", NAMESPACE_ShadowSync, element.Client.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.Author != null)
            {
                xmlWriter.WriteElementString("Author", NAMESPACE_ShadowSync, element.Author.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.Location != null)
            {
                xmlWriter.WriteElementString("Location", NAMESPACE_ShadowSync, element.Location.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.DocumentType != null)
            {
                xmlWriter.WriteElementString("DocumentType", NAMESPACE_ShadowSync, element.DocumentType.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.PatientLetter != null)
            {
                xmlWriter.WriteElementString("PatientLetter", NAMESPACE_ShadowSync, element.PatientLetter.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.HeaderConfiguration != null)
            {
                xmlWriter.WriteElementString("HeaderConfiguration", NAMESPACE_ShadowSync, element.HeaderConfiguration.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.DateDictated != null)
            {
                // Only the start tag is written here. The date serializer writes the value and,
                // following the shared contract, the end tag, so the next member becomes a sibling
                // of DateDictated and not a child.
                xmlWriter.WriteStartElement("DateDictated", NAMESPACE_ShadowSync);
                await this.rfc3339Serializer.SerializeAsync(element.DateDictated, xmlWriter);
            }

            if (element.AppointmentDate != null)
            {
                xmlWriter.WriteStartElement("AppointmentDate", NAMESPACE_ShadowSync);
                await this.rfc3339Serializer.SerializeAsync(element.AppointmentDate, xmlWriter);
            }

            if (element.Patient != null)
            {
                xmlWriter.WriteStartElement("Patient", NAMESPACE_ShadowSync);
                // The cast is required because Patient's serializer is an explicit interface
                // implementation on this class. Without the cast, the member cannot be reached
                // through this.
                await ((IXmlSerializer<Patient>)this).SerializeAsync(element.Patient, xmlWriter);
            }

            // String members are written directly after character filtering; unlike the reference
            // members above, they do not go through ToString().
            if (element.Comments != null)
            {
                xmlWriter.WriteElementString("Comments", NAMESPACE_ShadowSync, element.Comments.RemoveInvalidXmlCharacters());
            }

            if (element.TranscriptionID != null)
            {
                xmlWriter.WriteElementString("TranscriptionID", NAMESPACE_ShadowSync, element.TranscriptionID.Value.ToString());
            }

            if (element.OriginalTranscriptionID != null)
            {
                xmlWriter.WriteElementString("OriginalTranscriptionID", NAMESPACE_ShadowSync, element.OriginalTranscriptionID.Value.ToString());
            }

            if (element.AppendTranscriptionID != null)
            {
                xmlWriter.WriteElementString("AppendTranscriptionID", NAMESPACE_ShadowSync, element.AppendTranscriptionID.Value.ToString());
            }

            if (element.CorrectionTranscriptionID != null)
            {
                xmlWriter.WriteElementString("CorrectionTranscriptionID", NAMESPACE_ShadowSync, element.CorrectionTranscriptionID.Value.ToString());
            }

            if (element.Priority != null)
            {
                xmlWriter.WriteElementString("Priority", NAMESPACE_ShadowSync, element.Priority.Value.ToString());
            }

            if (element.DateDictationReceived != null)
            {
                xmlWriter.WriteStartElement("DateDictationReceived", NAMESPACE_ShadowSync);
                await this.rfc3339Serializer.SerializeAsync(element.DateDictationReceived, xmlWriter);
            }

            if (element.DueDate != null)
            {
                xmlWriter.WriteStartElement("DueDate", NAMESPACE_ShadowSync);
                await this.rfc3339Serializer.SerializeAsync(element.DueDate, xmlWriter);
            }

            // Durations go through timeSpanSerializer, which shares the calling pattern of the
            // date serializer: the start tag is opened here and the serializer completes the
            // element.
            if (element.DictationLength != null)
            {
                xmlWriter.WriteStartElement("DictationLength", NAMESPACE_ShadowSync);
                await this.timeSpanSerializer.SerializeAsync(element.DictationLength, xmlWriter);
            }

            if (element.ReceiptCode != null)
            {
                xmlWriter.WriteElementString("ReceiptCode", NAMESPACE_ShadowSync, element.ReceiptCode.RemoveInvalidXmlCharacters());
            }

            if (element.WorkflowOverride != null)
            {
                xmlWriter.WriteElementString("WorkflowOverride", NAMESPACE_ShadowSync, element.WorkflowOverride.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.IsMarkedForClientReview != null)
            {
                xmlWriter.WriteElementString("IsMarkedForClientReview", NAMESPACE_ShadowSync, element.IsMarkedForClientReview.Value.ToString());
            }

            if (element.IsMarkedForQA != null)
            {
                xmlWriter.WriteElementString("IsMarkedForQA", NAMESPACE_ShadowSync, element.IsMarkedForQA.Value.ToString());
            }

            if (element.QARatingsAreFeedbackOnly != null)
            {
                xmlWriter.WriteElementString("QARatingsAreFeedbackOnly", NAMESPACE_ShadowSync, element.QARatingsAreFeedbackOnly.Value.ToString());
            }

            if (element.WasSplit != null)
            {
                xmlWriter.WriteElementString("WasSplit", NAMESPACE_ShadowSync, element.WasSplit.Value.ToString());
            }

            if (element.ContentType != null)
            {
                xmlWriter.WriteElementString("ContentType", NAMESPACE_ShadowSync, element.ContentType.ToString().RemoveInvalidXmlCharacters());
            }

            if (element.TotalIdleTime != null)
            {
                xmlWriter.WriteStartElement("TotalIdleTime", NAMESPACE_ShadowSync);
                await this.timeSpanSerializer.SerializeAsync(element.TotalIdleTime, xmlWriter);
            }

            if (element.InitialIdleTime != null)
            {
                xmlWriter.WriteStartElement("InitialIdleTime", NAMESPACE_ShadowSync);
                await this.timeSpanSerializer.SerializeAsync(element.InitialIdleTime, xmlWriter);
            }

            if (element.TotalActiveTime != null)
            {
                xmlWriter.WriteStartElement("TotalActiveTime", NAMESPACE_ShadowSync);
                await this.timeSpanSerializer.SerializeAsync(element.TotalActiveTime, xmlWriter);
            }

            if (element.AutoTextCharacters != null)
            {
                xmlWriter.WriteElementString("AutoTextCharacters", NAMESPACE_ShadowSync, element.AutoTextCharacters.Value.ToString());
            }

            if (element.TemplateQTVisibleCharacters != null)
            {
                xmlWriter.WriteElementString("TemplateQTVisibleCharacters", NAMESPACE_ShadowSync, element.TemplateQTVisibleCharacters.Value.ToString());
            }

            if (element.TemplateQTNonVisibleCharacters != null)
            {
                xmlWriter.WriteElementString("TemplateQTNonVisibleCharacters", NAMESPACE_ShadowSync, element.TemplateQTNonVisibleCharacters.Value.ToString());
            }

            if (element.DictationIndex != null)
            {
                xmlWriter.WriteStartElement("DictationIndex", NAMESPACE_ShadowSync);
                await this.timeSpanSerializer.SerializeAsync(element.DictationIndex, xmlWriter);
            }

            if (element.Description != null)
            {
                xmlWriter.WriteElementString("Description", NAMESPACE_ShadowSync, element.Description.RemoveInvalidXmlCharacters());
            }

            if (element.AdmitDate != null)
            {
                xmlWriter.WriteStartElement("AdmitDate", NAMESPACE_ShadowSync);
                await this.rfc3339Serializer.SerializeAsync(element.AdmitDate, xmlWriter);
            }

            if (element.DischargeDate != null)
            {
                xmlWriter.WriteStartElement("DischargeDate", NAMESPACE_ShadowSync);
                await this.rfc3339Serializer.SerializeAsync(element.DischargeDate, xmlWriter);
            }

            if (element.AccountNumber != null)
            {
                xmlWriter.WriteElementString("AccountNumber", NAMESPACE_ShadowSync, element.AccountNumber.RemoveInvalidXmlCharacters());
            }

            if (element.Bed != null)
            {
                xmlWriter.WriteElementString("Bed", NAMESPACE_ShadowSync, element.Bed.RemoveInvalidXmlCharacters());
            }

            if (element.Floor != null)
            {
                xmlWriter.WriteElementString("Floor", NAMESPACE_ShadowSync, element.Floor.RemoveInvalidXmlCharacters());
            }

            if (element.PatientLocation != null)
            {
                xmlWriter.WriteElementString("PatientLocation", NAMESPACE_ShadowSync, element.PatientLocation.RemoveInvalidXmlCharacters());
            }

            // List members follow the same pattern: this code opens a wrapper element, and the
            // list serializer writes the items and then closes the wrapper.
            if (element.Tags != null)
            {
                xmlWriter.WriteStartElement("Tags", NAMESPACE_ShadowSync);
                await this.tagListSerializer.SerializeAsync(element.Tags, xmlWriter);
            }

            if (element.AdditionalAuthenticators != null)
            {
                xmlWriter.WriteStartElement("AdditionalAuthenticators", NAMESPACE_ShadowSync);
                await this.authenticationListSerializer.SerializeAsync(element.AdditionalAuthenticators, xmlWriter);
            }

            if (element.Associates != null)
            {
                xmlWriter.WriteStartElement("Associates", NAMESPACE_ShadowSync);
                await this.associateListSerializer.SerializeAsync(element.Associates, xmlWriter);
            }

            if (element.OptionalVariables != null)
            {
                xmlWriter.WriteStartElement("OptionalVariables", NAMESPACE_ShadowSync);
                await this.optionalVariableListSerializer.SerializeAsync(element.OptionalVariables, xmlWriter);
            }

            if (element.QAFeedbackRatings != null)
            {
                xmlWriter.WriteStartElement("QAFeedbackRatings", NAMESPACE_ShadowSync);
                await this.qaFeedbackRatingListSerializer.SerializeAsync(element.QAFeedbackRatings, xmlWriter);
            }

            // PoolSettings, QARatingSettings, PatientVisit and Dictation are nested objects
            // written by this class's own serializers. Each one is reached through a cast to its
            // interface after its start tag has been opened here.
            if (element.PoolSettings != null)
            {
                xmlWriter.WriteStartElement("PoolSettings", NAMESPACE_ShadowSync);
                await ((IXmlSerializer<PoolSettings>)this).SerializeAsync(element.PoolSettings, xmlWriter);
            }

            if (element.QARatingSettings != null)
            {
                xmlWriter.WriteStartElement("QARatingSettings", NAMESPACE_ShadowSync);
                await ((IXmlSerializer<QARatingSettings>)this).SerializeAsync(element.QARatingSettings, xmlWriter);
            }

            if (element.Initials != null)
            {
                xmlWriter.WriteElementString("Initials", NAMESPACE_ShadowSync, element.Initials.RemoveInvalidXmlCharacters());
            }

            if (element.PatientVisit != null)
            {
                xmlWriter.WriteStartElement("PatientVisit", NAMESPACE_ShadowSync);
                await ((IXmlSerializer<PatientVisit>)this).SerializeAsync(element.PatientVisit, xmlWriter);
            }

            if (element.PatientOrders != null)
            {
                xmlWriter.WriteStartElement("PatientOrders", NAMESPACE_ShadowSync);
                await this.patientOrderListSerializer.SerializeAsync(element.PatientOrders, xmlWriter);
            }

            if (element.Dictation != null)
            {
                xmlWriter.WriteStartElement("Dictation", NAMESPACE_ShadowSync);
                await ((IXmlSerializer<DictationInfo>)this).SerializeAsync(element.Dictation, xmlWriter);
            }

            if (element.AudioPlayed != null)
            {
                xmlWriter.WriteElementString("AudioPlayed", NAMESPACE_ShadowSync, element.AudioPlayed.Value.ToString());
            }

            if (element.AudioPlayedFully != null)
            {
                xmlWriter.WriteElementString("AudioPlayedFully", NAMESPACE_ShadowSync, element.AudioPlayedFully.Value.ToString());
            }

            if (element.Data != null)
            {
                // Data is the only child written in the UserFields namespace, which is why that
                // prefix was declared at the top.
                xmlWriter.WriteStartElement("Data", NAMESPACE_UserFields);
                await ((IXmlSerializer<UserFieldsConstruct>)this).SerializeAsync(element.Data, xmlWriter);
            }

            // This closes the WorkItem element the caller opened. The writer emits the children in
            // the order of the checks above, so that order is the order of the output.
            xmlWriter.WriteEndElement();
        }

        // XmlModelSerializer writes the members it knows; the ones only the Emulation reader here
        // reads are written after them.
        async Task IXmlSerializer<Emulation>.SerializeAsync(Emulation element, XmlWriter xmlWriter)
        {
            // The declaration must come before WriteEmulationAsync, because that method writes
            // child elements, and after the first child the start tag no longer accepts
            // attributes.
            if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
            {
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
            }

            // WriteEmulationAsync writes only children and leaves the Emulation element open, so
            // the members below can still be written inside it.
            await this.modelSerializer.WriteEmulationAsync(element, xmlWriter);

            // These extra members come after the ones written by the model serializer. Null values
            // are left out, just as in the WorkItem writer.
            if (element.MinimumToneLengthMilliseconds != null)
            {
                xmlWriter.WriteElementString("MinimumToneLengthMilliseconds", NAMESPACE_ShadowSync, element.MinimumToneLengthMilliseconds.Value.ToString());
            }
            if (element.StopOnAllTones != null)
            {
                xmlWriter.WriteElementString("StopOnAllTones", NAMESPACE_ShadowSync, element.StopOnAllTones.Value.ToString());
            }
            if (element.PlayReceiptCode != null)
            {
                xmlWriter.WriteElementString("PlayReceiptCode", NAMESPACE_ShadowSync, element.PlayReceiptCode.Value.ToString());
            }
            if (element.PromptForListenLocation != null)
            {
                xmlWriter.WriteElementString("PromptForListenLocation", NAMESPACE_ShadowSync, element.PromptForListenLocation.Value.ToString());
            }
            if (element.RecordingSilenceSeconds != null)
            {
                xmlWriter.WriteElementString("RecordingSilenceSeconds", NAMESPACE_ShadowSync, element.RecordingSilenceSeconds.Value.ToString());
            }
            if (element.RecordingTrimSilence != null)
            {
                xmlWriter.WriteElementString("RecordingTrimSilence", NAMESPACE_ShadowSync, element.RecordingTrimSilence.Value.ToString());
            }
            if (element.RecordingGainControl != null)
            {
                xmlWriter.WriteElementString("RecordingGainControl", NAMESPACE_ShadowSync, element.RecordingGainControl.Value.ToString());
            }
            if (element.RecordingVolume != null)
            {
                xmlWriter.WriteElementString("RecordingVolume", NAMESPACE_ShadowSync, element.RecordingVolume.Value.ToString());
            }

            // Written last, after the extra members, so that they end up inside Emulation and not
            // after it.
            xmlWriter.WriteEndElement();
        }

        // The reader mirrors the Device writer: type and configured come from attributes, and the
        // children, which the writer leaves unqualified, are matched by local name alone.
        async Task<Device> IXmlSerializer<Device>.DeserializeAsync(XmlReader xmlReader)
        {
            Device data = new Device();
            // IsStartElement first moves past whitespace, comments and processing instructions, so
            // a reader positioned before those still passes. Any other node, such as an end tag or
            // text, throws here.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            string type = xmlReader.GetAttribute("type");
            if (type != null)
            {
                // A type attribute that is missing leaves TypeId unset. A value that is not an
                // integer throws FormatException, and one outside the int range throws
                // OverflowException.
                data.TypeId = int.Parse(type, CultureInfo.InvariantCulture);
            }
            string configured = xmlReader.GetAttribute("configured");
            if (configured != null)
            {
                // bool.Parse ignores case and surrounding whitespace, so "true" and "True" are
                // both accepted. "1" or "yes" throws FormatException.
                data.IsConfigured = bool.Parse(configured);
            }
            // IsEmptyElement has to be read before Read(), because Read() moves off the start tag.
            // For example, <Device type="3" configured="true"/> sets TypeId to 3 and IsConfigured
            // to true, then returns with the reader past the tag and without entering the loop.
            bool isEmptyElement = xmlReader.IsEmptyElement;
            if (!(xmlReader.Read() && !isEmptyElement))
            {
                return data;
            }
            // The loop ends only when it reaches the Device end tag. Every branch either consumes
            // a whole child or skips a node, so each pass moves the reader forward.
            while (true)
            {
                XmlNodeType nodeType = xmlReader.NodeType;
                if (nodeType == XmlNodeType.EndElement)
                {
                    // ReadEndElement consumes </Device>, which leaves the reader on whatever
                    // follows, as the read contract requires.
                    xmlReader.ReadEndElement();
                    return data;
                }
                if (nodeType == XmlNodeType.Element)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "Identifier":
                            // ReadElementContentAsString consumes the child from its start tag to
                            // its end tag, so continue re-examines the next node without calling
                            // SkipAsync.
                            data.Identifier = xmlReader.ReadElementContentAsString();
                            continue;
                        case "Folder":
                            // The Folder child is read into RootFolder through the DeviceFolder
                            // reader below, which consumes the whole subtree.
                            data.RootFolder = await ((IXmlSerializer<DeviceFolder>)this).DeserializeAsync(xmlReader);
                            continue;
                        case "ShowsDictationLog":
                            data.ShowsDictationLog = xmlReader.ReadElementContentAsNullableBoolean();
                            continue;
                        case "PrintsDictationLog":
                            data.PrintsDictationLog = xmlReader.ReadElementContentAsNullableBoolean();
                            continue;
                    }
                }
                // This handles children with unknown names along with text, whitespace and
                // comments between children. An unknown element is skipped whole, including its
                // descendants, and any other node moves the reader one step.
                await xmlReader.SkipAsync();
            }
        }

        // A folder is written unqualified, like the Device that holds it. Its subfolders go under
        // Folders as "Folder" items, and its options under Configurations.
        async Task IXmlSerializer<DeviceFolder>.SerializeAsync(DeviceFolder element, XmlWriter xmlWriter)
        {
            // Id uses HasValue, which for a nullable value means the same as the null checks on
            // the other members.
            if (element.Id.HasValue)
            {
                xmlWriter.WriteElementString("Id", null, element.Id.Value.ToString());
            }
            if (element.Name != null)
            {
                xmlWriter.WriteElementString("Name", null, element.Name.RemoveInvalidXmlCharacters());
            }
            if (element.Description != null)
            {
                xmlWriter.WriteElementString("Description", null, element.Description.RemoveInvalidXmlCharacters());
            }
            if (element.Configurations != null)
            {
                // Configurations is written before Folders, but the reader accepts them in either
                // order because it chooses by name. The list serializer closes each wrapper it is
                // given.
                xmlWriter.WriteStartElement("Configurations", null);
                await this.deviceFolderConfigurationListSerializer.SerializeAsync(element.Configurations, xmlWriter);
            }
            if (element.Folders != null)
            {
                xmlWriter.WriteStartElement("Folders", null);
                await this.deviceFolderListSerializer.SerializeAsync(element.Folders, xmlWriter);
            }
            // This closes the folder element the caller opened, so a folder and all of its
            // contents stay inside that one element.
            xmlWriter.WriteEndElement();
        }

        async Task<DeviceFolder> IXmlSerializer<DeviceFolder>.DeserializeAsync(XmlReader xmlReader)
        {
            DeviceFolder data = new DeviceFolder();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            // <Folder/> returns a DeviceFolder whose members are all unset, and the reader is left
            // past the tag. A Read() at the end of the input also returns the empty object.
            bool isEmptyElement = xmlReader.IsEmptyElement;
            if (!(xmlReader.Read() && !isEmptyElement))
            {
                return data;
            }
            while (true)
            {
                XmlNodeType nodeType = xmlReader.NodeType;
                if (nodeType == XmlNodeType.EndElement)
                {
                    xmlReader.ReadEndElement();
                    return data;
                }
                if (nodeType == XmlNodeType.Element)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "Id":
                            // Id is read as a nullable integer, matching the HasValue check in the
                            // writer.
                            data.Id = xmlReader.ReadElementContentAsNullableInt32();
                            continue;
                        case "Name":
                            data.Name = xmlReader.ReadElementContentAsString();
                            continue;
                        case "Description":
                            data.Description = xmlReader.ReadElementContentAsString();
                            continue;
                        case "Configurations":
                            // Both list readers consume their whole wrapper element, so continue
                            // moves straight on to the next sibling.
                            data.Configurations = await this.deviceFolderConfigurationListSerializer.DeserializeAsync(xmlReader);
                            continue;
                        case "Folders":
                            data.Folders = await this.deviceFolderListSerializer.DeserializeAsync(xmlReader);
                            continue;
                    }
                }
                // Nodes that no case consumed are skipped, and this step prevents the loop from
                // stalling on them.
                await xmlReader.SkipAsync();
            }
        }

        // CompanyUserContactInfo has no members: the element is written empty and read past whole.
        Task IXmlSerializer<CompanyUserContactInfo>.SerializeAsync(CompanyUserContactInfo element, XmlWriter xmlWriter)
        {
            // The caller opened the element and no members are written, so closing it produces an
            // empty element.
            xmlWriter.WriteEndElement();
            // The method is not async, so Task.FromResult(0) returns a completed task; its result
            // is typed Task<int> but is returned as a plain Task.
            return Task.FromResult(0);
        }

        async Task<CompanyUserContactInfo> IXmlSerializer<CompanyUserContactInfo>.DeserializeAsync(XmlReader xmlReader)
        {
            // As in the other readers, a missing start element throws before anything is consumed.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            // SkipAsync consumes the whole element, including any children, so any content is
            // discarded and the new instance always comes back empty.
            await xmlReader.SkipAsync();
            return new CompanyUserContactInfo();
        }
    }
}
