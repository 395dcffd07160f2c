/*
 * Converts model objects to and from XML. This part of the partial class handles reading Resource
 * and both reading and writing UserFieldsConstruct, NameConstruct, Appointment, AppointmentSearch
 * and Checkout. Each SerializeAsync writes only the content of an element whose start tag the
 * caller has already opened: it declares any namespace prefix it needs on that open tag, writes
 * each non-null property as a child element, then closes the tag with WriteEndElement. Each
 * DeserializeAsync expects the reader on the element's start tag, fills a new object from the
 * children it recognises and skips everything else. Composite types nest by opening a child start
 * tag and handing the same writer or reader to the matching interface implementation or to a
 * helper serializer field.
 */
using System;
using System.Threading.Tasks;
using System.Xml;

using Solridex.Core;

using Solridex.ShadowSync.Model;


namespace Solridex.ShadowSync.Model.Serializers
{
  public partial class XmlModelObjectSerializer : IXmlSerializer<AddressConstruct>,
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

    // Reads a Resource element into a new Resource, taking Id, Code and Name from
    // ShadowSync-namespace children in whatever order they appear. When the reader is left on the
    // next sibling, the caller's own loop can carry on from there.
    async Task<Resource> IXmlSerializer<Resource>.DeserializeAsync(XmlReader xmlReader)
    {
      Resource data = new Resource();
      // IsStartElement moves past whitespace or comments to content and checks for a start tag, so
      // calling this with the reader on an end tag or text throws instead of reading the wrong
      // element.
      if (!xmlReader.IsStartElement())
      {
        throw new InvalidOperationException();
      }

      // The flag has to be captured before Read, because after Read the reader sits on the next
      // node and IsEmptyElement no longer describes this element.
      bool isEmpty = xmlReader.IsEmptyElement;
      // Read consumes the start tag. If it returns false the input has ended, and the method falls
      // through to the final return with an empty object.
      if (xmlReader.Read())
      {
        // A self-closing element such as an empty Resource tag has no children and no separate end
        // tag, so Read has already moved past it and the default object is the result.
        if (isEmpty)
        {
          return data;
        }

        // The loop exits only through the EndElement case. Each other branch consumes at least one
        // node so that the reader moves forward.
        for (; ;)
        {
          switch (xmlReader.NodeType)
          {
            case XmlNodeType.EndElement:

              // This EndElement is the Resource element's own closing tag, because every child
              // element is consumed whole by the branches below. ReadEndElement moves past it,
              // which lets a parent deserializer continue with the next sibling.
              xmlReader.ReadEndElement();
              return data;

            case XmlNodeType.Element:

              // Children from any other namespace are not matched against the names below, so an
              // element with a recognised local name but a different namespace is ignored.
              if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
              {
                switch (xmlReader.LocalName)
                {
                  case "Id":
                    // ReadElementContentAsString and the other ReadElementContentAs calls consume
                    // the child's start tag, text and end tag in one step. A repeated child
                    // overwrites the value read earlier.
                    data.Id = xmlReader.ReadElementContentAsUri();
                    break;
                    
                  case "Code":
                    data.Code = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "Name":
                    data.Name = xmlReader.ReadElementContentAsString();
                    break;
                    
                  default:
                    // Unknown ShadowSync children are skipped together with their whole subtree,
                    // so extra elements from a newer schema do not stop the read.
                    await xmlReader.SkipAsync();
                    break;
                }
              }

              else
              {
                await xmlReader.SkipAsync();
              
              }

              break;

            default:

              // Text, whitespace, comments and processing instructions between children end up
              // here and are stepped over.
              await xmlReader.SkipAsync();
              break;
          }
        }
      }

      // Reached only when Read returned false on the start tag, meaning the input ended there.
      return data;
    }


