/*
 * Writes a Transcription's populated properties as child elements of an element the caller has
 * already opened, skipping any property that is null or has no value. Simple values become text
 * elements, and dates go through ToAtomDateString. Nested objects are wrapped in their own start
 * and end elements, and the matching Write methods of this partial class fill them. Collections
 * become repeated Item elements through WriteList. Every element uses the ShadowSync namespace
 * except Data, which uses the legacy user-fields namespace.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    public partial class XmlModelSerializer
    {
        // See XmlModelObjectSerializer for replacement methods

        public async Task WriteTranscriptionAsync(Transcription data, XmlWriter xmlWriter)
        {
            // Elements are emitted in this fixed sequence, one per populated property; the method
            // writes no wrapper element of its own.
            if (data.Id.HasValue)
            {
                // ToString on a nullable that has a value gives the underlying value's text.
                xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString());
            }

            if (data.DocumentType != null)
            {
                xmlWriter.WriteElementString("DocumentType", "http://solridex.com/ShadowSync", data.DocumentType);
            }

            if (data.DateDictated.HasValue)
            {
                xmlWriter.WriteElementString("DateDictated", "http://solridex.com/ShadowSync", DateTimeOffsetExtensions.ToAtomDateString(data.DateDictated.Value));
            }

            if (data.AppointmentDate.HasValue)
            {
                xmlWriter.WriteElementString("AppointmentDate", "http://solridex.com/ShadowSync", DateTimeOffsetExtensions.ToAtomDateString(data.AppointmentDate.Value));
            }

            if (data.User != null)
            {
                // Each nested object is bracketed here, because the delegated writer only writes
                // the children; the end element must follow its await.
                xmlWriter.WriteStartElement("User", "http://solridex.com/ShadowSync");
                await this.WriteClientUserAsync(data.User, xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (data.Location != null)
            {
                xmlWriter.WriteStartElement("Location", "http://solridex.com/ShadowSync");
                await this.WriteLocationAsync(data.Location, xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (data.Patient != null)
            {
                xmlWriter.WriteStartElement("Patient", "http://solridex.com/ShadowSync");
                await this.WritePatientAsync(data.Patient, xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (data.Data != null)
            {
                // Data is the one element placed in a separate namespace, and its children are
                // written by the user-fields writer.
                xmlWriter.WriteStartElement("Data", "http://solridex.com/Transcription/LegacyUserFields");
                await this.WriteUserFieldsConstructAsync(data.Data, xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (data.Comment != null)
            {
                xmlWriter.WriteElementString("Comment", "http://solridex.com/ShadowSync", data.Comment);
            }

            if (data.CurrentSignature != null)
            {
                xmlWriter.WriteStartElement("CurrentSignature", "http://solridex.com/ShadowSync");
                await this.WriteAuthenticationAsync(data.CurrentSignature, xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (data.WorkType != null)
            {
                xmlWriter.WriteStartElement("WorkType", "http://solridex.com/ShadowSync");
                await this.WriteDocumentTypeAsync(data.WorkType, xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (data.Actions != null)
            {
                xmlWriter.WriteStartElement("Actions", "http://solridex.com/ShadowSync");
                // Actions and Tags write each string as the text of an Item element, while
                // Authorizers use WriteUri for each entry.
                xmlWriter.WriteList(data.Actions, "Item", "http://solridex.com/ShadowSync", (xw, item) => { xw.WriteString(item); });
                xmlWriter.WriteEndElement();
            }

            if (data.Authorizers != null)
            {
                xmlWriter.WriteStartElement("Authorizers", "http://solridex.com/ShadowSync");
                xmlWriter.WriteList(data.Authorizers, "Item", "http://solridex.com/ShadowSync", XmlWriterExtensions.WriteUri);
                xmlWriter.WriteEndElement();
            }

            if (data.Tags != null)
            {
                xmlWriter.WriteStartElement("Tags", "http://solridex.com/ShadowSync");
                xmlWriter.WriteList(data.Tags, "Item", "http://solridex.com/ShadowSync", (xw, item) => { xw.WriteString(item); });
                xmlWriter.WriteEndElement();
            }

            if (data.Appends != null)
            {
                xmlWriter.WriteStartElement("Appends", "http://solridex.com/ShadowSync");
                await WriteTranscriptionAppendsAsync(data.Appends, xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (data.ReceiptCode != null)
            {
                xmlWriter.WriteElementString("ReceiptCode", "http://solridex.com/ShadowSync", data.ReceiptCode);
            }

            // The static Equals with a null first argument is true only when Folder is null, so
            // this acts as a null check.
            if (Uri.Equals(null, data.Folder) == false)
            {
                xmlWriter.WriteElementString("Folder", "http://solridex.com/ShadowSync", data.Folder.ToString());
            }

            if (data.IsStat.HasValue)
            {
                // Boolean ToString writes "True" or "False".
                xmlWriter.WriteElementString("IsStat", "http://solridex.com/ShadowSync", data.IsStat.ToString());
            }

            if (data.DateArchived.HasValue)
            {
                xmlWriter.WriteElementString("DateArchived", "http://solridex.com/ShadowSync", DateTimeOffsetExtensions.ToAtomDateString(data.DateArchived.Value));
            }

            // Awaits an already completed task, so the method finishes as soon as the last nested
            // write completes.
            await Task.FromResult(0);
        }
    }
}
