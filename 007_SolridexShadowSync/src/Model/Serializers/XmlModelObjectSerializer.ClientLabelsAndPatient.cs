/*
 * Reads and writes XML for three model types, namely client label strings, a patient record and
 * password rules, through explicit IXmlSerializer implementations on one shared serializer class.
 * Each SerializeAsync expects the caller to have opened the element already: it declares the
 * needed namespace prefix on that open tag, writes one child element per non-null property in a
 * fixed order, then closes the element with WriteEndElement. Each DeserializeAsync starts on that
 * element's start tag, fills a new object from known children in any order, skips everything else
 * and returns after consuming the matching end tag. Patient nests other serializers in the same
 * open-then-delegate pattern.
 */
using System.Threading.Tasks;
using System.Xml;
using System;

using Solridex.Core;

using Solridex.ShadowSync;

namespace Solridex.ShadowSync.Model.Serializers
{
	public partial class XmlModelObjectSerializer : IXmlSerializer<ClientLabels>, IXmlSerializer<Patient>, IXmlSerializer<PasswordComplexitySettings>
	{
		/// <summary>
		/// Writes the ClientLabels content into an element the caller has already started, and
		/// closes that element at the end. If no element is open, the final WriteEndElement has
		/// nothing to close and the writer throws.
		/// </summary>
		async Task IXmlSerializer<ClientLabels>.SerializeAsync(ClientLabels element, XmlWriter xmlWriter)
		{
			// The xmlns attribute can only be written while the start tag is still open, so this
			// check runs before any child element. When an outer element already declared the
			// namespace, LookupPrefix finds it and no duplicate declaration is written.
			if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
			{
				xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
			}

			// Null properties are left out rather than written empty, so reading the output back
			// yields null for them again. An empty string still produces an empty element and
			// comes back as an empty string.
			if (element.Encounter != null)
			{
				// The written text is whatever RemoveInvalidXmlCharacters returns, not the raw
				// property value, and that result is what a later read gets back.
				xmlWriter.WriteElementString("Encounter", NAMESPACE_ShadowSync, element.Encounter.RemoveInvalidXmlCharacters());
			}

			if (element.AppointmentDate != null)
			{
				xmlWriter.WriteElementString("AppointmentDate", NAMESPACE_ShadowSync, element.AppointmentDate.RemoveInvalidXmlCharacters());
			}

			if (element.Birthdate != null)
			{
				xmlWriter.WriteElementString("Birthdate", NAMESPACE_ShadowSync, element.Birthdate.RemoveInvalidXmlCharacters());
			}

			if (element.Dictator != null)
			{
				xmlWriter.WriteElementString("Dictator", NAMESPACE_ShadowSync, element.Dictator.RemoveInvalidXmlCharacters());
			}

			if (element.Gender != null)
			{
				xmlWriter.WriteElementString("Gender", NAMESPACE_ShadowSync, element.Gender.RemoveInvalidXmlCharacters());
			}

			if (element.OrderNumber != null)
			{
				xmlWriter.WriteElementString("OrderNumber", NAMESPACE_ShadowSync, element.OrderNumber.RemoveInvalidXmlCharacters());
			}

			if (element.PatientId != null)
			{
				xmlWriter.WriteElementString("PatientId", NAMESPACE_ShadowSync, element.PatientId.RemoveInvalidXmlCharacters());
			}

			if (element.PatientName != null)
			{
				xmlWriter.WriteElementString("PatientName", NAMESPACE_ShadowSync, element.PatientName.RemoveInvalidXmlCharacters());
			}

			if (element.UserField1 != null)
			{
				xmlWriter.WriteElementString("UserField1", NAMESPACE_ShadowSync, element.UserField1.RemoveInvalidXmlCharacters());
			}

			if (element.UserField2 != null)
			{
				xmlWriter.WriteElementString("UserField2", NAMESPACE_ShadowSync, element.UserField2.RemoveInvalidXmlCharacters());
			}

			if (element.UserField3 != null)
			{
				xmlWriter.WriteElementString("UserField3", NAMESPACE_ShadowSync, element.UserField3.RemoveInvalidXmlCharacters());
			}

			if (element.UserField4 != null)
			{
				xmlWriter.WriteElementString("UserField4", NAMESPACE_ShadowSync, element.UserField4.RemoveInvalidXmlCharacters());
			}

			if (element.UserField5 != null)
			{
				xmlWriter.WriteElementString("UserField5", NAMESPACE_ShadowSync, element.UserField5.RemoveInvalidXmlCharacters());
			}

			if (element.PatientLetter != null)
			{
				xmlWriter.WriteElementString("PatientLetter", NAMESPACE_ShadowSync, element.PatientLetter.RemoveInvalidXmlCharacters());
			}

			if (element.Patient != null)
			{
				xmlWriter.WriteElementString("Patient", NAMESPACE_ShadowSync, element.Patient.RemoveInvalidXmlCharacters());
			}

			if (element.Patients != null)
			{
				xmlWriter.WriteElementString("Patients", NAMESPACE_ShadowSync, element.Patients.RemoveInvalidXmlCharacters());
			}

			if (element.AccountNumber != null)
			{
				xmlWriter.WriteElementString("AccountNumber", NAMESPACE_ShadowSync, element.AccountNumber.RemoveInvalidXmlCharacters());
			}

			if (element.AdmitDate != null)
			{
				xmlWriter.WriteElementString("AdmitDate", NAMESPACE_ShadowSync, element.AdmitDate.RemoveInvalidXmlCharacters());
			}

			if (element.DischargeDate != null)
			{
				xmlWriter.WriteElementString("DischargeDate", NAMESPACE_ShadowSync, element.DischargeDate.RemoveInvalidXmlCharacters());
			}

			if (element.PatientClass != null)
			{
				xmlWriter.WriteElementString("PatientClass", NAMESPACE_ShadowSync, element.PatientClass.RemoveInvalidXmlCharacters());
			}

			if (element.PatientType != null)
			{
				xmlWriter.WriteElementString("PatientType", NAMESPACE_ShadowSync, element.PatientType.RemoveInvalidXmlCharacters());
			}

			if (element.Floor != null)
			{
				xmlWriter.WriteElementString("Floor", NAMESPACE_ShadowSync, element.Floor.RemoveInvalidXmlCharacters());
			}

			if (element.Bed != null)
			{
				xmlWriter.WriteElementString("Bed", NAMESPACE_ShadowSync, element.Bed.RemoveInvalidXmlCharacters());
			}

			if (element.Orders != null)
			{
				xmlWriter.WriteElementString("Orders", NAMESPACE_ShadowSync, element.Orders.RemoveInvalidXmlCharacters());
			}

			if (element.OrdersOrderNumber != null)
			{
				xmlWriter.WriteElementString("OrdersOrderNumber", NAMESPACE_ShadowSync, element.OrdersOrderNumber.RemoveInvalidXmlCharacters());
			}

			if (element.OrderDescription != null)
			{
				xmlWriter.WriteElementString("OrderDescription", NAMESPACE_ShadowSync, element.OrderDescription.RemoveInvalidXmlCharacters());
			}

			if (element.Appointments != null)
			{
				xmlWriter.WriteElementString("Appointments", NAMESPACE_ShadowSync, element.Appointments.RemoveInvalidXmlCharacters());
			}

			if (element.Appointment != null)
			{
				xmlWriter.WriteElementString("Appointment", NAMESPACE_ShadowSync, element.Appointment.RemoveInvalidXmlCharacters());
			}

			if (element.Order != null)
			{
				xmlWriter.WriteElementString("Order", NAMESPACE_ShadowSync, element.Order.RemoveInvalidXmlCharacters());
			}

			// Closes the element the caller opened, so the caller must not write its own end tag
			// for it.
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Expects the reader on the wrapper element's start tag, or before it across whitespace
		/// and comments. It leaves the reader just past the matching end tag.
		/// </summary>
		async Task<ClientLabels> IXmlSerializer<ClientLabels>.DeserializeAsync(XmlReader xmlReader)
		{
			var element = new ClientLabels();

			// IsStartElement first moves past whitespace, comments and processing instructions,
			// then checks for a start tag. Anything else, such as an end tag or text, is rejected
			// with InvalidOperationException.
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}

			// This is captured before Read because after Read the reader sits on the next node and
			// IsEmptyElement no longer describes the wrapper. For a self-closing wrapper, Read
			// already consumes the whole element, so there is no end tag to wait for.
			var isEmptyElement = xmlReader.IsEmptyElement;

			// Read returning false means the input ended right after the start tag. In both cases
			// an object with every property null is returned.
			if (!xmlReader.Read() || isEmptyElement)
			{
				return element;
			}

			// Every branch either consumes at least one node or returns, so the loop always moves
			// forward. Each continue inside the switch jumps back to this loop. Element order in
			// the input does not matter, and a repeated child name overwrites the earlier value.
			while (true)
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						{
							// Children from other namespaces are not taken as properties, even
							// when their local name matches; they fall through to the skip below.
							if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
							{
								switch (xmlReader.LocalName)
								{
									case "Encounter":
										// ReadElementContentAsString consumes the whole child,
										// start tag through end tag, and leaves the reader on the
										// following node. A child that itself contains elements
										// makes it throw XmlException.
										element.Encounter = xmlReader.ReadElementContentAsString();
										continue;
									case "AppointmentDate":
										element.AppointmentDate = xmlReader.ReadElementContentAsString();
										continue;
									case "Birthdate":
										element.Birthdate = xmlReader.ReadElementContentAsString();
										continue;
									case "Dictator":
										element.Dictator = xmlReader.ReadElementContentAsString();
										continue;
									case "Gender":
										element.Gender = xmlReader.ReadElementContentAsString();
										continue;
									case "OrderNumber":
										element.OrderNumber = xmlReader.ReadElementContentAsString();
										continue;
									case "PatientId":
										element.PatientId = xmlReader.ReadElementContentAsString();
										continue;
									case "PatientName":
										element.PatientName = xmlReader.ReadElementContentAsString();
										continue;
									case "UserField1":
										element.UserField1 = xmlReader.ReadElementContentAsString();
										continue;
									case "UserField2":
										element.UserField2 = xmlReader.ReadElementContentAsString();
										continue;
									case "UserField3":
										element.UserField3 = xmlReader.ReadElementContentAsString();
										continue;
									case "UserField4":
										element.UserField4 = xmlReader.ReadElementContentAsString();
										continue;
									case "UserField5":
										element.UserField5 = xmlReader.ReadElementContentAsString();
										continue;
									case "PatientLetter":
										element.PatientLetter = xmlReader.ReadElementContentAsString();
										continue;
									case "Patient":
										element.Patient = xmlReader.ReadElementContentAsString();
										continue;
									case "Patients":
										element.Patients = xmlReader.ReadElementContentAsString();
										continue;
									case "AccountNumber":
										element.AccountNumber = xmlReader.ReadElementContentAsString();
										continue;
									case "AdmitDate":
										element.AdmitDate = xmlReader.ReadElementContentAsString();
										continue;
									case "DischargeDate":
										element.DischargeDate = xmlReader.ReadElementContentAsString();
										continue;
									case "PatientClass":
										element.PatientClass = xmlReader.ReadElementContentAsString();
										continue;
									case "PatientType":
										element.PatientType = xmlReader.ReadElementContentAsString();
										continue;
									case "Floor":
										element.Floor = xmlReader.ReadElementContentAsString();
										continue;
									case "Bed":
										element.Bed = xmlReader.ReadElementContentAsString();
										continue;
									case "Orders":
										element.Orders = xmlReader.ReadElementContentAsString();
										continue;
									case "OrdersOrderNumber":
										element.OrdersOrderNumber = xmlReader.ReadElementContentAsString();
										continue;
									case "OrderDescription":
										element.OrderDescription = xmlReader.ReadElementContentAsString();
										continue;
									case "Appointments":
										element.Appointments = xmlReader.ReadElementContentAsString();
										continue;
									case "Appointment":
										element.Appointment = xmlReader.ReadElementContentAsString();
										continue;
									case "Order":
										element.Order = xmlReader.ReadElementContentAsString();
										continue;
								}
							}

							// Unknown children are skipped whole, descendants included, so
							// unexpected elements do not stop the read.
							await xmlReader.SkipAsync();
							continue;
						}

					case XmlNodeType.EndElement:
						{
							// The only end tag reached at this level is the wrapper's own, because
							// every child was consumed whole above. ReadEndElement moves past it,
							// so the caller continues on the next sibling.
							xmlReader.ReadEndElement();
							return element;
						}

					default:
						{
							// Text, whitespace, comments and similar nodes between children are
							// ignored. Skip on a non-element node just advances by one node.
							await xmlReader.SkipAsync();
							continue;
						}
				}
			}
		}

		/// <summary>
		/// Declares both namespaces on the caller's open tag up front. Data is written in the
		/// UserFields namespace, and the declaration has to come before any child is written.
		/// </summary>
		async Task IXmlSerializer<Patient>.SerializeAsync(Patient element, XmlWriter xmlWriter)
		{
			if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
			{
				xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
			}

			if (xmlWriter.LookupPrefix(NAMESPACE_UserFields) == null)
			{
				xmlWriter.WriteAttributeString("xmlns", "UserFields", null, NAMESPACE_UserFields);
			}

			// Id is written as its string form and is read back with ReadElementContentAsUri.
			if (null != element.Id)
			{
				xmlWriter.WriteElementString("Id", NAMESPACE_ShadowSync, element.Id.ToString().RemoveInvalidXmlCharacters());
			}

			if (element.Code != null)
			{
				xmlWriter.WriteElementString("Code", NAMESPACE_ShadowSync, element.Code.RemoveInvalidXmlCharacters());
			}

			if (element.Name != null)
			{
				// Complex members follow a different pattern from the string fields. The child
				// start tag is opened here, and the nested serializer writes its content and
				// closes it with its own WriteEndElement, just as this method closes the element
				// its own caller opened.
				xmlWriter.WriteStartElement("Name", NAMESPACE_ShadowSync);
				await ((IXmlSerializer<NameConstruct>)this).SerializeAsync(element.Name, xmlWriter);
			}

			// Birthdate and AppointmentDate are written only when they have a value. Their text
			// comes from legacyRfc3339Serializer, which receives the still-open element in the
			// same way as the nested model serializers.
			if (element.Birthdate.HasValue)
			{
				xmlWriter.WriteStartElement("Birthdate", NAMESPACE_ShadowSync);
				await legacyRfc3339Serializer.SerializeAsync(element.Birthdate, xmlWriter);
			}

			if (element.Gender != null)
			{
				xmlWriter.WriteElementString("Gender", NAMESPACE_ShadowSync, element.Gender.RemoveInvalidXmlCharacters());
			}

			if (element.HomePhone != null)
			{
				xmlWriter.WriteElementString("HomePhone", NAMESPACE_ShadowSync, element.HomePhone.RemoveInvalidXmlCharacters());
			}

			if (element.WorkPhone != null)
			{
				xmlWriter.WriteElementString("WorkPhone", NAMESPACE_ShadowSync, element.WorkPhone.RemoveInvalidXmlCharacters());
			}

			if (element.Company != null)
			{
				xmlWriter.WriteElementString("Company", NAMESPACE_ShadowSync, element.Company.RemoveInvalidXmlCharacters());
			}

			if (element.AppointmentDate.HasValue)
			{
				xmlWriter.WriteStartElement("AppointmentDate", NAMESPACE_ShadowSync);
				await legacyRfc3339Serializer.SerializeAsync(element.AppointmentDate, xmlWriter);
			}

			if (element.Address != null)
			{
				xmlWriter.WriteStartElement("Address", NAMESPACE_ShadowSync);
				await ((IXmlSerializer<AddressConstruct>)this).SerializeAsync(element.Address, xmlWriter);
			}

			if (element.Location != null)
			{
				xmlWriter.WriteStartElement("Location", NAMESPACE_ShadowSync);
				await ((IXmlSerializer<Location>)this).SerializeAsync(element.Location, xmlWriter);
			}

			if (element.Data != null)
			{
				// Data is the only child in the UserFields namespace, and the reader looks for it
				// there and nowhere else.
				xmlWriter.WriteStartElement("Data", NAMESPACE_UserFields);
				await ((IXmlSerializer<UserFieldsConstruct>)this).SerializeAsync(element.Data, xmlWriter);
			}
            if (element.AddToDB != null)
            {
                // AddToDB is written after Data, so it is the last child. The reader does not
                // depend on this order.
                xmlWriter.WriteElementString("AddToDB", NAMESPACE_ShadowSync, element.AddToDB.Value.ToString());
            }
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Uses the same start check, empty-element handling and end-tag handling as the
		/// ClientLabels reader. It dispatches first on namespace and then on local name.
		/// </summary>
		async Task<Patient> IXmlSerializer<Patient>.DeserializeAsync(XmlReader xmlReader)
		{
			var element = new Patient();

			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}

			var isEmptyElement = xmlReader.IsEmptyElement;

			if (!xmlReader.Read() || isEmptyElement)
			{
				return element;
			}

			while (true)
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						{
							// A switch on NamespaceURI requires both namespace names to be
							// constants. A namespace matching neither case leaves the switch and
							// reaches the skip after it.
							switch (xmlReader.NamespaceURI)
							{
								case NAMESPACE_ShadowSync:
									switch (xmlReader.LocalName)
									{
										case "Id":
											element.Id = xmlReader.ReadElementContentAsUri();
											continue;
										case "Code":
											element.Code = xmlReader.ReadElementContentAsString();
											continue;
										case "Name":
											// Nested readers get the reader on the child's start
											// tag and return after consuming its end tag, so the
											// loop resumes on the next sibling without extra
											// reads.
											element.Name = await ((IXmlSerializer<NameConstruct>)this).DeserializeAsync(xmlReader);
											continue;
										case "Birthdate":
											// Date text is parsed by legacyRfc3339Serializer, so
											// what it accepts, and what it yields for empty
											// content, is decided there.
											element.Birthdate = await legacyRfc3339Serializer.DeserializeAsync(xmlReader);
											continue;
										case "Gender":
											element.Gender = xmlReader.ReadElementContentAsString();
											continue;
										case "HomePhone":
											element.HomePhone = xmlReader.ReadElementContentAsString();
											continue;
										case "WorkPhone":
											element.WorkPhone = xmlReader.ReadElementContentAsString();
											continue;
										case "Company":
											element.Company = xmlReader.ReadElementContentAsString();
											continue;
										case "AppointmentDate":
											element.AppointmentDate = await legacyRfc3339Serializer.DeserializeAsync(xmlReader);
											continue;
										case "Address":
											element.Address = await ((IXmlSerializer<AddressConstruct>)this).DeserializeAsync(xmlReader);
											continue;
										case "Location":
											element.Location = await ((IXmlSerializer<Location>)this).DeserializeAsync(xmlReader);
											continue;
                                        case "AddToDB":
                                            element.AddToDB = xmlReader.ReadElementContentAsNullableBoolean();
                                            continue;
									}

									// Unknown names inside a known namespace are skipped whole,
									// the same as elements from foreign namespaces.
									await xmlReader.SkipAsync();
									continue;
								case NAMESPACE_UserFields:
									switch (xmlReader.LocalName)
									{
										case "Data":
											element.Data = await ((IXmlSerializer<UserFieldsConstruct>)this).DeserializeAsync(xmlReader);
											continue;
									}

									await xmlReader.SkipAsync();
									continue;
							}

							await xmlReader.SkipAsync();
							continue;
						}

					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return element;
						}

					default:
						{
							await xmlReader.SkipAsync();
							continue;
						}
				}
			}
		}

		/// <summary>
		/// Every setting is a nullable int or bool, so a missing value omits the element instead of
		/// writing zero or false. For example, MinimumLength 8 with everything else null writes
		/// only a MinimumLength child with text 8 before closing.
		/// </summary>
		async Task IXmlSerializer<PasswordComplexitySettings>.SerializeAsync(PasswordComplexitySettings element, XmlWriter xmlWriter)
		{
			if (xmlWriter.LookupPrefix(NAMESPACE_ShadowSync) == null)
			{
				xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, NAMESPACE_ShadowSync);
			}

			if (element.MinimumLength != null)
			{
				xmlWriter.WriteElementString("MinimumLength", NAMESPACE_ShadowSync, element.MinimumLength.Value.ToString());
			}

			if (element.HistoryCount != null)
			{
				xmlWriter.WriteElementString("HistoryCount", NAMESPACE_ShadowSync, element.HistoryCount.Value.ToString());
			}

			if (element.PatternLength != null)
			{
				xmlWriter.WriteElementString("PatternLength", NAMESPACE_ShadowSync, element.PatternLength.Value.ToString());
			}

			if (element.IsCaseSensitive != null)
			{
				xmlWriter.WriteElementString("IsCaseSensitive", NAMESPACE_ShadowSync, element.IsCaseSensitive.Value.ToString());
			}

			if (element.RequireUpperCase != null)
			{
				xmlWriter.WriteElementString("RequireUpperCase", NAMESPACE_ShadowSync, element.RequireUpperCase.Value.ToString());
			}

			if (element.RequireLowerCase != null)
			{
				xmlWriter.WriteElementString("RequireLowerCase", NAMESPACE_ShadowSync, element.RequireLowerCase.Value.ToString());
			}

			if (element.RequireNumerical != null)
			{
				xmlWriter.WriteElementString("RequireNumerical", NAMESPACE_ShadowSync, element.RequireNumerical.Value.ToString());
			}

			if (element.RequireSpecial != null)
			{
				xmlWriter.WriteElementString("RequireSpecial", NAMESPACE_ShadowSync, element.RequireSpecial.Value.ToString());
			}

			if (element.UsernamePatternLength != null)
			{
				xmlWriter.WriteElementString("UsernamePatternLength", NAMESPACE_ShadowSync, element.UsernamePatternLength.Value.ToString());
			}

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// A setting absent from the input stays null, so callers can tell an unset rule from one
		/// explicitly set to 0 or false.
		/// </summary>
		async Task<PasswordComplexitySettings> IXmlSerializer<PasswordComplexitySettings>.DeserializeAsync(XmlReader xmlReader)
		{
			var element = new PasswordComplexitySettings();

			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}

			var isEmptyElement = xmlReader.IsEmptyElement;

			if (!xmlReader.Read() || isEmptyElement)
			{
				return element;
			}

			while (true)
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						{
							if (xmlReader.NamespaceURI == NAMESPACE_ShadowSync)
							{
								switch (xmlReader.LocalName)
								{
									case "MinimumLength":
										// The loop relies on ReadElementContentAsNullableInt32 and
										// ReadElementContentAsNullableBoolean consuming the whole
										// child, like the string case. Otherwise the next
										// iteration would see the same element again.
										element.MinimumLength = xmlReader.ReadElementContentAsNullableInt32();
										continue;
									case "HistoryCount":
										element.HistoryCount = xmlReader.ReadElementContentAsNullableInt32();
										continue;
									case "PatternLength":
										element.PatternLength = xmlReader.ReadElementContentAsNullableInt32();
										continue;
									case "IsCaseSensitive":
										element.IsCaseSensitive = xmlReader.ReadElementContentAsNullableBoolean();
										continue;
									case "RequireUpperCase":
										element.RequireUpperCase = xmlReader.ReadElementContentAsNullableBoolean();
										continue;
									case "RequireLowerCase":
										element.RequireLowerCase = xmlReader.ReadElementContentAsNullableBoolean();
										continue;
									case "RequireNumerical":
										element.RequireNumerical = xmlReader.ReadElementContentAsNullableBoolean();
										continue;
									case "RequireSpecial":
										element.RequireSpecial = xmlReader.ReadElementContentAsNullableBoolean();
										continue;
									case "UsernamePatternLength":
										element.UsernamePatternLength = xmlReader.ReadElementContentAsNullableInt32();
										continue;
								}
							}

							await xmlReader.SkipAsync();
							continue;
						}

					case XmlNodeType.EndElement:
						{
							xmlReader.ReadEndElement();
							return element;
						}

					default:
						{
							await xmlReader.SkipAsync();
							continue;
						}
				}
			}
		}
	}
}
