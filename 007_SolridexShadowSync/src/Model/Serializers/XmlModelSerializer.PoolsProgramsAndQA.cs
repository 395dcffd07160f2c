#pragma warning restore CS0168, IDE0059, RCS1163, SA1503

namespace Solridex.ShadowSync.Model.Serializers
{
    using System;
    using System.Threading.Tasks;
    using System.Xml;
    using Solridex.Core;

    public partial class XmlModelSerializer
    {
        /// <summary>
        /// Reads a PoolCounts from the element under the reader. For a wrapper holding a PoolCount
        /// child and an unknown Extra child, PoolCount is set from its content, Extra is skipped
        /// and LastChecked keeps whatever the constructor gave it.
        /// </summary>
        public async Task<PoolCounts> ReadPoolCountsAsync(XmlReader xmlReader)
        {
            // Created before any check so every return path hands back the same instance, however
            // few children were present.
            var poolCounts = new PoolCounts();

            // IsStartElement first moves past whitespace, comments and processing instructions, so
            // those may precede the wrapper; if the reader is then on any other node, such as text
            // or an end tag, this throws with no message.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            // Captured before Read, because Read moves to another node and IsEmptyElement would
            // then describe that node instead of the wrapper.
            var isEmptyElement = xmlReader.IsEmptyElement;
            // For a self-closing wrapper, Read steps past it, so returning here consumes the
            // wrapper without ReadEndElement, which would fail because there is no end tag. A
            // false result means the stream ended. Otherwise the reader now sits on the first
            // child.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return poolCounts;
            }

