/*
 * Reads and writes account links, authenticators, addresses, appointments, appointment searches,
 * associate types, attestations, author groups, CDA sections, clients and label sets as XML, with
 * one read method per type and, for most, a matching write method. Each reader expects the
 * XmlReader on the object's own start element. It fills a fresh object from the child elements it
 * recognises by namespace and local name, skips everything else, and leaves the reader just past
 * the object's end tag. Each writer emits only the child elements for non-null properties, so the
 * caller owns the wrapping start and end tags. Composite types nest this contract: Appointment
 * calls the Patient, Location, Resource and user-field readers and writers, AppointmentSearch
 * calls the Appointment pair, and Client calls the address pair.
 */
namespace Solridex.ShadowSync.Model.Serializers
{
    using System;
    using System.Threading.Tasks;
    using System.Xml;
    using Solridex.Core;
    [Obsolete("See XmlModelObjectSerializer")]
    public partial class XmlModelSerializer
    {
        internal const string Error_Not_Start_Element = "Reader is not positioned on an XML Start Element";
        internal const string XmlReader_Read_Failed = "Unable to read from XML Reader";
        /// <summary>
        /// Namespace URI that recognised child elements must carry. Readers skip an element with a
        /// known local name when it sits in any other namespace, and writers put every element they
        /// emit here except Appointment's Data.
        /// </summary>
        private const string ShadowSyncNamespace = "http://solridex.com/ShadowSync";
        private const string Namespace = ShadowSyncNamespace;
        /// <summary>
        /// Second namespace, used for Appointment's Data element. That element is read with
        /// ReadUserFieldsConstructAsync and written with WriteUserFieldsConstructAsync.
        /// </summary>
        private const string LegacyUserFieldsNamespace = "http://solridex.com/Transcription/LegacyUserFields";

