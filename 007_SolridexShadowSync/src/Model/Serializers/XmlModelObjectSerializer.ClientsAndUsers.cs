/*
 * Converts work items, clients, client users and company users to and from XML in the ShadowSync
 * namespace, using explicit implementations of the generic XML serializer interface on one shared
 * partial class. Each SerializeAsync writes only the children of an element whose start tag the
 * caller has already opened, and then closes that element. Each DeserializeAsync starts on an
 * element's start tag and reads until it has consumed the matching end tag. Nested objects are
 * handled by casting this to the serializer interface for the nested type, so one instance
 * recurses through the object graph, while dates, durations and lists go to helper serializer
 * fields. Null properties are left out on write, and a missing element leaves its property at its
 * default on read.
 */
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers {
  public partial class XmlModelObjectSerializer : Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.AddressConstruct>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.UriKeyValueConstruct>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DateRangeConstruct>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Associate>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.AssociateType>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.AdditionalAuthenticator>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.AuthorGroup>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.CDASection>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.CompanySupportInformation>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.PoolCounts>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Ticket>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.EncounterSearch>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.LocationResource>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.ProgramVersion>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.CorrectionItem>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.CompanyClientRelationship>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.CompanyUserSettings>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Company>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.ClientSettings>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.ClientUserSettings>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Encounter>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.EncounterTarget>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.PatientLetter>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.FeedbackCounts>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.AccountLink>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.TranscriptionCounts>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.TranscriptionReportSearch>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.TranscriptionReportEntry>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.TranscriptionLogSearch>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.TranscriptionLogEntry>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DocumentTypeGroup>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DocumentTypeSettings>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.ProblemListCategory>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Authentication>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Attestation>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.TranscriptionAppends>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DictationTemplateInfo>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DocumentTemplateInfo>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.QARatingSettings>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.QAFeedbackRating>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.QACategory>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.OptionalVariable>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.PoolSettings>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.QAProgram>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.QARating>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Resource>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.UserFieldsConstruct>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.NameConstruct>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Appointment>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.AppointmentSearch>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Checkout>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.ClientLabels>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Patient>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.PasswordComplexitySettings>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Transcription>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.TranscriptionSearch>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.TranscriptionTag>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.CDAOptions>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.WorkflowFolder>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.WorkItemLogEntry>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.WorkItem>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Client>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.ClientUser>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.CompanyUser>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.CompanyUserContactInfo>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DocumentType>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Location>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Emulation>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.EmulationPrompt>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.EmulationListenPrompt>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.PatientVisit>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.PatientVisit_WITHPATIENT>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.PatientOrder>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DictationInfo>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DictationOrderInfo>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Program>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.TicketAttachment>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DocumentServiceJob>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Device>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DeviceFolder>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DeviceFolderConfigurationOption>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Notification>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.ClientSupportInformation>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.WorkflowSearch>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.UserAppointmentSearch>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.AddressConfiguration>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.ClientUserContactInfo>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.InTouchUser>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.LatentInformation>, Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DictationLatents> {
    // Builds a WorkItem from the element under the reader, matching each child first by namespace
    // and then by local name. Unlike the other readers here it accepts two namespaces, and takes
    // only the Data child from the user-fields namespace. Every case assigns its property, so a
    // repeated child overwrites the earlier value and an absent child leaves the property as the
    // new WorkItem had it. SkipAsync is awaited on the same reader that the synchronous reads use,
    // so the reader must have been created with async support enabled or the first skip throws.
    async System.Threading.Tasks.Task<Solridex.ShadowSync.Model.WorkItem> Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.WorkItem>.DeserializeAsync(System.Xml.XmlReader xmlReader) {
      var data = new Solridex.ShadowSync.Model.WorkItem();
      // IsStartElement moves past whitespace, comments and processing instructions to the next
      // content node, so leading trivia is tolerated; a reader sitting on text or an end tag makes
      // this fail fast with InvalidOperationException.
      if (!xmlReader.IsStartElement()) throw new System.InvalidOperationException();
      // Captured before Read because Read moves off the start tag, after which the reader can no
      // longer report whether the element was self-closing.
      var isEmpty = xmlReader.IsEmptyElement;

      // A self-closing element has no end tag to consume, so Read has already moved past the whole
      // element and the empty object is returned. A false Read means the input ended right after
      // the start tag.
      if (!xmlReader.Read() || isEmpty) return data;
      // Each pass handles one node at the current depth. The loop exits only through the return on
      // the parent's end tag, and every branch advances the reader, so no pass sees the same node
      // twice.
      while (true) {
        switch (xmlReader.NodeType) {
          case System.Xml.XmlNodeType.Element: {
            // Dispatch has two levels, namespace first and then local name, so a child named
            // Comments in a foreign namespace is skipped rather than read into the Comments
            // property.
            string @namespace = xmlReader.NamespaceURI;
            switch (@namespace) {
              case NAMESPACE_ShadowSync: {
                switch (xmlReader.LocalName) {
                  case "IsCompleted": {
                    // Each inline read is expected to consume the whole child element and leave
                    // the reader on the next node, as the standard ReadElementContentAsString
                    // does; the loop relies on that and never calls Read itself.
                    data.IsCompleted = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                  }
                  case "IsInvalidated": {
                    data.IsInvalidated = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                  }
                  case "IsRepooled": {
                    data.IsRepooled = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                  }
                  case "IsModified": {
                    data.IsModified = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                  }
                  case "Client": {
                    // Reference fields such as Client, Author, Location and DocumentType are read
                    // as Uri values, not as nested objects.
                    data.Client = xmlReader.ReadElementContentAsUri();
                    break;
                  }
                  case "Author": {
                    data.Author = xmlReader.ReadElementContentAsUri();
                    break;
                  }
                  case "Location": {
                    data.Location = xmlReader.ReadElementContentAsUri();
                    break;
                  }
                  case "DocumentType": {
                    data.DocumentType = xmlReader.ReadElementContentAsUri();
                    break;
                  }
                  case "PatientLetter": {
                    data.PatientLetter = xmlReader.ReadElementContentAsUri();
                    break;
                  }
                  case "HeaderConfiguration": {
                    data.HeaderConfiguration = xmlReader.ReadElementContentAsUri();
                    break;
                  }
                  case "DateDictated": {
                    // Dates go through the shared rfc3339Serializer field, which receives the
                    // reader on the child's start tag and must leave it past the child's end tag,
                    // as the inline reads do.
                    data.DateDictated = await rfc3339Serializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "AppointmentDate": {
                    data.AppointmentDate = await rfc3339Serializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "Patient": {
                    // Nested objects recurse through this same instance via the interface for
                    // their type. The nested reader consumes the child including its end tag, so
                    // the outer loop resumes on the next sibling.
                    data.Patient = await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Patient>)this).DeserializeAsync(xmlReader);
                    break;
                  }
                  case "Comments": {
                    // ReadElementContentAsString returns an empty string for an empty element, so
                    // an empty Comments child yields "" while an absent one leaves the property
                    // null. The writers make the same distinction, writing "" as an empty element
                    // and omitting null.
                    data.Comments = xmlReader.ReadElementContentAsString();
                    break;
                  }
                  case "TranscriptionID": {
                    // Identifier and count fields are nullable 32-bit integers, so each stays null
                    // unless its element is present.
                    data.TranscriptionID = xmlReader.ReadElementContentAsNullableInt32();
                    break;
                  }
                  case "OriginalTranscriptionID": {
                    data.OriginalTranscriptionID = xmlReader.ReadElementContentAsNullableInt32();
                    break;
                  }
                  case "AppendTranscriptionID": {
                    data.AppendTranscriptionID = xmlReader.ReadElementContentAsNullableInt32();
                    break;
                  }
                  case "CorrectionTranscriptionID": {
                    data.CorrectionTranscriptionID = xmlReader.ReadElementContentAsNullableInt32();
                    break;
                  }
                  case "Priority": {
                    data.Priority = xmlReader.ReadElementContentAsNullableInt32();
                    break;
                  }
                  case "DateDictationReceived": {
                    data.DateDictationReceived = await rfc3339Serializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "DueDate": {
                    data.DueDate = await rfc3339Serializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "DictationLength": {
                    // Durations such as DictationLength and the idle and active times are parsed
                    // by the shared timeSpanSerializer, not inline.
                    data.DictationLength = await timeSpanSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "ReceiptCode": {
                    data.ReceiptCode = xmlReader.ReadElementContentAsString();
                    break;
                  }
                  case "WorkflowOverride": {
                    data.WorkflowOverride = xmlReader.ReadElementContentAsUri();
                    break;
                  }
                  case "IsMarkedForClientReview": {
                    data.IsMarkedForClientReview = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                  }
                  case "IsMarkedForQA": {
                    data.IsMarkedForQA = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                  }
                  case "QARatingsAreFeedbackOnly": {
                    data.QARatingsAreFeedbackOnly = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                  }
                  case "WasSplit": {
                    data.WasSplit = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                  }
                  case "ContentType": {
                    data.ContentType = xmlReader.ReadElementContentAsUri();
                    break;
                  }
                  case "TotalIdleTime": {
                    data.TotalIdleTime = await timeSpanSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "InitialIdleTime": {
                    data.InitialIdleTime = await timeSpanSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "TotalActiveTime": {
                    data.TotalActiveTime = await timeSpanSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "AutoTextCharacters": {
                    data.AutoTextCharacters = xmlReader.ReadElementContentAsNullableInt32();
                    break;
                  }
                  case "TemplateQTVisibleCharacters": {
                    data.TemplateQTVisibleCharacters = xmlReader.ReadElementContentAsNullableInt32();
                    break;
                  }
                  case "TemplateQTNonVisibleCharacters": {
                    data.TemplateQTNonVisibleCharacters = xmlReader.ReadElementContentAsNullableInt32();
                    break;
                  }
                  case "DictationIndex": {
                    data.DictationIndex = await timeSpanSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "Description": {
                    data.Description = xmlReader.ReadElementContentAsString();
                    break;
                  }
                  case "AdmitDate": {
                    data.AdmitDate = await rfc3339Serializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "DischargeDate": {
                    data.DischargeDate = await rfc3339Serializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "AccountNumber": {
                    data.AccountNumber = xmlReader.ReadElementContentAsString();
                    break;
                  }
                  case "Bed": {
                    data.Bed = xmlReader.ReadElementContentAsString();
                    break;
                  }
                  case "Floor": {
                    data.Floor = xmlReader.ReadElementContentAsString();
                    break;
                  }
                  case "PatientLocation": {
                    data.PatientLocation = xmlReader.ReadElementContentAsString();
                    break;
                  }
                  case "Tags": {
                    // Collection children are handed whole to dedicated list serializers. A second
                    // Tags element would replace the list read from the first, not extend it.
                    data.Tags = await tagListSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "AdditionalAuthenticators": {
                    data.AdditionalAuthenticators = await authenticationListSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "Associates": {
                    data.Associates = await associateListSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "OptionalVariables": {
                    data.OptionalVariables = await optionalVariableListSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "QAFeedbackRatings": {
                    data.QAFeedbackRatings = await qaFeedbackRatingListSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "PoolSettings": {
                    // PoolSettings, QARatingSettings, PatientVisit and Dictation all recurse the
                    // same way as Patient, each receiving the reader on its own start tag.
                    data.PoolSettings = await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.PoolSettings>)this).DeserializeAsync(xmlReader);
                    break;
                  }
                  case "QARatingSettings": {
                    data.QARatingSettings = await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.QARatingSettings>)this).DeserializeAsync(xmlReader);
                    break;
                  }
                  case "Initials": {
                    data.Initials = xmlReader.ReadElementContentAsString();
                    break;
                  }
                  case "PatientVisit": {
                    data.PatientVisit = await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.PatientVisit>)this).DeserializeAsync(xmlReader);
                    break;
                  }
                  case "PatientOrders": {
                    data.PatientOrders = await patientOrderListSerializer.DeserializeAsync(xmlReader);
                    break;
                  }
                  case "Dictation": {
                    data.Dictation = await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.DictationInfo>)this).DeserializeAsync(xmlReader);
                    break;
                  }
                  case "AudioPlayed": {
                    data.AudioPlayed = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                  }
                  case "AudioPlayedFully": {
                    data.AudioPlayedFully = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                  }
                  // Unknown names in the ShadowSync namespace are skipped together with their
                  // entire subtree, so extra children do not break this reader.
                  default: {
                    await xmlReader.SkipAsync();
                    break;
                  }
                }
                // Leaves only the local-name switch; the break further down then returns to the
                // while loop for the next node.
                break;
              }
              // Only the Data child is recognized in the user-fields namespace. A Data element in
              // the ShadowSync namespace reaches the skip in the branch above instead.
              case NAMESPACE_UserFields: {
                switch (xmlReader.LocalName) {
                  case "Data": {
                    // The user-fields payload is read by the UserFieldsConstruct serializer on
                    // this instance and stored in the Data property.
                    data.Data = await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.UserFieldsConstruct>)this).DeserializeAsync(xmlReader);
                    break;
                  }
                  default: {
                    await xmlReader.SkipAsync();
                    break;
                  }
                }
                break;
              }
              // Elements in any other namespace, including elements with no namespace, are skipped
              // along with their subtree.
              default: {
                await xmlReader.SkipAsync();
                break;
              }
            }
            break;
          }
          case System.Xml.XmlNodeType.EndElement: {
            // This end tag belongs to the WorkItem element itself, because every child was
            // consumed completely. ReadEndElement consumes it, so the caller's reader ends up just
            // past the WorkItem.
            xmlReader.ReadEndElement();
            return data;
          }
          // Text, whitespace, comments and CDATA between children are passed over one node at a
          // time.
          default: {
            await xmlReader.SkipAsync();
            break;
          }
        }
      }
    }

    // Writes a Client's fields as children of an element the caller has already started, and
    // closes that element at the end, so the caller must not call WriteEndElement itself. Each
    // field is written only when non-null, in a fixed order; the matching reader dispatches by
    // name and so accepts any order.
    async System.Threading.Tasks.Task Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Client>.SerializeAsync(Solridex.ShadowSync.Model.Client element, System.Xml.XmlWriter xmlWriter) {
      // The namespace declaration is an attribute, so it has to be written while the caller's
      // start tag is still open, before any child element. It is added only when no prefix is
      // already in scope, so nested calls do not redeclare it at every level.
      if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null) xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
      // Id is written from the Uri's string form and read back with ReadElementContentAsUri, so
      // the value round-trips through its text.
      if (null != element.Id) xmlWriter.WriteElementString("Id", NAMESPACE_ShadowSync, element.Id.ToString().RemoveInvalidXmlCharacters());
      // Strings are passed through RemoveInvalidXmlCharacters before writing, while Uri text goes
      // through the same call after ToString.
      if (element.Code != null) xmlWriter.WriteElementString("Code", NAMESPACE_ShadowSync, element.Code.RemoveInvalidXmlCharacters());
      if (element.Name != null) xmlWriter.WriteElementString("Name", NAMESPACE_ShadowSync, element.Name.RemoveInvalidXmlCharacters());
      // Booleans and integers are written from Value.ToString, so an IsActive of true becomes the
      // text True.
      if (element.IsActive != null) xmlWriter.WriteElementString("IsActive", NAMESPACE_ShadowSync, element.IsActive.Value.ToString());
      if (element.Address != null) {
        // Opens the Address element here and leaves the closing to the nested serializer, the same
        // convention this method follows with its own final WriteEndElement.
        xmlWriter.WriteStartElement("Address", NAMESPACE_ShadowSync);
        await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.AddressConstruct>)this).SerializeAsync(element.Address, xmlWriter);
      }
      // ClientId is an integer written independently of the Uri-valued Id above, so a Client can
      // carry either, both or neither.
      if (element.ClientId != null) xmlWriter.WriteElementString("ClientId", NAMESPACE_ShadowSync, element.ClientId.Value.ToString());
      if (element.InTouchSuspendedAutoUploadHours != null) xmlWriter.WriteElementString("InTouchSuspendedAutoUploadHours", NAMESPACE_ShadowSync, element.InTouchSuspendedAutoUploadHours.Value.ToString());
      if (element.InTouchGreeting != null) xmlWriter.WriteElementString("InTouchGreeting", NAMESPACE_ShadowSync, element.InTouchGreeting.RemoveInvalidXmlCharacters());
      // Closes the element the caller opened for this Client, not an element started in this
      // method.
      xmlWriter.WriteEndElement();
    }

    // Reads a Client with the same loop as the WorkItem reader, but with a single namespace check
    // up front instead of a namespace switch.
    async System.Threading.Tasks.Task<Solridex.ShadowSync.Model.Client> Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.Client>.DeserializeAsync(System.Xml.XmlReader xmlReader) {
      var data = new Solridex.ShadowSync.Model.Client();
      if (!xmlReader.IsStartElement()) throw new System.InvalidOperationException();
      var isEmpty = xmlReader.IsEmptyElement;

      // Same empty-element handling as the WorkItem reader: a self-closing Client yields an object
      // with every property unset.
      if (!xmlReader.Read() || isEmpty) return data;
      while (true) {
        switch (xmlReader.NodeType) {
          case System.Xml.XmlNodeType.Element: {
            // A child outside the ShadowSync namespace is skipped whole, and the break returns
            // straight to the loop without looking at its local name.
            if (xmlReader.NamespaceURI != NAMESPACE_ShadowSync) {
              await xmlReader.SkipAsync();
              break;
            }
            string localName = xmlReader.LocalName;
            switch (localName) {
              case "Id": {
                data.Id = xmlReader.ReadElementContentAsUri();
                break;
              }
              case "Code": {
                data.Code = xmlReader.ReadElementContentAsString();
                break;
              }
              case "Name": {
                data.Name = xmlReader.ReadElementContentAsString();
                break;
              }
              case "IsActive": {
                data.IsActive = xmlReader.ReadElementContentAsNullableBoolean();
                break;
              }
              // Address recurses into the AddressConstruct reader, which is handed the reader on
              // the Address start tag.
              case "Address": {
                data.Address = await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.AddressConstruct>)this).DeserializeAsync(xmlReader);
                break;
              }
              case "ClientId": {
                data.ClientId = xmlReader.ReadElementContentAsNullableInt32();
                break;
              }
              case "InTouchSuspendedAutoUploadHours": {
                // The reader has no range check here, so negative or zero hours are accepted as
                // they appear.
                data.InTouchSuspendedAutoUploadHours = xmlReader.ReadElementContentAsNullableInt32();
                break;
              }
              case "InTouchGreeting": {
                data.InTouchGreeting = xmlReader.ReadElementContentAsString();
                break;
              }
              default: {
                await xmlReader.SkipAsync();
                break;
              }
            }
            break;
          }
          case System.Xml.XmlNodeType.EndElement: {
            // Consumes the Client's own end tag and leaves the reader positioned after it for the
            // caller.
            xmlReader.ReadEndElement();
            return data;
          }
          default: {
            await xmlReader.SkipAsync();
            break;
          }
        }
      }
    }

    // Serializes a ClientUser under the same contract as the Client writer: it writes children
    // only, omits null properties and closes the caller's element at the end.
    async System.Threading.Tasks.Task Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.ClientUser>.SerializeAsync(Solridex.ShadowSync.Model.ClientUser element, System.Xml.XmlWriter xmlWriter) {
      // Written before any child for the same reason as in the Client writer: attributes are only
      // possible while the start tag is open.
      if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null) xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
      if (null != element.Id) xmlWriter.WriteElementString("Id", NAMESPACE_ShadowSync, element.Id.ToString().RemoveInvalidXmlCharacters());
      if (element.Name != null) {
        xmlWriter.WriteStartElement("Name", NAMESPACE_ShadowSync);
        // The NameConstruct serializer writes the name's children and closes the Name element
        // started just above.
        await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.NameConstruct>)this).SerializeAsync(element.Name, xmlWriter);
      }
      if (element.ClientCode != null) xmlWriter.WriteElementString("ClientCode", NAMESPACE_ShadowSync, element.ClientCode.RemoveInvalidXmlCharacters());
      if (element.DictationId != null) xmlWriter.WriteElementString("DictationId", NAMESPACE_ShadowSync, element.DictationId.RemoveInvalidXmlCharacters());
      if (element.UserName != null) xmlWriter.WriteElementString("UserName", NAMESPACE_ShadowSync, element.UserName.RemoveInvalidXmlCharacters());
      xmlWriter.WriteEndElement();
    }

    // Reads a ClientUser with the same loop as the other readers. Name is its only nested object,
    // and a duplicate of any child overwrites the earlier value.
    async System.Threading.Tasks.Task<Solridex.ShadowSync.Model.ClientUser> Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.ClientUser>.DeserializeAsync(System.Xml.XmlReader xmlReader) {
      var data = new Solridex.ShadowSync.Model.ClientUser();
      if (!xmlReader.IsStartElement()) throw new System.InvalidOperationException();
      var isEmpty = xmlReader.IsEmptyElement;

      if (!xmlReader.Read() || isEmpty) return data;
      while (true) {
        switch (xmlReader.NodeType) {
          case System.Xml.XmlNodeType.Element: {
            if (xmlReader.NamespaceURI != NAMESPACE_ShadowSync) {
              await xmlReader.SkipAsync();
              break;
            }
            string localName = xmlReader.LocalName;
            switch (localName) {
              case "Id": {
                // Id is parsed back into a Uri from the text the writer produced with ToString.
                data.Id = xmlReader.ReadElementContentAsUri();
                break;
              }
              case "Name": {
                data.Name = await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.NameConstruct>)this).DeserializeAsync(xmlReader);
                break;
              }
              case "ClientCode": {
                data.ClientCode = xmlReader.ReadElementContentAsString();
                break;
              }
              case "DictationId": {
                data.DictationId = xmlReader.ReadElementContentAsString();
                break;
              }
              case "UserName": {
                data.UserName = xmlReader.ReadElementContentAsString();
                break;
              }
              default: {
                await xmlReader.SkipAsync();
                break;
              }
            }
            break;
          }
          case System.Xml.XmlNodeType.EndElement: {
            xmlReader.ReadEndElement();
            return data;
          }
          default: {
            await xmlReader.SkipAsync();
            break;
          }
        }
      }
    }

    // Serializes a CompanyUser. Unlike Client and ClientUser it writes no Id element and starts
    // with UserName. The numeric UserId and PasswordDaysLeft are written from their Values only
    // when present.
    async System.Threading.Tasks.Task Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.CompanyUser>.SerializeAsync(Solridex.ShadowSync.Model.CompanyUser element, System.Xml.XmlWriter xmlWriter) {
      // The namespace declaration comes first here too, ahead of any child element.
      if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null) xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
      if (element.UserName != null) xmlWriter.WriteElementString("UserName", NAMESPACE_ShadowSync, element.UserName.RemoveInvalidXmlCharacters());
      if (element.Name != null) {
        xmlWriter.WriteStartElement("Name", NAMESPACE_ShadowSync);
        await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.NameConstruct>)this).SerializeAsync(element.Name, xmlWriter);
      }
      if (element.UserId != null) xmlWriter.WriteElementString("UserId", NAMESPACE_ShadowSync, element.UserId.Value.ToString());
      if (element.PasswordDaysLeft != null) xmlWriter.WriteElementString("PasswordDaysLeft", NAMESPACE_ShadowSync, element.PasswordDaysLeft.Value.ToString());
      // Contact strings are each omitted independently, so a user with only Phone2 set produces a
      // Phone2 element and no Email or Phone1.
      if (element.Email != null) xmlWriter.WriteElementString("Email", NAMESPACE_ShadowSync, element.Email.RemoveInvalidXmlCharacters());
      if (element.Phone1 != null) xmlWriter.WriteElementString("Phone1", NAMESPACE_ShadowSync, element.Phone1.RemoveInvalidXmlCharacters());
      if (element.Phone2 != null) xmlWriter.WriteElementString("Phone2", NAMESPACE_ShadowSync, element.Phone2.RemoveInvalidXmlCharacters());
      xmlWriter.WriteEndElement();
    }

    // Reads a CompanyUser. UserId and PasswordDaysLeft are parsed as nullable 32-bit integers and
    // stay null when their elements are absent.
    async System.Threading.Tasks.Task<Solridex.ShadowSync.Model.CompanyUser> Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.CompanyUser>.DeserializeAsync(System.Xml.XmlReader xmlReader) {
      var data = new Solridex.ShadowSync.Model.CompanyUser();
      if (!xmlReader.IsStartElement()) throw new System.InvalidOperationException();
      var isEmpty = xmlReader.IsEmptyElement;

      if (!xmlReader.Read() || isEmpty) return data;
      while (true) {
        switch (xmlReader.NodeType) {
          case System.Xml.XmlNodeType.Element: {
            // Children in other namespaces are skipped without a name lookup, as in the Client
            // reader.
            if (xmlReader.NamespaceURI != NAMESPACE_ShadowSync) {
              await xmlReader.SkipAsync();
              break;
            }
            string localName = xmlReader.LocalName;
            switch (localName) {
              case "UserName": {
                data.UserName = xmlReader.ReadElementContentAsString();
                break;
              }
              case "Name": {
                data.Name = await ((Solridex.Core.IXmlSerializer<Solridex.ShadowSync.Model.NameConstruct>)this).DeserializeAsync(xmlReader);
                break;
              }
              case "UserId": {
                data.UserId = xmlReader.ReadElementContentAsNullableInt32();
                break;
              }
              case "PasswordDaysLeft": {
                data.PasswordDaysLeft = xmlReader.ReadElementContentAsNullableInt32();
                break;
              }
              case "Email": {
                data.Email = xmlReader.ReadElementContentAsString();
                break;
              }
              case "Phone1": {
                data.Phone1 = xmlReader.ReadElementContentAsString();
                break;
              }
              case "Phone2": {
                data.Phone2 = xmlReader.ReadElementContentAsString();
                break;
              }
              default: {
                await xmlReader.SkipAsync();
                break;
              }
            }
            break;
          }
          case System.Xml.XmlNodeType.EndElement: {
            // Consumes the CompanyUser end tag so the caller resumes after this element.
            xmlReader.ReadEndElement();
            return data;
          }
          default: {
            await xmlReader.SkipAsync();
            break;
          }
        }
      }
    }
  }
}
