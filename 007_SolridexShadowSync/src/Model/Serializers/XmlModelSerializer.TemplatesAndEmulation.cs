/*
 * Maps several settings records to and from child elements in the ShadowSync namespace, as one
 * part of the partial XmlModelSerializer: template info, document type settings, emulation
 * settings and emulation prompts. Each Write method emits only the child elements of a record and
 * skips properties that are null, so its caller must open and close the enclosing element. Each
 * Read method instead consumes the whole enclosing element, from its start tag through its end
 * tag, and accepts the children in any order. Nested records are passed to the matching Read or
 * Write method of the same class, so the nested writer's caller wraps the record and the nested
 * reader unwraps it.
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
        /// Writes the non-null properties of a DictationTemplateInfo as sibling elements at the
        /// writer's current position, in the fixed order of the blocks below. The caller must
        /// already have written the enclosing start tag and must close it afterwards. Null strings,
        /// null reference values and nullable numbers or flags without a value produce no element
        /// at all, so a record with every property null writes nothing and leaves the caller's
        /// wrapper empty.
        /// </summary>
        public async Task WriteDictationTemplateInfoAsync(DictationTemplateInfo data, XmlWriter xmlWriter)
        {
            // Code is the first child here and belongs to this dictation variant only; the
            // DocumentTemplateInfo writer further down starts with Description and has no Code
            // element.
            if (data.Code != null)
            {
                // String values go through RemoveInvalidXmlCharacters before WriteElementString,
                // which by default throws on characters XML cannot carry; escaping of markup
                // characters such as < and & is done by the writer itself.
                xmlWriter.WriteElementString("Code", "http://solridex.com/ShadowSync", data.Code.RemoveInvalidXmlCharacters());
            }
            if (null != data.Client)
            {
                // Client and the other reference-typed properties are written through ToString()
                // and then filtered like plain text; in ReadDocumentTemplateInfoAsync the same
                // element names are read back as Uri values.
                xmlWriter.WriteElementString("Client", "http://solridex.com/ShadowSync", data.Client.ToString().RemoveInvalidXmlCharacters());
            }
            if (null != data.DocumentType)
            {
                xmlWriter.WriteElementString("DocumentType", "http://solridex.com/ShadowSync", data.DocumentType.ToString().RemoveInvalidXmlCharacters());
            }
            if (null != data.Location)
            {
                xmlWriter.WriteElementString("Location", "http://solridex.com/ShadowSync", data.Location.ToString().RemoveInvalidXmlCharacters());
            }
            if (null != data.User)
            {
                xmlWriter.WriteElementString("User", "http://solridex.com/ShadowSync", data.User.ToString().RemoveInvalidXmlCharacters());
            }
            if (null != data.ContentType)
            {
                xmlWriter.WriteElementString("ContentType", "http://solridex.com/ShadowSync", data.ContentType.ToString().RemoveInvalidXmlCharacters());
            }
            if (data.MTNotes != null)
            {
                xmlWriter.WriteElementString("MTNotes", "http://solridex.com/ShadowSync", data.MTNotes.RemoveInvalidXmlCharacters());
            }
            if (data.CanDismiss != null)
            {
                // .Value is used only after the null check; bool.ToString() gives "True" or
                // "False" with a capital first letter, and flags and numbers skip the character
                // filtering that the string values get.
                xmlWriter.WriteElementString("CanDismiss", "http://solridex.com/ShadowSync", data.CanDismiss.Value.ToString());
            }
            if (data.TemplateVisibleCharacters != null)
            {
                // The character counts are written as the plain ToString() of the number, so a
                // count of 1200 becomes the text 1200; the template and non-template counts are
                // separate elements and nothing here compares or sums them.
                xmlWriter.WriteElementString("TemplateVisibleCharacters", "http://solridex.com/ShadowSync", data.TemplateVisibleCharacters.Value.ToString());
            }
            if (data.TemplateNonVisibleCharacters != null)
            {
                xmlWriter.WriteElementString("TemplateNonVisibleCharacters", "http://solridex.com/ShadowSync", data.TemplateNonVisibleCharacters.Value.ToString());
            }
            if (data.VisibleCharacters != null)
            {
                xmlWriter.WriteElementString("VisibleCharacters", "http://solridex.com/ShadowSync", data.VisibleCharacters.Value.ToString());
            }
            if (data.NonVisibleCharacters != null)
            {
                xmlWriter.WriteElementString("NonVisibleCharacters", "http://solridex.com/ShadowSync", data.NonVisibleCharacters.Value.ToString());
            }
            // Awaiting an already completed task keeps the async Task signature without yielding,
            // so the method runs to the end on the caller's thread and every element has been
            // handed to the writer when it returns.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads one DocumentTemplateInfo element, its own start and end tags included, and returns
        /// a new instance whose properties are set only for the children that were present. The
        /// reader must be on the record's start tag, or before it with only whitespace or comments
        /// in between. On return the reader sits on the node after the record's end tag, so a
        /// caller can go on with sibling records or with its own remaining children.
        /// </summary>
        public async Task<DocumentTemplateInfo> ReadDocumentTemplateInfoAsync(XmlReader xmlReader)
        {
            // Created before the checks, so that both early returns below hand back an instance
            // with every property at its default instead of null.
            DocumentTemplateInfo data = new DocumentTemplateInfo();
            // IsStartElement first moves past whitespace, comments and processing instructions;
            // any other node, such as text or an end tag, makes the method throw rather than guess
            // where the record starts.
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            // Captured before Read, because once Read moves on the reader no longer describes the
            // record's own tag.
            bool isEmpty = xmlReader.IsEmptyElement;
            // The non-short-circuit | makes Read run in every case, so a self-closing tag is
            // consumed as well. For a self-closing DocumentTemplateInfo tag, isEmpty is true, Read
            // steps past it and the default instance is returned. If Read returns false because
            // input ends right after the start tag, the same return applies.
            if (!xmlReader.Read() | isEmpty) return data;

            // Walks the record's direct children. The only exit is the record's end tag, so every
            // branch below has to move the reader past the current node for the loop to make
            // progress.
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        // The first end tag seen at this level belongs to the record itself,
                        // because each child element is consumed whole by its branch;
                        // ReadEndElement checks that the node is an end tag and steps past it,
                        // leaving the reader on the following node.
                        xmlReader.ReadEndElement();
                        return data;
                    case XmlNodeType.Element:
                        // Children are matched by namespace URI and local name, not by prefix, so
                        // any prefix bound to the ShadowSync namespace is accepted; elements in
                        // other namespaces go to the else branch and are skipped with their whole
                        // subtree.
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync")
                        {
                            // The order of the children does not matter, and a repeated child
                            // overwrites the earlier one, so with two MTNotes elements the second
                            // wins; a child that never appears leaves its property as the
                            // constructor set it.
                            switch (xmlReader.LocalName)
                            {
                                case "CanDismiss":
                                    data.CanDismiss = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "Client":
                                    // Client and the other Uri-typed names are read through
                                    // ReadElementContentAsUri, the counterpart of the ToString()
                                    // text the writers produce.
                                    data.Client = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "ContentType":
                                    data.ContentType = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "Description":
                                    // ReadElementContentAsString reads the text of a simple
                                    // element and leaves the reader after that element's end tag,
                                    // which keeps the loop advancing; it throws if the child
                                    // contains nested elements.
                                    data.Description = xmlReader.ReadElementContentAsString();
                                    break;
                                case "DocumentType":
                                    data.DocumentType = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "Location":
                                    data.Location = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "MTNotes":
                                    data.MTNotes = xmlReader.ReadElementContentAsString();
                                    break;
                                case "NonVisibleCharacters":
                                    // The count elements become nullable integers, and a missing
                                    // element leaves them null, which is also the state the
                                    // writers treat as write nothing.
                                    data.NonVisibleCharacters = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "TemplateNonVisibleCharacters":
                                    data.TemplateNonVisibleCharacters = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "TemplateVisibleCharacters":
                                    data.TemplateVisibleCharacters = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "User":
                                    data.User = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "VisibleCharacters":
                                    data.VisibleCharacters = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                default:
                                    // Unknown names in the ShadowSync namespace are skipped with
                                    // their subtree, so extra children, for example the Code
                                    // element written by WriteDictationTemplateInfoAsync, do not
                                    // stop the read.
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                        }
                        else await xmlReader.SkipAsync();

                        break;
                    default:
                        // Text, whitespace, comments and other non-element nodes between the
                        // children land here; on such a node SkipAsync just moves to the next
                        // node.
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes a DocumentTemplateInfo with the same conventions as
        /// WriteDictationTemplateInfoAsync: children only, null properties omitted, wrapper left to
        /// the caller. Each of the twelve element names written here has a matching case in
        /// ReadDocumentTemplateInfoAsync, so the reader picks up every child whatever the order.
        /// </summary>
        public async Task WriteDocumentTemplateInfoAsync(DocumentTemplateInfo data, XmlWriter xmlWriter)
        {
            // Description takes the place of the dictation variant's Code as the first child;
            // since the reader matches by name, moving it elsewhere would change only the
            // document's layout.
            if (data.Description != null)
            {
                xmlWriter.WriteElementString("Description", "http://solridex.com/ShadowSync", data.Description.RemoveInvalidXmlCharacters());
            }
            if (null != data.Client)
            {
                xmlWriter.WriteElementString("Client", "http://solridex.com/ShadowSync", data.Client.ToString().RemoveInvalidXmlCharacters());
            }
            if (null != data.DocumentType)
            {
                xmlWriter.WriteElementString("DocumentType", "http://solridex.com/ShadowSync", data.DocumentType.ToString().RemoveInvalidXmlCharacters());
            }
            if (null != data.Location)
            {
                xmlWriter.WriteElementString("Location", "http://solridex.com/ShadowSync", data.Location.ToString().RemoveInvalidXmlCharacters());
            }
            if (null != data.User)
            {
                xmlWriter.WriteElementString("User", "http://solridex.com/ShadowSync", data.User.ToString().RemoveInvalidXmlCharacters());
            }
            if (null != data.ContentType)
            {
                xmlWriter.WriteElementString("ContentType", "http://solridex.com/ShadowSync", data.ContentType.ToString().RemoveInvalidXmlCharacters());
            }
            if (data.MTNotes != null)
            {
                xmlWriter.WriteElementString("MTNotes", "http://solridex.com/ShadowSync", data.MTNotes.RemoveInvalidXmlCharacters());
            }
            if (data.CanDismiss != null)
            {
                xmlWriter.WriteElementString("CanDismiss", "http://solridex.com/ShadowSync", data.CanDismiss.Value.ToString());
            }
            if (data.TemplateVisibleCharacters != null)
            {
                xmlWriter.WriteElementString("TemplateVisibleCharacters", "http://solridex.com/ShadowSync", data.TemplateVisibleCharacters.Value.ToString());
            }
            if (data.TemplateNonVisibleCharacters != null)
            {
                xmlWriter.WriteElementString("TemplateNonVisibleCharacters", "http://solridex.com/ShadowSync", data.TemplateNonVisibleCharacters.Value.ToString());
            }
            if (data.VisibleCharacters != null)
            {
                xmlWriter.WriteElementString("VisibleCharacters", "http://solridex.com/ShadowSync", data.VisibleCharacters.Value.ToString());
            }
            if (data.NonVisibleCharacters != null)
            {
                xmlWriter.WriteElementString("NonVisibleCharacters", "http://solridex.com/ShadowSync", data.NonVisibleCharacters.Value.ToString());
            }
            // Completes synchronously, as in WriteDictationTemplateInfoAsync.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a DocumentTypeSettings element with the same rules as
        /// ReadDocumentTemplateInfoAsync: the record's own start and end tags are consumed,
        /// children may come in any order, and unknown or foreign children are skipped whole.
        /// </summary>
        public async Task<DocumentTypeSettings> ReadDocumentTypeSettingsAsync(XmlReader xmlReader)
        {
            DocumentTypeSettings data = new DocumentTypeSettings();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            bool isEmpty = xmlReader.IsEmptyElement;
            // For an empty or self-closing element all three settings stay at their defaults, so a
            // caller cannot tell that case apart from a record whose children were all missing.
            if (!xmlReader.Read() | isEmpty) return data;

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync")
                        {
                            switch (xmlReader.LocalName)
                            {
                                case "PreferredTranscriptionFormat":
                                    // PreferredTranscriptionFormat is the only Uri in this record;
                                    // the other two children are nullable flags.
                                    data.PreferredTranscriptionFormat = xmlReader.ReadElementContentAsUri();
                                    break;
                                case "RequiresAdditionalSignature":
                                    data.RequiresAdditionalSignature = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "UpdateAllArtifactFieldsOnApply":
                                    data.UpdateAllArtifactFieldsOnApply = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                default:
                                    // SkipAsync also moves over any nested markup inside an
                                    // unknown child, so the next iteration always starts on a
                                    // sibling or on the record's end tag.
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                        }
                        else await xmlReader.SkipAsync();

                        break;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes up to three children. With every property null nothing is written and the
        /// caller's wrapper stays empty, which ReadDocumentTypeSettingsAsync turns back into a
        /// default instance.
        /// </summary>
        public async Task WriteDocumentTypeSettingsAsync(DocumentTypeSettings data, XmlWriter xmlWriter)
        {
            if (null != data.PreferredTranscriptionFormat)
            {
                // The Uri text is filtered like a plain string before it is written.
                xmlWriter.WriteElementString("PreferredTranscriptionFormat", "http://solridex.com/ShadowSync", data.PreferredTranscriptionFormat.ToString().RemoveInvalidXmlCharacters());
            }
            if (data.RequiresAdditionalSignature != null)
            {
                // Written as "True" or "False"; a null flag writes no element, which the reader
                // leaves as null.
                xmlWriter.WriteElementString("RequiresAdditionalSignature", "http://solridex.com/ShadowSync", data.RequiresAdditionalSignature.Value.ToString());
            }
            if (data.UpdateAllArtifactFieldsOnApply != null)
            {
                xmlWriter.WriteElementString("UpdateAllArtifactFieldsOnApply", "http://solridex.com/ShadowSync", data.UpdateAllArtifactFieldsOnApply.Value.ToString());
            }
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads an Emulation element. Most children are flat strings, numbers or flags read in
        /// place, but DefaultRecordingMethod is a nested record handed to ReadRecordingMethodAsync.
        /// Positioning, ordering and skipping follow the same rules as
        /// ReadDocumentTemplateInfoAsync.
        /// </summary>
        public async Task<Emulation> ReadEmulationAsync(XmlReader xmlReader)
        {
            Emulation data = new Emulation();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            bool isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() | isEmpty) return data;

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync")
                        {
                            switch (xmlReader.LocalName)
                            {
                                case "DefaultRecordingMethod":
                                    // The reader is still on the DefaultRecordingMethod start tag
                                    // when it is passed on, so ReadRecordingMethodAsync must
                                    // consume that element through its end tag, as the Read
                                    // methods here do; otherwise this loop would meet the nested
                                    // end tag and take it for the Emulation's own.
                                    data.DefaultRecordingMethod = await ReadRecordingMethodAsync(xmlReader);
                                    break;
                                case "Description":
                                    data.Description = xmlReader.ReadElementContentAsString();
                                    break;
                                case "EmulationId":
                                    // EmulationId is the first child WriteEmulationAsync writes,
                                    // but here it is matched by name like every other child.
                                    data.EmulationId = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "ExtraPrompt":
                                    data.ExtraPrompt = xmlReader.ReadElementContentAsString();
                                    break;
                                case "ExtraPromptSort":
                                    data.ExtraPromptSort = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "ExtraPromptTag":
                                    data.ExtraPromptTag = xmlReader.ReadElementContentAsString();
                                    break;
                                case "FastForwardSeconds":
                                    data.FastForwardSeconds = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "IsDictationReviewEnabled":
                                    data.IsDictationReviewEnabled = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "IsMenuBeepEnabled":
                                    data.IsMenuBeepEnabled = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "IsMenuEnabled":
                                    data.IsMenuEnabled = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "IsStopPromptEnabled":
                                    data.IsStopPromptEnabled = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "KeyA":
                                    // The Key cases are plain strings; the switch lists them
                                    // alphabetically, while WriteEmulationAsync writes them in its
                                    // own order, and both work together because matching is by
                                    // name.
                                    data.KeyA = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyB":
                                    data.KeyB = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyC":
                                    data.KeyC = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyCancel":
                                    data.KeyCancel = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyCommand":
                                    data.KeyCommand = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyContinuousFastForward":
                                    data.KeyContinuousFastForward = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyContinuousRewind":
                                    data.KeyContinuousRewind = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyD":
                                    data.KeyD = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyDone":
                                    data.KeyDone = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyFastForward":
                                    data.KeyFastForward = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyHearInfo":
                                    data.KeyHearInfo = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyHelp":
                                    data.KeyHelp = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyInsert":
                                    data.KeyInsert = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyInsertMode":
                                    data.KeyInsertMode = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyNextPatient":
                                    data.KeyNextPatient = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyOverwrite":
                                    data.KeyOverwrite = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyPending":
                                    data.KeyPending = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyPlay":
                                    data.KeyPlay = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyRecord":
                                    data.KeyRecord = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyRewind":
                                    data.KeyRewind = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyStop":
                                    data.KeyStop = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyToEnd":
                                    data.KeyToEnd = xmlReader.ReadElementContentAsString();
                                    break;
                                case "KeyToStart":
                                    data.KeyToStart = xmlReader.ReadElementContentAsString();
                                    break;
                                case "LocationSort":
                                    // The Sort values are nullable integers stored as read;
                                    // nothing here checks that they differ from one another or
                                    // fall in any range.
                                    data.LocationSort = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "MenuDelaySeconds":
                                    data.MenuDelaySeconds = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "PatientIDSort":
                                    data.PatientIDSort = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "RequireWorkType":
                                    data.RequireWorkType = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "RewindSeconds":
                                    data.RewindSeconds = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "UseLocation":
                                    data.UseLocation = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "UsePatientID":
                                    data.UsePatientID = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "UseWorkType":
                                    data.UseWorkType = xmlReader.ReadElementContentAsNullableBoolean();
                                    break;
                                case "WorkTypeSort":
                                    data.WorkTypeSort = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                default:
                                    // An unrecognised child in the ShadowSync namespace is dropped
                                    // with its subtree and does not change any property.
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                        }
                        else await xmlReader.SkipAsync();

                        break;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the children of an Emulation in a fixed order, omitting simple properties that
        /// are null, with the enclosing element left to the caller. DefaultRecordingMethod is the
        /// exception: its wrapper element is always written, and the nested record's children go
        /// inside it. Every element name written here has a case in ReadEmulationAsync.
        /// </summary>
        public async Task WriteEmulationAsync(Emulation data, XmlWriter xmlWriter)
        {
            // EmulationId comes first in the output; its value is written as plain integer text.
            if (data.EmulationId != null)
            {
                xmlWriter.WriteElementString("EmulationId", "http://solridex.com/ShadowSync", data.EmulationId.Value.ToString());
            }
            if (data.Description != null)
            {
                // Like the other string children, Description is filtered through
                // RemoveInvalidXmlCharacters before writing.
                xmlWriter.WriteElementString("Description", "http://solridex.com/ShadowSync", data.Description.RemoveInvalidXmlCharacters());
            }
            if (data.KeyHearInfo != null)
            {
                xmlWriter.WriteElementString("KeyHearInfo", "http://solridex.com/ShadowSync", data.KeyHearInfo.RemoveInvalidXmlCharacters());
            }
            if (data.KeyRecord != null)
            {
                xmlWriter.WriteElementString("KeyRecord", "http://solridex.com/ShadowSync", data.KeyRecord.RemoveInvalidXmlCharacters());
            }
            if (data.KeyPlay != null)
            {
                xmlWriter.WriteElementString("KeyPlay", "http://solridex.com/ShadowSync", data.KeyPlay.RemoveInvalidXmlCharacters());
            }
            if (data.KeyStop != null)
            {
                xmlWriter.WriteElementString("KeyStop", "http://solridex.com/ShadowSync", data.KeyStop.RemoveInvalidXmlCharacters());
            }
            if (data.KeyRewind != null)
            {
                xmlWriter.WriteElementString("KeyRewind", "http://solridex.com/ShadowSync", data.KeyRewind.RemoveInvalidXmlCharacters());
            }
            if (data.KeyFastForward != null)
            {
                xmlWriter.WriteElementString("KeyFastForward", "http://solridex.com/ShadowSync", data.KeyFastForward.RemoveInvalidXmlCharacters());
            }
            if (data.KeyInsert != null)
            {
                xmlWriter.WriteElementString("KeyInsert", "http://solridex.com/ShadowSync", data.KeyInsert.RemoveInvalidXmlCharacters());
            }
            if (data.KeyToStart != null)
            {
                xmlWriter.WriteElementString("KeyToStart", "http://solridex.com/ShadowSync", data.KeyToStart.RemoveInvalidXmlCharacters());
            }
            if (data.KeyToEnd != null)
            {
                xmlWriter.WriteElementString("KeyToEnd", "http://solridex.com/ShadowSync", data.KeyToEnd.RemoveInvalidXmlCharacters());
            }
            if (data.KeyHelp != null)
            {
                xmlWriter.WriteElementString("KeyHelp", "http://solridex.com/ShadowSync", data.KeyHelp.RemoveInvalidXmlCharacters());
            }
            if (data.KeyCancel != null)
            {
                xmlWriter.WriteElementString("KeyCancel", "http://solridex.com/ShadowSync", data.KeyCancel.RemoveInvalidXmlCharacters());
            }
            if (data.KeyDone != null)
            {
                xmlWriter.WriteElementString("KeyDone", "http://solridex.com/ShadowSync", data.KeyDone.RemoveInvalidXmlCharacters());
            }
            if (data.KeyCommand != null)
            {
                xmlWriter.WriteElementString("KeyCommand", "http://solridex.com/ShadowSync", data.KeyCommand.RemoveInvalidXmlCharacters());
            }
            if (data.KeyA != null)
            {
                xmlWriter.WriteElementString("KeyA", "http://solridex.com/ShadowSync", data.KeyA.RemoveInvalidXmlCharacters());
            }
            if (data.KeyB != null)
            {
                xmlWriter.WriteElementString("KeyB", "http://solridex.com/ShadowSync", data.KeyB.RemoveInvalidXmlCharacters());
            }
            if (data.KeyC != null)
            {
                xmlWriter.WriteElementString("KeyC", "http://solridex.com/ShadowSync", data.KeyC.RemoveInvalidXmlCharacters());
            }
            if (data.KeyD != null)
            {
                xmlWriter.WriteElementString("KeyD", "http://solridex.com/ShadowSync", data.KeyD.RemoveInvalidXmlCharacters());
            }
            if (data.KeyInsertMode != null)
            {
                xmlWriter.WriteElementString("KeyInsertMode", "http://solridex.com/ShadowSync", data.KeyInsertMode.RemoveInvalidXmlCharacters());
            }
            if (data.KeyOverwrite != null)
            {
                xmlWriter.WriteElementString("KeyOverwrite", "http://solridex.com/ShadowSync", data.KeyOverwrite.RemoveInvalidXmlCharacters());
            }
            if (data.KeyPending != null)
            {
                xmlWriter.WriteElementString("KeyPending", "http://solridex.com/ShadowSync", data.KeyPending.RemoveInvalidXmlCharacters());
            }
            if (data.KeyNextPatient != null)
            {
                xmlWriter.WriteElementString("KeyNextPatient", "http://solridex.com/ShadowSync", data.KeyNextPatient.RemoveInvalidXmlCharacters());
            }
            if (data.UseWorkType != null)
            {
                // The Use and Require flags are written as "True" or "False" and only when they
                // have a value.
                xmlWriter.WriteElementString("UseWorkType", "http://solridex.com/ShadowSync", data.UseWorkType.Value.ToString());
            }
            if (data.UsePatientID != null)
            {
                xmlWriter.WriteElementString("UsePatientID", "http://solridex.com/ShadowSync", data.UsePatientID.Value.ToString());
            }
            if (data.RequireWorkType != null)
            {
                xmlWriter.WriteElementString("RequireWorkType", "http://solridex.com/ShadowSync", data.RequireWorkType.Value.ToString());
            }
            if (data.ExtraPrompt != null)
            {
                xmlWriter.WriteElementString("ExtraPrompt", "http://solridex.com/ShadowSync", data.ExtraPrompt.RemoveInvalidXmlCharacters());
            }
            if (data.ExtraPromptTag != null)
            {
                xmlWriter.WriteElementString("ExtraPromptTag", "http://solridex.com/ShadowSync", data.ExtraPromptTag.RemoveInvalidXmlCharacters());
            }
            if (data.UseLocation != null)
            {
                xmlWriter.WriteElementString("UseLocation", "http://solridex.com/ShadowSync", data.UseLocation.Value.ToString());
            }
            if (data.IsDictationReviewEnabled != null)
            {
                xmlWriter.WriteElementString("IsDictationReviewEnabled", "http://solridex.com/ShadowSync", data.IsDictationReviewEnabled.Value.ToString());
            }
            if (data.WorkTypeSort != null)
            {
                xmlWriter.WriteElementString("WorkTypeSort", "http://solridex.com/ShadowSync", data.WorkTypeSort.Value.ToString());
            }
            if (data.LocationSort != null)
            {
                xmlWriter.WriteElementString("LocationSort", "http://solridex.com/ShadowSync", data.LocationSort.Value.ToString());
            }
            if (data.PatientIDSort != null)
            {
                xmlWriter.WriteElementString("PatientIDSort", "http://solridex.com/ShadowSync", data.PatientIDSort.Value.ToString());
            }
            if (data.ExtraPromptSort != null)
            {
                xmlWriter.WriteElementString("ExtraPromptSort", "http://solridex.com/ShadowSync", data.ExtraPromptSort.Value.ToString());
            }
            // The wrapper is written without a null check on DefaultRecordingMethod, so what ends
            // up inside it for a null value is decided by WriteRecordingMethodAsync.
            xmlWriter.WriteStartElement("DefaultRecordingMethod", "http://solridex.com/ShadowSync");
            // The start tag is already open when the nested writer runs, so it must emit only
            // children, following the convention of the writers here; it has to finish before
            // WriteEndElement closes the wrapper.
            await WriteRecordingMethodAsync(data.DefaultRecordingMethod, xmlWriter);
            // Closes DefaultRecordingMethod, so the elements written after this line are siblings
            // of it, not children.
            xmlWriter.WriteEndElement();
            // The remaining menu, rewind and fast-forward settings come after the nested record;
            // their position in the output does not matter to ReadEmulationAsync.
            if (data.MenuDelaySeconds != null)
            {
                xmlWriter.WriteElementString("MenuDelaySeconds", "http://solridex.com/ShadowSync", data.MenuDelaySeconds.Value.ToString());
            }
            if (data.IsMenuBeepEnabled != null)
            {
                xmlWriter.WriteElementString("IsMenuBeepEnabled", "http://solridex.com/ShadowSync", data.IsMenuBeepEnabled.Value.ToString());
            }
            if (data.KeyContinuousRewind != null)
            {
                xmlWriter.WriteElementString("KeyContinuousRewind", "http://solridex.com/ShadowSync", data.KeyContinuousRewind.RemoveInvalidXmlCharacters());
            }
            if (data.KeyContinuousFastForward != null)
            {
                xmlWriter.WriteElementString("KeyContinuousFastForward", "http://solridex.com/ShadowSync", data.KeyContinuousFastForward.RemoveInvalidXmlCharacters());
            }
            if (data.RewindSeconds != null)
            {
                xmlWriter.WriteElementString("RewindSeconds", "http://solridex.com/ShadowSync", data.RewindSeconds.Value.ToString());
            }
            if (data.FastForwardSeconds != null)
            {
                xmlWriter.WriteElementString("FastForwardSeconds", "http://solridex.com/ShadowSync", data.FastForwardSeconds.Value.ToString());
            }
            if (data.IsMenuEnabled != null)
            {
                xmlWriter.WriteElementString("IsMenuEnabled", "http://solridex.com/ShadowSync", data.IsMenuEnabled.Value.ToString());
            }
            if (data.IsStopPromptEnabled != null)
            {
                xmlWriter.WriteElementString("IsStopPromptEnabled", "http://solridex.com/ShadowSync", data.IsStopPromptEnabled.Value.ToString());
            }
        }

        /// <summary>
        /// Reads an EmulationPrompt element with the same positioning and skipping rules as the
        /// other readers. EmulationId is only stored as a number; nothing here links it to an
        /// Emulation record or checks that one exists.
        /// </summary>
        public async Task<EmulationPrompt> ReadEmulationPromptAsync(XmlReader xmlReader)
        {
            EmulationPrompt data = new EmulationPrompt();
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
            bool isEmpty = xmlReader.IsEmptyElement;
            if (!xmlReader.Read() | isEmpty) return data;

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return data;
                    case XmlNodeType.Element:
                        if (xmlReader.NamespaceURI == "http://solridex.com/ShadowSync")
                        {
                            switch (xmlReader.LocalName)
                            {
                                case "EmulationId":
                                    // A missing EmulationId or EmulationPromptId leaves the
                                    // property null rather than zero.
                                    data.EmulationId = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "EmulationPromptId":
                                    data.EmulationPromptId = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "EmulationPromptType":
                                    // The reader is on the EmulationPromptType start tag when it
                                    // is passed on, so ReadEmulationPromptTypeAsync must consume
                                    // that element through its end tag, as with
                                    // DefaultRecordingMethod in ReadEmulationAsync.
                                    data.EmulationPromptType = await ReadEmulationPromptTypeAsync(xmlReader);
                                    break;
                                case "Name":
                                    data.Name = xmlReader.ReadElementContentAsString();
                                    break;
                                case "SortOrder":
                                    // SortOrder is stored as read; ordering prompts by it is left
                                    // to the code that uses the result.
                                    data.SortOrder = xmlReader.ReadElementContentAsNullableInt32();
                                    break;
                                case "TagName":
                                    data.TagName = xmlReader.ReadElementContentAsString();
                                    break;
                                default:
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                        }
                        else await xmlReader.SkipAsync();

                        break;
                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }
    }
}