    // Writes the six user-field strings as children of an element the caller has already opened,
    // then closes that element.
    async Task IXmlSerializer<UserFieldsConstruct>.SerializeAsync(UserFieldsConstruct element, XmlWriter xmlWriter)
    {
     
      // LookupPrefix returns null when the namespace is not yet bound in scope. In that case an
      // xmlns:UserFields declaration is added to the still-open start tag. This must happen before
      // any child is written, because attributes can no longer be added once content has started.
      if (xmlWriter.LookupPrefix(NAMESPACE_UserFields) == null)
      {
        xmlWriter.WriteAttributeString("xmlns", "UserFields", null, NAMESPACE_UserFields);
      
      }

      // A null field is left out entirely. An empty string is still written as an empty element,
      // and ReadElementContentAsString reads that back as an empty string, so null and empty stay
      // distinct after a round trip.
      if (element.UserField1 != null)
      {
        // Each value is passed through RemoveInvalidXmlCharacters before WriteElementString, so
        // the written text can differ from the property value.
        xmlWriter.WriteElementString("UserField1", NAMESPACE_UserFields, element.UserField1.RemoveInvalidXmlCharacters());
      
      }

      if (element.UserField2 != null)
      {
        xmlWriter.WriteElementString("UserField2", NAMESPACE_UserFields, element.UserField2.RemoveInvalidXmlCharacters());
      
      }

      if (element.UserField3 != null)
      {
        xmlWriter.WriteElementString("UserField3", NAMESPACE_UserFields, element.UserField3.RemoveInvalidXmlCharacters());
      
      }

      if (element.UserField4 != null)
      {
        xmlWriter.WriteElementString("UserField4", NAMESPACE_UserFields, element.UserField4.RemoveInvalidXmlCharacters());
      
      }

      if (element.UserField5 != null)
      {
        xmlWriter.WriteElementString("UserField5", NAMESPACE_UserFields, element.UserField5.RemoveInvalidXmlCharacters());
      
      }

      if (element.OrderNumber != null)
      {
        xmlWriter.WriteElementString("OrderNumber", NAMESPACE_UserFields, element.OrderNumber.RemoveInvalidXmlCharacters());
      
      }

      // Closes the start tag the caller opened. That call and this one must stay paired, or the
      // caller's later siblings would be nested inside this element.
      xmlWriter.WriteEndElement();
    }



    // Reads a UserFieldsConstruct using the same loop as the Resource reader, but it matches
    // children only in the UserFields namespace. A child named UserField1 in the ShadowSync
    // namespace is therefore skipped.
    async Task<UserFieldsConstruct> IXmlSerializer<UserFieldsConstruct>.DeserializeAsync(XmlReader xmlReader)
    {
      UserFieldsConstruct data = new UserFieldsConstruct();
      if (!xmlReader.IsStartElement())
      {
        throw new InvalidOperationException();
      }

      bool isEmpty = xmlReader.IsEmptyElement;
      if (xmlReader.Read())
      {
        if (isEmpty)
        {
          return data;
        }

        for (; ;)
        {
          switch (xmlReader.NodeType)
          {
            case XmlNodeType.EndElement:

              xmlReader.ReadEndElement();
              return data;

            case XmlNodeType.Element:

              // Matching here uses NAMESPACE_UserFields, which is the namespace the serializer
              // above writes every child into.
              if (xmlReader.NamespaceURI == NAMESPACE_UserFields)
              {
                switch (xmlReader.LocalName)
                {
                  case "UserField1":
                    data.UserField1 = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "UserField2":
                    data.UserField2 = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "UserField3":
                    data.UserField3 = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "UserField4":
                    data.UserField4 = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "UserField5":
                    data.UserField5 = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "OrderNumber":
                    data.OrderNumber = xmlReader.ReadElementContentAsString();
                    break;
                    
                  default:
                    await xmlReader.SkipAsync();
                    break;
                }
              }

              else
              {
                await xmlReader.SkipAsync();
              
              }

              break;

            default:

              await xmlReader.SkipAsync();
              break;
          }
        }
      }

      return data;
    }


