/*
 * Converts Associate, Authentication, CDAOptions, Checkout, DocumentType, DocumentTypeGroup and
 * Transcription objects to and from XML child elements in the ShadowSync namespace, and provides a
 * Deserialize entry point that accepts only a Client root element. Each reader expects the reader
 * to sit on the object's wrapper start element. It fills properties from child elements in any
 * order, and it skips foreign-namespace and unknown children and returns after consuming the
 * wrapper's end tag. Each writer emits only the child elements and leaves out null or valueless
 * properties, so the caller must open and close the wrapper element around it. Warnings about use
 * of obsolete members are suppressed for the whole class.
 */
using System;
using Solridex.Core;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.ShadowSync.Model.Serializers
{
	#pragma warning disable 612
	public partial class XmlModelSerializer
	{
		/// <summary>
		/// Reads the Associate element the reader is positioned on; nested Address and Name
		/// children are delegated to the construct readers, which consume their own elements.
		/// </summary>
		public async Task<Associate> ReadAssociateAsync(XmlReader xmlReader)
		{
			var data = new Associate();
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			// Captured before Read, because after Read the reader has moved off the wrapper and
			// IsEmptyElement no longer describes it.
			var flag = xmlReader.IsEmptyElement;
			// The single & evaluates both sides, so Read always advances past the start tag. For
			// an empty element such as <Associate/>, flag is true and the method returns a new
			// Associate with every property unset, with the reader already past the element.
			if (!(xmlReader.Read() & !flag))
			{
				return data;
			}
			while (true)
			{
				var nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					// SkipAsync moves past the whole foreign element, and continue re-examines
					// whatever node is now current without an extra Read.
					if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
					{
						await xmlReader.SkipAsync();
						continue;
					}
					// Each ReadElementContentAs call consumes the child element up to and
					// including its end tag, which leaves the reader on the next sibling for the
					// next loop pass.
					var str = xmlReader.LocalName;
					switch (str)
					{
						case "Id":
							data.Id = xmlReader.ReadElementContentAsUri();
							break;
						case "AutoFax":
							data.AutoFax = xmlReader.ReadElementContentAsNullableBoolean();
							break;
						case "BusinessName":
							data.BusinessName = xmlReader.ReadElementContentAsString();
							break;
						case "Code":
							data.Code = xmlReader.ReadElementContentAsString();
							break;
						case "DeliveryType":
							data.DeliveryType = xmlReader.ReadElementContentAsUri();
							break;
						case "Email":
							data.Email = xmlReader.ReadElementContentAsString();
							break;
						case "Fax":
							data.Fax = xmlReader.ReadElementContentAsString();
							break;
						case "Greeting":
							data.Greeting = xmlReader.ReadElementContentAsString();
							break;
						case "Phone":
							data.Phone = xmlReader.ReadElementContentAsString();
							break;
						case "Specialty":
							data.Specialty = xmlReader.ReadElementContentAsString();
							break;
						case "Address":
							data.Address = await ReadAddressConstructAsync(xmlReader);
							break;
						case "Name":
							data.Name = await ReadNameConstructAsync(xmlReader);
							break;
						case "IsInformal":
							data.IsInformal = xmlReader.ReadElementContentAsNullableBoolean();
							break;
						case "IsPrimary":
							data.IsPrimary = xmlReader.ReadElementContentAsNullableBoolean();
							break;
						case "IsPCP":
							data.IsPCP = xmlReader.ReadElementContentAsNullableBoolean();
							break;
						case "AddToDB":
							data.AddToDB = xmlReader.ReadElementContentAsNullableBoolean();
							break;
						case "AssociateTypes":
							// The AssociateTypes child holds repeated Item elements, each parsed
							// as a Uri into the list.
							data.AssociateTypes = xmlReader.ReadElementContentAsList("Item", "http://solridex.com/ShadowSync", xr => xr.ReadElementContentAsUri());
							break;
						case "ReferralLocation":
							data.ReferralLocation = xmlReader.ReadElementContentAsUri();
							break;
						case "ReferralUser":
							data.ReferralUser = xmlReader.ReadElementContentAsUri();
							break;
						// Unrecognised elements in the ShadowSync namespace are skipped, so extra
						// children do not break reading.
						default:
							await xmlReader.SkipAsync();
							break;
					}
				}
				else
				{
					// The end tag reached here belongs to the Associate wrapper, because every
					// child element was consumed whole.
					if (nodeType == XmlNodeType.EndElement)
					{
						break;
					}
					// Text, whitespace, comments and other non-element nodes between children are
					// skipped.
					await xmlReader.SkipAsync();
				}
			}
			// Consumes the wrapper's end tag so the caller's reader ends up positioned after the
			// Associate element.
			xmlReader.ReadEndElement();
			return data;
		}

		/// <summary>
		/// Writes only the child elements; the caller writes the Associate start and end tags
		/// around this call.
		/// </summary>
		public async Task WriteAssociateAsync(Associate data, XmlWriter xmlWriter)
		{
			if (null != data.Id)
			{
				xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString());
			}
			// Unset nullable values produce no element, and the reader then leaves the property
			// null, so absence round-trips as null.
			if (data.AutoFax.HasValue)
			{
				xmlWriter.WriteElementString("AutoFax", "http://solridex.com/ShadowSync", data.AutoFax.ToString());
			}
			if (null != data.BusinessName)
			{
				xmlWriter.WriteElementString("BusinessName", "http://solridex.com/ShadowSync", data.BusinessName);
			}
			if (null != data.Code)
			{
				xmlWriter.WriteElementString("Code", "http://solridex.com/ShadowSync", data.Code);
			}
			if (null != data.DeliveryType)
			{
				xmlWriter.WriteElementString("DeliveryType", "http://solridex.com/ShadowSync", data.DeliveryType.ToString());
			}
			if (null != data.Email)
			{
				xmlWriter.WriteElementString("Email", "http://solridex.com/ShadowSync", data.Email);
			}
			if (null != data.Fax)
			{
				xmlWriter.WriteElementString("Fax", "http://solridex.com/ShadowSync", data.Fax);
			}
			if (null != data.Greeting)
			{
				xmlWriter.WriteElementString("Greeting", "http://solridex.com/ShadowSync", data.Greeting);
			}
			if (null != data.Phone)
			{
				xmlWriter.WriteElementString("Phone", "http://solridex.com/ShadowSync", data.Phone);
			}
			if (null != data.Specialty)
			{
				xmlWriter.WriteElementString("Specialty", "http://solridex.com/ShadowSync", data.Specialty);
			}
			// The write order differs from the read switch in places, which is harmless because
			// the reader accepts children in any order.
			if (data.IsPrimary.HasValue)
			{
				xmlWriter.WriteElementString("IsPrimary", "http://solridex.com/ShadowSync", data.IsPrimary.ToString());
			}
			if (data.IsInformal.HasValue)
			{
				xmlWriter.WriteElementString("IsInformal", "http://solridex.com/ShadowSync", data.IsInformal.ToString());
			}
			if (data.IsPCP.HasValue)
			{
				xmlWriter.WriteElementString("IsPCP", "http://solridex.com/ShadowSync", data.IsPCP.ToString());
			}
			if (data.AddToDB.HasValue)
			{
				xmlWriter.WriteElementString("AddToDB", "http://solridex.com/ShadowSync", data.AddToDB.ToString());
			}
			if (null != data.AssociateTypes)
			{
				// The list wrapper is opened here, and WriteList emits one Item child per Uri
				// inside it.
				xmlWriter.WriteStartElement("AssociateTypes", "http://solridex.com/ShadowSync");
				xmlWriter.WriteList(data.AssociateTypes, "Item", "http://solridex.com/ShadowSync", (xw, i) => xw.WriteUri(i));
				xmlWriter.WriteEndElement();
			}
			if (null != data.ReferralUser)
			{
				xmlWriter.WriteElementString("ReferralUser", "http://solridex.com/ShadowSync", data.ReferralUser.ToString());
			}
			if (null != data.ReferralLocation)
			{
				xmlWriter.WriteElementString("ReferralLocation", "http://solridex.com/ShadowSync", data.ReferralLocation.ToString());
			}
			if (null != data.Address)
			{
				// WriteAddressConstructAsync fills only the inside of the Address element opened
				// here, matching ReadAddressConstructAsync, which reads the whole element.
				xmlWriter.WriteStartElement("Address", "http://solridex.com/ShadowSync");
				await WriteAddressConstructAsync(data.Address, xmlWriter);
				xmlWriter.WriteEndElement();
			}
			if (null != data.Name)
			{
				xmlWriter.WriteStartElement("Name", "http://solridex.com/ShadowSync");
				await WriteNameConstructAsync(data.Name, xmlWriter);
				xmlWriter.WriteEndElement();
			}
			// Awaits an already completed task, so the method finishes synchronously.
			await Task.FromResult(0);
		}

		/// <summary>
		/// Reads an Authentication element; the same skip and end-tag rules as the other readers
		/// apply, but dispatch is written as an if chain with continue instead of a switch.
		/// </summary>
		public async Task<Authentication> ReadAuthenticationAsync(XmlReader xmlReader)
		{
			var data = new Authentication();
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			var flag = xmlReader.IsEmptyElement;
			if(!(xmlReader.Read() & !flag))
			{
				return data;
			}
			while (true)
			{
				var nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
					{
						await xmlReader.SkipAsync();
						continue;
					}
					var str = xmlReader.LocalName;
					var name = str;
					// Name is handled after the chain; every other known name is read and
					// continues, and anything unmatched reaches the skip below.
					if (name == null || name != "Name")
					{
						if (name != null)
						{
							if (name == "Authorizer")
							{
								data.Authorizer = xmlReader.ReadElementContentAsUri();
								continue;
							}
							if (name == "Authenticator")
							{
								data.Authenticator = xmlReader.ReadElementContentAsUri();
								continue;
							}
							if (name == "DateSigned")
							{
								data.DateSigned = xmlReader.ReadElementContentAsAtomDateTimeOffset();
								continue;
							}
							if (name == "Attestation")
							{
								var construct = new Attestation();
								// Attestation carries its type in an attribute, so the attributes
								// must be read before the element content is consumed.
								if (xmlReader.MoveToFirstAttribute())
								{
									do
									{
										// Only attributes with no namespace are considered, which
										// matches the writer emitting AttestationType without a
										// namespace.
										if (string.IsNullOrEmpty(xmlReader.NamespaceURI))
										{
											if (!(xmlReader.LocalName == "AttestationType"))
											{
												// Inside a do-while, continue jumps to the
												// MoveToNextAttribute condition, so non-matching
												// attributes are just passed over.
												continue;
											}
											// ReadAttributeValue moves onto the attribute's text
											// node, whose Value is the attribute text; failure to
											// do so is treated as malformed input.
											if (!xmlReader.ReadAttributeValue())
											{
												throw new InvalidOperationException("Could not read type attribute");
											}
											construct.Type = xmlReader.Value;
										}
									}
									while (xmlReader.MoveToNextAttribute());
									// The reader must return from the attribute to the element
									// itself before ReadElementContentAsString can be called.
									if (!xmlReader.MoveToElement())
									{
										throw new InvalidOperationException();
									}
								}
								// If the element has no attributes, the type stays unset and only
								// the text content is taken.
								construct.Content = xmlReader.ReadElementContentAsString();
								data.Attestation = construct;
								continue;
							}
						}
						// Reached for any ShadowSync-namespace element other than the five handled
						// names.
						await xmlReader.SkipAsync();
						continue;
					}
					data.Name = xmlReader.ReadElementContentAsString();
					continue;
				}
				if (nodeType == XmlNodeType.EndElement)
				{
					break;
				}
				await xmlReader.SkipAsync();
			}
			xmlReader.ReadEndElement();
			return data;
		}

		/// <summary>
		/// Writes the children of an Authentication element; the caller supplies the wrapper tags.
		/// </summary>
		public async Task WriteAuthenticationAsync(Authentication data, XmlWriter xmlWriter)
		{
			if (null != data.Name)
			{
				xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name);
			}
			if (data.Authenticator != null)
			{
				xmlWriter.WriteElementString("Authenticator", "http://solridex.com/ShadowSync", data.Authenticator.ToString());
			}
			if (data.Authorizer != null)
			{
				xmlWriter.WriteElementString("Authorizer", "http://solridex.com/ShadowSync", data.Authorizer.ToString());
			}
			if (data.DateSigned.HasValue)
			{
				// DateSigned is formatted with ToAtomDateString, which pairs with
				// ReadElementContentAsAtomDateTimeOffset on the reading side.
				xmlWriter.WriteElementString("DateSigned", "http://solridex.com/ShadowSync", data.DateSigned.Value.ToAtomDateString());
			}
			if (null != data.Attestation)
			{
				xmlWriter.WriteStartElement("Attestation", "http://solridex.com/ShadowSync");
				if (null != data.Attestation.Type)
				{
					// A null type means no attribute is written, and the reader then leaves Type
					// unset.
					xmlWriter.WriteAttributeString("AttestationType", data.Attestation.Type);
				}
				xmlWriter.WriteString(data.Attestation.Content);
				xmlWriter.WriteEndElement();
			}
			await Task.FromResult(0);
		}

		/// <summary>
		/// Reads CDAOptions: two optional integers and a list of sections.
		/// </summary>
		public async Task<CDAOptions> ReadCDAOptionsAsync(XmlReader xmlReader)
		{
			var data = new CDAOptions();
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			var flag = xmlReader.IsEmptyElement;
			if (!(xmlReader.Read() & !flag))
			{
				return data;
			}
			while (true)
			{
				var nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
					{
						await xmlReader.SkipAsync();
						continue;
					}
					var str = xmlReader.LocalName;
					switch (str)
					{
						case "Version":
							data.Version = xmlReader.ReadElementContentAsNullableInt32();
							break;
						case "MaximumDepth":
							data.MaximumDepth = xmlReader.ReadElementContentAsNullableInt32();
							break;
						case "AvailableSections":
							// Each AvailableSection child is handed in turn to
							// ReadCDASectionAsync, which consumes that element.
							data.AvailableSections = await xmlReader.ReadElementContentAsListAsync("AvailableSection", "http://solridex.com/ShadowSync", ReadCDASectionAsync);
							break;
						default:
							await xmlReader.SkipAsync();
							break;
					}
				}
				else
				{
					if (nodeType == XmlNodeType.EndElement)
					{
						break;
					}
					await xmlReader.SkipAsync();
				}
			}
			xmlReader.ReadEndElement();
			return data;
		}

		public async Task WriteCDAOptionsAsync(CDAOptions data, XmlWriter xmlWriter)
		{
			if (data.Version.HasValue)
			{
				xmlWriter.WriteElementString("Version", "http://solridex.com/ShadowSync", data.Version.ToString());
			}
			if (data.MaximumDepth.HasValue)
			{
				xmlWriter.WriteElementString("MaximumDepth", "http://solridex.com/ShadowSync", data.MaximumDepth.ToString());
			}
			if (null != data.AvailableSections)
			{
				xmlWriter.WriteStartElement("AvailableSections", "http://solridex.com/ShadowSync");
				// Each section is written inside its own AvailableSection element by
				// WriteCDASectionAsync, mirroring the read path.
				await xmlWriter.WriteListAsync(data.AvailableSections, "AvailableSection", "http://solridex.com/ShadowSync", WriteCDASectionAsync);
				xmlWriter.WriteEndElement();
			}
			await Task.FromResult(0);
		}

		/// <summary>
		/// Reads a Checkout element: a Uri list of local work items and an optional nested
		/// correction item.
		/// </summary>
		public async Task<Checkout> ReadCheckoutAsync(XmlReader xmlReader)
		{
			var data = new Checkout();
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			var flag = xmlReader.IsEmptyElement;
			if (!(xmlReader.Read() & !flag))
			{
				return data;
			}
			while (true)
			{
				var nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
					{
						await xmlReader.SkipAsync();
						continue;
					}
					var str = xmlReader.LocalName;
					switch (str)
					{
						case "LocalWorkItems":
							data.LocalWorkItems = xmlReader.ReadElementContentAsList("Item", "http://solridex.com/ShadowSync", xr => xr.ReadElementContentAsUri());
							break;
						case "CorrectionItem":
							// ReadCorrectionItemAsync receives the reader on the CorrectionItem
							// start tag and consumes through its end tag.
							data.CorrectionItem = await ReadCorrectionItemAsync(xmlReader);
							break;
						default:
							await xmlReader.SkipAsync();
							break;
					}
				}
				else
				{
					if (nodeType == XmlNodeType.EndElement)
					{
						break;
					}
					await xmlReader.SkipAsync();
				}
			}
			xmlReader.ReadEndElement();
			return data;
		}

		/// <summary>
		/// Unlike the other writers there is no trailing completed-task await; the method still
		/// finishes synchronously when both properties are null.
		/// </summary>
		public async Task WriteCheckoutAsync(Checkout data, XmlWriter xmlWriter)
		{
			if (null != data.LocalWorkItems)
			{
				xmlWriter.WriteStartElement("LocalWorkItems", "http://solridex.com/ShadowSync");
				xmlWriter.WriteList(data.LocalWorkItems, "Item", "http://solridex.com/ShadowSync", (xw, i) => xw.WriteUri(i));
				xmlWriter.WriteEndElement();
			}
			if (null != data.CorrectionItem)
			{
				xmlWriter.WriteStartElement("CorrectionItem", "http://solridex.com/ShadowSync");
				await WriteCorrectionItemAsync(data.CorrectionItem, xmlWriter);
				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Entry point for a whole document: advances to the first element and accepts it only if
		/// it is Client in the ShadowSync namespace.
		/// </summary>
		public async Task<object> DeserializeAsync(XmlReader xmlReader)
		{
			// IsStartElement moves past whitespace, comments and the XML declaration before
			// testing, so this loop only reads further when the current content node is not a
			// start element.
			while(!xmlReader.IsStartElement())
			{
				// A false ReadAsync means the input ended before any element was found.
				if(!await xmlReader.ReadAsync())
				{
					throw new InvalidOperationException("Failed to read from XmlReader");
				}
				// NodeType None after a read also means nothing readable remains.
				if(XmlNodeType.None == xmlReader.NodeType)
				{
					throw new InvalidOperationException("Failed to read from XmlReader");
				}
			}
			
			// The namespace is checked before the local name, so a Client element in another
			// namespace is reported as an unrecognised namespace.
			if("http://solridex.com/ShadowSync" != xmlReader.NamespaceURI)
			{
				throw new InvalidOperationException("Unrecognized namespace: " + xmlReader.NamespaceURI);
			}

			if("Client" != xmlReader.LocalName)
			{
				throw new InvalidOperationException("Unrecognized element: " + xmlReader.LocalName + " for namespace: " + xmlReader.NamespaceURI);
			}
			
			// The reader is left on the Client start tag, which is where ReadClientAsync requires
			// it.
			return await ReadClientAsync(xmlReader);
		}
		
		/// <summary>
		/// Reads a DocumentType element with an Id, a code and a name.
		/// </summary>
		public async Task<DocumentType> ReadDocumentTypeAsync(XmlReader xmlReader)
		{
			var data = new DocumentType();
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			var flag = xmlReader.IsEmptyElement;
			if(!(xmlReader.Read() & !flag))
			{
				return data;
			}
			while (true)
			{
				var nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
					{
						await xmlReader.SkipAsync();
						continue;
					}
					var str = xmlReader.LocalName;
					switch (str)
					{
						case "Id":
							data.Id = xmlReader.ReadElementContentAsUri();
							break;
						// The XML element is named ShortName but fills the Code property; the
						// writer maps Code back to ShortName, so the pair round-trips.
						case "ShortName":
							data.Code = xmlReader.ReadElementContentAsString();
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
					if (nodeType == XmlNodeType.EndElement)
					{
						break;
					}
					await xmlReader.SkipAsync();
				}
			}
			xmlReader.ReadEndElement();
			return data;
		}

		public async Task WriteDocumentTypeAsync(DocumentType data, XmlWriter xmlWriter)
		{
			if (null != data.Id)
			{
				xmlWriter.WriteElementString("Id", "http://solridex.com/ShadowSync", data.Id.ToString());
			}
			if (null != data.Name)
			{
				xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name);
			}
			if (null != data.Code)
			{
				// Code is written last under the ShortName element name.
				xmlWriter.WriteElementString("ShortName", "http://solridex.com/ShadowSync", data.Code);
			}
			await Task.FromResult(0);
		}

		/// <summary>
		/// Reads a group: a name plus two Uri lists, each made of Item children.
		/// </summary>
		public async Task<DocumentTypeGroup> ReadDocumentTypeGroupAsync(XmlReader xmlReader)
		{
			var data = new DocumentTypeGroup();
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			var flag = xmlReader.IsEmptyElement;
			if (!(xmlReader.Read() & !flag))
			{
				return data;
			}
			while (true)
			{
				var nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (xmlReader.NamespaceURI != "http://solridex.com/ShadowSync")
					{
						await xmlReader.SkipAsync();
						continue;
					}
					var str = xmlReader.LocalName;
					switch (str)
					{
						case "Name":
							data.Name = xmlReader.ReadElementContentAsString();
							break;
						case "DocumentTypes":
							data.DocumentTypes = xmlReader.ReadElementContentAsList("Item", "http://solridex.com/ShadowSync", xr => xr.ReadElementContentAsUri());
							break;
						case "Users":
							data.Users = xmlReader.ReadElementContentAsList("Item", "http://solridex.com/ShadowSync", xr => xr.ReadElementContentAsUri());
							break;
						default:
							await xmlReader.SkipAsync();
							break;
					}
				}
				else
				{
					if (nodeType == XmlNodeType.EndElement)
					{
						break;
					}
					await xmlReader.SkipAsync();
				}
			}
			xmlReader.ReadEndElement();
			return data;
		}

		/// <summary>
		/// Writes the group's children; each list gets its own wrapper element containing Item
		/// children.
		/// </summary>
		public async Task WriteDocumentTypeGroupAsync(DocumentTypeGroup data, XmlWriter xmlWriter)
		{
			if (null != data.Name)
			{
				xmlWriter.WriteElementString("Name", "http://solridex.com/ShadowSync", data.Name);
			}
			if (data.DocumentTypes != null)
			{
				xmlWriter.WriteStartElement("DocumentTypes", "http://solridex.com/ShadowSync");
				xmlWriter.WriteList(data.DocumentTypes, "Item", "http://solridex.com/ShadowSync", (xw, i) => xw.WriteUri(i));
				xmlWriter.WriteEndElement();
			}
			if (data.Users != null)
			{
				xmlWriter.WriteStartElement("Users", "http://solridex.com/ShadowSync");
				xmlWriter.WriteList(data.Users, "Item", "http://solridex.com/ShadowSync", (xw, i) => xw.WriteUri(i));
				xmlWriter.WriteEndElement();
			}
			await Task.FromResult(0);
		}

		/// <summary>
		/// Reads a Transcription element; unlike the other readers, it accepts children from two
		/// namespaces and consumes the end tag inside the loop.
		/// </summary>
		public async Task<Transcription> ReadTranscriptionAsync(XmlReader xmlReader)
		{
			var data = new Transcription();

			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			var flag = xmlReader.IsEmptyElement;
			if (!(xmlReader.Read() & !flag))
			{
				return data;
			}
			while (true)
			{
				var nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					// Elements are dispatched first by namespace: ShadowSync children fill most
					// properties, the LegacyUserFields namespace supplies only Data, and any other
					// namespace is skipped.
					var name = xmlReader.NamespaceURI;
					string str;
					if (name == "http://solridex.com/ShadowSync")
					{
						str = xmlReader.LocalName;
						switch (str)
						{
							case "Id":
								data.Id = xmlReader.ReadElementContentAsNullableInt32();
								break;
							case "DateDictated":
								data.DateDictated = xmlReader.ReadElementContentAsAtomDateTimeOffset();
								break;
							case "AppointmentDate":
								data.AppointmentDate = xmlReader.ReadElementContentAsAtomDateTimeOffset();
								break;
							case "User":
								// ReadClientUserAsync, ReadPatientAsync and ReadLocationAsync each
								// take the reader on the child's start tag and consume through its
								// end tag.
								data.User = await ReadClientUserAsync(xmlReader);
								break;
							case "Patient":
								data.Patient = await ReadPatientAsync(xmlReader);
								break;
							case "Location":
								data.Location = await ReadLocationAsync(xmlReader);
								break;
							case "Comment":
								data.Comment = xmlReader.ReadElementContentAsString();
								break;
							case "WorkType":
								// The WorkType child is structured like a DocumentType element, so
								// it is read with ReadDocumentTypeAsync.
								data.WorkType = await ReadDocumentTypeAsync(xmlReader);
								break;
							case "ReceiptCode":
								data.ReceiptCode = xmlReader.ReadElementContentAsString();
								break;
							case "DocumentType":
								data.DocumentType = xmlReader.ReadElementContentAsString();
								break;
							case "Folder":
								data.Folder = xmlReader.ReadElementContentAsUri();
								break;
							case "Actions":
								// Actions and Tags are lists of plain strings, while Authorizers
								// holds Uri values.
								data.Actions = xmlReader.ReadElementContentAsList("Item", "http://solridex.com/ShadowSync", (XmlReader xr) => xr.ReadElementContentAsString());
								break;
							case "Tags":
								data.Tags = xmlReader.ReadElementContentAsList("Item", "http://solridex.com/ShadowSync", (XmlReader xr) => xr.ReadElementContentAsString());
								break;
							case "Authorizers":
								data.Authorizers = xmlReader.ReadElementContentAsList("Item", "http://solridex.com/ShadowSync", xr => xr.ReadElementContentAsUri());
								break;
							case "Appends":
								data.Appends = await ReadTranscriptionAppendsAsync(xmlReader);
								break;
							case "CurrentSignature":
								// The CurrentSignature child has the Authentication layout,
								// including the optional Attestation with its type attribute.
								data.CurrentSignature = await ReadAuthenticationAsync(xmlReader);
								break;
							case "IsStat":
								data.IsStat = xmlReader.ReadElementContentAsNullableBoolean();
								break;
							case "DateArchived":
								data.DateArchived = xmlReader.ReadElementContentAsAtomDateTimeOffset();
								break;
							default:
								await xmlReader.SkipAsync();
								break;
						}
					}
					else if (name == "http://solridex.com/Transcription/LegacyUserFields")
					{
						str = xmlReader.LocalName;
						if (str == "Data")
						{
							// ReadUserFieldsConstructAsync reads the Data element from the legacy
							// namespace and consumes it.
							data.Data = await ReadUserFieldsConstructAsync(xmlReader);
						}
						else
						{
							// Other elements in the legacy namespace are ignored.
							await xmlReader.SkipAsync();
						}
					}
					else
					{
						await xmlReader.SkipAsync();
					}
				}
				else if (nodeType == XmlNodeType.EndElement)
				{
					// The wrapper's end tag is consumed here before leaving the loop, so no
					// ReadEndElement follows the loop as in the other readers.
					xmlReader.ReadEndElement();
					break;
				}
				else
				{
					await xmlReader.SkipAsync();
				}
			}
			// Also reached straight after an empty <Transcription/>, returning an object with
			// every property unset.
			return data;
		}
	}
	#pragma warning restore 612
}