        /// <summary>
        /// Parses an account link whose Source and Target children are read as URIs. The other
        /// readers below repeat this loop and differ only in which child names they map. Children
        /// may come in any order, and a repeated child overwrites the value taken from the earlier
        /// one.
        /// </summary>
        public async Task<AccountLink> ReadAccountLinkAsync(XmlReader xmlReader)
        {
            // Created before any check so that every early return hands back a usable object; a
            // property with no matching child keeps its default.
            var data = new AccountLink();

            // IsStartElement first moves past whitespace, comments and processing instructions, so
            // the reader may sit just before the element. Any other node, such as an end tag or
            // text, is rejected with an exception that carries no message.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            // Captured before Read, because afterwards the reader is on the next node and
            // IsEmptyElement no longer describes this element. A self-closing element has no end
            // tag for the loop to consume later.
            var isEmptyElement = xmlReader.IsEmptyElement;
            // Read steps onto the first child; for a self-closing account link it steps past the
            // whole element, and the object returns with Source and Target both null. A false
            // result means the input ended.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            // The loop exits only through the EndElement case, and only after each child node has
            // been consumed by a read or a skip.
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        // The namespace is tested before the local name, so a Source element in a
                        // foreign namespace is skipped whole, descendants included, rather than
                        // read as the link's source.
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Source":
                                        // Source and Target are each parsed with
                                        // ReadElementContentAsUri; if Source appears twice, the
                                        // later one wins.
                                        data.Source = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Target":
                                        data.Target = xmlReader.ReadElementContentAsUri();
                                        break;
                                    default:
                                        // Unknown children in this namespace are skipped whole, so
                                        // extra elements do not stop parsing.
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    // Every child has been consumed whole, so the first end tag met at this depth
                    // closes the element being read. ReadEndElement moves past it and leaves the
                    // reader on the node after the object, which is where nested callers expect to
                    // resume.
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    // Text, comments and whitespace nodes between children, when the reader
                    // reports them, are passed over. Example: indenting whitespace between Source
                    // and Target lands here and is skipped before the Target element is seen.
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the Source and Target children into an element the caller has already opened. A
        /// null property produces no element, and the reader turns that absence back into null.
        /// </summary>
        public async Task WriteAccountLinkAsync(AccountLink data, XmlWriter xmlWriter)
        {
            if (data.Source != null)
            {
                // The Uri's string form is passed through RemoveInvalidXmlCharacters before it is
                // written as element text.
                xmlWriter.WriteElementString("Source", ShadowSyncNamespace, data.Source.ToString().RemoveInvalidXmlCharacters());
            }
            if (data.Target != null)
            {
                xmlWriter.WriteElementString("Target", ShadowSyncNamespace, data.Target.ToString().RemoveInvalidXmlCharacters());
            }
            // The writer calls above are synchronous. Awaiting an already completed task only
            // gives this async method an await, so the returned task is complete when the method
            // returns.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Same reading scheme as the account link, but with an Id taken as a URI and a Name taken
        /// as text.
        /// </summary>
        public async Task<AdditionalAuthenticator> ReadAdditionalAuthenticatorAsync(XmlReader xmlReader)
        {
            var data = new AdditionalAuthenticator();

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing authenticator element returns with both Id and Name null.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Id":
                                        data.Id = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Name":
                                        // ReadElementContentAsString consumes the start tag, the
                                        // text and the end tag, so the reader lands on the next
                                        // sibling and the loop needs no extra Read. It throws an
                                        // XmlException if Name contains child elements.
                                        data.Name = xmlReader.ReadElementContentAsString();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Id before Name. The reader accepts either order, so this order only shapes the
        /// output.
        /// </summary>
        public async Task WriteAdditionalAuthenticatorAsync(AdditionalAuthenticator data, XmlWriter xmlWriter)
        {
            if (data.Id != null)
            {
                xmlWriter.WriteElementString("Id", ShadowSyncNamespace, data.Id.ToString().RemoveInvalidXmlCharacters());
            }
            if (data.Name != null)
            {
                // Name is already a string, so it goes straight to RemoveInvalidXmlCharacters
                // without the ToString call used for Id.
                xmlWriter.WriteElementString("Name", ShadowSyncNamespace, data.Name.RemoveInvalidXmlCharacters());
            }
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads the seven address fields as plain strings. Address1 to Address3, City, Country,
        /// State and ZipCode are matched by exact, case-sensitive local name, so a child named city
        /// is skipped.
        /// </summary>
        public async Task<AddressConstruct> ReadAddressConstructAsync(XmlReader xmlReader)
        {
            var data = new AddressConstruct();

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmptyElement = xmlReader.IsEmptyElement;
            // An empty Address element yields an AddressConstruct with all seven fields null, the
            // same result as an element whose children are all unrecognised.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Address1":
                                        data.Address1 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Address2":
                                        data.Address2 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Address3":
                                        data.Address3 = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "City":
                                        data.City = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Country":
                                        data.Country = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "State":
                                        data.State = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "ZipCode":
                                        data.ZipCode = xmlReader.ReadElementContentAsString();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// The output order is Address1, Address2, Address3, City, State, ZipCode, Country, which
        /// differs from the reader's case order. Either order works because the reader matches
        /// children by name.
        /// </summary>
        public async Task WriteAddressConstructAsync(AddressConstruct data, XmlWriter xmlWriter)
        {
            if (data.Address1 != null)
            {
                xmlWriter.WriteElementString("Address1", ShadowSyncNamespace, data.Address1.RemoveInvalidXmlCharacters());
            }
            if (data.Address2 != null)
            {
                xmlWriter.WriteElementString("Address2", ShadowSyncNamespace, data.Address2.RemoveInvalidXmlCharacters());
            }
            if (data.Address3 != null)
            {
                xmlWriter.WriteElementString("Address3", ShadowSyncNamespace, data.Address3.RemoveInvalidXmlCharacters());
            }
            if (data.City != null)
            {
                xmlWriter.WriteElementString("City", ShadowSyncNamespace, data.City.RemoveInvalidXmlCharacters());
            }
            if (data.State != null)
            {
                xmlWriter.WriteElementString("State", ShadowSyncNamespace, data.State.RemoveInvalidXmlCharacters());
            }
            if (data.ZipCode != null)
            {
                xmlWriter.WriteElementString("ZipCode", ShadowSyncNamespace, data.ZipCode.RemoveInvalidXmlCharacters());
            }
            if (data.Country != null)
            {
                xmlWriter.WriteElementString("Country", ShadowSyncNamespace, data.Country.RemoveInvalidXmlCharacters());
            }
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads an appointment that mixes plain fields with nested objects. For Location, Patient
        /// and Resource, the reader is on the child's start tag when the nested reader is called.
        /// That reader consumes through the child's end tag, so this loop resumes on the next
        /// sibling.
        /// </summary>
        public async Task<Appointment> ReadAppointmentAsync(XmlReader xmlReader)
        {
            var data = new Appointment();

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmptyElement = xmlReader.IsEmptyElement;
            // For a self-closing appointment, Data, Location, Patient and Resource all stay null
            // because no nested reader runs.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "AccountNumber":
                                        data.AccountNumber = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Date":
                                        // Date text is parsed by
                                        // ReadElementContentAsAtomDateTimeOffset, the counterpart
                                        // of the ToAtomDateString call used by the writer.
                                        data.Date = xmlReader.ReadElementContentAsAtomDateTimeOffset();
                                        break;
                                    case "Description":
                                        data.Description = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "HasDictation":
                                        // HasDictation is nullable, so an appointment without this
                                        // child keeps null rather than false.
                                        data.HasDictation = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;
                                    case "Location":
                                        data.Location = await this.ReadLocationAsync(xmlReader);
                                        break;
                                    case "Patient":
                                        data.Patient = await this.ReadPatientAsync(xmlReader);
                                        break;
                                    case "Resource":
                                        data.Resource = await this.ReadResourceAsync(xmlReader);
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            // Data is the only child looked up in the legacy user-fields
                            // namespace; any other element there is skipped.
                            case LegacyUserFieldsNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Data":
                                        // The Data element is handed whole to
                                        // ReadUserFieldsConstructAsync while the reader is still
                                        // on its start tag.
                                        data.Data = await this.ReadUserFieldsConstructAsync(xmlReader);
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    case XmlNodeType.EndElement:
                        // The nested readers consume their own end tags, so the end tag reached
                        // here is the appointment's own closing tag.
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Each nested object is wrapped here with WriteStartElement and WriteEndElement, because
        /// the nested writers emit only children. Dropping either call would merge the nested
        /// fields into the appointment or leave an element unclosed.
        /// </summary>
        public async Task WriteAppointmentAsync(Appointment data, XmlWriter xmlWriter)
        {
            if (data.Date != null)
            {
                // The nullable Date is unwrapped and formatted with ToAtomDateString, the form the
                // reader parses back with ReadElementContentAsAtomDateTimeOffset.
                xmlWriter.WriteElementString("Date", ShadowSyncNamespace, data.Date.Value.ToAtomDateString());
            }
            if (data.Patient != null)
            {
                xmlWriter.WriteStartElement("Patient", ShadowSyncNamespace);
                await WritePatientAsync(data.Patient, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (data.Description != null)
            {
                xmlWriter.WriteElementString("Description", ShadowSyncNamespace, data.Description.RemoveInvalidXmlCharacters());
            }
            if (data.Data != null)
            {
                // Data goes into the legacy user-fields namespace rather than ShadowSync. The
                // XmlWriter adds a namespace declaration if none is in scope, and the reader looks
                // for Data under that same namespace.
                xmlWriter.WriteStartElement("Data", LegacyUserFieldsNamespace);
                await this.WriteUserFieldsConstructAsync(data.Data, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (data.Location != null)
            {
                xmlWriter.WriteStartElement("Location", ShadowSyncNamespace);
                await WriteLocationAsync(data.Location, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (data.HasDictation != null)
            {
                // bool.ToString writes the text True or False with a leading capital.
                xmlWriter.WriteElementString("HasDictation", ShadowSyncNamespace, data.HasDictation.Value.ToString());
            }
            if (data.Resource != null)
            {
                xmlWriter.WriteStartElement("Resource", ShadowSyncNamespace);
                await WriteResourceAsync(data.Resource, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            // AccountNumber is written last as plain text, passed through
            // RemoveInvalidXmlCharacters like the other strings.
            if (data.AccountNumber != null)
            {
                xmlWriter.WriteElementString("AccountNumber", ShadowSyncNamespace, data.AccountNumber.RemoveInvalidXmlCharacters());
            }
        }

        /// <summary>
        /// A search holds an Appointment used as Criteria plus a nullable MatchAnyCriteria flag.
        /// </summary>
        public async Task<AppointmentSearch> ReadAppointmentSearchAsync(XmlReader xmlReader)
        {
            var data = new AppointmentSearch();

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmptyElement = xmlReader.IsEmptyElement;
            // An empty search element returns a search whose Criteria is null, not an empty
            // appointment.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Criteria":
                                        // Criteria reuses the full appointment reader, so it can
                                        // carry any appointment field, including nested patient,
                                        // location, resource and user-field data.
                                        data.Criteria = await this.ReadAppointmentAsync(xmlReader);
                                        break;
                                    case "MatchAnyCriteria":
                                        data.MatchAnyCriteria = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes MatchAnyCriteria before Criteria. If both are null, the caller's element ends up
        /// empty, and the reader turns it back into a search with both properties null.
        /// </summary>
        public async Task WriteAppointmentSearchAsync(AppointmentSearch data, XmlWriter xmlWriter)
        {
            if (data.MatchAnyCriteria != null)
            {
                xmlWriter.WriteElementString("MatchAnyCriteria", ShadowSyncNamespace, data.MatchAnyCriteria.Value.ToString());
            }
            if (data.Criteria != null)
            {
                xmlWriter.WriteStartElement("Criteria", ShadowSyncNamespace);
                // The Criteria wrapper is opened before WriteAppointmentAsync and closed after it
                // returns, matching the appointment reader, which starts on the Criteria start
                // tag.
                await this.WriteAppointmentAsync(data.Criteria, xmlWriter);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads an associate type's ClientCode and Name as text.
        /// </summary>
        public async Task<AssociateType> ReadAssociateTypeAsync(XmlReader xmlReader)
        {
            var data = new AssociateType();

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmptyElement = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "ClientCode":
                                        data.ClientCode = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Name":
                                        data.Name = xmlReader.ReadElementContentAsString();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Name then ClientCode, skipping null values. An empty string is not null, so it
        /// still produces an empty element, which ReadElementContentAsString reads back as an empty
        /// string rather than null.
        /// </summary>
        public async Task WriteAssociateTypeAsync(AssociateType data, XmlWriter xmlWriter)
        {
            if (data.Name != null)
            {
                xmlWriter.WriteElementString("Name", ShadowSyncNamespace, data.Name.RemoveInvalidXmlCharacters());
            }
            if (data.ClientCode != null)
            {
                xmlWriter.WriteElementString("ClientCode", ShadowSyncNamespace, data.ClientCode.RemoveInvalidXmlCharacters());
            }
            await Task.FromResult(0);
        }

        /// <summary>
        /// An attestation carries two strings, Content and Type, both taken from element text.
        /// </summary>
        public async Task<Attestation> ReadAttestationAsync(XmlReader xmlReader)
        {
            var data = new Attestation();

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmptyElement = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Content":
                                        // Content must be text only: markup inside it has to
                                        // arrive escaped, because ReadElementContentAsString
                                        // throws when the element holds child elements.
                                        data.Content = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Type":
                                        data.Type = xmlReader.ReadElementContentAsString();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Content and Type are written only when non-null, each passed through
        /// RemoveInvalidXmlCharacters.
        /// </summary>
        public async Task WriteAttestationAsync(Attestation data, XmlWriter xmlWriter)
        {
            if (data.Content != null)
            {
                xmlWriter.WriteElementString("Content", ShadowSyncNamespace, data.Content.RemoveInvalidXmlCharacters());
            }
            if (data.Type != null)
            {
                xmlWriter.WriteElementString("Type", ShadowSyncNamespace, data.Type.RemoveInvalidXmlCharacters());
            }
            await Task.FromResult(0);
        }

        /// <summary>
        /// An author group combines an Id read as a URI with Name and Description read as text.
        /// </summary>
        public async Task<AuthorGroup> ReadAuthorGroupAsync(XmlReader xmlReader)
        {
            var data = new AuthorGroup();

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmptyElement = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Description":
                                        data.Description = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Id":
                                        data.Id = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Name":
                                        data.Name = xmlReader.ReadElementContentAsString();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Id, Name and Description in that order; Id goes through Uri.ToString before
        /// RemoveInvalidXmlCharacters.
        /// </summary>
        public async Task WriteAuthorGroupAsync(AuthorGroup data, XmlWriter xmlWriter)
        {
            if (data.Id != null)
            {
                xmlWriter.WriteElementString("Id", ShadowSyncNamespace, data.Id.ToString().RemoveInvalidXmlCharacters());
            }
            if (data.Name != null)
            {
                xmlWriter.WriteElementString("Name", ShadowSyncNamespace, data.Name.RemoveInvalidXmlCharacters());
            }
            if (data.Description != null)
            {
                xmlWriter.WriteElementString("Description", ShadowSyncNamespace, data.Description.RemoveInvalidXmlCharacters());
            }
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a CDA section: Code, CodeSystem, CodeSystemName and Title as text, plus SectionId
        /// and ParentSectionId, each read with ReadElementContentAsNullableInt32.
        /// </summary>
        public async Task<CDASection> ReadCDASectionAsync(XmlReader xmlReader)
        {
            var data = new CDASection();

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing section returns with every field null. SectionId stays null rather
            // than zero because the property is nullable.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Code":
                                        data.Code = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "CodeSystem":
                                        data.CodeSystem = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "CodeSystemName":
                                        data.CodeSystemName = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "ParentSectionId":
                                        // A missing ParentSectionId stays null, and the writer
                                        // then omits it.
                                        data.ParentSectionId = xmlReader.ReadElementContentAsNullableInt32();
                                        break;
                                    case "SectionId":
                                        data.SectionId = xmlReader.ReadElementContentAsNullableInt32();
                                        break;
                                    case "Title":
                                        data.Title = xmlReader.ReadElementContentAsString();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Title and the three code strings are written first, then SectionId and ParentSectionId,
        /// which are formatted with int.ToString.
        /// </summary>
        public async Task WriteCDASectionAsync(CDASection data, XmlWriter xmlWriter)
        {
            if (data.Title != null)
            {
                xmlWriter.WriteElementString("Title", ShadowSyncNamespace, data.Title.RemoveInvalidXmlCharacters());
            }
            if (data.Code != null)
            {
                xmlWriter.WriteElementString("Code", ShadowSyncNamespace, data.Code.RemoveInvalidXmlCharacters());
            }
            if (data.CodeSystem != null)
            {
                xmlWriter.WriteElementString("CodeSystem", ShadowSyncNamespace, data.CodeSystem.RemoveInvalidXmlCharacters());
            }
            if (data.CodeSystemName != null)
            {
                xmlWriter.WriteElementString("CodeSystemName", ShadowSyncNamespace, data.CodeSystemName.RemoveInvalidXmlCharacters());
            }
            if (data.SectionId != null)
            {
                xmlWriter.WriteElementString("SectionId", ShadowSyncNamespace, data.SectionId.Value.ToString());
            }
            if (data.ParentSectionId != null)
            {
                xmlWriter.WriteElementString("ParentSectionId", ShadowSyncNamespace, data.ParentSectionId.Value.ToString());
            }
            await Task.FromResult(0);
        }

        /// <summary>
        /// A client combines plain values with a nested address read by ReadAddressConstructAsync.
        /// </summary>
        public async Task<Client> ReadClientAsync(XmlReader xmlReader)
        {
            var data = new Client();

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmptyElement = xmlReader.IsEmptyElement;
            // An empty Client element also gives a null Address, because the nested reader is
            // never called.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Address":
                                        // The Address child is passed whole to the address reader,
                                        // which consumes it through its end tag.
                                        data.Address = await this.ReadAddressConstructAsync(xmlReader);
                                        break;
                                    case "Code":
                                        data.Code = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Id":
                                        data.Id = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "IsActive":
                                        data.IsActive = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;
                                    case "Name":
                                        data.Name = xmlReader.ReadElementContentAsString();
                                        break;
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// The nested address is written last, wrapped in an Address element because
        /// WriteAddressConstructAsync writes only the address's children.
        /// </summary>
        public async Task WriteClientAsync(Client data, XmlWriter xmlWriter)
        {
            if (data.Id != null)
            {
                xmlWriter.WriteElementString("Id", ShadowSyncNamespace, data.Id.ToString().RemoveInvalidXmlCharacters());
            }
            if (data.Code != null)
            {
                xmlWriter.WriteElementString("Code", ShadowSyncNamespace, data.Code.RemoveInvalidXmlCharacters());
            }
            if (data.Name != null)
            {
                xmlWriter.WriteElementString("Name", ShadowSyncNamespace, data.Name.RemoveInvalidXmlCharacters());
            }
            if (data.IsActive != null)
            {
                xmlWriter.WriteElementString("IsActive", ShadowSyncNamespace, data.IsActive.Value.ToString());
            }
            if (data.Address != null)
            {
                xmlWriter.WriteStartElement("Address", ShadowSyncNamespace);
                await this.WriteAddressConstructAsync(data.Address, xmlWriter);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads a flat set of label strings. Every recognised child, including date-like ones such
        /// as AdmitDate, Birthdate and DischargeDate, is kept as raw text and never parsed.
        /// </summary>
        public async Task<ClientLabels> ReadClientLabelsAsync(XmlReader xmlReader)
        {
            var data = new ClientLabels();

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing label set leaves all 29 string properties null.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        switch (xmlReader.NamespaceURI)
                        {
                            case ShadowSyncNamespace:
                            {
                                switch (xmlReader.LocalName)
                                {
                                    // Each of the 29 names below maps to the property of the same
                                    // name. A name outside the list, or one with different letter
                                    // case, is skipped like any other unknown child.
                                    case "AccountNumber":
                                        data.AccountNumber = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AdmitDate":
                                        data.AdmitDate = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Appointment":
                                        // Appointment here is a plain string, not the nested
                                        // Appointment object read elsewhere, so this element must
                                        // hold text only.
                                        data.Appointment = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "AppointmentDate":
                                        data.AppointmentDate = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Appointments":
                                        data.Appointments = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Bed":
                                        data.Bed = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Birthdate":
                                        data.Birthdate = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Dictator":
                                        data.Dictator = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "DischargeDate":
                                        data.DischargeDate = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Encounter":
                                        data.Encounter = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Floor":
                                        data.Floor = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Gender":
                                        data.Gender = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Order":
                                        data.Order = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "OrderDescription":
                                        data.OrderDescription = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "OrderNumber":
                                        data.OrderNumber = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Orders":
                                        data.Orders = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "OrdersOrderNumber":
                                        data.OrdersOrderNumber = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Patient":
                                        // Patient is likewise read as text rather than through
                                        // ReadPatientAsync.
                                        data.Patient = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientClass":
                                        data.PatientClass = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientId":
                                        data.PatientId = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientLetter":
                                        data.PatientLetter = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientName":
                                        data.PatientName = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Patients":
                                        data.Patients = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "PatientType":
                                        data.PatientType = xmlReader.ReadElementContentAsString();
                                        break;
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
                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }
                                break;
                            }
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }
                        break;
                    }
                    case XmlNodeType.EndElement:
                        // As in the other readers, this end tag closes the label set and leaves
                        // the reader on the following node.
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }
    }
}