    // Writes the parts of a person's name as ShadowSync-namespace children of the element the
    // caller opened. Null parts are omitted, and the element is closed at the end.
    async Task IXmlSerializer<NameConstruct>.SerializeAsync(NameConstruct element, XmlWriter xmlWriter)
    {
     
      // The prefix is declared only if no enclosing element has bound it already. When this runs
      // inside an Appointment or Patient whose tag already declared ShadowSync, no duplicate
      // declaration is written.
      if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
      {
        xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
      
      }

      if (element.FullName != null)
      {
        // FullName and the individual parts are written independently. Nothing here derives one
        // from the others, so both forms can appear side by side.
        xmlWriter.WriteElementString("FullName", NAMESPACE_ShadowSync, element.FullName.RemoveInvalidXmlCharacters());
      
      }

      if (element.First != null)
      {
        xmlWriter.WriteElementString("First", NAMESPACE_ShadowSync, element.First.RemoveInvalidXmlCharacters());
      
      }

      if (element.Middle != null)
      {
        xmlWriter.WriteElementString("Middle", NAMESPACE_ShadowSync, element.Middle.RemoveInvalidXmlCharacters());
      
      }

      if (element.Last != null)
      {
        xmlWriter.WriteElementString("Last", NAMESPACE_ShadowSync, element.Last.RemoveInvalidXmlCharacters());
      
      }

      if (element.Prefix != null)
      {
        xmlWriter.WriteElementString("Prefix", NAMESPACE_ShadowSync, element.Prefix.RemoveInvalidXmlCharacters());
      
      }

      if (element.Suffix != null)
      {
        xmlWriter.WriteElementString("Suffix", NAMESPACE_ShadowSync, element.Suffix.RemoveInvalidXmlCharacters());
      
      }

      // The nullable flag is written only when it has a value. Value.ToString on a bool produces
      // True or False with a capital first letter.
      if (element.UseCommaBeforeSuffix != null)
      {
        xmlWriter.WriteElementString("UseCommaBeforeSuffix", NAMESPACE_ShadowSync, element.UseCommaBeforeSuffix.Value.ToString());
      
      }

      xmlWriter.WriteEndElement();
    }



    // Reads a NameConstruct from ShadowSync-namespace children. Any part that is missing stays at
    // the value a new NameConstruct has, and an empty element counts as an empty name.
    async Task<NameConstruct> IXmlSerializer<NameConstruct>.DeserializeAsync(XmlReader xmlReader)
    {
      NameConstruct data = new NameConstruct();
      if (!xmlReader.IsStartElement())
      {
        throw new InvalidOperationException();
      }

      bool isEmpty = xmlReader.IsEmptyElement;
      if (xmlReader.Read())
      {
        if (isEmpty)
        {
          return data;
        }

        for (; ;)
        {
          switch (xmlReader.NodeType)
          {
            case XmlNodeType.EndElement:

              xmlReader.ReadEndElement();
              return data;

            case XmlNodeType.Element:

              if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
              {
                switch (xmlReader.LocalName)
                {
                  case "FullName":
                    data.FullName = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "First":
                    data.First = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "Middle":
                    data.Middle = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "Last":
                    data.Last = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "Prefix":
                    data.Prefix = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "Suffix":
                    data.Suffix = xmlReader.ReadElementContentAsString();
                    break;
                    
                  case "UseCommaBeforeSuffix":
                    // ReadElementContentAsNullableBoolean also consumes the whole element, the
                    // same as the string reads, so the loop goes on to the next sibling.
                    data.UseCommaBeforeSuffix = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                    
                  default:
                    await xmlReader.SkipAsync();
                    break;
                }
              }

              else
              {
                await xmlReader.SkipAsync();
              
              }

              break;

            default:

              await xmlReader.SkipAsync();
              break;
          }
        }
      }

      return data;
    }


