/*
 * Maps between a PACS XML message and PACSData through the field mappings of the PACSSettings
 * given at construction, read again on every call so changes to that same settings object are
 * seen. Reading loads the element into an XElement tree, matches each mapping's pattern against
 * the leaf elements and converts the text through SetField. Writing asks GetField for each mapped
 * field's text and emits it under the mapping's name. Both directions walk the mappings in list
 * order and pass over one with no Field or an empty Value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Solridex.Core;
using Solridex.InSync.Subsystems.Preferences;

namespace Solridex.InSync.Subsystems.PACS
{
    /// <summary>
    /// Reads the XML file an imaging system drops into the PACS folder. Each field mapping of the
    /// PACS settings names, as a regular expression, the element that holds its field; the first
    /// element without children whose local name matches the whole expression, ignoring case,
    /// gives the value. Fields without a mapping or a matching element stay unset.
    /// </summary>
    public class PACSDataSerializer : IXmlSerializer<PACSData>
    {
        /// <summary>
        /// May be null; both directions then behave as if there were no mappings.
        /// </summary>
        private PACSSettings pacsSettings;

        public PACSDataSerializer(PACSSettings pacsSettings)
        {
            this.pacsSettings = pacsSettings;
        }

        /// <summary>
        /// Reads the element the reader is on, or the document element of a reader that has not
        /// started yet. A value that cannot be read as its field's type throws FormatException.
        /// </summary>
        async Task<PACSData> IXmlSerializer<PACSData>.DeserializeAsync(XmlReader xmlReader)
        {
            // Moves a reader that has not started past the XML declaration and whitespace onto the
            // root element, so XElement.Load reads the whole message.
            await xmlReader.MoveToContentAsync();
            var root = XElement.Load(xmlReader);
            // Only leaf elements are candidates, in document order, so the first match wins, and
            // the root counts when it has no children. For a Msg root holding Patient, which holds
            // ID, only ID is a candidate, so a mapping of Patient finds nothing.
            var values = root.DescendantsAndSelf().Where(i => !i.HasElements).ToList();

            var data = new PACSData();
            // No settings or no mappings gives a PACSData with every field unset.
            foreach (var mapping in pacsSettings?.FieldMappings ?? new List<PACSMessageFieldMapping>())
            {
                if (mapping.Field == null || string.IsNullOrEmpty(mapping.Value))
                {
                    continue;
                }

                // The mapping text is a pattern, grouped and anchored so alternatives stay whole:
                // Value PatientID|MRN matches an element named MRN or patientid, but not MRNumber.
                var pattern = new Regex("^(?:" + mapping.Value + ")$", RegexOptions.IgnoreCase);
                var element = values.FirstOrDefault(i => pattern.IsMatch(i.Name.LocalName));
                if (element != null)
                {
                    // Trim turns text such as a padded 42 into 42 before parsing. When two
                    // mappings name the same field, the later one in the list overwrites the
                    // earlier.
                    SetField(data, mapping.Field.Value, element.Value.Trim());
                }
            }

            return data;
        }

        /// <summary>
        /// Writes each mapped field that has a value as an element named by its mapping, then
        /// closes the element the caller opened.
        /// </summary>
        Task IXmlSerializer<PACSData>.SerializeAsync(PACSData element, XmlWriter xmlWriter)
        {
            foreach (var mapping in pacsSettings?.FieldMappings ?? new List<PACSMessageFieldMapping>())
            {
                if (mapping.Field == null || string.IsNullOrEmpty(mapping.Value))
                {
                    continue;
                }

                var value = GetField(element, mapping.Field.Value);
                if (value != null)
                {
                    // The mapping text is used as the element name as it stands, so a plain name
                    // such as PatientID writes an element that the same mapping matches when read
                    // back.
                    xmlWriter.WriteElementString(mapping.Value, value);
                }
            }
            // The caller opens the root element; closing it here means the caller must not close
            // it again.
            xmlWriter.WriteEndElement();

            // Nothing is awaited, so a completed task is returned.
            return Task.FromResult(0);
        }

        private static void SetField(PACSData data, PACSMessageField field, string value)
        {
            switch (field)
            {
                case PACSMessageField.ClientCode:
                    data.ClientCode = value;
                    break;
                case PACSMessageField.UserName:
                    data.UserName = value;
                    break;
                case PACSMessageField.DocumentTypeCode:
                    data.DocumentTypeCode = value;
                    break;
                case PACSMessageField.LocationID:
                    // Empty text gives null; anything else must be an invariant-culture integer,
                    // so 1,000 throws FormatException and a value past the int range throws
                    // OverflowException.
                    data.LocationID = value.Length == 0 ? (int?)null : int.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case PACSMessageField.AppointmentDate:
                    // Text without an offset is given the local time zone's offset by
                    // DateTimeOffset.Parse.
                    data.AppointmentDate = value.Length == 0 ? (DateTimeOffset?)null : DateTimeOffset.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case PACSMessageField.DateDictated:
                    data.DateDictated = value.Length == 0 ? (DateTimeOffset?)null : DateTimeOffset.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case PACSMessageField.Stat:
                    // T/F or Y/N; "true" and "yes" count too.
                    data.IsStat = value.StartsWith("T", StringComparison.OrdinalIgnoreCase) || value.StartsWith("Y", StringComparison.OrdinalIgnoreCase);
                    break;
                case PACSMessageField.PatientID:
                    data.PatientID = value;
                    break;
                case PACSMessageField.OrderNumber:
                    data.OrderNumber = value;
                    break;
                case PACSMessageField.UserField1:
                    data.UserField1 = value;
                    break;
                case PACSMessageField.UserField2:
                    data.UserField2 = value;
                    break;
                case PACSMessageField.UserField3:
                    data.UserField3 = value;
                    break;
                case PACSMessageField.UserField4:
                    data.UserField4 = value;
                    break;
                case PACSMessageField.UserField5:
                    data.UserField5 = value;
                    break;
                case PACSMessageField.AccountNumber:
                    data.AccountNumber = value;
                    break;
                case PACSMessageField.OrderOrderNumber:
                    data.OrderOrderNumber = value;
                    break;
            }
        }

        /// <summary>
        /// The inverse of SetField for writing; a null result means the field's element is left
        /// out.
        /// </summary>
        private static string GetField(PACSData data, PACSMessageField field)
        {
            switch (field)
            {
                case PACSMessageField.ClientCode:
                    return data.ClientCode;
                case PACSMessageField.UserName:
                    return data.UserName;
                case PACSMessageField.DocumentTypeCode:
                    return data.DocumentTypeCode;
                case PACSMessageField.LocationID:
                    return data.LocationID?.ToString(CultureInfo.InvariantCulture);
                case PACSMessageField.AppointmentDate:
                    // The round-trip format includes the offset, so SetField parses the text back
                    // to the same instant.
                    return data.AppointmentDate?.ToString("o", CultureInfo.InvariantCulture);
                case PACSMessageField.DateDictated:
                    return data.DateDictated?.ToString("o", CultureInfo.InvariantCulture);
                case PACSMessageField.Stat:
                    // Never null, so a mapped Stat field is written for every message, as T or F.
                    return data.IsStat ? "T" : "F";
                case PACSMessageField.PatientID:
                    return data.PatientID;
                case PACSMessageField.OrderNumber:
                    return data.OrderNumber;
                case PACSMessageField.UserField1:
                    return data.UserField1;
                case PACSMessageField.UserField2:
                    return data.UserField2;
                case PACSMessageField.UserField3:
                    return data.UserField3;
                case PACSMessageField.UserField4:
                    return data.UserField4;
                case PACSMessageField.UserField5:
                    return data.UserField5;
                case PACSMessageField.AccountNumber:
                    return data.AccountNumber;
                case PACSMessageField.OrderOrderNumber:
                    return data.OrderOrderNumber;
                default:
                    return null;
            }
        }
    }
}
