/*
 * Converts patient records, patient letters, patient orders, patient visits and password
 * complexity settings between model objects and namespace-qualified XML. Each Read method expects
 * the reader on the record's own start tag. It walks the children in any order, sends each known
 * child to a property by namespace and local name, skips every other node, and returns after
 * consuming the closing tag. Each Write method emits only the children, in a fixed order and only
 * for non-null properties, so the caller opens and closes the surrounding element. Patient's
 * address, location, name and user-field blocks are handed to the matching nested Read/Write
 * methods of this partial class.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    public partial class XmlModelSerializer
    {
        /// <summary>
        /// Writes each set value of the settings as a child element in the ShadowSync namespace and
        /// skips null ones, so an all-null settings object adds nothing to the writer. No enclosing
        /// element is written here; the caller must already have one open. Numbers use their
        /// ToString form, and booleans use Boolean.ToString, which yields True or False.
        /// </summary>
        public async Task WritePasswordComplexitySettingsAsync(PasswordComplexitySettings data, XmlWriter xmlWriter)
        {
            // Example: a MinimumLength of 8 becomes a MinimumLength element whose text is 8; a
            // null MinimumLength writes nothing at all, not even an empty element.
            if (data.MinimumLength != null) xmlWriter.WriteElementString("MinimumLength", "http://solridex.com/ShadowSync", data.MinimumLength.Value.ToString());
            if (data.HistoryCount != null) xmlWriter.WriteElementString("HistoryCount", "http://solridex.com/ShadowSync", data.HistoryCount.Value.ToString());
            if (data.PatternLength != null) xmlWriter.WriteElementString("PatternLength", "http://solridex.com/ShadowSync", data.PatternLength.Value.ToString());
            if (data.IsCaseSensitive != null) xmlWriter.WriteElementString("IsCaseSensitive", "http://solridex.com/ShadowSync", data.IsCaseSensitive.Value.ToString());
            if (data.RequireUpperCase != null) xmlWriter.WriteElementString("RequireUpperCase", "http://solridex.com/ShadowSync", data.RequireUpperCase.Value.ToString());
            if (data.RequireLowerCase != null) xmlWriter.WriteElementString("RequireLowerCase", "http://solridex.com/ShadowSync", data.RequireLowerCase.Value.ToString());
            if (data.RequireNumerical != null) xmlWriter.WriteElementString("RequireNumerical", "http://solridex.com/ShadowSync", data.RequireNumerical.Value.ToString());
            if (data.RequireSpecial != null) xmlWriter.WriteElementString("RequireSpecial", "http://solridex.com/ShadowSync", data.RequireSpecial.Value.ToString());
            if (data.UsernamePatternLength != null) xmlWriter.WriteElementString("UsernamePatternLength", "http://solridex.com/ShadowSync", data.UsernamePatternLength.Value.ToString());
            // Every write above is synchronous. Awaiting an already finished task only lets the
            // method keep its async Task signature, so the task handed back to the caller is
            // already complete.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Builds a Patient from the element the reader is on. Plain children are parsed in place,
        /// and Address, Location, Name and Data are delegated to their nested readers. It returns
        /// with the reader just past the Patient's end tag, or past the self-closing tag.
        /// </summary>
        public async Task<Patient> ReadPatientAsync(XmlReader xmlReader)
        {
            var data = new Patient();
            // IsStartElement first moves past whitespace, comments and processing instructions, so
            // the reader may sit just before the Patient tag. If the first content node is text or
            // an end tag, there is no record to read and the call throws.
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            // This is captured before Read, because Read moves the reader off the start tag, and
            // IsEmptyElement would then describe a different node.
            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing tag such as an empty Patient has no children and no separate end tag.
            // The reader is already past it, so a Patient with every property unset is returned
            // and the end-element branch is never reached. A false Read means the input ended
            // right after the start tag.
            if (!xmlReader.Read() || isEmptyElement)
                return data;
            // Each pass handles one node at the Patient's child depth. Every branch either
            // consumes that node together with its subtree or returns, and that is what moves the
            // loop forward.
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Children are matched on namespace first and then on local name. A Code
                        // element from any other namespace is therefore skipped and never read
                        // into Code.
                        switch (xmlReader.NamespaceURI)
                        {
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    case "Address":
                                        // The nested reader receives the reader while it sits on
                                        // the Address start tag and returns the built construct.
                                        // The loop then goes on from wherever that call leaves the
                                        // reader.
                                        data.Address = await ReadAddressConstructAsync(xmlReader);
                                        break;
                                    case "AddToDB":
                                        // If the element repeats, each occurrence is read and the
                                        // last one overwrites the earlier values; the reader never
                                        // rejects duplicates.
                                        data.AddToDB = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;
                                    case "AppointmentDate":
                                        data.AppointmentDate = xmlReader.ReadElementContentAsAtomDateTimeOffset();
                                        break;
                                    case "Birthdate":
                                        data.Birthdate = xmlReader.ReadElementContentAsAtomDateTimeOffset();
                                        break;
                                    case "Code":
                                        // ReadElementContentAsString reads the element's text and
                                        // leaves the reader after its end tag, so the next pass
                                        // starts on the following sibling with no extra Read. An
                                        // empty Code element yields an empty string, not null.
                                        data.Code = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Company":
                                        data.Company = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Gender":
                                        data.Gender = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "HomePhone":
                                        data.HomePhone = xmlReader.ReadElementContentAsString();
                                        break;
                                    case "Id":
                                        // Id is parsed as a Uri. WritePatientAsync writes it back
                                        // with Uri.ToString, so the two directions use the same
                                        // textual form.
                                        data.Id = xmlReader.ReadElementContentAsUri();
                                        break;
                                    case "Location":
                                        data.Location = await ReadLocationAsync(xmlReader);
                                        break;
                                    case "Name":
                                        data.Name = await ReadNameConstructAsync(xmlReader);
                                        break;
                                    case "WorkPhone":
                                        data.WorkPhone = xmlReader.ReadElementContentAsString();
                                        break;
                                    // Unrecognised ShadowSync children are skipped with all of
                                    // their content, so extra fields in the input do not stop the
                                    // read.
                                    default: await xmlReader.SkipAsync(); break;
                                }
                                break;
                            // Only the Data element is taken from the legacy user-fields
                            // namespace. WritePatientAsync writes Data under that same namespace,
                            // so the value survives a write followed by a read.
                            case "http://solridex.com/Transcription/LegacyUserFields":
                                switch (xmlReader.LocalName)
                                {
                                    case "Data": data.Data = await ReadUserFieldsConstructAsync(xmlReader); break;
                                    default: await xmlReader.SkipAsync(); break;
                                }
                                break;
                            // Elements in any namespace other than these two are skipped whole,
                            // including their descendants.
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
                    // The first end tag met at this depth belongs to the Patient itself.
                    // ReadEndElement consumes it, so the caller resumes at the Patient's next
                    // sibling.
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    // Text, whitespace, comments and CDATA between the children are stepped over
                    // without being stored.
                    default: await xmlReader.SkipAsync(); break;
                }
            }
        }

        /// <summary>
        /// Writes the Patient's children in a fixed order, from Id first to AddToDB last. The order
        /// is not needed for reading, because ReadPatientAsync accepts children in any sequence.
        /// Only non-null properties produce elements.
        /// </summary>
        public async Task WritePatientAsync(Patient data, XmlWriter xmlWriter)
        {
            // Uri values are turned into text with ToString and then passed through
            // RemoveInvalidXmlCharacters, just as plain strings are, before they are written as
            // element text.
            if (null != data.Id) xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString().RemoveInvalidXmlCharacters());
            if (data.Code != null) xmlWriter.WriteElementString("Code", "http://solridex.com/ShadowSync", data.Code.RemoveInvalidXmlCharacters());
            // For composite values, this method opens the element and closes it after
            // WriteNameConstructAsync fills it. The nested writer therefore emits only inner
            // content, the same split this method has with its own caller. Skipping
            // WriteEndElement here would leave later siblings nested inside Name.
            if (data.Name != null)
            {
                xmlWriter.WriteStartElement("Name", "http://solridex.com/ShadowSync");
                await WriteNameConstructAsync(data.Name, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            // Dates go through ToAtomDateString, the form the reader parses back with
            // ReadElementContentAsAtomDateTimeOffset. No character stripping is applied to them.
            if (data.Birthdate != null) xmlWriter.WriteElementString("Birthdate", "http://solridex.com/ShadowSync", data.Birthdate.Value.ToAtomDateString());
            if (data.Gender != null) xmlWriter.WriteElementString("Gender", "http://solridex.com/ShadowSync", data.Gender.RemoveInvalidXmlCharacters());
            if (data.HomePhone != null) xmlWriter.WriteElementString("HomePhone", "http://solridex.com/ShadowSync", data.HomePhone.RemoveInvalidXmlCharacters());
            if (data.WorkPhone != null) xmlWriter.WriteElementString("WorkPhone", "http://solridex.com/ShadowSync", data.WorkPhone.RemoveInvalidXmlCharacters());
            if (data.AppointmentDate != null) xmlWriter.WriteElementString("AppointmentDate", "http://solridex.com/ShadowSync", data.AppointmentDate.Value.ToAtomDateString());
            if (data.Company != null) xmlWriter.WriteElementString("Company", "http://solridex.com/ShadowSync", data.Company.RemoveInvalidXmlCharacters());
            if (data.Address != null)
            {
                xmlWriter.WriteStartElement("Address", "http://solridex.com/ShadowSync");
                await WriteAddressConstructAsync(data.Address, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            // Location is a nested construct for a Patient, unlike PatientVisit, where Location is
            // a single Uri value.
            if (data.Location != null)
            {
                xmlWriter.WriteStartElement("Location", "http://solridex.com/ShadowSync");
                await WriteLocationAsync(data.Location, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            if (data.Data != null)
            {
                // Data is the one child written outside the ShadowSync namespace, matching the
                // second namespace branch in ReadPatientAsync.
                xmlWriter.WriteStartElement("Data", "http://solridex.com/Transcription/LegacyUserFields");
                await WriteUserFieldsConstructAsync(data.Data, xmlWriter);
                xmlWriter.WriteEndElement();
            }
            // AddToDB is written with Boolean.ToString, so its text is True or False.
            if (data.AddToDB != null) xmlWriter.WriteElementString("AddToDB", "http://solridex.com/ShadowSync", data.AddToDB.Value.ToString());
        }

        /// <summary>
        /// Applies the same reading loop as ReadPatientAsync to three ShadowSync children:
        /// DocumentType and Id are parsed as Uri, and Name as plain text. There is no nested
        /// construct or second namespace here.
        /// </summary>
        public async Task<PatientLetter> ReadPatientLetterAsync(XmlReader xmlReader)
        {
            var data = new PatientLetter();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing letter element returns a PatientLetter whose Id, Name and
            // DocumentType are all unset.
            if (!xmlReader.Read() || isEmptyElement)
                return data;
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    // The parsing helper consumes the whole DocumentType element,
                                    // end tag included, before the loop takes the next node.
                                    case "DocumentType": data.DocumentType = xmlReader.ReadElementContentAsUri(); break;
                                    case "Id": data.Id = xmlReader.ReadElementContentAsUri(); break;
                                    case "Name": data.Name = xmlReader.ReadElementContentAsString(); break;
                                    default: await xmlReader.SkipAsync(); break;
                                }
                                break;
                            // Any child outside the ShadowSync namespace is skipped, even if its
                            // local name matches one of the three handled above.
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
                    // This is the letter's own end tag. Consuming it here leaves the caller on the
                    // next sibling.
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default: await xmlReader.SkipAsync(); break;
                }
            }
        }

        /// <summary>
        /// Writes Id, Name and DocumentType in that order and omits whichever is null. An all-null
        /// letter therefore produces no children, and the caller's element ends up empty.
        /// </summary>
        public async Task WritePatientLetterAsync(PatientLetter data, XmlWriter xmlWriter)
        {
            if (null != data.Id) xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString().RemoveInvalidXmlCharacters());
            if (data.Name != null) xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name.RemoveInvalidXmlCharacters());
            // DocumentType is a Uri, so it is converted with ToString before invalid characters
            // are removed.
            if (null != data.DocumentType) xmlWriter.WriteElementString("DocumentType", "http://solridex.com/ShadowSync", data.DocumentType.ToString().RemoveInvalidXmlCharacters());
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a PatientOrder from the current element with the same loop as ReadPatientAsync.
        /// Example: an order element containing an OrderNumber element with text 42 and an empty
        /// Notes element yields OrderNumber "42" and Notes "" (an empty string). The closing tag
        /// then ends the loop and the order is returned.
        /// </summary>
        public async Task<PatientOrder> ReadPatientOrderAsync(XmlReader xmlReader)
        {
            var data = new PatientOrder();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing order element returns an order with every field unset and never
            // enters the loop.
            if (!xmlReader.Read() || isEmptyElement)
                return data;
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    case "AccessionNumber": data.AccessionNumber = xmlReader.ReadElementContentAsString(); break;
                                    case "AccountNumber": data.AccountNumber = xmlReader.ReadElementContentAsString(); break;
                                    // Appointment, Patient and Id are parsed as Uri values rather
                                    // than kept as raw text. WritePatientOrderAsync turns each
                                    // back into a string with ToString.
                                    case "Appointment": data.Appointment = xmlReader.ReadElementContentAsUri(); break;
                                    // Both order dates are read with the Atom date helper, the
                                    // counterpart of ToAtomDateString in the writer.
                                    case "DateObserved": data.DateObserved = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
                                    case "DateRequested": data.DateRequested = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
                                    case "Description": data.Description = xmlReader.ReadElementContentAsString(); break;
                                    case "Id": data.Id = xmlReader.ReadElementContentAsUri(); break;
                                    case "ItemCode": data.ItemCode = xmlReader.ReadElementContentAsString(); break;
                                    case "Notes": data.Notes = xmlReader.ReadElementContentAsString(); break;
                                    case "OrderingPhysician": data.OrderingPhysician = xmlReader.ReadElementContentAsString(); break;
                                    case "OrderNumber": data.OrderNumber = xmlReader.ReadElementContentAsString(); break;
                                    case "OrderStatusCode": data.OrderStatusCode = xmlReader.ReadElementContentAsString(); break;
                                    case "Patient": data.Patient = xmlReader.ReadElementContentAsUri(); break;
                                    case "UserField1": data.UserField1 = xmlReader.ReadElementContentAsString(); break;
                                    case "UserField2": data.UserField2 = xmlReader.ReadElementContentAsString(); break;
                                    case "UserField3": data.UserField3 = xmlReader.ReadElementContentAsString(); break;
                                    case "UserField4": data.UserField4 = xmlReader.ReadElementContentAsString(); break;
                                    case "UserField5": data.UserField5 = xmlReader.ReadElementContentAsString(); break;
                                    // Unknown order children are skipped with their content, so
                                    // the five user fields are the only free-form slots this
                                    // reader fills.
                                    default: await xmlReader.SkipAsync(); break;
                                }
                                break;
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
                    // This consumes the order's end tag, so the caller continues after the order.
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default: await xmlReader.SkipAsync(); break;
                }
            }
        }

        /// <summary>
        /// Writes the order's children in a fixed order: Id, then Patient and Appointment, then the
        /// numbers, dates, text fields and user fields, with OrderingPhysician last. Null
        /// properties are left out.
        /// </summary>
        public async Task WritePatientOrderAsync(PatientOrder data, XmlWriter xmlWriter)
        {
            if (null != data.Id) xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString().RemoveInvalidXmlCharacters());
            // Patient and Appointment are Uri values, so each is converted with ToString before
            // invalid characters are removed.
            if (null != data.Patient) xmlWriter.WriteElementString("Patient", "http://solridex.com/ShadowSync", data.Patient.ToString().RemoveInvalidXmlCharacters());
            if (null != data.Appointment) xmlWriter.WriteElementString("Appointment", "http://solridex.com/ShadowSync", data.Appointment.ToString().RemoveInvalidXmlCharacters());
            if (data.AccountNumber != null) xmlWriter.WriteElementString("AccountNumber", "http://solridex.com/ShadowSync", data.AccountNumber.RemoveInvalidXmlCharacters());
            if (data.OrderNumber != null) xmlWriter.WriteElementString("OrderNumber", "http://solridex.com/ShadowSync", data.OrderNumber.RemoveInvalidXmlCharacters());
            if (data.AccessionNumber != null) xmlWriter.WriteElementString("AccessionNumber", "http://solridex.com/ShadowSync", data.AccessionNumber.RemoveInvalidXmlCharacters());
            if (data.OrderStatusCode != null) xmlWriter.WriteElementString("OrderStatusCode", "http://solridex.com/ShadowSync", data.OrderStatusCode.RemoveInvalidXmlCharacters());
            // Dates are written through ToAtomDateString without character stripping, because that
            // helper produces the text itself.
            if (data.DateObserved != null) xmlWriter.WriteElementString("DateObserved", "http://solridex.com/ShadowSync", data.DateObserved.Value.ToAtomDateString());
            if (data.DateRequested != null) xmlWriter.WriteElementString("DateRequested", "http://solridex.com/ShadowSync", data.DateRequested.Value.ToAtomDateString());
            if (data.ItemCode != null) xmlWriter.WriteElementString("ItemCode", "http://solridex.com/ShadowSync", data.ItemCode.RemoveInvalidXmlCharacters());
            if (data.Description != null) xmlWriter.WriteElementString("Description", "http://solridex.com/ShadowSync", data.Description.RemoveInvalidXmlCharacters());
            if (data.Notes != null) xmlWriter.WriteElementString("Notes", "http://solridex.com/ShadowSync", data.Notes.RemoveInvalidXmlCharacters());
            if (data.UserField1 != null) xmlWriter.WriteElementString("UserField1", "http://solridex.com/ShadowSync", data.UserField1.RemoveInvalidXmlCharacters());
            if (data.UserField2 != null) xmlWriter.WriteElementString("UserField2", "http://solridex.com/ShadowSync", data.UserField2.RemoveInvalidXmlCharacters());
            if (data.UserField3 != null) xmlWriter.WriteElementString("UserField3", "http://solridex.com/ShadowSync", data.UserField3.RemoveInvalidXmlCharacters());
            if (data.UserField4 != null) xmlWriter.WriteElementString("UserField4", "http://solridex.com/ShadowSync", data.UserField4.RemoveInvalidXmlCharacters());
            if (data.UserField5 != null) xmlWriter.WriteElementString("UserField5", "http://solridex.com/ShadowSync", data.UserField5.RemoveInvalidXmlCharacters());
            if (data.OrderingPhysician != null) xmlWriter.WriteElementString("OrderingPhysician", "http://solridex.com/ShadowSync", data.OrderingPhysician.RemoveInvalidXmlCharacters());
            // All writes are synchronous, so the returned task is already complete.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a PatientVisit through the same loop, with 32 recognised ShadowSync children. Id,
        /// Location, Patient, ScheduleResource and Type are parsed as Uri. AdmitDate,
        /// AppointmentDate and DischargeDate are Atom dates, the two counts are nullable integers,
        /// and the rest are strings.
        /// </summary>
        public async Task<PatientVisit> ReadPatientVisitAsync(XmlReader xmlReader)
        {
            var data = new PatientVisit();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();
            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing visit element returns a visit with all 32 properties unset.
            if (!xmlReader.Read() || isEmptyElement)
                return data;
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case "http://solridex.com/ShadowSync":
                                switch (xmlReader.LocalName)
                                {
                                    case "AccountNumber": data.AccountNumber = xmlReader.ReadElementContentAsString(); break;
                                    case "AdmitDate": data.AdmitDate = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
                                    case "AdmittingPhysician": data.AdmittingPhysician = xmlReader.ReadElementContentAsString(); break;
                                    case "AppointmentClientCode": data.AppointmentClientCode = xmlReader.ReadElementContentAsString(); break;
                                    case "AppointmentDate": data.AppointmentDate = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
                                    case "AppointmentStatusID": data.AppointmentStatusID = xmlReader.ReadElementContentAsString(); break;
                                    case "AttendingPhysician": data.AttendingPhysician = xmlReader.ReadElementContentAsString(); break;
                                    case "Bed": data.Bed = xmlReader.ReadElementContentAsString(); break;
                                    case "ConsultingPhysician": data.ConsultingPhysician = xmlReader.ReadElementContentAsString(); break;
                                    case "Description": data.Description = xmlReader.ReadElementContentAsString(); break;
                                    // DictationCount and TranscriptionCount use the
                                    // nullable-integer helper, the counterpart of the plain int
                                    // ToString in WritePatientVisitAsync.
                                    case "DictationCount": data.DictationCount = xmlReader.ReadElementContentAsNullableInt32(); break;
                                    case "DischargeDate": data.DischargeDate = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
                                    case "Facility": data.Facility = xmlReader.ReadElementContentAsString(); break;
                                    case "Floor": data.Floor = xmlReader.ReadElementContentAsString(); break;
                                    case "Id": data.Id = xmlReader.ReadElementContentAsUri(); break;
                                    // On a visit, Location is a single Uri value read in place. It
                                    // is not a nested construct as on Patient.
                                    case "Location": data.Location = xmlReader.ReadElementContentAsUri(); break;
                                    case "OrderNumber": data.OrderNumber = xmlReader.ReadElementContentAsString(); break;
                                    case "Patient": data.Patient = xmlReader.ReadElementContentAsUri(); break;
                                    case "PatientClass": data.PatientClass = xmlReader.ReadElementContentAsString(); break;
                                    case "PatientLocation": data.PatientLocation = xmlReader.ReadElementContentAsString(); break;
                                    case "PatientType": data.PatientType = xmlReader.ReadElementContentAsString(); break;
                                    case "PrimaryCarePhysician": data.PrimaryCarePhysician = xmlReader.ReadElementContentAsString(); break;
                                    case "ReferringPhysician": data.ReferringPhysician = xmlReader.ReadElementContentAsString(); break;
                                    case "Room": data.Room = xmlReader.ReadElementContentAsString(); break;
                                    case "ScheduleResource": data.ScheduleResource = xmlReader.ReadElementContentAsUri(); break;
                                    case "TranscriptionCount": data.TranscriptionCount = xmlReader.ReadElementContentAsNullableInt32(); break;
                                    case "Type": data.Type = xmlReader.ReadElementContentAsUri(); break;
                                    case "UserField1": data.UserField1 = xmlReader.ReadElementContentAsString(); break;
                                    case "UserField2": data.UserField2 = xmlReader.ReadElementContentAsString(); break;
                                    case "UserField3": data.UserField3 = xmlReader.ReadElementContentAsString(); break;
                                    case "UserField4": data.UserField4 = xmlReader.ReadElementContentAsString(); break;
                                    case "UserField5": data.UserField5 = xmlReader.ReadElementContentAsString(); break;
                                    // Children with unmatched names are skipped whole, so spelling
                                    // matters: the reader only recognises the exact casing used in
                                    // these cases, such as AppointmentStatusID.
                                    default: await xmlReader.SkipAsync(); break;
                                }
                                break;
                            default: await xmlReader.SkipAsync(); break;
                        }
                        break;
                    // This is the visit's closing tag. The reader is left just after it for the
                    // caller.
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    default: await xmlReader.SkipAsync(); break;
                }
            }
        }

        /// <summary>
        /// Writes the visit's children in a fixed order: the four Uri references first, then dates,
        /// text fields, physicians, status codes and counts, with ScheduleResource last. Every null
        /// property is omitted.
        /// </summary>
        public async Task WritePatientVisitAsync(PatientVisit data, XmlWriter xmlWriter)
        {
            if (null != data.Id) xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString().RemoveInvalidXmlCharacters());
            // Type, Location and Patient are Uri values converted with ToString before invalid
            // characters are removed, the same as Id.
            if (null != data.Type) xmlWriter.WriteElementString("Type", "http://solridex.com/ShadowSync", data.Type.ToString().RemoveInvalidXmlCharacters());
            if (null != data.Location) xmlWriter.WriteElementString("Location", "http://solridex.com/ShadowSync", data.Location.ToString().RemoveInvalidXmlCharacters());
            if (null != data.Patient) xmlWriter.WriteElementString("Patient", "http://solridex.com/ShadowSync", data.Patient.ToString().RemoveInvalidXmlCharacters());
            if (data.AppointmentDate != null) xmlWriter.WriteElementString("AppointmentDate", "http://solridex.com/ShadowSync", data.AppointmentDate.Value.ToAtomDateString());
            if (data.Description != null) xmlWriter.WriteElementString("Description", "http://solridex.com/ShadowSync", data.Description.RemoveInvalidXmlCharacters());
            if (data.OrderNumber != null) xmlWriter.WriteElementString("OrderNumber", "http://solridex.com/ShadowSync", data.OrderNumber.RemoveInvalidXmlCharacters());
            if (data.UserField1 != null) xmlWriter.WriteElementString("UserField1", "http://solridex.com/ShadowSync", data.UserField1.RemoveInvalidXmlCharacters());
            if (data.UserField2 != null) xmlWriter.WriteElementString("UserField2", "http://solridex.com/ShadowSync", data.UserField2.RemoveInvalidXmlCharacters());
            if (data.UserField3 != null) xmlWriter.WriteElementString("UserField3", "http://solridex.com/ShadowSync", data.UserField3.RemoveInvalidXmlCharacters());
            if (data.UserField4 != null) xmlWriter.WriteElementString("UserField4", "http://solridex.com/ShadowSync", data.UserField4.RemoveInvalidXmlCharacters());
            if (data.UserField5 != null) xmlWriter.WriteElementString("UserField5", "http://solridex.com/ShadowSync", data.UserField5.RemoveInvalidXmlCharacters());
            // Admit and discharge dates are optional on their own; either one may appear without
            // the other.
            if (data.AdmitDate != null) xmlWriter.WriteElementString("AdmitDate", "http://solridex.com/ShadowSync", data.AdmitDate.Value.ToAtomDateString());
            if (data.DischargeDate != null) xmlWriter.WriteElementString("DischargeDate", "http://solridex.com/ShadowSync", data.DischargeDate.Value.ToAtomDateString());
            if (data.AccountNumber != null) xmlWriter.WriteElementString("AccountNumber", "http://solridex.com/ShadowSync", data.AccountNumber.RemoveInvalidXmlCharacters());
            if (data.Room != null) xmlWriter.WriteElementString("Room", "http://solridex.com/ShadowSync", data.Room.RemoveInvalidXmlCharacters());
            if (data.Bed != null) xmlWriter.WriteElementString("Bed", "http://solridex.com/ShadowSync", data.Bed.RemoveInvalidXmlCharacters());
            if (data.Floor != null) xmlWriter.WriteElementString("Floor", "http://solridex.com/ShadowSync", data.Floor.RemoveInvalidXmlCharacters());
            if (data.Facility != null) xmlWriter.WriteElementString("Facility", "http://solridex.com/ShadowSync", data.Facility.RemoveInvalidXmlCharacters());
            if (data.PatientLocation != null) xmlWriter.WriteElementString("PatientLocation", "http://solridex.com/ShadowSync", data.PatientLocation.RemoveInvalidXmlCharacters());
            if (data.PatientClass != null) xmlWriter.WriteElementString("PatientClass", "http://solridex.com/ShadowSync", data.PatientClass.RemoveInvalidXmlCharacters());
            if (data.PatientType != null) xmlWriter.WriteElementString("PatientType", "http://solridex.com/ShadowSync", data.PatientType.RemoveInvalidXmlCharacters());
            if (data.ReferringPhysician != null) xmlWriter.WriteElementString("ReferringPhysician", "http://solridex.com/ShadowSync", data.ReferringPhysician.RemoveInvalidXmlCharacters());
            if (data.AttendingPhysician != null) xmlWriter.WriteElementString("AttendingPhysician", "http://solridex.com/ShadowSync", data.AttendingPhysician.RemoveInvalidXmlCharacters());
            if (data.ConsultingPhysician != null) xmlWriter.WriteElementString("ConsultingPhysician", "http://solridex.com/ShadowSync", data.ConsultingPhysician.RemoveInvalidXmlCharacters());
            if (data.AdmittingPhysician != null) xmlWriter.WriteElementString("AdmittingPhysician", "http://solridex.com/ShadowSync", data.AdmittingPhysician.RemoveInvalidXmlCharacters());
            if (data.PrimaryCarePhysician != null) xmlWriter.WriteElementString("PrimaryCarePhysician", "http://solridex.com/ShadowSync", data.PrimaryCarePhysician.RemoveInvalidXmlCharacters());
            if (data.AppointmentStatusID != null) xmlWriter.WriteElementString("AppointmentStatusID", "http://solridex.com/ShadowSync", data.AppointmentStatusID.RemoveInvalidXmlCharacters());
            if (data.AppointmentClientCode != null) xmlWriter.WriteElementString("AppointmentClientCode", "http://solridex.com/ShadowSync", data.AppointmentClientCode.RemoveInvalidXmlCharacters());
            // Counts are written with ToString and are not stripped, since integer text needs no
            // cleaning. For example, a DictationCount of 3 becomes the text 3, and a null count
            // writes no element.
            if (data.DictationCount != null) xmlWriter.WriteElementString("DictationCount", "http://solridex.com/ShadowSync", data.DictationCount.Value.ToString());
            if (data.TranscriptionCount != null) xmlWriter.WriteElementString("TranscriptionCount", "http://solridex.com/ShadowSync", data.TranscriptionCount.Value.ToString());
            // ScheduleResource is written last, even though the reader lists it among the others
            // alphabetically. Position carries no meaning on read.
            if (null != data.ScheduleResource) xmlWriter.WriteElementString("ScheduleResource", "http://solridex.com/ShadowSync", data.ScheduleResource.ToString().RemoveInvalidXmlCharacters());
            // All writes are synchronous, so the returned task is already complete when the caller
            // receives it.
            await Task.FromResult(0);
        }
    }
}