    // Writes an Appointment's properties into the element the caller opened. Date, Patient,
    // Location and Resource are nested elements filled in by other serializers, and Data is
    // written into the UserFields namespace.
    async Task IXmlSerializer<Appointment>.SerializeAsync(Appointment element, XmlWriter xmlWriter)
    {
     
      if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
      {
        xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
      
      }

      // UserFields is declared on the Appointment tag itself, before any children are written.
      // This binds the prefix in time for the Data child. For example, under an AppointmentSearch
      // only this declaration is added to its Criteria tag, because ShadowSync is already in scope
      // there.
      if (xmlWriter.LookupPrefix(NAMESPACE_UserFields) == null)
      {
        xmlWriter.WriteAttributeString("xmlns", "UserFields", null, NAMESPACE_UserFields);
      
      }

      if (element.Date != null)
      {
        // The child's start tag is opened here, and the called serializer writes the content. Each
        // nested call in this method follows the same order: start tag first, then delegation.
        xmlWriter.WriteStartElement("Date", NAMESPACE_ShadowSync);
        await rfc3339Serializer.SerializeAsync(element.Date, xmlWriter);
      }

      if (element.Patient != null)
      {
        xmlWriter.WriteStartElement("Patient", NAMESPACE_ShadowSync);
        // Casting this to the interface selects the explicit Patient implementation in the same
        // class, so the writer and its namespace scope carry into the nested object.
        await ((IXmlSerializer<Patient>)this).SerializeAsync(element.Patient, xmlWriter);
      }

      if (element.Description != null)
      {
        xmlWriter.WriteElementString("Description", NAMESPACE_ShadowSync, element.Description.RemoveInvalidXmlCharacters());
      
      }

      if (element.Data != null)
      {
        // Data is the only child placed in the UserFields namespace, which matches the namespace
        // the UserFieldsConstruct reader checks.
        xmlWriter.WriteStartElement("Data", NAMESPACE_UserFields);
        await ((IXmlSerializer<UserFieldsConstruct>)this).SerializeAsync(element.Data, xmlWriter);
      }

      if (element.Location != null)
      {
        xmlWriter.WriteStartElement("Location", NAMESPACE_ShadowSync);
        await ((IXmlSerializer<Location>)this).SerializeAsync(element.Location, xmlWriter);
      }

      if (element.HasDictation != null)
      {
        // Written as True or False, and omitted when the nullable has no value.
        xmlWriter.WriteElementString("HasDictation", NAMESPACE_ShadowSync, element.HasDictation.Value.ToString());
      
      }

      if (element.Resource != null)
      {
        xmlWriter.WriteStartElement("Resource", NAMESPACE_ShadowSync);
        await ((IXmlSerializer<Resource>)this).SerializeAsync(element.Resource, xmlWriter);
      }

      if (element.AccountNumber != null)
      {
        xmlWriter.WriteElementString("AccountNumber", NAMESPACE_ShadowSync, element.AccountNumber.RemoveInvalidXmlCharacters());
      
      }

      // Closes the element the caller opened for this Appointment, after all children have been
      // written in the fixed order above.
      xmlWriter.WriteEndElement();
    }



