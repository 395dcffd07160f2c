/*
 * Converts QA settings, ratings, categories, pool settings, optional variables and resources to
 * and from XML elements in the ShadowSync namespace, through explicit IXmlSerializer<T>
 * implementations that callers reach via the interface type. Each writer fills in the children of
 * an element the caller has already opened and then writes that element's closing tag itself. Each
 * reader starts at the element's start tag and returns once it has consumed the matching end tag.
 * Null members are left out on write, and absent or unknown children leave a member as constructed
 * on read, so children may arrive in any order. Time spans are passed to the shared
 * timeSpanSerializer field at the point where their child start tag has been written or reached.
 */
using Solridex.Core;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.ShadowSync.Model.Serializers
{
    /// <summary>XML serializer for ModelObject classes.</summary>
    public partial class XmlModelObjectSerializer
        : IXmlSerializer<AddressConstruct>,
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
        #region QARatingSettings
        // Builds a QARatingSettings from the element under the reader, reading Program as a URI
        // and the three flags as nullable booleans. It returns with the reader just past the
        // element's end tag, ready for the caller's next sibling.
        async Task<QARatingSettings> IXmlSerializer<QARatingSettings>.DeserializeAsync(XmlReader xmlReader)
        {
            // The object is created before any checks, so an empty or self-closing element still
            // yields an instance with its members as constructed rather than null.
            var element = new QARatingSettings();
      
            // IsStartElement first skips whitespace, comments and processing instructions, so
            // leading formatting is tolerated. A reader left on text or an end tag means the
            // caller misplaced it, and that is reported as an exception instead of returning a
            // half-read object.
            if (!xmlReader.IsStartElement())
              throw new InvalidOperationException();
            
            // IsEmptyElement has to be captured before Read, because after Read it describes the
            // next node instead of this one.
            var isEmpty = xmlReader.IsEmptyElement;
            // For a self-closing element, Read has already moved past the whole element, so
            // returning here leaves the reader correctly placed. Going on into the loop could
            // instead treat the parent's end tag as this element's and consume it. Read returns
            // false when the stream ends right after the start tag.
            if (!xmlReader.Read() || isEmpty)
              return element;
            
            // The loop returns only from the EndElement case or leaves by an exception. Every
            // other branch reads or skips the current node and comes back here.
            while (true)
            {
                // Dispatch is on node kind first: child elements carry the data, the end tag
                // closes this object, and anything else (text, whitespace, comments) is discarded.
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Only children in the ShadowSync namespace are mapped. A same-named child
                        // in another namespace is skipped with its subtree, so it cannot overwrite
                        // a member.
                        if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
                        {
                            var localName = xmlReader.LocalName;
    
                            switch (localName)
                            {
                      			// Each ReadElementContentAs call reads the child's text and moves
                      			// past its end tag, so the next pass sees the following sibling.
                      			// If a name appears twice, the later value wins because each case
                      			// simply assigns.
                      			case "Program":
                                  element.Program = xmlReader.ReadElementContentAsUri();
                                  break;
                                case "IsFeedbackGraded":
                                  // Nullable reads keep an absent flag apart from one sent as
                                  // false, because an absent child never reaches its case and the
                                  // member keeps its constructed value.
                                  element.IsFeedbackGraded = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "CanChangeIsFeedbackGraded":
                                  element.CanChangeIsFeedbackGraded = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "RatingsEnabled":
                                  element.RatingsEnabled = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                            
                                // Unknown names inside the ShadowSync namespace are skipped with
                                // their whole subtree, so extra elements from a sender do not stop
                                // the read.
                                default:
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                            // This break ends the outer Element case; the breaks inside the name
                            // switch only leave that inner switch.
                            break;
                        }
                        else
                            await xmlReader.SkipAsync();
                        break;
                   
                    case XmlNodeType.EndElement:
                        // ReadEndElement checks that the reader is on an end tag and moves past
                        // it, so the caller resumes at the node after this element.
                        xmlReader.ReadEndElement();
                        return element;

                    default:
                        // SkipAsync on a text, whitespace or comment node just advances to the
                        // next node, since such nodes have no children.
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }
        #endregion

        #region QAFeedbackRating
        // Writes the children of a QAFeedbackRating into an element the caller has already
        // started, then closes that element. The caller must not write the end tag again, or it
        // would close the parent as well.
        async Task IXmlSerializer<QAFeedbackRating>.SerializeAsync(QAFeedbackRating element, XmlWriter xmlWriter)
        {
            // LookupPrefix returns null when no prefix is bound to the namespace, so
            // xmlns:ShadowSync is declared only on the outermost element that needs it. It must
            // come first because attributes can only be added while the start tag is still open,
            // before any child is written.
            if (null == xmlWriter.LookupPrefix(NAMESPACE_ShadowSync))
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
              
            // QARating is a URI. Its string form is written after RemoveInvalidXmlCharacters
            // strips characters XML cannot hold, and the reader below turns it back into a URI.
            if (null != element.QARating)
                xmlWriter.WriteElementString("QARating", NAMESPACE_ShadowSync, element.QARating.ToString().RemoveInvalidXmlCharacters());

            // Null strings are left out rather than written as empty elements. On read, an absent
            // Comment stays as constructed, while an empty string is written as an empty element
            // and comes back as an empty string.
            if (null != element.Comment)
                xmlWriter.WriteElementString("Comment", NAMESPACE_ShadowSync, element.Comment.RemoveInvalidXmlCharacters());

            if (null != element.ErrorMarker)
                xmlWriter.WriteElementString("ErrorMarker", NAMESPACE_ShadowSync, element.ErrorMarker.RemoveInvalidXmlCharacters());

            // DictationTime is nullable, so HasValue decides whether the element appears at all.
            if (element.DictationTime.HasValue)
            {
                // Only the start tag is written here. Filling and closing DictationTime is left to
                // timeSpanSerializer, in line with the serializers in this class, which close the
                // element they are handed.
                xmlWriter.WriteStartElement("DictationTime", NAMESPACE_ShadowSync);
                await this.timeSpanSerializer.SerializeAsync(element.DictationTime, xmlWriter);
            }
    
            // Closes the QAFeedbackRating element opened by the caller. This relies on
            // DictationTime already being closed by the time span serializer, otherwise this call
            // would close DictationTime instead.
            xmlWriter.WriteEndElement();
        }

        // Reads the same four children the writer above produces, matched by local name in any
        // order. It uses the same start, empty-element and end-tag handling as the
        // QARatingSettings reader.
        async Task<QAFeedbackRating> IXmlSerializer<QAFeedbackRating>.DeserializeAsync(XmlReader xmlReader)
        {
            var element = new QAFeedbackRating();
      
            if (!xmlReader.IsStartElement())
              throw new InvalidOperationException();
            
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
              return element;
            
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
                        {
                            var localName = xmlReader.LocalName;
    
                            switch (localName)
                            {
                      			case "QARating":
                                  // Read back as a URI, the inverse of the ToString written above.
                                  element.QARating = xmlReader.ReadElementContentAsUri();
                                  break;
                                case "Comment":
                                  // Strings are read as they are. Characters removed during
                                  // writing do not come back, so Comment and ErrorMarker can
                                  // differ from the serialized object.
                                  element.Comment = xmlReader.ReadElementContentAsString();
                                  break;
                                case "ErrorMarker":
                                  element.ErrorMarker = xmlReader.ReadElementContentAsString();
                                  break;
                                case "DictationTime":
                                  // The reader is still on the DictationTime start tag here and
                                  // timeSpanSerializer reads from that point. It has to leave the
                                  // reader past the matching end tag so that the next pass of this
                                  // loop sees the following sibling.
                                  element.DictationTime = await this.timeSpanSerializer.DeserializeAsync(xmlReader);
                                  break;
                            
                                default:
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                            break;
                        }
                        else
                            await xmlReader.SkipAsync();
                        break;
                   
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return element;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }
        #endregion

        #region QACategory
        // Writes QACategory children in the fixed order Name, MaxErrorCount, MaxErrorDeduction,
        // SortOrder, IsActive, then closes the caller's element. Nothing is awaited, so the
        // returned task is already complete when the method returns.
        async Task IXmlSerializer<QACategory>.SerializeAsync(QACategory element, XmlWriter xmlWriter)
        {
            if (null == xmlWriter.LookupPrefix(NAMESPACE_ShadowSync))
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
              
            if (null != element.Name)
                xmlWriter.WriteElementString("Name", NAMESPACE_ShadowSync, element.Name.RemoveInvalidXmlCharacters());

            // The nullable int uses its parameterless ToString, which writes 3 as "3". Because a
            // null value skips the element, the empty string that ToString gives for null is never
            // written.
            if (null != element.MaxErrorCount)
                xmlWriter.WriteElementString("MaxErrorCount", NAMESPACE_ShadowSync, element.MaxErrorCount.ToString());

            // The decimal goes through Value with InvariantCulture, so the separator is always a
            // dot: 2.5 is written as "2.5" even under a culture that would format it as "2,5".
            if (null != element.MaxErrorDeduction)
                xmlWriter.WriteElementString("MaxErrorDeduction", NAMESPACE_ShadowSync, element.MaxErrorDeduction.Value.ToString(CultureInfo.InvariantCulture));

            if (null != element.SortOrder)
                xmlWriter.WriteElementString("SortOrder", NAMESPACE_ShadowSync, element.SortOrder.ToString());

            // IsActive is a nullable boolean; ToString yields True or False, and a missing value
            // omits the element so the reader leaves IsActive as constructed.
            if (null != element.IsActive)
                xmlWriter.WriteElementString("IsActive", NAMESPACE_ShadowSync, element.IsActive.ToString());
                        // The end tag matches the element the caller opened. Since this method
                        // writes no start tag for it, calling it with no open element makes the
                        // writer throw, and calling it inside another element closes that one
                        // instead.
                        xmlWriter.WriteEndElement();
        }

        // Counterpart of the QACategory writer. Numbers come back through the nullable Int32 and
        // Decimal readers, so an absent MaxErrorCount or SortOrder stays as constructed rather
        // than becoming zero.
        async Task<QACategory> IXmlSerializer<QACategory>.DeserializeAsync(XmlReader xmlReader)
        {
            var element = new QACategory();
      
            if (!xmlReader.IsStartElement())
              throw new InvalidOperationException();
            
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
              return element;
            
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
                        {
                            var localName = xmlReader.LocalName;
    
                            switch (localName)
                            {
                      			case "Name":
                                  element.Name = xmlReader.ReadElementContentAsString();
                                  break;
                                case "MaxErrorCount":
                                  element.MaxErrorCount = xmlReader.ReadElementContentAsNullableInt32();
                                  break;
                                case "MaxErrorDeduction":
                                  // Pairs with the invariant-culture text written above: "2.5" is
                                  // read back as 2.5m.
                                  element.MaxErrorDeduction = xmlReader.ReadElementContentAsNullableDecimal();
                                  break;
                                case "SortOrder":
                                  element.SortOrder = xmlReader.ReadElementContentAsNullableInt32();
                                  break;
                                case "IsActive":
                                  element.IsActive = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                            
                                default:
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                            break;
                        }
                        else
                            await xmlReader.SkipAsync();
                        break;
                   
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return element;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }
        #endregion

        #region OptionalVariable
        // Writes the name/value pair of strings; each is written only when not null and is
        // stripped of characters XML cannot hold, then the caller's element is closed.
        async Task IXmlSerializer<OptionalVariable>.SerializeAsync(OptionalVariable element, XmlWriter xmlWriter)
        {
            if (null == xmlWriter.LookupPrefix(NAMESPACE_ShadowSync))
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
              
            if (null != element.Name)
                xmlWriter.WriteElementString("Name", NAMESPACE_ShadowSync, element.Name.RemoveInvalidXmlCharacters());

            if (null != element.Value)
                xmlWriter.WriteElementString("Value", NAMESPACE_ShadowSync, element.Value.RemoveInvalidXmlCharacters());
                        xmlWriter.WriteEndElement();
        }

        // Reads Name and Value back as plain strings. An element with neither child yields an
        // OptionalVariable with both left as constructed.
        async Task<OptionalVariable> IXmlSerializer<OptionalVariable>.DeserializeAsync(XmlReader xmlReader)
        {
            var element = new OptionalVariable();
      
            if (!xmlReader.IsStartElement())
              throw new InvalidOperationException();
            
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
              return element;
            
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
                        {
                            var localName = xmlReader.LocalName;
    
                            switch (localName)
                            {
                      			case "Name":
                                  element.Name = xmlReader.ReadElementContentAsString();
                                  break;
                                case "Value":
                                  element.Value = xmlReader.ReadElementContentAsString();
                                  break;
                            
                                default:
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                            break;
                        }
                        else
                            await xmlReader.SkipAsync();
                        break;
                   
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return element;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }
        #endregion

        #region PoolSettings
        // Writes up to fifteen optional members in a fixed order: thirteen flags, one integer
        // (QAPercent) and one URI (DefaultWorkflowOverride), each only when it has a value. The
        // reader below does not depend on that order.
        async Task IXmlSerializer<PoolSettings>.SerializeAsync(PoolSettings element, XmlWriter xmlWriter)
        {
            if (null == xmlWriter.LookupPrefix(NAMESPACE_ShadowSync))
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
              
            if (null != element.QAIsOptional)
                xmlWriter.WriteElementString("QAIsOptional", NAMESPACE_ShadowSync, element.QAIsOptional.ToString());

            // QAPercent is written as plain integer text, so 25 becomes "25". No range is checked
            // here, so any int the object holds is written.
            if (null != element.QAPercent)
                xmlWriter.WriteElementString("QAPercent", NAMESPACE_ShadowSync, element.QAPercent.ToString());

            if (null != element.CanCorrect)
                xmlWriter.WriteElementString("CanCorrect", NAMESPACE_ShadowSync, element.CanCorrect.ToString());

            if (null != element.CanChooseQALevel)
                xmlWriter.WriteElementString("CanChooseQALevel", NAMESPACE_ShadowSync, element.CanChooseQALevel.ToString());

            if (null != element.CanDeliverToClient)
                xmlWriter.WriteElementString("CanDeliverToClient", NAMESPACE_ShadowSync, element.CanDeliverToClient.ToString());

            if (null != element.CanViewPrior)
                xmlWriter.WriteElementString("CanViewPrior", NAMESPACE_ShadowSync, element.CanViewPrior.ToString());

            if (null != element.CanPrint)
                xmlWriter.WriteElementString("CanPrint", NAMESPACE_ShadowSync, element.CanPrint.ToString());

            if (null != element.MarkPriorAsQT)
                xmlWriter.WriteElementString("MarkPriorAsQT", NAMESPACE_ShadowSync, element.MarkPriorAsQT.ToString());

            if (null != element.CanInvalidate)
                xmlWriter.WriteElementString("CanInvalidate", NAMESPACE_ShadowSync, element.CanInvalidate.ToString());

            // DefaultWorkflowOverride is the only reference member in this type and the only one
            // passed through RemoveInvalidXmlCharacters. Flags and numbers produce text that needs
            // no stripping.
            if (null != element.DefaultWorkflowOverride)
                xmlWriter.WriteElementString("DefaultWorkflowOverride", NAMESPACE_ShadowSync, element.DefaultWorkflowOverride.ToString().RemoveInvalidXmlCharacters());

            if (null != element.AlwaysSearchForPatientRelatedArtifactsOnLoad)
                xmlWriter.WriteElementString("AlwaysSearchForPatientRelatedArtifactsOnLoad", NAMESPACE_ShadowSync, element.AlwaysSearchForPatientRelatedArtifactsOnLoad.ToString());

            if (null != element.AlwaysShowSinglePatientArtifact)
                xmlWriter.WriteElementString("AlwaysShowSinglePatientArtifact", NAMESPACE_ShadowSync, element.AlwaysShowSinglePatientArtifact.ToString());

            if (null != element.AlwaysShowSinglePatientRelatedArtifact)
                xmlWriter.WriteElementString("AlwaysShowSinglePatientRelatedArtifact", NAMESPACE_ShadowSync, element.AlwaysShowSinglePatientRelatedArtifact.ToString());

            if (null != element.AlwaysLoadFirstPatientVisitArtifact)
                xmlWriter.WriteElementString("AlwaysLoadFirstPatientVisitArtifact", NAMESPACE_ShadowSync, element.AlwaysLoadFirstPatientVisitArtifact.ToString());

            if (null != element.AlwaysShowSinglePatientArtifactFromAuthorListing)
                xmlWriter.WriteElementString("AlwaysShowSinglePatientArtifactFromAuthorListing", NAMESPACE_ShadowSync, element.AlwaysShowSinglePatientArtifactFromAuthorListing.ToString());
                        xmlWriter.WriteEndElement();
        }

        // Maps each of the fifteen names back to its member. A document that sends only some of
        // them fills just those and leaves the rest as constructed.
        async Task<PoolSettings> IXmlSerializer<PoolSettings>.DeserializeAsync(XmlReader xmlReader)
        {
            var element = new PoolSettings();
      
            if (!xmlReader.IsStartElement())
              throw new InvalidOperationException();
            
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
              return element;
            
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
                        {
                            var localName = xmlReader.LocalName;
    
                            switch (localName)
                            {
                      			case "QAIsOptional":
                                  element.QAIsOptional = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "QAPercent":
                                  element.QAPercent = xmlReader.ReadElementContentAsNullableInt32();
                                  break;
                                case "CanCorrect":
                                  element.CanCorrect = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "CanChooseQALevel":
                                  element.CanChooseQALevel = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "CanDeliverToClient":
                                  element.CanDeliverToClient = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "CanViewPrior":
                                  element.CanViewPrior = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "CanPrint":
                                  element.CanPrint = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "MarkPriorAsQT":
                                  element.MarkPriorAsQT = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "CanInvalidate":
                                  element.CanInvalidate = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "DefaultWorkflowOverride":
                                  // Rebuilt as a URI from the text the writer produced with
                                  // ToString.
                                  element.DefaultWorkflowOverride = xmlReader.ReadElementContentAsUri();
                                  break;
                                case "AlwaysSearchForPatientRelatedArtifactsOnLoad":
                                  element.AlwaysSearchForPatientRelatedArtifactsOnLoad = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "AlwaysShowSinglePatientArtifact":
                                  element.AlwaysShowSinglePatientArtifact = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "AlwaysShowSinglePatientRelatedArtifact":
                                  element.AlwaysShowSinglePatientRelatedArtifact = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "AlwaysLoadFirstPatientVisitArtifact":
                                  element.AlwaysLoadFirstPatientVisitArtifact = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "AlwaysShowSinglePatientArtifactFromAuthorListing":
                                  element.AlwaysShowSinglePatientArtifactFromAuthorListing = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                            
                                default:
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                            break;
                        }
                        else
                            await xmlReader.SkipAsync();
                        break;
                   
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return element;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }
        #endregion

        #region QAProgram
        // Writes Name, Description and IsActive using the same null-omitting pattern as
        // QACategory, then closes the caller's element.
        async Task IXmlSerializer<QAProgram>.SerializeAsync(QAProgram element, XmlWriter xmlWriter)
        {
            if (null == xmlWriter.LookupPrefix(NAMESPACE_ShadowSync))
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
              
            if (null != element.Name)
                xmlWriter.WriteElementString("Name", NAMESPACE_ShadowSync, element.Name.RemoveInvalidXmlCharacters());

            if (null != element.Description)
                xmlWriter.WriteElementString("Description", NAMESPACE_ShadowSync, element.Description.RemoveInvalidXmlCharacters());

            if (null != element.IsActive)
                xmlWriter.WriteElementString("IsActive", NAMESPACE_ShadowSync, element.IsActive.ToString());
                        xmlWriter.WriteEndElement();
        }

        // Reads QAProgram's three children: Name and Description as strings and IsActive as a
        // nullable boolean.
        async Task<QAProgram> IXmlSerializer<QAProgram>.DeserializeAsync(XmlReader xmlReader)
        {
            var element = new QAProgram();
      
            if (!xmlReader.IsStartElement())
              throw new InvalidOperationException();
            
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
              return element;
            
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
                        {
                            var localName = xmlReader.LocalName;
    
                            switch (localName)
                            {
                      			case "Name":
                                  element.Name = xmlReader.ReadElementContentAsString();
                                  break;
                                case "Description":
                                  element.Description = xmlReader.ReadElementContentAsString();
                                  break;
                                case "IsActive":
                                  element.IsActive = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                            
                                default:
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                            break;
                        }
                        else
                            await xmlReader.SkipAsync();
                        break;
                   
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return element;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }
        #endregion

        #region QARating
        // Writes a rating's Category URI, decimal Points, text and flags. Points uses
        // InvariantCulture like MaxErrorDeduction, so 0.5 is always written as "0.5".
        async Task IXmlSerializer<QARating>.SerializeAsync(QARating element, XmlWriter xmlWriter)
        {
            if (null == xmlWriter.LookupPrefix(NAMESPACE_ShadowSync))
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
              
            // Category is written as the string form of its URI and read back with
            // ReadElementContentAsUri, so it must survive a ToString and parse round trip.
            if (null != element.Category)
                xmlWriter.WriteElementString("Category", NAMESPACE_ShadowSync, element.Category.ToString().RemoveInvalidXmlCharacters());

            if (null != element.Description)
                xmlWriter.WriteElementString("Description", NAMESPACE_ShadowSync, element.Description.RemoveInvalidXmlCharacters());

            if (null != element.Points)
                xmlWriter.WriteElementString("Points", NAMESPACE_ShadowSync, element.Points.Value.ToString(CultureInfo.InvariantCulture));

            if (null != element.SortOrder)
                xmlWriter.WriteElementString("SortOrder", NAMESPACE_ShadowSync, element.SortOrder.ToString());

            if (null != element.IsActive)
                xmlWriter.WriteElementString("IsActive", NAMESPACE_ShadowSync, element.IsActive.ToString());

            // Shortcut is written last but may be read in any position.
            if (null != element.Shortcut)
                xmlWriter.WriteElementString("Shortcut", NAMESPACE_ShadowSync, element.Shortcut.RemoveInvalidXmlCharacters());
                        xmlWriter.WriteEndElement();
        }

        // Reads all six QARating children. Points comes back through the nullable decimal reader,
        // so "0.5" yields 0.5m, and a missing Points stays as constructed.
        async Task<QARating> IXmlSerializer<QARating>.DeserializeAsync(XmlReader xmlReader)
        {
            var element = new QARating();
      
            if (!xmlReader.IsStartElement())
              throw new InvalidOperationException();
            
            var isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
              return element;
            
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
                        {
                            var localName = xmlReader.LocalName;
    
                            switch (localName)
                            {
                      			case "Category":
                                  element.Category = xmlReader.ReadElementContentAsUri();
                                  break;
                                case "Description":
                                  element.Description = xmlReader.ReadElementContentAsString();
                                  break;
                                case "Points":
                                  element.Points = xmlReader.ReadElementContentAsNullableDecimal();
                                  break;
                                case "SortOrder":
                                  element.SortOrder = xmlReader.ReadElementContentAsNullableInt32();
                                  break;
                                case "IsActive":
                                  element.IsActive = xmlReader.ReadElementContentAsNullableBoolean();
                                  break;
                                case "Shortcut":
                                  element.Shortcut = xmlReader.ReadElementContentAsString();
                                  break;
                            
                                default:
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                            break;
                        }
                        else
                            await xmlReader.SkipAsync();
                        break;
                   
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return element;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }
        #endregion

        #region Resource
        // Writes a Resource's Id, Code and Name into the caller's open element. Id is converted
        // with ToString and stripped the same way as the URI members above, and each member is
        // left out when null.
        async Task IXmlSerializer<Resource>.SerializeAsync(Resource element, XmlWriter xmlWriter)
        {
            if (null == xmlWriter.LookupPrefix(NAMESPACE_ShadowSync))
                xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
              
            // Id is tested against null before ToString, so a missing Id produces no element
            // rather than an empty one.
            if (null != element.Id)
                xmlWriter.WriteElementString("Id", NAMESPACE_ShadowSync, element.Id.ToString().RemoveInvalidXmlCharacters());

            if (null != element.Code)
                xmlWriter.WriteElementString("Code", NAMESPACE_ShadowSync, element.Code.RemoveInvalidXmlCharacters());

            if (null != element.Name)
                xmlWriter.WriteElementString("Name", NAMESPACE_ShadowSync, element.Name.RemoveInvalidXmlCharacters());
                        // Closes the Resource element. As with the other writers here, no start
                        // tag is written for it, so the caller chooses the element's name.
                        xmlWriter.WriteEndElement();
        }
        #endregion
    }
}