            // Each pass handles one node directly inside the wrapper. Every branch must move the
            // reader forward, either by reading a child's content or by skipping it, or the loop
            // would stop making progress.
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Namespace works as a case label, so it is a compile-time constant. A
                        // child with a known local name but a different or empty namespace falls
                        // to the default branch and is dropped.
                        switch (xmlReader.NamespaceURI)
                        {
                            case Namespace:
                                // Names are matched exactly and case-sensitively, so a child
                                // spelled poolCount would be skipped.
                                switch (xmlReader.LocalName)
                                {
                                    case "LastChecked":
                                        // The date must be in the form
                                        // ReadElementContentAsAtomDateTimeOffset accepts;
                                        // WritePoolCountsAsync writes it with ToAtomDateString,
                                        // and the two must agree for a value to survive a round
                                        // trip.
                                        poolCounts.LastChecked = xmlReader.ReadElementContentAsAtomDateTimeOffset();
                                        break;

                                    case "PoolCount":
                                        // If PoolCount appears twice, the later value overwrites
                                        // the earlier one.
                                        poolCounts.PoolCount = xmlReader.ReadElementContentAsNullableInt32();
                                        break;

                                    default:
                                        // Skipping consumes the unknown child with its whole
                                        // subtree, so nested elements inside it never reach this
                                        // loop.
                                        await xmlReader.SkipAsync();
                                        break;
                                }

                                break;

                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    // Because every child is consumed whole, the only end tag this loop can reach
                    // is the wrapper's own.
                    case XmlNodeType.EndElement:
                        // Consuming the end tag leaves the reader on the node after the wrapper,
                        // where a caller reading sibling elements continues.
                        xmlReader.ReadEndElement();
                        return poolCounts;

                    default:
                        // Text, whitespace, comments and CDATA directly inside the wrapper are
                        // discarded, since only child elements carry values.
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the PoolCounts children into an element the caller has already opened. A null
        /// property writes nothing, so reading the output leaves that property as the constructor
        /// set it; a null data argument throws at the first property access.
        /// </summary>
        public async Task WritePoolCountsAsync(PoolCounts data, XmlWriter xmlWriter)
        {
            if (data.LastChecked != null)
            {
                xmlWriter.WriteElementString("LastChecked", Namespace, data.LastChecked.Value.ToAtomDateString());
            }

            if (data.PoolCount != null)
            {
                // int.ToString here uses the current culture, unlike the invariant formatting used
                // for decimals elsewhere in this class.
                xmlWriter.WriteElementString("PoolCount", Namespace, data.PoolCount.Value.ToString());
            }

            // Awaiting an already-completed task adds no asynchronous work; all output above goes
            // through synchronous XmlWriter calls, so the returned task is complete when the
            // method returns.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a PoolSettings. It recognises fifteen children: thirteen nullable booleans, the
        /// nullable integer QAPercent and the URI DefaultWorkflowOverride. Order does not matter,
        /// which is why WritePoolSettingsAsync can emit them in a different sequence.
        /// </summary>
        public async Task<PoolSettings> ReadPoolSettingsAsync(XmlReader xmlReader)
        {
            var poolSettings = new PoolSettings();

            // Same precondition as ReadPoolCountsAsync: the reader must rest on the wrapper's
            // start tag once leading whitespace and comments are passed.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            // Must be read before the Read call below, which leaves the wrapper node.
            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing wrapper yields a PoolSettings with no property assigned.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return poolSettings;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case Namespace:
                                switch (xmlReader.LocalName)
                                {
                                    case "AlwaysLoadFirstPatientVisitArtifact":
                                        poolSettings.AlwaysLoadFirstPatientVisitArtifact = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "AlwaysSearchForPatientRelatedArtifactsOnLoad":
                                        poolSettings.AlwaysSearchForPatientRelatedArtifactsOnLoad = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "AlwaysShowSinglePatientArtifact":
                                        poolSettings.AlwaysShowSinglePatientArtifact = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "AlwaysShowSinglePatientArtifactFromAuthorListing":
                                        poolSettings.AlwaysShowSinglePatientArtifactFromAuthorListing = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "AlwaysShowSinglePatientRelatedArtifact":
                                        poolSettings.AlwaysShowSinglePatientRelatedArtifact = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "CanChooseQALevel":
                                        poolSettings.CanChooseQALevel = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "CanCorrect":
                                        poolSettings.CanCorrect = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "CanDeliverToClient":
                                        poolSettings.CanDeliverToClient = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "CanInvalidate":
                                        poolSettings.CanInvalidate = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "CanPrint":
                                        poolSettings.CanPrint = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "CanViewPrior":
                                        poolSettings.CanViewPrior = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "DefaultWorkflowOverride":
                                        // Unlike the other settings, this one is a URI reference
                                        // rather than a nullable value, so the writer tests it
                                        // against null directly and writes its ToString text.
                                        poolSettings.DefaultWorkflowOverride = xmlReader.ReadElementContentAsUri();
                                        break;

                                    case "MarkPriorAsQT":
                                        poolSettings.MarkPriorAsQT = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "QAIsOptional":
                                        poolSettings.QAIsOptional = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "QAPercent":
                                        // No range check is applied; a value such as 150 is stored
                                        // as read.
                                        poolSettings.QAPercent = xmlReader.ReadElementContentAsNullableInt32();
                                        break;

                                    default:
                                        // Unrecognised settings children are dropped with their
                                        // subtrees, so a document carrying extra settings still
                                        // reads.
                                        await xmlReader.SkipAsync();
                                        break;
                                }

                                break;

                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        // Leaves the reader after the PoolSettings end tag, ready for the next
                        // sibling.
                        xmlReader.ReadEndElement();
                        return poolSettings;

                    default:
                        // Non-element nodes between settings, such as whitespace, are passed over.
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes up to fifteen PoolSettings children, one per non-null property. The output order
        /// differs from the reader's case order; since the reader matches by name, reordering these
        /// blocks changes the XML text but not what reading it back yields.
        /// </summary>
        public async Task WritePoolSettingsAsync(PoolSettings data, XmlWriter xmlWriter)
        {
            if (data.QAIsOptional != null)
            {
                // bool.ToString produces True or False with a capital first letter, and that text
                // is what lands in the element.
                xmlWriter.WriteElementString("QAIsOptional", Namespace, data.QAIsOptional.Value.ToString());
            }

            if (data.QAPercent != null)
            {
                // QAPercent is written with current-culture integer formatting, matching how the
                // other integers in this class are written.
                xmlWriter.WriteElementString("QAPercent", Namespace, data.QAPercent.Value.ToString());
            }

            if (data.CanCorrect != null)
            {
                xmlWriter.WriteElementString("CanCorrect", Namespace, data.CanCorrect.Value.ToString());
            }

            if (data.CanChooseQALevel != null)
            {
                xmlWriter.WriteElementString("CanChooseQALevel", Namespace, data.CanChooseQALevel.Value.ToString());
            }

            if (data.CanDeliverToClient != null)
            {
                xmlWriter.WriteElementString("CanDeliverToClient", Namespace, data.CanDeliverToClient.Value.ToString());
            }

            if (data.CanViewPrior != null)
            {
                xmlWriter.WriteElementString("CanViewPrior", Namespace, data.CanViewPrior.Value.ToString());
            }

            if (data.MarkPriorAsQT != null)
            {
                xmlWriter.WriteElementString("MarkPriorAsQT", Namespace, data.MarkPriorAsQT.Value.ToString());
            }

            if (data.CanInvalidate != null)
            {
                xmlWriter.WriteElementString("CanInvalidate", Namespace, data.CanInvalidate.Value.ToString());
            }

            if (data.DefaultWorkflowOverride != null)
            {
                // The URI is turned into text with ToString and passed through
                // RemoveInvalidXmlCharacters before writing, the same treatment given to every
                // string and URI value in this class; booleans and numbers are written without it.
                xmlWriter.WriteElementString("DefaultWorkflowOverride", Namespace, data.DefaultWorkflowOverride.ToString().RemoveInvalidXmlCharacters());
            }

            if (data.AlwaysSearchForPatientRelatedArtifactsOnLoad != null)
            {
                xmlWriter.WriteElementString("AlwaysSearchForPatientRelatedArtifactsOnLoad", Namespace, data.AlwaysSearchForPatientRelatedArtifactsOnLoad.Value.ToString());
            }

            if (data.AlwaysShowSinglePatientArtifact != null)
            {
                xmlWriter.WriteElementString("AlwaysShowSinglePatientArtifact", Namespace, data.AlwaysShowSinglePatientArtifact.Value.ToString());
            }

            if (data.AlwaysShowSinglePatientRelatedArtifact != null)
            {
                xmlWriter.WriteElementString("AlwaysShowSinglePatientRelatedArtifact", Namespace, data.AlwaysShowSinglePatientRelatedArtifact.Value.ToString());
            }

            if (data.AlwaysLoadFirstPatientVisitArtifact != null)
            {
                xmlWriter.WriteElementString("AlwaysLoadFirstPatientVisitArtifact", Namespace, data.AlwaysLoadFirstPatientVisitArtifact.Value.ToString());
            }

            if (data.AlwaysShowSinglePatientArtifactFromAuthorListing != null)
            {
                xmlWriter.WriteElementString("AlwaysShowSinglePatientArtifactFromAuthorListing", Namespace, data.AlwaysShowSinglePatientArtifactFromAuthorListing.Value.ToString());
            }

            if (data.CanPrint != null)
            {
                xmlWriter.WriteElementString("CanPrint", Namespace, data.CanPrint.Value.ToString());
            }

            // Completes synchronously, as in the other Write methods.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a ProblemListCategory with three recognised children: the URI Id, the string Name
        /// and the nullable integer Order.
        /// </summary>
        public async Task<ProblemListCategory> ReadProblemListCategoryAsync(XmlReader xmlReader)
        {
            var problemListCategory = new ProblemListCategory();

            // Throws InvalidOperationException unless the reader is on a start tag after any
            // leading whitespace or comments.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            var isEmptyElement = xmlReader.IsEmptyElement;
            // Returns a category with no fields set when the wrapper is self-closing or the stream
            // ends.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return problemListCategory;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case Namespace:
                                switch (xmlReader.LocalName)
                                {
                                    case "Id":
                                        // The Id text is parsed as a URI; the reader is expected
                                        // to be past the Id element afterwards so the loop can
                                        // continue.
                                        problemListCategory.Id = xmlReader.ReadElementContentAsUri();
                                        break;

                                    case "Name":
                                        // ReadElementContentAsString returns an empty string for
                                        // an empty Name element, not null, so
                                        // WriteProblemListCategoryAsync would later write an empty
                                        // Name element instead of leaving it out.
                                        problemListCategory.Name = xmlReader.ReadElementContentAsString();
                                        break;

                                    case "Order":
                                        // A later Order child replaces an earlier one.
                                        problemListCategory.Order = xmlReader.ReadElementContentAsNullableInt32();
                                        break;

                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }

                                break;

                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        // Consumes the wrapper's end tag before returning.
                        xmlReader.ReadEndElement();
                        return problemListCategory;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Id, Name and Order children for whichever are non-null, in that order.
        /// </summary>
        public async Task WriteProblemListCategoryAsync(ProblemListCategory data, XmlWriter xmlWriter)
        {
            if (data.Id != null)
            {
                // Id is a reference value, so the null check and ToString apply to it directly,
                // without Value.
                xmlWriter.WriteElementString("Id", Namespace, data.Id.ToString().RemoveInvalidXmlCharacters());
            }

            if (data.Name != null)
            {
                // Only a null Name is omitted; an empty string still produces an element.
                xmlWriter.WriteElementString("Name", Namespace, data.Name.RemoveInvalidXmlCharacters());
            }

            if (data.Order != null)
            {
                // Order uses current-culture integer formatting.
                xmlWriter.WriteElementString("Order", Namespace, data.Order.Value.ToString());
            }

            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a Program, whose only recognised child is Name; every other child is skipped.
        /// </summary>
        public async Task<Program> ReadProgramAsync(XmlReader xmlReader)
        {
            var program = new Program();

            // The reader must be on a start tag after leading whitespace and comments, or this
            // throws.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing wrapper yields a Program with Name unset.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return program;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case Namespace:
                                switch (xmlReader.LocalName)
                                {
                                    case "Name":
                                        // ReadElementContentAsString throws XmlException if Name
                                        // contains child elements, and that exception leaves this
                                        // method unhandled; plain text and CDATA are accepted.
                                        program.Name = xmlReader.ReadElementContentAsString();
                                        break;

                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }

                                break;

                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        // Leaves the reader past the Program end tag.
                        xmlReader.ReadEndElement();
                        return program;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the Name child when it is non-null; a Program without a name produces no children
        /// at all.
        /// </summary>
        public async Task WriteProgramAsync(Program data, XmlWriter xmlWriter)
        {
            if (data.Name != null)
            {
                xmlWriter.WriteElementString("Name", Namespace, data.Name.RemoveInvalidXmlCharacters());
            }

            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a ProgramVersion: the strings Info and VersionNumber and the nullable booleans
        /// IsUpgradeAvailable and IsUpgradeRequired.
        /// </summary>
        public async Task<ProgramVersion> ReadProgramVersionAsync(XmlReader xmlReader)
        {
            var programVersion = new ProgramVersion();

            // Throws unless positioned on a start tag.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            var isEmptyElement = xmlReader.IsEmptyElement;
            // Empty or truncated input returns a version with nothing set.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return programVersion;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case Namespace:
                                switch (xmlReader.LocalName)
                                {
                                    case "Info":
                                        // Info is taken as text with no further processing.
                                        programVersion.Info = xmlReader.ReadElementContentAsString();
                                        break;

                                    case "IsUpgradeAvailable":
                                        // The upgrade flags are independent; reading one does not
                                        // alter the other.
                                        programVersion.IsUpgradeAvailable = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "IsUpgradeRequired":
                                        programVersion.IsUpgradeRequired = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "VersionNumber":
                                        // VersionNumber stays raw text: 1.2.10 is stored as that
                                        // string and not parsed or compared numerically.
                                        programVersion.VersionNumber = xmlReader.ReadElementContentAsString();
                                        break;

                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }

                                break;

                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        // Consumes the end tag so the caller continues from the following node.
                        xmlReader.ReadEndElement();
                        return programVersion;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes IsUpgradeRequired, IsUpgradeAvailable, Info and VersionNumber for whichever are
        /// non-null; the reader accepts them in any order.
        /// </summary>
        public async Task WriteProgramVersionAsync(ProgramVersion data, XmlWriter xmlWriter)
        {
            if (data.IsUpgradeRequired != null)
            {
                xmlWriter.WriteElementString("IsUpgradeRequired", Namespace, data.IsUpgradeRequired.Value.ToString());
            }

            if (data.IsUpgradeAvailable != null)
            {
                xmlWriter.WriteElementString("IsUpgradeAvailable", Namespace, data.IsUpgradeAvailable.Value.ToString());
            }

            if (data.Info != null)
            {
                // Info and VersionNumber pass through RemoveInvalidXmlCharacters before being
                // written.
                xmlWriter.WriteElementString("Info", Namespace, data.Info.RemoveInvalidXmlCharacters());
            }

            if (data.VersionNumber != null)
            {
                xmlWriter.WriteElementString("VersionNumber", Namespace, data.VersionNumber.RemoveInvalidXmlCharacters());
            }

            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a QACategory: Name and IsActive, the integers MaxErrorCount and SortOrder, and the
        /// decimal MaxErrorDeduction.
        /// </summary>
        public async Task<QACategory> ReadQACategoryAsync(XmlReader xmlReader)
        {
            var qACategory = new QACategory();

            // Same start-tag precondition as the other readers.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing QACategory element yields an object with no properties assigned.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return qACategory;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case Namespace:
                                switch (xmlReader.LocalName)
                                {
                                    case "IsActive":
                                        qACategory.IsActive = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "MaxErrorCount":
                                        // MaxErrorCount and MaxErrorDeduction are read
                                        // independently; no relation between them is checked here.
                                        qACategory.MaxErrorCount = xmlReader.ReadElementContentAsNullableInt32();
                                        break;

                                    case "MaxErrorDeduction":
                                        // The decimal is parsed by
                                        // ReadElementContentAsNullableDecimal;
                                        // WriteQACategoryAsync writes it with the invariant
                                        // culture, so the parser must accept a dot separator for
                                        // values to round-trip.
                                        qACategory.MaxErrorDeduction = xmlReader.ReadElementContentAsNullableDecimal();
                                        break;

                                    case "Name":
                                        qACategory.Name = xmlReader.ReadElementContentAsString();
                                        break;

                                    case "SortOrder":
                                        qACategory.SortOrder = xmlReader.ReadElementContentAsNullableInt32();
                                        break;

                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }

                                break;

                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        // Consumes the wrapper's end tag.
                        xmlReader.ReadEndElement();
                        return qACategory;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Name, MaxErrorCount, MaxErrorDeduction, SortOrder and IsActive for whichever are
        /// non-null.
        /// </summary>
        public async Task WriteQACategoryAsync(QACategory data, XmlWriter xmlWriter)
        {
            if (data.Name != null)
            {
                xmlWriter.WriteElementString("Name", Namespace, data.Name.RemoveInvalidXmlCharacters());
            }

            if (data.MaxErrorCount != null)
            {
                xmlWriter.WriteElementString("MaxErrorCount", Namespace, data.MaxErrorCount.Value.ToString());
            }

            if (data.MaxErrorDeduction != null)
            {
                // The invariant culture fixes the separator: 2.5 is always written as 2.5, whereas
                // current-culture formatting under a culture that uses a comma would write 2,5.
                xmlWriter.WriteElementString("MaxErrorDeduction", Namespace, data.MaxErrorDeduction.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            if (data.SortOrder != null)
            {
                // SortOrder, like the other integers, uses current-culture formatting.
                xmlWriter.WriteElementString("SortOrder", Namespace, data.SortOrder.Value.ToString());
            }

            if (data.IsActive != null)
            {
                xmlWriter.WriteElementString("IsActive", Namespace, data.IsActive.Value.ToString());
            }

            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a QAFeedbackRating: the URI QARating, the strings Comment and ErrorMarker, and the
        /// time span DictationTime.
        /// </summary>
        public async Task<QAFeedbackRating> ReadQAFeedbackRatingAsync(XmlReader xmlReader)
        {
            var qAFeedbackRating = new QAFeedbackRating();

            // Throws unless the reader is on a start tag.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            var isEmptyElement = xmlReader.IsEmptyElement;
            // An empty element returns a rating with nothing set.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return qAFeedbackRating;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case Namespace:
                                switch (xmlReader.LocalName)
                                {
                                    case "Comment":
                                        qAFeedbackRating.Comment = xmlReader.ReadElementContentAsString();
                                        break;

                                    case "DictationTime":
                                        // The duration must be in the form
                                        // ReadElementContentAsAtomTimeSpan accepts; the writer
                                        // produces it with ToAtomString.
                                        qAFeedbackRating.DictationTime = xmlReader.ReadElementContentAsAtomTimeSpan();
                                        break;

                                    case "ErrorMarker":
                                        // ErrorMarker is read as plain text, with no child
                                        // elements allowed inside it.
                                        qAFeedbackRating.ErrorMarker = xmlReader.ReadElementContentAsString();
                                        break;

                                    case "QARating":
                                        // QARating is stored as a URI reference, not resolved to a
                                        // rating object.
                                        qAFeedbackRating.QARating = xmlReader.ReadElementContentAsUri();
                                        break;

                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }

                                break;

                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        // Returns after consuming the end tag.
                        return qAFeedbackRating;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes QARating, Comment, ErrorMarker and DictationTime for whichever are non-null.
        /// </summary>
        public async Task WriteQAFeedbackRatingAsync(QAFeedbackRating data, XmlWriter xmlWriter)
        {
            if (data.QARating != null)
            {
                // The URI is written as its ToString text after character filtering.
                xmlWriter.WriteElementString("QARating", Namespace, data.QARating.ToString().RemoveInvalidXmlCharacters());
            }

            if (data.Comment != null)
            {
                xmlWriter.WriteElementString("Comment", Namespace, data.Comment.RemoveInvalidXmlCharacters());
            }

            if (data.ErrorMarker != null)
            {
                xmlWriter.WriteElementString("ErrorMarker", Namespace, data.ErrorMarker.RemoveInvalidXmlCharacters());
            }

            if (data.DictationTime != null)
            {
                // DictationTime is a nullable value, so its Value is formatted with ToAtomString.
                xmlWriter.WriteElementString("DictationTime", Namespace, data.DictationTime.Value.ToAtomString());
            }

            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a QAProgram from Name, Description and IsActive children; all other children are
        /// skipped.
        /// </summary>
        public async Task<QAProgram> ReadQAProgramAsync(XmlReader xmlReader)
        {
            var qAProgram = new QAProgram();

            // Throws unless positioned on a start tag.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing QAProgram yields an object with no fields assigned.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return qAProgram;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case Namespace:
                                switch (xmlReader.LocalName)
                                {
                                    case "Description":
                                        qAProgram.Description = xmlReader.ReadElementContentAsString();
                                        break;

                                    case "IsActive":
                                        // IsActive is nullable, so an absent element can be told
                                        // apart from an explicit false.
                                        qAProgram.IsActive = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "Name":
                                        qAProgram.Name = xmlReader.ReadElementContentAsString();
                                        break;

                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }

                                break;

                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        // Returns with the reader past the QAProgram end tag.
                        return qAProgram;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Name, Description and IsActive for whichever are non-null.
        /// </summary>
        public async Task WriteQAProgramAsync(QAProgram data, XmlWriter xmlWriter)
        {
            if (data.Name != null)
            {
                xmlWriter.WriteElementString("Name", Namespace, data.Name.RemoveInvalidXmlCharacters());
            }

            if (data.Description != null)
            {
                xmlWriter.WriteElementString("Description", Namespace, data.Description.RemoveInvalidXmlCharacters());
            }

            if (data.IsActive != null)
            {
                xmlWriter.WriteElementString("IsActive", Namespace, data.IsActive.Value.ToString());
            }

            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a QARating with six recognised children: the URI Category, the strings Description
        /// and Shortcut, IsActive, the decimal Points and the integer SortOrder.
        /// </summary>
        public async Task<QARating> ReadQARatingAsync(XmlReader xmlReader)
        {
            var qARating = new QARating();

            // Throws unless positioned on a start tag.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            var isEmptyElement = xmlReader.IsEmptyElement;
            // An empty QARating element yields an object with nothing set.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return qARating;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case Namespace:
                                switch (xmlReader.LocalName)
                                {
                                    case "Category":
                                        // Category is kept as a URI reference, not resolved to a
                                        // QACategory.
                                        qARating.Category = xmlReader.ReadElementContentAsUri();
                                        break;

                                    case "Description":
                                        qARating.Description = xmlReader.ReadElementContentAsString();
                                        break;

                                    case "IsActive":
                                        qARating.IsActive = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "Points":
                                        // Points is parsed as a decimal; the writer formats it
                                        // with the invariant culture.
                                        qARating.Points = xmlReader.ReadElementContentAsNullableDecimal();
                                        break;

                                    case "Shortcut":
                                        // Shortcut is free text; any length or content the reader
                                        // returns is kept.
                                        qARating.Shortcut = xmlReader.ReadElementContentAsString();
                                        break;

                                    case "SortOrder":
                                        qARating.SortOrder = xmlReader.ReadElementContentAsNullableInt32();
                                        break;

                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }

                                break;

                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        // Consumes the end tag and returns.
                        return qARating;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Category, Description, Points, SortOrder, IsActive and Shortcut for whichever are
        /// non-null.
        /// </summary>
        public async Task WriteQARatingAsync(QARating data, XmlWriter xmlWriter)
        {
            if (data.Category != null)
            {
                xmlWriter.WriteElementString("Category", Namespace, data.Category.ToString().RemoveInvalidXmlCharacters());
            }

            if (data.Description != null)
            {
                xmlWriter.WriteElementString("Description", Namespace, data.Description.RemoveInvalidXmlCharacters());
            }

            if (data.Points != null)
            {
                // Invariant formatting keeps the decimal separator a dot whatever the current
                // culture.
                xmlWriter.WriteElementString("Points", Namespace, data.Points.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            if (data.SortOrder != null)
            {
                xmlWriter.WriteElementString("SortOrder", Namespace, data.SortOrder.Value.ToString());
            }

            if (data.IsActive != null)
            {
                xmlWriter.WriteElementString("IsActive", Namespace, data.IsActive.Value.ToString());
            }

            if (data.Shortcut != null)
            {
                // Shortcut is filtered like the other strings before writing.
                xmlWriter.WriteElementString("Shortcut", Namespace, data.Shortcut.RemoveInvalidXmlCharacters());
            }

            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a QARatingSettings: the URI Program and the nullable booleans IsFeedbackGraded,
        /// CanChangeIsFeedbackGraded and RatingsEnabled.
        /// </summary>
        public async Task<QARatingSettings> ReadQARatingSettingsAsync(XmlReader xmlReader)
        {
            var qARatingSettings = new QARatingSettings();

            // Throws unless positioned on a start tag.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            var isEmptyElement = xmlReader.IsEmptyElement;
            // An empty element returns settings with nothing assigned.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return qARatingSettings;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.NamespaceURI)
                        {
                            case Namespace:
                                switch (xmlReader.LocalName)
                                {
                                    case "CanChangeIsFeedbackGraded":
                                        // Each flag is read as given; no combination of flags is
                                        // checked here.
                                        qARatingSettings.CanChangeIsFeedbackGraded = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "IsFeedbackGraded":
                                        qARatingSettings.IsFeedbackGraded = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    case "Program":
                                        // Program is kept as a URI reference, not resolved to a
                                        // program object.
                                        qARatingSettings.Program = xmlReader.ReadElementContentAsUri();
                                        break;

                                    case "RatingsEnabled":
                                        qARatingSettings.RatingsEnabled = xmlReader.ReadElementContentAsNullableBoolean();
                                        break;

                                    default:
                                        await xmlReader.SkipAsync();
                                        break;
                                }

                                break;

                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        // Returns with the wrapper's end tag consumed.
                        return qARatingSettings;

                    default:
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes Program, IsFeedbackGraded, CanChangeIsFeedbackGraded and RatingsEnabled for
        /// whichever are non-null.
        /// </summary>
        public async Task WriteQARatingSettingsAsync(QARatingSettings data, XmlWriter xmlWriter)
        {
            if (data.Program != null)
            {
                xmlWriter.WriteElementString("Program", Namespace, data.Program.ToString().RemoveInvalidXmlCharacters());
            }

            if (data.IsFeedbackGraded != null)
            {
                xmlWriter.WriteElementString("IsFeedbackGraded", Namespace, data.IsFeedbackGraded.Value.ToString());
            }

            if (data.CanChangeIsFeedbackGraded != null)
            {
                xmlWriter.WriteElementString("CanChangeIsFeedbackGraded", Namespace, data.CanChangeIsFeedbackGraded.Value.ToString());
            }

            if (data.RatingsEnabled != null)
            {
                xmlWriter.WriteElementString("RatingsEnabled", Namespace, data.RatingsEnabled.Value.ToString());
            }

            await Task.FromResult(0);
        }

        /// <summary>
        /// Reads a RecordingMethod, but the element's content never affects the result: the wrapper
        /// is checked and consumed, every child is skipped, and every return path gives
        /// RecordingMethod.Append.
        /// </summary>
        public async Task<RecordingMethod> ReadRecordingMethodAsync(XmlReader xmlReader)
        {
            // Nothing below assigns this variable, so this is the value returned on every path.
            var recordingMethod = RecordingMethod.Append;

            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            var isEmptyElement = xmlReader.IsEmptyElement;
            // A self-closing wrapper returns Append straight away.
            if (!xmlReader.Read() || isEmptyElement)
            {
                return recordingMethod;
            }

            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The namespace switch has only a default branch, so every child element
                        // is skipped whatever its name or namespace.
                        switch (xmlReader.NamespaceURI)
                        {
                            default:
                                await xmlReader.SkipAsync();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        // Consuming the end tag keeps the caller's reader position the same as for
                        // the other Read methods.
                        return recordingMethod;

                    default:
                        // Text content is skipped too; a RecordingMethod element that holds only
                        // text still reads as Append.
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes no children for any value, so the element the caller wraps around this call is
        /// empty, and ReadRecordingMethodAsync reads it back as Append.
        /// </summary>
        public async Task WriteRecordingMethodAsync(RecordingMethod data, XmlWriter xmlWriter)
        {
            // The data argument is never read, and the method completes synchronously.
            await Task.FromResult(0);
        }
    }
}