    // Reads an Appointment, sending each child to a handler based on both its namespace and its
    // local name. Children may appear in any order, a repeated child replaces the earlier value,
    // and missing children leave their properties unset.
    async Task<Appointment> IXmlSerializer<Appointment>.DeserializeAsync(XmlReader xmlReader)
    {
      Appointment data = new Appointment();
      if (!xmlReader.IsStartElement())
      {
        throw new InvalidOperationException();
      }

      bool isEmpty = xmlReader.IsEmptyElement;
      if (xmlReader.Read())
      {
        if (isEmpty)
        {
          return data;
        }

        for (; ;)
        {
          switch (xmlReader.NodeType)
          {
            case XmlNodeType.EndElement:

              xmlReader.ReadEndElement();
              return data;

            case XmlNodeType.Element:

              // A switch on the namespace lets two namespaces be matched in a single pass. The
              // case labels compile only because the namespace names are constants.
              switch (xmlReader.NamespaceURI)
              {
                case NAMESPACE_ShadowSync:
                  switch (xmlReader.LocalName)
                  {
                    case "Date":
                      // The rfc3339 helper receives the reader on the Date start tag and is
                      // expected to consume the element, the same as the nested object readers
                      // below.
                      data.Date = await rfc3339Serializer.DeserializeAsync(xmlReader);
                      break;
                      
                    case "Patient":
                      // The Patient reader handles the Patient element, including its end tag, and
                      // returns once it has consumed that tag.
                      data.Patient = await ((IXmlSerializer<Patient>)this).DeserializeAsync(xmlReader);
                      
                      break;
                      
                    case "Description":
                      data.Description = xmlReader.ReadElementContentAsString();
                      break;
                      
                    case "Location":
                      data.Location = await ((IXmlSerializer<Location>)this).DeserializeAsync(xmlReader);
                      
                      break;
                      
                    case "HasDictation":
                      data.HasDictation = xmlReader.ReadElementContentAsNullableBoolean();
                      break;
                      
                    case "Resource":
                      data.Resource = await ((IXmlSerializer<Resource>)this).DeserializeAsync(xmlReader);
                      
                      break;
                      
                    case "AccountNumber":
                      data.AccountNumber = xmlReader.ReadElementContentAsString();
                      break;
                      
                    default:
                      await xmlReader.SkipAsync();
                      break;
                  }
                 
                  break;
                  
                case NAMESPACE_UserFields:
                  // In the UserFields namespace only Data is recognised. Loose UserField1 elements
                  // placed directly under Appointment are skipped and not merged into Data.
                  switch (xmlReader.LocalName)
                  {
                    case "Data":
                      data.Data = await ((IXmlSerializer<UserFieldsConstruct>)this).DeserializeAsync(xmlReader);
                      
                      break;
                      
                    default:
                      await xmlReader.SkipAsync();
                      break;
                  }
                 
                  break;
                  
                default:
                  // Children in any third namespace are skipped with their subtrees.
                  await xmlReader.SkipAsync();
                  break;
              }

              break;

            default:

              await xmlReader.SkipAsync();
              break;
          }
        }
      }

      return data;
    }


    // Writes a search request made of the MatchAnyCriteria flag and a Criteria element. The
    // Criteria element carries an Appointment serialized with the same rules as a standalone
    // Appointment.
    async Task IXmlSerializer<AppointmentSearch>.SerializeAsync(AppointmentSearch element, XmlWriter xmlWriter)
    {
     
      if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
      {
        xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
      
      }

      if (element.MatchAnyCriteria != null)
      {
        xmlWriter.WriteElementString("MatchAnyCriteria", NAMESPACE_ShadowSync, element.MatchAnyCriteria.Value.ToString());
      
      }

      if (element.Criteria != null)
      {
        // Opens Criteria in the ShadowSync namespace. Because the prefix was bound just above, the
        // Appointment serializer adds only the UserFields declaration to this tag.
        xmlWriter.WriteStartElement("Criteria", NAMESPACE_ShadowSync);
        await ((IXmlSerializer<Appointment>)this).SerializeAsync(element.Criteria, xmlWriter);
      }

      xmlWriter.WriteEndElement();
    }



