/*
 * Converts client-side and company records between objects and XML, with a reader and a writer for
 * each type on one partial serializer class. Each reader must be called with the XmlReader on the
 * record's own start element. It walks the direct children, fills properties whose local name
 * matches within a single hard-coded namespace, skips everything else, and consumes the closing
 * tag, so the caller's reader ends up on whatever follows. Each writer emits only the child
 * elements and omits any property that is null, leaving the enclosing start and end tags to the
 * caller. Readers dispatch by name, so the order of child elements does not matter on the way in.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    /// <summary>
    /// The implementation for serializing and/or deserializing the ShadowSync data model.
    /// </summary>
    public partial class XmlModelSerializer
    {
        /// <summary>
        /// Writes out a (<see cref="ClientLabels"/>) object
        /// </summary>
        /// <param name="data"><see cref="ClientLabels"/></param>
        /// <param name="xmlWriter"><see cref="XmlWriter"/></param>
        public async Task WriteClientLabelsAsync(ClientLabels data, XmlWriter xmlWriter)
        {
            // Writes only child elements, so the caller must already have opened the enclosing
            // element and must close it after this returns. A null field is omitted entirely. An
            // empty string is still written, as an empty element, so null and empty remain
            // distinct in the output.
            if (null != data.Encounter) xmlWriter.WriteElementString("Encounter", "http://solridex.com/ShadowSync", data.Encounter.RemoveInvalidXmlCharacters());
            // Date-like fields such as AppointmentDate and Birthdate are strings here, written as
            // given with no date formatting applied.
            if (null != data.AppointmentDate) xmlWriter.WriteElementString("AppointmentDate", "http://solridex.com/ShadowSync", data.AppointmentDate.RemoveInvalidXmlCharacters());
            if (null != data.Birthdate) xmlWriter.WriteElementString("Birthdate", "http://solridex.com/ShadowSync", data.Birthdate.RemoveInvalidXmlCharacters());
            if (null != data.Dictator) xmlWriter.WriteElementString("Dictator", "http://solridex.com/ShadowSync", data.Dictator.RemoveInvalidXmlCharacters());
            if (null != data.Gender) xmlWriter.WriteElementString("Gender", "http://solridex.com/ShadowSync", data.Gender.RemoveInvalidXmlCharacters());
            if (null != data.OrderNumber) xmlWriter.WriteElementString("OrderNumber", "http://solridex.com/ShadowSync", data.OrderNumber.RemoveInvalidXmlCharacters());
            if (null != data.PatientId) xmlWriter.WriteElementString("PatientId", "http://solridex.com/ShadowSync", data.PatientId.RemoveInvalidXmlCharacters());
            if (null != data.PatientName) xmlWriter.WriteElementString("PatientName", "http://solridex.com/ShadowSync", data.PatientName.RemoveInvalidXmlCharacters());
            // The five user fields are independent and each is written only when set. A label set
            // with just UserField3 produces a single UserField3 element and no placeholders for
            // the others.
            if (null != data.UserField1) xmlWriter.WriteElementString("UserField1", "http://solridex.com/ShadowSync", data.UserField1.RemoveInvalidXmlCharacters());
            if (null != data.UserField2) xmlWriter.WriteElementString("UserField2", "http://solridex.com/ShadowSync", data.UserField2.RemoveInvalidXmlCharacters());
            if (null != data.UserField3) xmlWriter.WriteElementString("UserField3", "http://solridex.com/ShadowSync", data.UserField3.RemoveInvalidXmlCharacters());
            if (null != data.UserField4) xmlWriter.WriteElementString("UserField4", "http://solridex.com/ShadowSync", data.UserField4.RemoveInvalidXmlCharacters());
            if (null != data.UserField5) xmlWriter.WriteElementString("UserField5", "http://solridex.com/ShadowSync", data.UserField5.RemoveInvalidXmlCharacters());
            if (null != data.PatientLetter) xmlWriter.WriteElementString("PatientLetter", "http://solridex.com/ShadowSync", data.PatientLetter.RemoveInvalidXmlCharacters());
            if (null != data.Patient) xmlWriter.WriteElementString("Patient", "http://solridex.com/ShadowSync", data.Patient.RemoveInvalidXmlCharacters());
            // Patient and Patients, like Order, Orders and OrdersOrderNumber below, are separate
            // string properties written as separate elements; nothing here relates or merges them.
            if (null != data.Patients) xmlWriter.WriteElementString("Patients", "http://solridex.com/ShadowSync", data.Patients.RemoveInvalidXmlCharacters());
            if (null != data.AccountNumber) xmlWriter.WriteElementString("AccountNumber", "http://solridex.com/ShadowSync", data.AccountNumber.RemoveInvalidXmlCharacters());
            if (null != data.AdmitDate) xmlWriter.WriteElementString("AdmitDate", "http://solridex.com/ShadowSync", data.AdmitDate.RemoveInvalidXmlCharacters());
            if (null != data.DischargeDate) xmlWriter.WriteElementString("DischargeDate", "http://solridex.com/ShadowSync", data.DischargeDate.RemoveInvalidXmlCharacters());
            if (null != data.PatientClass) xmlWriter.WriteElementString("PatientClass", "http://solridex.com/ShadowSync", data.PatientClass.RemoveInvalidXmlCharacters());
            if (null != data.PatientType) xmlWriter.WriteElementString("PatientType", "http://solridex.com/ShadowSync", data.PatientType.RemoveInvalidXmlCharacters());
            if (null != data.Floor) xmlWriter.WriteElementString("Floor", "http://solridex.com/ShadowSync", data.Floor.RemoveInvalidXmlCharacters());
            if (null != data.Bed) xmlWriter.WriteElementString("Bed", "http://solridex.com/ShadowSync", data.Bed.RemoveInvalidXmlCharacters());
            if (null != data.Orders) xmlWriter.WriteElementString("Orders", "http://solridex.com/ShadowSync", data.Orders.RemoveInvalidXmlCharacters());
            if (null != data.OrdersOrderNumber) xmlWriter.WriteElementString("OrdersOrderNumber", "http://solridex.com/ShadowSync", data.OrdersOrderNumber.RemoveInvalidXmlCharacters());
            if (null != data.OrderDescription) xmlWriter.WriteElementString("OrderDescription", "http://solridex.com/ShadowSync", data.OrderDescription.RemoveInvalidXmlCharacters());
            if (null != data.Appointments) xmlWriter.WriteElementString("Appointments", "http://solridex.com/ShadowSync", data.Appointments.RemoveInvalidXmlCharacters());
            if (null != data.Appointment) xmlWriter.WriteElementString("Appointment", "http://solridex.com/ShadowSync", data.Appointment.RemoveInvalidXmlCharacters());
            if (null != data.Order) xmlWriter.WriteElementString("Order", "http://solridex.com/ShadowSync", data.Order.RemoveInvalidXmlCharacters());
            // Awaits an already completed task, so the whole method runs synchronously and the
            // Task it returns is complete by the time the caller receives it.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a (<see cref="ClientSettings"/>) object
        /// </summary>
        /// <param name="xmlReader"><see cref="XmlReader"/></param>
        public async Task<ClientSettings> ReadClientSettingsAsync(XmlReader xmlReader)
        {
            // Starts from a fresh object, so any setting absent from the XML keeps its default.
            // The caller gets this object back even when the element has no children.
            var data = new ClientSettings();

            // Precondition: the reader must be on the ClientSettings start element. IsStartElement
            // first moves past whitespace, comments and processing instructions; any other
            // position is treated as a caller error and throws.
            if (!xmlReader.IsStartElement())
                throw new System.InvalidOperationException();
            // Captured before Read because afterwards the reader has moved on. A self-closing
            // <ClientSettings/> has no matching end tag, so entering the loop would wrongly
            // consume the parent's end element.
            bool isEmpty = xmlReader.IsEmptyElement;
            // Read steps inside the element, and false means the input has ended. In that case or
            // the empty case the defaults are returned, with the reader already past this element.
            if (!xmlReader.Read() || isEmpty)
                return data;
            // Each pass handles the current node and leaves the reader on a later one. The only
            // exit is the end tag of this element.
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Matching uses namespace URI plus local name, so the prefix used in the
                        // document is irrelevant. An element with a known name but another
                        // namespace falls to the else branch and is skipped.
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync")
                        {
                            // Element order is not significant. If a name repeats, the later
                            // element overwrites the value read from the earlier one.
                            switch (xmlReader.LocalName)
                            {
                                case "CanSaveInSyncDictations":
                                    // Reads the child's text through
                                    // ReadElementContentAsNullableBoolean, and the loop then
                                    // continues from wherever that call leaves the reader.
                                    data.CanSaveInSyncDictations = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "CanSaveInSyncPassword":
                                    data.CanSaveInSyncPassword = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "CanSaveMobilePassword":
                                    data.CanSaveMobilePassword = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "DefaultDocumentType":
                                    // DefaultDocumentType, DefaultLocation,
                                    // PreferredTranscriptionFormat and WorkflowType go through
                                    // ReadElementContentAsUri. The matching writer emits them via
                                    // ToString, so their XML form is whatever that ToString
                                    // produces.
                                    data.DefaultDocumentType = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "DefaultLocation":
                                    data.DefaultLocation = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "IsBenchmarkKBEnabled":
                                    data.IsBenchmarkKBEnabled = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "PreferredTranscriptionFormat":
                                    data.PreferredTranscriptionFormat = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "ShowCommentOnCopy":
                                    data.ShowCommentOnCopy = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "UseProblemList":
                                    data.UseProblemList = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "WorkflowType":
                                    data.WorkflowType = xmlReader.ReadElementContentAsUri();
                                    break;
                                default:
                                    // An unknown child in the right namespace is skipped together
                                    // with all of its descendants, so nested elements that share a
                                    // known name are never read. For example,
                                    // <Extra><WorkflowType>x</WorkflowType></Extra> leaves
                                    // WorkflowType unset.
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                        }
                        else
                        {
                            // Like every SkipAsync call here, this requires a reader created with
                            // XmlReaderSettings.Async set to true; otherwise the async call throws
                            // InvalidOperationException.
                            await xmlReader.SkipAsync();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Child elements are handled by a read or a skip before the loop comes
                        // back around, so this end tag belongs to ClientSettings itself.
                        // ReadEndElement steps past it so the caller continues at the following
                        // node.
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        // Text, whitespace, comments and other non-element nodes between children
                        // are ignored; skipping one moves the reader to the next node.
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes out a (<see cref="ClientSettings"/>) object
        /// </summary>
        /// <param name="data"><see cref="ClientSettings"/></param>
        /// <param name="xmlWriter"><see cref="XmlWriter"/></param>
        public async Task WriteClientSettingsAsync(ClientSettings data, XmlWriter xmlWriter)
        {
            // Booleans are written with bool.ToString, producing "True" or "False". An unset
            // nullable produces no element at all, so on reading the property stays at its default
            // rather than becoming false.
            if (data.CanSaveMobilePassword.HasValue) xmlWriter.WriteElementString("CanSaveMobilePassword", "http://solridex.com/ShadowSync", data.CanSaveMobilePassword.Value.ToString());
            if (data.CanSaveInSyncPassword.HasValue) xmlWriter.WriteElementString("CanSaveInSyncPassword", "http://solridex.com/ShadowSync", data.CanSaveInSyncPassword.Value.ToString());
            // A non-null URI-valued setting is converted with ToString and then passed through
            // RemoveInvalidXmlCharacters, the same treatment string fields get elsewhere in this
            // class.
            if (null != data.PreferredTranscriptionFormat) xmlWriter.WriteElementString("PreferredTranscriptionFormat", "http://solridex.com/ShadowSync", data.PreferredTranscriptionFormat.ToString().RemoveInvalidXmlCharacters());
            if (data.UseProblemList.HasValue) xmlWriter.WriteElementString("UseProblemList", "http://solridex.com/ShadowSync", data.UseProblemList.Value.ToString());
            if (null != data.WorkflowType) xmlWriter.WriteElementString("WorkflowType", "http://solridex.com/ShadowSync", data.WorkflowType.ToString().RemoveInvalidXmlCharacters());
            if (data.IsBenchmarkKBEnabled.HasValue) xmlWriter.WriteElementString("IsBenchmarkKBEnabled", "http://solridex.com/ShadowSync", data.IsBenchmarkKBEnabled.Value.ToString());
            if (data.ShowCommentOnCopy.HasValue) xmlWriter.WriteElementString("ShowCommentOnCopy", "http://solridex.com/ShadowSync", data.ShowCommentOnCopy.Value.ToString());
            if (data.CanSaveInSyncDictations.HasValue) xmlWriter.WriteElementString("CanSaveInSyncDictations", "http://solridex.com/ShadowSync", data.CanSaveInSyncDictations.Value.ToString());
            if (null != data.DefaultDocumentType) xmlWriter.WriteElementString("DefaultDocumentType", "http://solridex.com/ShadowSync", data.DefaultDocumentType.ToString().RemoveInvalidXmlCharacters());
            if (null != data.DefaultLocation) xmlWriter.WriteElementString("DefaultLocation", "http://solridex.com/ShadowSync", data.DefaultLocation.ToString().RemoveInvalidXmlCharacters());
            // Completes synchronously, as do the other writers that have no nested record to
            // write.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a (<see cref="ClientSupportInformation"/>) object
        /// </summary>
        /// <param name="xmlReader"><see cref="XmlReader"/></param>
        public async Task<ClientSupportInformation> ReadClientSupportInformationAsync(XmlReader xmlReader)
        {
            // All seventeen recognized children are plain strings; any that do not appear stay at
            // their default on the new object.
            var data = new ClientSupportInformation();

            // Same entry rule as the other readers: the reader must sit on this record's start
            // element, or the call throws InvalidOperationException.
            if (!xmlReader.IsStartElement())
                throw new System.InvalidOperationException();
            bool isEmpty = xmlReader.IsEmptyElement;
            // For <ClientSupportInformation/> or at end of input, the empty object is returned
            // without entering the loop.
            if (!xmlReader.Read() || isEmpty)
                return data;
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Names are case-sensitive. HelpDeskEMail matches, but a child spelled
                        // HelpDeskEmail would fall to the default branch and be skipped, while
                        // CompanyEmail uses the other casing.
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync")
                        {
                            switch (xmlReader.LocalName)
                            {
                                case "CompanyEmail":
                                    // ReadElementContentAsString reads the child's text and moves
                                    // past its end tag. An empty element such as <CompanyEmail/>
                                    // yields an empty string, not null, and a child that contains
                                    // nested elements makes it throw.
                                    data.CompanyEmail = xmlReader.ReadElementContentAsString();
                                    break;
                                case "CompanyURL":
                                    data.CompanyURL = xmlReader.ReadElementContentAsString();
                                    break;
                                case "HelpDeskEMail":
                                    data.HelpDeskEMail = xmlReader.ReadElementContentAsString();
                                    break;
                                case "HelpDeskPhone":
                                    data.HelpDeskPhone = xmlReader.ReadElementContentAsString();
                                    break;
                                case "HelpDeskURL":
                                    data.HelpDeskURL = xmlReader.ReadElementContentAsString();
                                    break;
                                case "InQuiryHelpURL":
                                    data.InQuiryHelpURL = xmlReader.ReadElementContentAsString();
                                    break;
                                case "InQuiryLogo":
                                    data.InQuiryLogo = xmlReader.ReadElementContentAsString();
                                    break;
                                case "InQuiryURL":
                                    data.InQuiryURL = xmlReader.ReadElementContentAsString();
                                    break;
                                case "InScribeHelpURL":
                                    data.InScribeHelpURL = xmlReader.ReadElementContentAsString();
                                    break;
                                case "InScribeLogo":
                                    data.InScribeLogo = xmlReader.ReadElementContentAsString();
                                    break;
                                case "InSyncHelpURL":
                                    data.InSyncHelpURL = xmlReader.ReadElementContentAsString();
                                    break;
                                case "InSyncLogo":
                                    data.InSyncLogo = xmlReader.ReadElementContentAsString();
                                    break;
                                case "LicenseDescription":
                                    data.LicenseDescription = xmlReader.ReadElementContentAsString();
                                    break;
                                case "MobileInstructions":
                                    data.MobileInstructions = xmlReader.ReadElementContentAsString();
                                    break;
                                // URL-named fields in this record are read as plain strings, not
                                // through ReadElementContentAsUri as the ClientSettings URI values
                                // are.
                                case "SoftwareURL":
                                    data.SoftwareURL = xmlReader.ReadElementContentAsString();
                                    break;
                                case "SystemName":
                                    data.SystemName = xmlReader.ReadElementContentAsString();
                                    break;
                                case "WelcomeURL":
                                    data.WelcomeURL = xmlReader.ReadElementContentAsString();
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
                    // Consuming </ClientSupportInformation> here means the caller's next read
                    // starts at whatever follows this record.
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
        /// Writes out a (<see cref="ClientSupportInformation"/>) object
        /// </summary>
        /// <param name="data"><see cref="ClientSupportInformation"/></param>
        /// <param name="xmlWriter"><see cref="XmlWriter"/></param>
        public async Task WriteClientSupportInformationAsync(ClientSupportInformation data, XmlWriter xmlWriter)
        {
            // Elements are emitted in a different order from the reader's cases. Reading
            // dispatches by name, so the order has no effect on a round trip. Null strings are
            // left out.
            if (null != data.LicenseDescription) xmlWriter.WriteElementString("LicenseDescription", "http://solridex.com/ShadowSync", data.LicenseDescription.RemoveInvalidXmlCharacters());
            if (null != data.SystemName) xmlWriter.WriteElementString("SystemName", "http://solridex.com/ShadowSync", data.SystemName.RemoveInvalidXmlCharacters());
            if (null != data.HelpDeskPhone) xmlWriter.WriteElementString("HelpDeskPhone", "http://solridex.com/ShadowSync", data.HelpDeskPhone.RemoveInvalidXmlCharacters());
            if (null != data.HelpDeskEMail) xmlWriter.WriteElementString("HelpDeskEMail", "http://solridex.com/ShadowSync", data.HelpDeskEMail.RemoveInvalidXmlCharacters());
            if (null != data.InQuiryLogo) xmlWriter.WriteElementString("InQuiryLogo", "http://solridex.com/ShadowSync", data.InQuiryLogo.RemoveInvalidXmlCharacters());
            if (null != data.InSyncLogo) xmlWriter.WriteElementString("InSyncLogo", "http://solridex.com/ShadowSync", data.InSyncLogo.RemoveInvalidXmlCharacters());
            if (null != data.InScribeLogo) xmlWriter.WriteElementString("InScribeLogo", "http://solridex.com/ShadowSync", data.InScribeLogo.RemoveInvalidXmlCharacters());
            if (null != data.HelpDeskURL) xmlWriter.WriteElementString("HelpDeskURL", "http://solridex.com/ShadowSync", data.HelpDeskURL.RemoveInvalidXmlCharacters());
            if (null != data.CompanyEmail) xmlWriter.WriteElementString("CompanyEmail", "http://solridex.com/ShadowSync", data.CompanyEmail.RemoveInvalidXmlCharacters());
            if (null != data.CompanyURL) xmlWriter.WriteElementString("CompanyURL", "http://solridex.com/ShadowSync", data.CompanyURL.RemoveInvalidXmlCharacters());
            if (null != data.InQuiryURL) xmlWriter.WriteElementString("InQuiryURL", "http://solridex.com/ShadowSync", data.InQuiryURL.RemoveInvalidXmlCharacters());
            if (null != data.InQuiryHelpURL) xmlWriter.WriteElementString("InQuiryHelpURL", "http://solridex.com/ShadowSync", data.InQuiryHelpURL.RemoveInvalidXmlCharacters());
            if (null != data.InSyncHelpURL) xmlWriter.WriteElementString("InSyncHelpURL", "http://solridex.com/ShadowSync", data.InSyncHelpURL.RemoveInvalidXmlCharacters());
            if (null != data.InScribeHelpURL) xmlWriter.WriteElementString("InScribeHelpURL", "http://solridex.com/ShadowSync", data.InScribeHelpURL.RemoveInvalidXmlCharacters());
            if (null != data.WelcomeURL) xmlWriter.WriteElementString("WelcomeURL", "http://solridex.com/ShadowSync", data.WelcomeURL.RemoveInvalidXmlCharacters());
            if (null != data.SoftwareURL) xmlWriter.WriteElementString("SoftwareURL", "http://solridex.com/ShadowSync", data.SoftwareURL.RemoveInvalidXmlCharacters());
            if (null != data.MobileInstructions) xmlWriter.WriteElementString("MobileInstructions", "http://solridex.com/ShadowSync", data.MobileInstructions.RemoveInvalidXmlCharacters());
            // No nested records are written, so the method finishes synchronously.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a (<see cref="ClientUser"/>) object
        /// </summary>
        /// <param name="xmlReader"><see cref="XmlReader"/></param>
        public async Task<ClientUser> ReadClientUserAsync(XmlReader xmlReader)
        {
            // A user has four scalar children and one nested Name record. Nothing is required, so
            // an element with no children gives a user with every property at its default.
            var data = new ClientUser();

            if (!xmlReader.IsStartElement())
                throw new System.InvalidOperationException();
            bool isEmpty = xmlReader.IsEmptyElement;
            // Example: given <ClientUser/>, isEmpty is true, Read moves to whatever follows, and
            // the new object is returned unchanged.
            if (!xmlReader.Read() || isEmpty)
                return data;
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync")
                        {
                            switch (xmlReader.LocalName)
                            {
                                case "ClientCode":
                                    data.ClientCode = xmlReader.ReadElementContentAsString();
                                    break;
                                case "DictationId":
                                    data.DictationId = xmlReader.ReadElementContentAsString();
                                    break;
                                case "Id":
                                    // Id is read through ReadElementContentAsUri, while
                                    // ClientCode, DictationId and UserName stay plain strings.
                                    data.Id = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "Name":
                                    // The reader is still on the Name start element, so
                                    // ReadNameConstructAsync receives the whole nested record. If
                                    // that method left the reader on Name's end tag, the next pass
                                    // would treat it as this user's end tag and return early,
                                    // leaving </ClientUser> unconsumed.
                                    data.Name = await ReadNameConstructAsync(xmlReader);
                                    break;
                                case "UserName":
                                    data.UserName = xmlReader.ReadElementContentAsString();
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
                    case XmlNodeType.EndElement:
                        // Consumes </ClientUser> only after every child, including the nested
                        // Name, has been handled.
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes out a (<see cref="ClientUser"/>) object
        /// </summary>
        /// <param name="data"><see cref="ClientUser"/></param>
        /// <param name="xmlWriter"><see cref="XmlWriter"/></param>
        public async Task WriteClientUserAsync(ClientUser data, XmlWriter xmlWriter)
        {
            // Id is written first, as its ToString form after RemoveInvalidXmlCharacters; a null
            // Id writes nothing.
            if (null != data.Id) xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString().RemoveInvalidXmlCharacters());
            if (null != data.Name)
            {
                // Unlike the scalar fields, Name needs its own wrapper. This method opens <Name>,
                // the nested writer fills in only the children, and the end tag is written here,
                // the same way callers wrap this method.
                xmlWriter.WriteStartElement("Name", "http://solridex.com/ShadowSync");
                await WriteNameConstructAsync(data.Name, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            // The remaining string fields follow Name. The order is free because
            // ReadClientUserAsync matches by name.
            if (null != data.ClientCode) xmlWriter.WriteElementString("ClientCode", "http://solridex.com/ShadowSync", data.ClientCode.RemoveInvalidXmlCharacters());
            if (null != data.DictationId) xmlWriter.WriteElementString("DictationId", "http://solridex.com/ShadowSync", data.DictationId.RemoveInvalidXmlCharacters());
            // This is the last write. When Name is null, the method awaits nothing and returns an
            // already completed task.
            if (null != data.UserName) xmlWriter.WriteElementString("UserName", "http://solridex.com/ShadowSync", data.UserName.RemoveInvalidXmlCharacters());
        }

        /// <summary>
        /// Reads a (<see cref="ClientUserSettings"/>) object
        /// </summary>
        /// <param name="xmlReader"><see cref="XmlReader"/></param>
        public async Task<ClientUserSettings> ReadClientUserSettingsAsync(XmlReader xmlReader)
        {
            // Six boolean flags, one URI and one integer timeout are recognized; any left absent
            // in the XML stays at its default.
            var data = new ClientUserSettings();

            if (!xmlReader.IsStartElement())
                throw new System.InvalidOperationException();
            bool isEmpty = xmlReader.IsEmptyElement;
            // As in the other readers, isEmpty is checked alongside Read's result because a
            // self-closing element has no end tag for the loop to find.
            if (!xmlReader.Read() || isEmpty)
                return data;
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync")
                        {
                            switch (xmlReader.LocalName)
                            {
                                case "CanAccessSearchAll":
                                    // CanSaveInSyncPassword and CanSaveMobilePassword also exist
                                    // on ClientSettings. This reader fills only the user-level
                                    // copies, and nothing here combines the two.
                                    data.CanAccessSearchAll = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "CanDictate":
                                    data.CanDictate = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "CanResumeMobileSession":
                                    data.CanResumeMobileSession = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "CanSaveInSyncPassword":
                                    data.CanSaveInSyncPassword = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "CanSaveMobilePassword":
                                    data.CanSaveMobilePassword = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "PreferredTranscriptionFormat":
                                    data.PreferredTranscriptionFormat = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "RequiresAdditionalSignature":
                                    data.RequiresAdditionalSignature = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "SessionTimeout":
                                    // SessionTimeout goes through
                                    // ReadElementContentAsNullableInt32. The writer emits it with
                                    // int.ToString, so a value of 30 is written as the text 30.
                                    data.SessionTimeout = xmlReader.ReadElementContentAsNullableInt32();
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
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    // A comment or whitespace between settings, for example between </CanDictate>
                    // and <SessionTimeout>, lands here and is passed over.
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes out a (<see cref="ClientUserSettings"/>) object
        /// </summary>
        /// <param name="data"><see cref="ClientUserSettings"/></param>
        /// <param name="xmlWriter"><see cref="XmlWriter"/></param>
        public async Task WriteClientUserSettingsAsync(ClientUserSettings data, XmlWriter xmlWriter)
        {
            // SessionTimeout comes first. Each nullable is written only when it has a value, so an
            // explicit false is written but an unset flag is not.
            if (data.SessionTimeout.HasValue) xmlWriter.WriteElementString("SessionTimeout", "http://solridex.com/ShadowSync", data.SessionTimeout.Value.ToString());
            if (data.CanSaveMobilePassword.HasValue) xmlWriter.WriteElementString("CanSaveMobilePassword", "http://solridex.com/ShadowSync", data.CanSaveMobilePassword.Value.ToString());
            if (data.CanResumeMobileSession.HasValue) xmlWriter.WriteElementString("CanResumeMobileSession", "http://solridex.com/ShadowSync", data.CanResumeMobileSession.Value.ToString());
            if (data.CanSaveInSyncPassword.HasValue) xmlWriter.WriteElementString("CanSaveInSyncPassword", "http://solridex.com/ShadowSync", data.CanSaveInSyncPassword.Value.ToString());
            if (data.CanDictate.HasValue) xmlWriter.WriteElementString("CanDictate", "http://solridex.com/ShadowSync", data.CanDictate.Value.ToString());
            if (data.CanAccessSearchAll.HasValue) xmlWriter.WriteElementString("CanAccessSearchAll", "http://solridex.com/ShadowSync", data.CanAccessSearchAll.Value.ToString());
            // The only reference-typed setting here, so it is checked for null rather than
            // HasValue.
            if (null != data.PreferredTranscriptionFormat) xmlWriter.WriteElementString("PreferredTranscriptionFormat", "http://solridex.com/ShadowSync", data.PreferredTranscriptionFormat.ToString().RemoveInvalidXmlCharacters());
            if (data.RequiresAdditionalSignature.HasValue) xmlWriter.WriteElementString("RequiresAdditionalSignature", "http://solridex.com/ShadowSync", data.RequiresAdditionalSignature.Value.ToString());
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a (<see cref="Company"/>) object
        /// </summary>
        /// <param name="xmlReader"><see cref="XmlReader"/></param>
        public async Task<Company> ReadCompanyAsync(XmlReader xmlReader)
        {
            // A company has only Code, Name and IsActive. Other children, including ones that
            // match names used in other records, are skipped.
            var data = new Company();

            if (!xmlReader.IsStartElement())
                throw new System.InvalidOperationException();
            bool isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() || isEmpty)
                return data;
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync")
                        {
                            // Name here is plain text, unlike ClientUser's Name, which is a nested
                            // record read by a separate method.
                            switch (xmlReader.LocalName)
                            {
                                case "Code":
                                    data.Code = xmlReader.ReadElementContentAsString();
                                    break;
                                case "IsActive":
                                    // IsActive goes through ReadElementContentAsNullableBoolean,
                                    // the same helper used for every boolean flag in this file.
                                    data.IsActive = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "Name":
                                    data.Name = xmlReader.ReadElementContentAsString();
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
                    // Every child element is handled by a read or a skip before the loop comes
                    // back around, so an end tag reached here is </Company>.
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
        /// Writes out a (<see cref="Company"/>) object
        /// </summary>
        /// <param name="data"><see cref="Company"/></param>
        /// <param name="xmlWriter"><see cref="XmlWriter"/></param>
        public async Task WriteCompanyAsync(Company data, XmlWriter xmlWriter)
        {
            // Code and Name are written after RemoveInvalidXmlCharacters, and null ones are
            // omitted. A company with only IsActive set therefore produces just an IsActive
            // element.
            if (null != data.Code) xmlWriter.WriteElementString("Code", "http://solridex.com/ShadowSync", data.Code.RemoveInvalidXmlCharacters());
            if (null != data.Name) xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name.RemoveInvalidXmlCharacters());
            // An IsActive of true is written as "True", the capitalized form that bool.ToString
            // produces.
            if (data.IsActive.HasValue) xmlWriter.WriteElementString("IsActive", "http://solridex.com/ShadowSync", data.IsActive.Value.ToString());
            // Finishes synchronously, like the other writers that have no nested record.
            await Task.FromResult(0);
        }

    }
}
