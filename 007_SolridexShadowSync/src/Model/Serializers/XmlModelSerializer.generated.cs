using Solridex.Core;
using System;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.ShadowSync.Model.Serializers
{
    public partial class XmlModelSerializer
    {
        /// <summary>
        /// Reads one CompanyClientRelationship element and leaves the reader just after its end
        /// tag. The caller must position the reader on the start element. Child elements whose
        /// names are not listed keep their default values.
        /// </summary>
        public async Task<CompanyClientRelationship> ReadCompanyClientRelationshipAsync(XmlReader xmlReader)
        {
            // Created before any checks, so an empty or truncated element still yields an object
            // with every property unset rather than null.
            CompanyClientRelationship data = new CompanyClientRelationship();
            // IsStartElement moves past whitespace, comments and processing instructions before it
            // tests the node, so a reader resting on leading whitespace still works. Any other
            // node type is rejected here.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            // The single | evaluates both operands, so Read() runs even for a self-closing element
            // such as <CompanyClientRelationship/>, which moves the reader past it before the
            // empty object is returned. If Read() returns false, the input ended right after the
            // start tag and the partly read object is returned.
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
            {
                return data;
            }
            // The loop exits only through the EndElement case. Each branch must move the reader
            // forward, either by a ReadElementContentAs* call or by SkipAsync, or the loop would
            // see the same node again.
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An element from another namespace is skipped with all its descendants,
                        // even if its local name matches a known field. This means
                        // <b:StatusLevels> under a foreign prefix is ignored.
                        if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
                        {
                            await xmlReader.SkipAsync();
                            break;
                        }
                        // Dispatch is by local name only, because the namespace was checked above.
                        // If a name appears twice, the later value overwrites the earlier one.
                        switch (xmlReader.LocalName)
                        {
                            // The ReadElementContentAs* helpers read the element's text and
                            // advance past its end tag, leaving the reader on the next sibling
                            // node for the loop.
                            case "AutomaticDictationCheckIn": data.AutomaticDictationCheckIn = xmlReader.ReadElementContentAsAtomTimeSpan(); break;
                            case "CanAddAssociates": data.CanAddAssociates = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "CanKeepWorkLocal": data.CanKeepWorkLocal = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "EnableClientFeedback": data.EnableClientFeedback = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "EnableRetrieveAndCorrect": data.EnableRetrieveAndCorrect = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "IsClientPrimaryCompany": data.IsClientPrimaryCompany = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "MarkTextFromPriorTranscriptionAsQT": data.MarkTextFromPriorTranscriptionAsQT = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "QABeforeRelease": data.QABeforeRelease = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "QAIsOptional": data.QAIsOptional = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            // StatusLevels is the only integer field of this type. The others here
                            // are nullable booleans, plus one TimeSpan.
                            case "StatusLevels": data.StatusLevels = xmlReader.ReadElementContentAsNullableInt32(); break;
                            // Unknown child names in the right namespace are skipped as well, so
                            // newer senders can add fields without breaking this reader.
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
                    // The first EndElement reached at this depth is the wrapping element's own
                    // closing tag, because every child element is consumed whole by the branches
                    // above. ReadEndElement consumes it so the caller continues with the next
                    // sibling.
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    // Text, whitespace, comments and other non-element nodes between children are
                    // stepped over.
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the fields in a fixed order that differs from the alphabetical order of the
        /// reader's cases. This is harmless because the reader accepts children in any order.
        /// </summary>
        public async Task WriteCompanyClientRelationshipAsync(CompanyClientRelationship data, XmlWriter xmlWriter)
        {
            // Integers and booleans use ToString(), so a true flag is written as "True" and
            // StatusLevels 3 as "3".
            if (data.StatusLevels.HasValue) xmlWriter.WriteElementString("StatusLevels", "http://solridex.com/ShadowSync", data.StatusLevels.Value.ToString());
            // The TimeSpan is formatted with ToAtomString, the counterpart of
            // ReadElementContentAsAtomTimeSpan used in the reader.
            if (data.AutomaticDictationCheckIn.HasValue) xmlWriter.WriteElementString("AutomaticDictationCheckIn", "http://solridex.com/ShadowSync", data.AutomaticDictationCheckIn.Value.ToAtomString());
            if (data.MarkTextFromPriorTranscriptionAsQT.HasValue) xmlWriter.WriteElementString("MarkTextFromPriorTranscriptionAsQT", "http://solridex.com/ShadowSync", data.MarkTextFromPriorTranscriptionAsQT.Value.ToString());
            if (data.EnableRetrieveAndCorrect.HasValue) xmlWriter.WriteElementString("EnableRetrieveAndCorrect", "http://solridex.com/ShadowSync", data.EnableRetrieveAndCorrect.Value.ToString());
            if (data.EnableClientFeedback.HasValue) xmlWriter.WriteElementString("EnableClientFeedback", "http://solridex.com/ShadowSync", data.EnableClientFeedback.Value.ToString());
            if (data.CanKeepWorkLocal.HasValue) xmlWriter.WriteElementString("CanKeepWorkLocal", "http://solridex.com/ShadowSync", data.CanKeepWorkLocal.Value.ToString());
            if (data.QABeforeRelease.HasValue) xmlWriter.WriteElementString("QABeforeRelease", "http://solridex.com/ShadowSync", data.QABeforeRelease.Value.ToString());
            if (data.CanAddAssociates.HasValue) xmlWriter.WriteElementString("CanAddAssociates", "http://solridex.com/ShadowSync", data.CanAddAssociates.Value.ToString());
            if (data.QAIsOptional.HasValue) xmlWriter.WriteElementString("QAIsOptional", "http://solridex.com/ShadowSync", data.QAIsOptional.Value.ToString());
            if (data.IsClientPrimaryCompany.HasValue) xmlWriter.WriteElementString("IsClientPrimaryCompany", "http://solridex.com/ShadowSync", data.IsClientPrimaryCompany.Value.ToString());
            // Awaiting an already completed task gives the async method an await, so it finishes
            // synchronously and still returns a Task.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads one CompanySupportInformation element using the same positioning and skipping
        /// rules as the other Read methods. For example,
        /// &lt;CompanySupportInformation&gt;&lt;SystemName&gt;A&lt;/SystemName&gt;&lt;X/&gt;&lt;/CompanySupportInformation&gt;
        /// in the ShadowSync namespace sets SystemName to "A". The reader skips &lt;X/&gt;, leaves
        /// LicenseDescription null, and returns after the closing tag.
        /// </summary>
        public async Task<CompanySupportInformation> ReadCompanySupportInformationAsync(XmlReader xmlReader)
        {
            CompanySupportInformation data = new CompanySupportInformation();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
                        {
                            await xmlReader.SkipAsync();
                            break;
                        }
                        switch (xmlReader.LocalName)
                        {
                            // Strings are taken as the element's text content, so an empty
                            // <LicenseDescription/> gives an empty string rather than null.
                            case "LicenseDescription": data.LicenseDescription = xmlReader.ReadElementContentAsString(); break;
                            case "SystemName": data.SystemName = xmlReader.ReadElementContentAsString(); break;
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        public async Task WriteCompanySupportInformationAsync(CompanySupportInformation data, XmlWriter xmlWriter)
        {
            // String values are passed through RemoveInvalidXmlCharacters before
            // WriteElementString, so the text written can differ from the property value. A null
            // string writes no element at all.
            if (data.LicenseDescription != null) xmlWriter.WriteElementString("LicenseDescription", "http://solridex.com/ShadowSync", data.LicenseDescription.RemoveInvalidXmlCharacters());
            if (data.SystemName != null) xmlWriter.WriteElementString("SystemName", "http://solridex.com/ShadowSync", data.SystemName.RemoveInvalidXmlCharacters());
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads one CompanyUser element. Most fields are read with the flat content helpers, but
        /// Name is delegated to a nested construct reader.
        /// </summary>
        public async Task<CompanyUser> ReadCompanyUserAsync(XmlReader xmlReader)
        {
            CompanyUser data = new CompanyUser();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
                        {
                            await xmlReader.SkipAsync();
                            break;
                        }
                        switch (xmlReader.LocalName)
                        {
                            case "Email": data.Email = xmlReader.ReadElementContentAsString(); break;
                            // ReadNameConstructAsync receives the reader on the Name start element
                            // and is awaited. It must leave the reader after the Name end tag so
                            // that this loop resumes on the next sibling rather than inside Name.
                            case "Name": data.Name = await this.ReadNameConstructAsync(xmlReader); break;
                            // PasswordDaysLeft and UserId are nullable integers, so an absent
                            // element leaves them null rather than zero.
                            case "PasswordDaysLeft": data.PasswordDaysLeft = xmlReader.ReadElementContentAsNullableInt32(); break;
                            case "Phone1": data.Phone1 = xmlReader.ReadElementContentAsString(); break;
                            case "Phone2": data.Phone2 = xmlReader.ReadElementContentAsString(); break;
                            case "UserId": data.UserId = xmlReader.ReadElementContentAsNullableInt32(); break;
                            case "UserName": data.UserName = xmlReader.ReadElementContentAsString(); break;
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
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
        /// Unlike the other Write methods, this one has no trailing Task.FromResult. Its only await
        /// is the nested Name write, so when Name is null the method completes synchronously.
        /// </summary>
        public async Task WriteCompanyUserAsync(CompanyUser data, XmlWriter xmlWriter)
        {
            if (data.UserName != null) xmlWriter.WriteElementString("UserName", "http://solridex.com/ShadowSync", data.UserName.RemoveInvalidXmlCharacters());
            // The wrapping Name element is written here because WriteNameConstructAsync, like the
            // Write methods in this file, emits only child content. Moving the start or end call
            // would produce unbalanced or flattened XML.
            if (data.Name != null)
            {
                xmlWriter.WriteStartElement("Name", "http://solridex.com/ShadowSync");
                await this.WriteNameConstructAsync(data.Name, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            // UserId and PasswordDaysLeft are written only when they have values, matching the
            // nullable reads on the other side.
            if (data.UserId.HasValue) xmlWriter.WriteElementString("UserId", "http://solridex.com/ShadowSync", data.UserId.Value.ToString());
            if (data.PasswordDaysLeft.HasValue) xmlWriter.WriteElementString("PasswordDaysLeft", "http://solridex.com/ShadowSync", data.PasswordDaysLeft.Value.ToString());
            // Email and both phone numbers are written after the numeric fields. The reader does
            // not depend on this order.
            if (data.Email != null) xmlWriter.WriteElementString("Email", "http://solridex.com/ShadowSync", data.Email.RemoveInvalidXmlCharacters());
            if (data.Phone1 != null) xmlWriter.WriteElementString("Phone1", "http://solridex.com/ShadowSync", data.Phone1.RemoveInvalidXmlCharacters());
            if (data.Phone2 != null) xmlWriter.WriteElementString("Phone2", "http://solridex.com/ShadowSync", data.Phone2.RemoveInvalidXmlCharacters());
        }

        /// <summary>
        /// Reads one CompanyUserSettings element: permission flags as nullable booleans and limits
        /// and QA level as nullable integers. Every field not present in the XML stays null.
        /// </summary>
        public async Task<CompanyUserSettings> ReadCompanyUserSettingsAsync(XmlReader xmlReader)
        {
            CompanyUserSettings data = new CompanyUserSettings();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
                        {
                            await xmlReader.SkipAsync();
                            break;
                        }
                        switch (xmlReader.LocalName)
                        {
                            case "CanAddAssociates": data.CanAddAssociates = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "CanCheckForNewDictations": data.CanCheckForNewDictations = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "CanCreateNewTranscriptions": data.CanCreateNewTranscriptions = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "CanEditPatient": data.CanEditPatient = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "CanPrint": data.CanPrint = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "CanViewPool": data.CanViewPool = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "CanViewPriorTranscriptions": data.CanViewPriorTranscriptions = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            // The two work-item limits are independent fields. Nothing here checks
                            // that one is not larger than the other, or that either is
                            // non-negative.
                            case "MaximumIncompleteLocalWorkItemCount": data.MaximumIncompleteLocalWorkItemCount = xmlReader.ReadElementContentAsNullableInt32(); break;
                            case "MaximumLocalWorkItemCount": data.MaximumLocalWorkItemCount = xmlReader.ReadElementContentAsNullableInt32(); break;
                            case "QALevel": data.QALevel = xmlReader.ReadElementContentAsNullableInt32(); break;
                            case "ShowFinalCounts": data.ShowFinalCounts = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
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
        /// Writes each permission and limit that has a value, in a fixed order. A false flag is
        /// written as "False" rather than omitted, so only null flags disappear from the output.
        /// </summary>
        public async Task WriteCompanyUserSettingsAsync(CompanyUserSettings data, XmlWriter xmlWriter)
        {
            if (data.CanEditPatient.HasValue) xmlWriter.WriteElementString("CanEditPatient", "http://solridex.com/ShadowSync", data.CanEditPatient.Value.ToString());
            if (data.CanCreateNewTranscriptions.HasValue) xmlWriter.WriteElementString("CanCreateNewTranscriptions", "http://solridex.com/ShadowSync", data.CanCreateNewTranscriptions.Value.ToString());
            if (data.CanAddAssociates.HasValue) xmlWriter.WriteElementString("CanAddAssociates", "http://solridex.com/ShadowSync", data.CanAddAssociates.Value.ToString());
            if (data.CanViewPool.HasValue) xmlWriter.WriteElementString("CanViewPool", "http://solridex.com/ShadowSync", data.CanViewPool.Value.ToString());
            if (data.CanViewPriorTranscriptions.HasValue) xmlWriter.WriteElementString("CanViewPriorTranscriptions", "http://solridex.com/ShadowSync", data.CanViewPriorTranscriptions.Value.ToString());
            if (data.CanPrint.HasValue) xmlWriter.WriteElementString("CanPrint", "http://solridex.com/ShadowSync", data.CanPrint.Value.ToString());
            if (data.ShowFinalCounts.HasValue) xmlWriter.WriteElementString("ShowFinalCounts", "http://solridex.com/ShadowSync", data.ShowFinalCounts.Value.ToString());
            if (data.CanCheckForNewDictations.HasValue) xmlWriter.WriteElementString("CanCheckForNewDictations", "http://solridex.com/ShadowSync", data.CanCheckForNewDictations.Value.ToString());
            if (data.MaximumLocalWorkItemCount.HasValue) xmlWriter.WriteElementString("MaximumLocalWorkItemCount", "http://solridex.com/ShadowSync", data.MaximumLocalWorkItemCount.Value.ToString());
            if (data.MaximumIncompleteLocalWorkItemCount.HasValue) xmlWriter.WriteElementString("MaximumIncompleteLocalWorkItemCount", "http://solridex.com/ShadowSync", data.MaximumIncompleteLocalWorkItemCount.Value.ToString());
            if (data.QALevel.HasValue) xmlWriter.WriteElementString("QALevel", "http://solridex.com/ShadowSync", data.QALevel.Value.ToString());
            // Awaiting an already completed task gives the async method an await. It finishes
            // synchronously.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads one CorrectionItem element: a Client reference as a Uri and two transcription IDs
        /// as nullable integers.
        /// </summary>
        public async Task<CorrectionItem> ReadCorrectionItemAsync(XmlReader xmlReader)
        {
            CorrectionItem data = new CorrectionItem();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
                        {
                            await xmlReader.SkipAsync();
                            break;
                        }
                        switch (xmlReader.LocalName)
                        {
                            // Client is parsed as a Uri by ReadElementContentAsUri, while the IDs
                            // below are numeric. A correction item can therefore carry a client
                            // reference and integer transcription IDs together.
                            case "Client": data.Client = xmlReader.ReadElementContentAsUri(); break;
                            case "CorrectionTranscriptionID": data.CorrectionTranscriptionID = xmlReader.ReadElementContentAsNullableInt32(); break;
                            case "OriginalTranscriptionID": data.OriginalTranscriptionID = xmlReader.ReadElementContentAsNullableInt32(); break;
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        public async Task WriteCorrectionItemAsync(CorrectionItem data, XmlWriter xmlWriter)
        {
            // The Uri is turned back into text with ToString() before cleaning, so what is written
            // is the Uri's string form, not necessarily the exact text that was read.
            if (data.Client != null) xmlWriter.WriteElementString("Client", "http://solridex.com/ShadowSync", data.Client.ToString().RemoveInvalidXmlCharacters());
            if (data.OriginalTranscriptionID.HasValue) xmlWriter.WriteElementString("OriginalTranscriptionID", "http://solridex.com/ShadowSync", data.OriginalTranscriptionID.Value.ToString());
            if (data.CorrectionTranscriptionID.HasValue) xmlWriter.WriteElementString("CorrectionTranscriptionID", "http://solridex.com/ShadowSync", data.CorrectionTranscriptionID.Value.ToString());
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads one DateRangeConstruct. Either endpoint may be missing, which gives an open-ended
        /// range with Start or End null.
        /// </summary>
        public async Task<DateRangeConstruct> ReadDateRangeConstructAsync(XmlReader xmlReader)
        {
            DateRangeConstruct data = new DateRangeConstruct();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
                        {
                            await xmlReader.SkipAsync();
                            break;
                        }
                        switch (xmlReader.LocalName)
                        {
                            // Both endpoints go through ReadElementContentAsAtomDateTimeOffset.
                            // Nothing checks that End comes after Start.
                            case "End": data.End = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
                            case "Start": data.Start = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        public async Task WriteDateRangeConstructAsync(DateRangeConstruct data, XmlWriter xmlWriter)
        {
            // Start is written before End, each with ToAtomDateString, the format counterpart of
            // the reader's Atom date parsing.
            if (data.Start.HasValue) xmlWriter.WriteElementString("Start", "http://solridex.com/ShadowSync", data.Start.Value.ToAtomDateString());
            if (data.End.HasValue) xmlWriter.WriteElementString("End", "http://solridex.com/ShadowSync", data.End.Value.ToAtomDateString());
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads one DeviceFolderConfigurationOption. Its identifiers are Uris and its only flag is
        /// IsStat.
        /// </summary>
        public async Task<DeviceFolderConfigurationOption> ReadDeviceFolderConfigurationOptionAsync(XmlReader xmlReader)
        {
            DeviceFolderConfigurationOption data = new DeviceFolderConfigurationOption();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
                        {
                            await xmlReader.SkipAsync();
                            break;
                        }
                        switch (xmlReader.LocalName)
                        {
                            // ClientId, DocumentId, LocationId and UserId are all parsed as Uris.
                            // This differs from CompanyUser, whose UserId is a nullable integer.
                            case "ClientId": data.ClientId = xmlReader.ReadElementContentAsUri(); break;
                            case "DocumentId": data.DocumentId = xmlReader.ReadElementContentAsUri(); break;
                            case "IsStat": data.IsStat = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "LocationId": data.LocationId = xmlReader.ReadElementContentAsUri(); break;
                            case "UserId": data.UserId = xmlReader.ReadElementContentAsUri(); break;
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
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
        /// Fields are written in alphabetical order, matching the reader's case order. Each Uri is
        /// written via ToString() and RemoveInvalidXmlCharacters.
        /// </summary>
        public async Task WriteDeviceFolderConfigurationOptionAsync(DeviceFolderConfigurationOption data, XmlWriter xmlWriter)
        {
            if (data.ClientId != null) xmlWriter.WriteElementString("ClientId", "http://solridex.com/ShadowSync", data.ClientId.ToString().RemoveInvalidXmlCharacters());
            if (data.DocumentId != null) xmlWriter.WriteElementString("DocumentId", "http://solridex.com/ShadowSync", data.DocumentId.ToString().RemoveInvalidXmlCharacters());
            if (data.IsStat.HasValue) xmlWriter.WriteElementString("IsStat", "http://solridex.com/ShadowSync", data.IsStat.Value.ToString());
            if (data.LocationId != null) xmlWriter.WriteElementString("LocationId", "http://solridex.com/ShadowSync", data.LocationId.ToString().RemoveInvalidXmlCharacters());
            if (data.UserId != null) xmlWriter.WriteElementString("UserId", "http://solridex.com/ShadowSync", data.UserId.ToString().RemoveInvalidXmlCharacters());
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads one DictationOrderInfo, whose only recognised child is Id. All other children, and
        /// children from other namespaces, are skipped.
        /// </summary>
        public async Task<DictationOrderInfo> ReadDictationOrderInfoAsync(XmlReader xmlReader)
        {
            DictationOrderInfo data = new DictationOrderInfo();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
                        {
                            await xmlReader.SkipAsync();
                            break;
                        }
                        switch (xmlReader.LocalName)
                        {
                            // Id is parsed as a Uri. If no Id element is present, the returned
                            // object has a null Id.
                            case "Id": data.Id = xmlReader.ReadElementContentAsUri(); break;
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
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
        /// Writes the Id element only when Id is set, so an object with a null Id produces no
        /// children. The caller's wrapping element is then empty.
        /// </summary>
        public async Task WriteDictationOrderInfoAsync(DictationOrderInfo data, XmlWriter xmlWriter)
        {
            if (data.Id != null) xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString().RemoveInvalidXmlCharacters());
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads one DictationTemplateInfo, which combines Uri references, free-text fields and
        /// four character counts.
        /// </summary>
        public async Task<DictationTemplateInfo> ReadDictationTemplateInfoAsync(XmlReader xmlReader)
        {
            DictationTemplateInfo data = new DictationTemplateInfo();
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }
            if (xmlReader.IsEmptyElement | !xmlReader.Read())
            {
                return data;
            }
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
                        {
                            await xmlReader.SkipAsync();
                            break;
                        }
                        switch (xmlReader.LocalName)
                        {
                            // CanDismiss is the only boolean. It is left null when the element is
                            // absent, so a missing element is not the same as false.
                            case "CanDismiss": data.CanDismiss = xmlReader.ReadElementContentAsNullableBoolean(); break;
                            case "Client": data.Client = xmlReader.ReadElementContentAsUri(); break;
                            case "Code": data.Code = xmlReader.ReadElementContentAsString(); break;
                            case "ContentType": data.ContentType = xmlReader.ReadElementContentAsUri(); break;
                            case "DocumentType": data.DocumentType = xmlReader.ReadElementContentAsUri(); break;
                            case "Location": data.Location = xmlReader.ReadElementContentAsUri(); break;
                            // MTNotes and Code are read as plain text and are not checked or
                            // trimmed.
                            case "MTNotes": data.MTNotes = xmlReader.ReadElementContentAsString(); break;
                            // The four character counts are read independently as nullable
                            // integers. No relation between the visible and non-visible counts, or
                            // between the template counts and the plain counts, is enforced.
                            case "NonVisibleCharacters": data.NonVisibleCharacters = xmlReader.ReadElementContentAsNullableInt32(); break;
                            case "TemplateNonVisibleCharacters": data.TemplateNonVisibleCharacters = xmlReader.ReadElementContentAsNullableInt32(); break;
                            case "TemplateVisibleCharacters": data.TemplateVisibleCharacters = xmlReader.ReadElementContentAsNullableInt32(); break;
                            case "User": data.User = xmlReader.ReadElementContentAsUri(); break;
                            case "VisibleCharacters": data.VisibleCharacters = xmlReader.ReadElementContentAsNullableInt32(); break;
                            // Unknown elements are skipped as in every other reader, so
                            // DictationTemplateInfo elements with extra fields still parse.
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
                    case XmlNodeType.EndElement:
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