    // Reads an AppointmentSearch. Only MatchAnyCriteria and Criteria in the ShadowSync namespace
    // are recognised, and everything else is skipped.
    async Task<AppointmentSearch> IXmlSerializer<AppointmentSearch>.DeserializeAsync(XmlReader xmlReader)
    {
      AppointmentSearch data = new AppointmentSearch();
      if (!xmlReader.IsStartElement())
      {
        throw new InvalidOperationException();
      }

      bool isEmpty = xmlReader.IsEmptyElement;
      if (xmlReader.Read())
      {
        if (isEmpty)
        {
          return data;
        }

        for (; ;)
        {
          switch (xmlReader.NodeType)
          {
            case XmlNodeType.EndElement:

              xmlReader.ReadEndElement();
              return data;

            case XmlNodeType.Element:

              if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
              {
                switch (xmlReader.LocalName)
                {
                  case "MatchAnyCriteria":
                    data.MatchAnyCriteria = xmlReader.ReadElementContentAsNullableBoolean();
                    break;
                    
                  case "Criteria":
                    // The Criteria element is read by the full Appointment reader, so its
                    // UserFields Data child is still picked up even though this method filters on
                    // the ShadowSync namespace only.
                    data.Criteria = await ((IXmlSerializer<Appointment>)this).DeserializeAsync(xmlReader);
                    break;
                    
                  default:
                    await xmlReader.SkipAsync();
                    break;
                }
              }

              else
              {
                await xmlReader.SkipAsync();
              
              }

              break;

            default:

              await xmlReader.SkipAsync();
              break;
          }
        }
      }

      return data;
    }


    // Writes a Checkout as up to three ShadowSync children: two lists written by helper serializer
    // fields, and a CorrectionItem written by this class's own implementation.
    async Task IXmlSerializer<Checkout>.SerializeAsync(Checkout element, XmlWriter xmlWriter)
    {
     
      if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
      {
        xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
      
      }

      if (element.WorkItemTypes != null)
      {
        xmlWriter.WriteStartElement("WorkItemTypes", NAMESPACE_ShadowSync);
        // For the lists, this method opens the start tag and passes the writer to the helper
        // serializer fields, the same way as for the nested objects.
        await workItemTypeListSerializer.SerializeAsync(element.WorkItemTypes, xmlWriter);
      }

      if (element.LocalWorkItems != null)
      {
        xmlWriter.WriteStartElement("LocalWorkItems", NAMESPACE_ShadowSync);
        await localWorkItemListSerializer.SerializeAsync(element.LocalWorkItems, xmlWriter);
      }

      if (element.CorrectionItem != null)
      {
        xmlWriter.WriteStartElement("CorrectionItem", NAMESPACE_ShadowSync);
        await ((IXmlSerializer<CorrectionItem>)this).SerializeAsync(element.CorrectionItem, xmlWriter);
      }

      // Closes the Checkout element the caller opened, after the optional children.
      xmlWriter.WriteEndElement();
    }



    // Reads a Checkout. The two list elements are passed to the helper serializers with the reader
    // on their start tags, and CorrectionItem is passed to this class's own reader.
    async Task<Checkout> IXmlSerializer<Checkout>.DeserializeAsync(XmlReader xmlReader)
    {
      Checkout data = new Checkout();
      if (!xmlReader.IsStartElement())
      {
        throw new InvalidOperationException();
      }

      bool isEmpty = xmlReader.IsEmptyElement;
      if (xmlReader.Read())
      {
        if (isEmpty)
        {
          return data;
        }

        for (; ;)
        {
          switch (xmlReader.NodeType)
          {
            case XmlNodeType.EndElement:

              xmlReader.ReadEndElement();
              return data;

            case XmlNodeType.Element:

              if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
              {
                switch (xmlReader.LocalName)
                {
                  case "WorkItemTypes":
                    // Each helper must consume its whole element. If it did not, the next loop
                    // pass would see this list's end tag as the end of Checkout and return too
                    // early.
                    data.WorkItemTypes = await workItemTypeListSerializer.DeserializeAsync(xmlReader);
                    
                    break;
                    
                  case "LocalWorkItems":
                    data.LocalWorkItems = await localWorkItemListSerializer.DeserializeAsync(xmlReader);
                    
                    break;
                    
                  case "CorrectionItem":
                    data.CorrectionItem = await ((IXmlSerializer<CorrectionItem>)this).DeserializeAsync(xmlReader);
                    
                    break;
                    
                  default:
                    await xmlReader.SkipAsync();
                    break;
                }
              }

              else
              {
                await xmlReader.SkipAsync();
              
              }

              break;

            default:

              await xmlReader.SkipAsync();
              break;
          }
        }
      }

      return data;
    }

  }

}
