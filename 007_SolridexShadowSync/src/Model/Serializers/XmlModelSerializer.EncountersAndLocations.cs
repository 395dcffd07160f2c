/*
 * Maps encounter, location, name, notification, feedback-count, optional-variable, search and
 * password-setting objects to and from child elements in the ShadowSync XML namespace. Most Read
 * methods expect the reader on the object's start element. They walk its children in any order,
 * fill the property whose local name matches, skip everything else, and then consume the end tag
 * so the caller resumes at the next sibling. The Write methods emit only child elements; the
 * caller writes the enclosing start and end tags. Nested objects chain: Encounter reads and writes
 * its Target through the EncounterTarget methods, which use the NameConstruct methods for Name.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;
using Solridex.ShadowSync.Model;

namespace Solridex.ShadowSync.Model.Serializers
{
	public partial class XmlModelSerializer
	{
		/// <summary>
		/// Writes each set member of an EmulationPrompt as a child element. Null strings and
		/// nullable values without a value are left out entirely rather than written empty. The
		/// EmulationPromptType wrapper is written unconditionally, with its inner content supplied
		/// by WriteEmulationPromptTypeAsync.
		/// </summary>
		public async Task WriteEmulationPromptAsync(EmulationPrompt data, XmlWriter xmlWriter)
		{
			if (data.EmulationId.HasValue) { xmlWriter.WriteElementString("EmulationId", "http://solridex.com/ShadowSync", data.EmulationId.Value.ToString()); }
			if (data.EmulationPromptId.HasValue) { xmlWriter.WriteElementString("EmulationPromptId", "http://solridex.com/ShadowSync", data.EmulationPromptId.Value.ToString()); }
			if (data.Name != null) { xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name.RemoveInvalidXmlCharacters()); }
			if (data.TagName != null) { xmlWriter.WriteElementString("TagName", "http://solridex.com/ShadowSync", data.TagName.RemoveInvalidXmlCharacters()); }
			if (data.SortOrder.HasValue) { xmlWriter.WriteElementString("SortOrder", "http://solridex.com/ShadowSync", data.SortOrder.Value.ToString()); }
			// The start and end calls must stay paired around the nested call, because the nested
			// writer adds only inner content and never closes the element itself.
			xmlWriter.WriteStartElement("EmulationPromptType", "http://solridex.com/ShadowSync");
			await WriteEmulationPromptTypeAsync(data.EmulationPromptType, xmlWriter);
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// No children are mapped for EmulationPromptType. Every child node is skipped, the element
		/// is consumed through its end tag, and default(EmulationPromptType) is returned.
		/// </summary>
		public async Task<EmulationPromptType> ReadEmulationPromptTypeAsync(XmlReader xmlReader)
		{
			EmulationPromptType data = default(EmulationPromptType);
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			var isEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || isEmptyElement) { return data; }
			while (true)
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						switch (xmlReader.NamespaceURI)
						{
							default: await xmlReader.SkipAsync(); continue;
						}
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}

		public async Task WriteEmulationPromptTypeAsync(EmulationPromptType data, XmlWriter xmlWriter)
		{
			await Task.FromResult(0);
		}

		/// <summary>
		/// Builds an Encounter from the element the reader is on. Children are matched by local
		/// name only inside the ShadowSync namespace, so input order does not matter. If a child
		/// appears twice, the later value overwrites the earlier. Any child that is absent leaves
		/// its property at whatever new Encounter() sets.
		/// </summary>
		public async Task<Encounter> ReadEncounterAsync(XmlReader xmlReader)
		{
			Encounter data = new Encounter();
			// Precondition: IsStartElement first moves past whitespace, comments and processing
			// instructions, then requires a start element; otherwise this throws before anything
			// is consumed.
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			// This must be captured before Read, because Read moves the reader off the start
			// element and IsEmptyElement would then describe a different node.
			var isEmptyElement = xmlReader.IsEmptyElement;
			// For a self-closing <Encounter/>, Read steps past the tag and the blank Encounter is
			// returned at once; there is no end tag to consume. A false Read means the input
			// ended.
			if (!xmlReader.Read() || isEmptyElement) { return data; }
			// The loop runs until the parent's end tag. Each branch consumes a whole child element
			// or skips a node, so the reader moves forward on every pass.
			while (true)
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						// Elements in any other namespace fall to the default below and are
						// skipped together with their whole subtree, even if their local name
						// matches a case.
						switch (xmlReader.NamespaceURI)
						{
							case "http://solridex.com/ShadowSync":
								switch (xmlReader.LocalName)
								{
									case "AdmitDate": data.AdmitDate = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
									// ReadElementContentAsString reads the text of the child and
									// leaves the reader after that child's end tag, which is why
									// the loop can simply continue.
									case "Description": data.Description = xmlReader.ReadElementContentAsString(); break;
									case "DischargeDate": data.DischargeDate = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
									case "Id": data.Id = xmlReader.ReadElementContentAsUri(); break;
									case "Location": data.Location = xmlReader.ReadElementContentAsUri(); break;
									case "OrderNumber": data.OrderNumber = xmlReader.ReadElementContentAsString(); break;
									// Target is handed to ReadEncounterTargetAsync, which consumes
									// the Target element up to and including its end tag, so the
									// loop resumes at the next sibling.
									case "Target": data.Target = await ReadEncounterTargetAsync(xmlReader); break;
									case "Type": data.Type = xmlReader.ReadElementContentAsUri(); break;
									case "UserField1": data.UserField1 = xmlReader.ReadElementContentAsString(); break;
									case "UserField2": data.UserField2 = xmlReader.ReadElementContentAsString(); break;
									case "UserField3": data.UserField3 = xmlReader.ReadElementContentAsString(); break;
									case "UserField4": data.UserField4 = xmlReader.ReadElementContentAsString(); break;
									case "UserField5": data.UserField5 = xmlReader.ReadElementContentAsString(); break;
									// Unknown local names in the ShadowSync namespace are skipped
									// with their subtree. The continue here returns to the loop
									// head directly, just as the break-then-continue path below
									// does.
									default: await xmlReader.SkipAsync(); continue;
								}
								// Reached after a known child was read; the reader already sits on
								// the node that follows it.
								continue;
							default: await xmlReader.SkipAsync(); continue;
						}
					// This is the Encounter's own end tag. Consuming it here leaves the reader
					// after the Encounter element, where the caller expects to find the next
					// sibling.
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					// Text, whitespace, comments and other non-element nodes between children are
					// ignored. SkipAsync, like every async XmlReader call, needs a reader created
					// with XmlReaderSettings.Async set to true, otherwise it throws
					// InvalidOperationException.
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}

		/// <summary>
		/// Writes the non-null members in a fixed order: identifiers, Target, dates, then text.
		/// This differs from the alphabetical case order of the reader, which accepts any order.
		/// Example: an Encounter with only Id and AdmitDate set produces &lt;Id&gt; followed by
		/// &lt;AdmitDate&gt;, and reading that back leaves every other property at its constructor
		/// default.
		/// </summary>
		public async Task WriteEncounterAsync(Encounter data, XmlWriter xmlWriter)
		{
			// Uri members are turned into text with ToString and then passed through
			// RemoveInvalidXmlCharacters, like plain strings.
			if (null != data.Id) { xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString().RemoveInvalidXmlCharacters()); }
			if (null != data.Type) { xmlWriter.WriteElementString("Type", "http://solridex.com/ShadowSync", data.Type.ToString().RemoveInvalidXmlCharacters()); }
			if (null != data.Location) { xmlWriter.WriteElementString("Location", "http://solridex.com/ShadowSync", data.Location.ToString().RemoveInvalidXmlCharacters()); }
			// A null Target writes nothing at all. A non-null Target gets its wrapper tags here
			// and its children from WriteEncounterTargetAsync.
			if (data.Target != null)
			{
				xmlWriter.WriteStartElement("Target", "http://solridex.com/ShadowSync");
				await WriteEncounterTargetAsync(data.Target, xmlWriter);
				xmlWriter.WriteEndElement();
			}
			// The reader parses AdmitDate and DischargeDate with
			// ReadElementContentAsAtomDateTimeOffset, so ToAtomDateString and that reader must
			// stay in step.
			if (data.AdmitDate.HasValue) { xmlWriter.WriteElementString("AdmitDate", "http://solridex.com/ShadowSync", data.AdmitDate.Value.ToAtomDateString()); }
			if (data.DischargeDate.HasValue) { xmlWriter.WriteElementString("DischargeDate", "http://solridex.com/ShadowSync", data.DischargeDate.Value.ToAtomDateString()); }
			// An empty string passes the null check, so it still produces an element. Only null
			// suppresses output.
			if (data.Description != null) { xmlWriter.WriteElementString("Description", "http://solridex.com/ShadowSync", data.Description.RemoveInvalidXmlCharacters()); }
			if (data.OrderNumber != null) { xmlWriter.WriteElementString("OrderNumber", "http://solridex.com/ShadowSync", data.OrderNumber.RemoveInvalidXmlCharacters()); }
			if (data.UserField1 != null) { xmlWriter.WriteElementString("UserField1", "http://solridex.com/ShadowSync", data.UserField1.RemoveInvalidXmlCharacters()); }
			if (data.UserField2 != null) { xmlWriter.WriteElementString("UserField2", "http://solridex.com/ShadowSync", data.UserField2.RemoveInvalidXmlCharacters()); }
			if (data.UserField3 != null) { xmlWriter.WriteElementString("UserField3", "http://solridex.com/ShadowSync", data.UserField3.RemoveInvalidXmlCharacters()); }
			if (data.UserField4 != null) { xmlWriter.WriteElementString("UserField4", "http://solridex.com/ShadowSync", data.UserField4.RemoveInvalidXmlCharacters()); }
			if (data.UserField5 != null) { xmlWriter.WriteElementString("UserField5", "http://solridex.com/ShadowSync", data.UserField5.RemoveInvalidXmlCharacters()); }
		}

		/// <summary>
		/// Follows the same pattern as ReadEncounterAsync for the three search strings. Each is
		/// kept as raw text with no parsing or trimming.
		/// </summary>
		public async Task<EncounterSearch> ReadEncounterSearchAsync(XmlReader xmlReader)
		{
			EncounterSearch data = new EncounterSearch();
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			var isEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || isEmptyElement) { return data; }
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
									case "OrderNumber": data.OrderNumber = xmlReader.ReadElementContentAsString(); break;
									case "PatientId": data.PatientId = xmlReader.ReadElementContentAsString(); break;
									case "PatientName": data.PatientName = xmlReader.ReadElementContentAsString(); break;
									default: await xmlReader.SkipAsync(); continue;
								}
								continue;
							default: await xmlReader.SkipAsync(); continue;
						}
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}

		/// <summary>
		/// Null search fields are omitted. For example, a search with only PatientName set writes a
		/// single PatientName element.
		/// </summary>
		public async Task WriteEncounterSearchAsync(EncounterSearch data, XmlWriter xmlWriter)
		{
			if (data.PatientId != null) { xmlWriter.WriteElementString("PatientId", "http://solridex.com/ShadowSync", data.PatientId.RemoveInvalidXmlCharacters()); }
			if (data.PatientName != null) { xmlWriter.WriteElementString("PatientName", "http://solridex.com/ShadowSync", data.PatientName.RemoveInvalidXmlCharacters()); }
			if (data.OrderNumber != null) { xmlWriter.WriteElementString("OrderNumber", "http://solridex.com/ShadowSync", data.OrderNumber.RemoveInvalidXmlCharacters()); }
			await Task.FromResult(0);
		}

		/// <summary>
		/// ReadEncounterAsync calls this when it meets a Target child, and it also works on its
		/// own. It consumes the Target element through its end tag.
		/// </summary>
		public async Task<EncounterTarget> ReadEncounterTargetAsync(XmlReader xmlReader)
		{
			EncounterTarget data = new EncounterTarget();
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			var isEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || isEmptyElement) { return data; }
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
									case "Birthdate": data.Birthdate = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
									case "Code": data.Code = xmlReader.ReadElementContentAsString(); break;
									case "Gender": data.Gender = xmlReader.ReadElementContentAsString(); break;
									case "Id": data.Id = xmlReader.ReadElementContentAsUri(); break;
									// The whole Name subtree is handed to ReadNameConstructAsync.
									// Name therefore has to hold NameConstruct children; text
									// placed directly inside Name is skipped by that reader.
									case "Name": data.Name = await ReadNameConstructAsync(xmlReader); break;
									default: await xmlReader.SkipAsync(); continue;
								}
								continue;
							default: await xmlReader.SkipAsync(); continue;
						}
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}

		/// <summary>
		/// Runs inside the Target wrapper that WriteEncounterAsync writes. Name gets its own
		/// wrapper here before WriteNameConstructAsync adds the name parts.
		/// </summary>
		public async Task WriteEncounterTargetAsync(EncounterTarget data, XmlWriter xmlWriter)
		{
			if (null != data.Id) { xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString().RemoveInvalidXmlCharacters()); }
			if (data.Code != null) { xmlWriter.WriteElementString("Code", "http://solridex.com/ShadowSync", data.Code.RemoveInvalidXmlCharacters()); }
			if (data.Name != null)
			{
				xmlWriter.WriteStartElement("Name", "http://solridex.com/ShadowSync");
				await WriteNameConstructAsync(data.Name, xmlWriter);
				xmlWriter.WriteEndElement();
			}
			// Birthdate is formatted the same way as the encounter dates, to match
			// ReadElementContentAsAtomDateTimeOffset on the read side.
			if (data.Birthdate.HasValue) { xmlWriter.WriteElementString("Birthdate", "http://solridex.com/ShadowSync", data.Birthdate.Value.ToAtomDateString()); }
			if (data.Gender != null) { xmlWriter.WriteElementString("Gender", "http://solridex.com/ShadowSync", data.Gender.RemoveInvalidXmlCharacters()); }
		}

		/// <summary>
		/// Reads a nullable count and two timestamps. A child that is absent leaves its property at
		/// the default from new FeedbackCounts().
		/// </summary>
		public async Task<FeedbackCounts> ReadFeedbackCountsAsync(XmlReader xmlReader)
		{
			FeedbackCounts data = new FeedbackCounts();
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			var isEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || isEmptyElement) { return data; }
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
									case "FeedbackCount": data.FeedbackCount = xmlReader.ReadElementContentAsNullableInt32(); break;
									case "LastChecked": data.LastChecked = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
									case "NewestItemDate": data.NewestItemDate = xmlReader.ReadElementContentAsAtomDateTimeOffset(); break;
									default: await xmlReader.SkipAsync(); continue;
								}
								continue;
							default: await xmlReader.SkipAsync(); continue;
						}
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}

		/// <summary>
		/// Writes LastChecked, FeedbackCount and NewestItemDate in that order, each only when it
		/// has a value. A count of 0 still has a value and is written as
		/// &lt;FeedbackCount&gt;0&lt;/FeedbackCount&gt;, while a null count is omitted.
		/// </summary>
		public async Task WriteFeedbackCountsAsync(FeedbackCounts data, XmlWriter xmlWriter)
		{
			if (data.LastChecked.HasValue) { xmlWriter.WriteElementString("LastChecked", "http://solridex.com/ShadowSync", data.LastChecked.Value.ToAtomDateString()); }
			if (data.FeedbackCount.HasValue) { xmlWriter.WriteElementString("FeedbackCount", "http://solridex.com/ShadowSync", data.FeedbackCount.Value.ToString()); }
			if (data.NewestItemDate.HasValue) { xmlWriter.WriteElementString("NewestItemDate", "http://solridex.com/ShadowSync", data.NewestItemDate.Value.ToAtomDateString()); }
			await Task.FromResult(0);
		}

		/// <summary>
		/// A Location carries a Uri Id and a numeric LocationId as separate children. They are
		/// filled independently, and neither one is derived from the other.
		/// </summary>
		public async Task<Location> ReadLocationAsync(XmlReader xmlReader)
		{
			Location data = new Location();
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			var isEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || isEmptyElement) { return data; }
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
									case "ClientCode": data.ClientCode = xmlReader.ReadElementContentAsString(); break;
									case "Code": data.Code = xmlReader.ReadElementContentAsString(); break;
									case "DictationId": data.DictationId = xmlReader.ReadElementContentAsString(); break;
									case "Id": data.Id = xmlReader.ReadElementContentAsUri(); break;
									case "InTouchId": data.InTouchId = xmlReader.ReadElementContentAsString(); break;
									case "LocationId": data.LocationId = xmlReader.ReadElementContentAsNullableInt32(); break;
									case "Name": data.Name = xmlReader.ReadElementContentAsString(); break;
									default: await xmlReader.SkipAsync(); continue;
								}
								continue;
							default: await xmlReader.SkipAsync(); continue;
						}
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}

		/// <summary>
		/// A LocationId of 7 is written as &lt;LocationId&gt;7&lt;/LocationId&gt; through the
		/// number's ToString. The string identifiers are passed through RemoveInvalidXmlCharacters
		/// first.
		/// </summary>
		public async Task WriteLocationAsync(Location data, XmlWriter xmlWriter)
		{
			if (null != data.Id) { xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString().RemoveInvalidXmlCharacters()); }
			if (data.Name != null) { xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name.RemoveInvalidXmlCharacters()); }
			if (data.Code != null) { xmlWriter.WriteElementString("Code", "http://solridex.com/ShadowSync", data.Code.RemoveInvalidXmlCharacters()); }
			if (data.LocationId.HasValue) { xmlWriter.WriteElementString("LocationId", "http://solridex.com/ShadowSync", data.LocationId.Value.ToString()); }
			if (data.DictationId != null) { xmlWriter.WriteElementString("DictationId", "http://solridex.com/ShadowSync", data.DictationId.RemoveInvalidXmlCharacters()); }
			if (data.ClientCode != null) { xmlWriter.WriteElementString("ClientCode", "http://solridex.com/ShadowSync", data.ClientCode.RemoveInvalidXmlCharacters()); }
			if (data.InTouchId != null) { xmlWriter.WriteElementString("InTouchId", "http://solridex.com/ShadowSync", data.InTouchId.RemoveInvalidXmlCharacters()); }
			await Task.FromResult(0);
		}

		/// <summary>
		/// Reads three plain-text members. A child that is absent leaves its property at the
		/// default from new LocationResource().
		/// </summary>
		public async Task<LocationResource> ReadLocationResourceAsync(XmlReader xmlReader)
		{
			LocationResource data = new LocationResource();
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			var isEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || isEmptyElement) { return data; }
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
									case "Code": data.Code = xmlReader.ReadElementContentAsString(); break;
									case "Description": data.Description = xmlReader.ReadElementContentAsString(); break;
									case "Name": data.Name = xmlReader.ReadElementContentAsString(); break;
									default: await xmlReader.SkipAsync(); continue;
								}
								continue;
							default: await xmlReader.SkipAsync(); continue;
						}
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}

		/// <summary>
		/// Writes Code, Name and Description in that order, skipping any that are null.
		/// </summary>
		public async Task WriteLocationResourceAsync(LocationResource data, XmlWriter xmlWriter)
		{
			if (data.Code != null) { xmlWriter.WriteElementString("Code", "http://solridex.com/ShadowSync", data.Code.RemoveInvalidXmlCharacters()); }
			if (data.Name != null) { xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name.RemoveInvalidXmlCharacters()); }
			if (data.Description != null) { xmlWriter.WriteElementString("Description", "http://solridex.com/ShadowSync", data.Description.RemoveInvalidXmlCharacters()); }
			await Task.FromResult(0);
		}

		/// <summary>
		/// Reads the name parts and the UseCommaBeforeSuffix flag. FullName is read as a separate
		/// child and is not built from the parts here.
		/// </summary>
		public async Task<NameConstruct> ReadNameConstructAsync(XmlReader xmlReader)
		{
			NameConstruct data = new NameConstruct();
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			var isEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || isEmptyElement) { return data; }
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
									case "First": data.First = xmlReader.ReadElementContentAsString(); break;
									case "FullName": data.FullName = xmlReader.ReadElementContentAsString(); break;
									case "Last": data.Last = xmlReader.ReadElementContentAsString(); break;
									case "Middle": data.Middle = xmlReader.ReadElementContentAsString(); break;
									case "Prefix": data.Prefix = xmlReader.ReadElementContentAsString(); break;
									case "Suffix": data.Suffix = xmlReader.ReadElementContentAsString(); break;
									// The flag is parsed by the nullable Boolean helper; when the
									// child is absent, the property keeps its constructor default.
									case "UseCommaBeforeSuffix": data.UseCommaBeforeSuffix = xmlReader.ReadElementContentAsNullableBoolean(); break;
									default: await xmlReader.SkipAsync(); continue;
								}
								continue;
							default: await xmlReader.SkipAsync(); continue;
						}
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}

		/// <summary>
		/// Writes FullName first, then First, Middle, Last, Prefix and Suffix, then the flag. Each
		/// is skipped when null or without a value.
		/// </summary>
		public async Task WriteNameConstructAsync(NameConstruct data, XmlWriter xmlWriter)
		{
			if (data.FullName != null) { xmlWriter.WriteElementString("FullName", "http://solridex.com/ShadowSync", data.FullName.RemoveInvalidXmlCharacters()); }
			if (data.First != null) { xmlWriter.WriteElementString("First", "http://solridex.com/ShadowSync", data.First.RemoveInvalidXmlCharacters()); }
			if (data.Middle != null) { xmlWriter.WriteElementString("Middle", "http://solridex.com/ShadowSync", data.Middle.RemoveInvalidXmlCharacters()); }
			if (data.Last != null) { xmlWriter.WriteElementString("Last", "http://solridex.com/ShadowSync", data.Last.RemoveInvalidXmlCharacters()); }
			if (data.Prefix != null) { xmlWriter.WriteElementString("Prefix", "http://solridex.com/ShadowSync", data.Prefix.RemoveInvalidXmlCharacters()); }
			if (data.Suffix != null) { xmlWriter.WriteElementString("Suffix", "http://solridex.com/ShadowSync", data.Suffix.RemoveInvalidXmlCharacters()); }
			// bool.ToString writes the flag as True or False; ReadElementContentAsNullableBoolean
			// on the read side has to accept that form.
			if (data.UseCommaBeforeSuffix.HasValue) { xmlWriter.WriteElementString("UseCommaBeforeSuffix", "http://solridex.com/ShadowSync", data.UseCommaBeforeSuffix.Value.ToString()); }
			await Task.FromResult(0);
		}

		/// <summary>
		/// Source and Type are read as Uri values and Message as plain text. Children may appear in
		/// any order.
		/// </summary>
		public async Task<Notification> ReadNotificationAsync(XmlReader xmlReader)
		{
			Notification data = new Notification();
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			var isEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || isEmptyElement) { return data; }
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
									case "Message": data.Message = xmlReader.ReadElementContentAsString(); break;
									case "Source": data.Source = xmlReader.ReadElementContentAsUri(); break;
									case "Type": data.Type = xmlReader.ReadElementContentAsUri(); break;
									default: await xmlReader.SkipAsync(); continue;
								}
								continue;
							default: await xmlReader.SkipAsync(); continue;
						}
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}

		/// <summary>
		/// Writes Source, Type and then Message, skipping any that are null. The two Uri members
		/// are turned into text with ToString before being filtered.
		/// </summary>
		public async Task WriteNotificationAsync(Notification data, XmlWriter xmlWriter)
		{
			if (null != data.Source) { xmlWriter.WriteElementString("Source", "http://solridex.com/ShadowSync", data.Source.ToString().RemoveInvalidXmlCharacters()); }
			if (null != data.Type) { xmlWriter.WriteElementString("Type", "http://solridex.com/ShadowSync", data.Type.ToString().RemoveInvalidXmlCharacters()); }
			if (data.Message != null) { xmlWriter.WriteElementString("Message", "http://solridex.com/ShadowSync", data.Message.RemoveInvalidXmlCharacters()); }
			await Task.FromResult(0);
		}

		/// <summary>
		/// Reads a name/value pair of strings. Neither child is required, so a lone &lt;Value&gt;
		/// gives a variable whose Name stays at its constructor default.
		/// </summary>
		public async Task<OptionalVariable> ReadOptionalVariableAsync(XmlReader xmlReader)
		{
			OptionalVariable data = new OptionalVariable();
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			var isEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || isEmptyElement) { return data; }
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
									case "Name": data.Name = xmlReader.ReadElementContentAsString(); break;
									case "Value": data.Value = xmlReader.ReadElementContentAsString(); break;
									default: await xmlReader.SkipAsync(); continue;
								}
								continue;
							default: await xmlReader.SkipAsync(); continue;
						}
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}

		/// <summary>
		/// Writes Name before Value, each only when it is not null.
		/// </summary>
		public async Task WriteOptionalVariableAsync(OptionalVariable data, XmlWriter xmlWriter)
		{
			if (data.Name != null) { xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name.RemoveInvalidXmlCharacters()); }
			if (data.Value != null) { xmlWriter.WriteElementString("Value", "http://solridex.com/ShadowSync", data.Value.RemoveInvalidXmlCharacters()); }
			await Task.FromResult(0);
		}

		/// <summary>
		/// Reads nullable numeric limits and nullable Require and IsCaseSensitive flags, parsed by
		/// the nullable Int32 and Boolean helpers. Any child that is absent leaves its property at
		/// the default from new PasswordComplexitySettings().
		/// </summary>
		public async Task<PasswordComplexitySettings> ReadPasswordComplexitySettingsAsync(XmlReader xmlReader)
		{
			PasswordComplexitySettings data = new PasswordComplexitySettings();
			if (!xmlReader.IsStartElement()) { throw new InvalidOperationException(); }
			var isEmptyElement = xmlReader.IsEmptyElement;
			if (!xmlReader.Read() || isEmptyElement) { return data; }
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
									// Children may arrive in any order. A repeated child
									// overwrites the earlier value, and an unrecognised child is
									// skipped without raising an error.
									case "HistoryCount": data.HistoryCount = xmlReader.ReadElementContentAsNullableInt32(); break;
									case "IsCaseSensitive": data.IsCaseSensitive = xmlReader.ReadElementContentAsNullableBoolean(); break;
									case "MinimumLength": data.MinimumLength = xmlReader.ReadElementContentAsNullableInt32(); break;
									case "PatternLength": data.PatternLength = xmlReader.ReadElementContentAsNullableInt32(); break;
									case "RequireLowerCase": data.RequireLowerCase = xmlReader.ReadElementContentAsNullableBoolean(); break;
									case "RequireNumerical": data.RequireNumerical = xmlReader.ReadElementContentAsNullableBoolean(); break;
									case "RequireSpecial": data.RequireSpecial = xmlReader.ReadElementContentAsNullableBoolean(); break;
									case "RequireUpperCase": data.RequireUpperCase = xmlReader.ReadElementContentAsNullableBoolean(); break;
									case "UsernamePatternLength": data.UsernamePatternLength = xmlReader.ReadElementContentAsNullableInt32(); break;
									default: await xmlReader.SkipAsync(); continue;
								}
								continue;
							default: await xmlReader.SkipAsync(); continue;
						}
					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return data;
						}
					default:
						await xmlReader.SkipAsync(); continue;
				}
			}
		}
	}
}
