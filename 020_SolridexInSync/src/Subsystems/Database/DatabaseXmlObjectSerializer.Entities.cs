/*
 * Turns eight database entities into XML and back through explicit interface pairs, all sharing
 * the private helpers at the end. Each SerializeAsync declares the Database prefix on the element
 * the caller opened, writes the children and then ends that element itself, so the start and end
 * tags are split between caller and callee. Each DeserializeAsync creates an empty entity and
 * hands ReadElementsAsync a switch from child name to property. It returns the entity once the
 * reader has moved past the element's end tag. A property whose child is absent keeps the value
 * the new instance starts with, and for a repeated child the last one read wins.
 */
using Solridex.Core;
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.Model.HeaderConfiguration;
using System;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.InSync.Subsystems.Database
{
	/// <summary>
	/// The other entities of the database, in the same form as Client: the caller starts the
	/// entity's element, each non-null property is written as a child in the Database namespace,
	/// and reading skips elements of other names or namespaces.
	/// </summary>
	public partial class DatabaseXmlObjectSerializer :
		IXmlSerializer<Login>,
		IXmlSerializer<User>,
		IXmlSerializer<ClientSettings>,
		IXmlSerializer<Labels>,
		IXmlSerializer<ContactInfo>,
		IXmlSerializer<DocumentType>,
		IXmlSerializer<Location>,
		IXmlSerializer<HeaderConfiguration>
	{
		/// <summary>
		/// A single instance per serializer object, used both to write and to read the nested
		/// configuration of a header configuration entity.
		/// </summary>
		private IXmlSerializer<Configuration> configurationSerializer = new HeaderConfigurationSerializer();

		#region Login

		/// <summary>
		/// Contains no await, so the whole element is written synchronously and the task is already
		/// complete on return; the same holds for every SerializeAsync here except the header
		/// configuration one.
		/// </summary>
		async Task IXmlSerializer<Login>.SerializeAsync(Login element, XmlWriter xmlWriter)
		{
			// Must run before any child is written: an xmlns attribute can only be added while the
			// writer is still inside the start tag the caller opened, and the first
			// WriteElementString closes that tag.
			DeclareNamespace(xmlWriter);
			WriteUri(xmlWriter, @"Id", element.Id);
			WriteUri(xmlWriter, @"ClientURL", element.ClientURL);
			WriteUri(xmlWriter, @"DocumentTypesURL", element.DocumentTypesURL);
			WriteUri(xmlWriter, @"LocationsURL", element.LocationsURL);
			WriteUri(xmlWriter, @"DictationsURL", element.DictationsURL);
			WriteUri(xmlWriter, @"ProxyUsersURL", element.ProxyUsersURL);
			WriteUri(xmlWriter, @"TicketsURL", element.TicketsURL);
			WriteUri(xmlWriter, @"SettingsURL", element.SettingsURL);
			WriteUri(xmlWriter, @"PasswordURL", element.PasswordURL);
			WriteUri(xmlWriter, @"WorkflowSearchURL", element.WorkflowSearchURL);
			WriteUri(xmlWriter, @"AppointmentsURL", element.AppointmentsURL);
			WriteUri(xmlWriter, @"DictationTemplatesURL", element.DictationTemplatesURL);
			WriteUri(xmlWriter, @"ResourcesURL", element.ResourcesURL);
			WriteUri(xmlWriter, @"AppointmentsSearchURL", element.AppointmentsSearchURL);
			WriteUri(xmlWriter, @"HeaderConfigurationSearchURL", element.HeaderConfigurationSearchURL);
			WriteUri(xmlWriter, @"ArtifactSearchURL", element.ArtifactSearchURL);
			WriteUri(xmlWriter, @"ContactInfoURL", element.ContactInfoURL);
			WriteUri(xmlWriter, @"EmailVerificationURL", element.EmailVerificationURL);
			// Closes the element the caller started; a caller that also wrote an end tag
			// afterwards would close its own enclosing element instead.
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// For an empty element, ReadElementsAsync returns at once and every URL stays as the new
		/// Login leaves it.
		/// </summary>
		async Task<Login> IXmlSerializer<Login>.DeserializeAsync(XmlReader xmlReader)
		{
			Login data = new Login();
			// A case that returns true must leave the reader past its child; otherwise the loop in
			// ReadElementsAsync would find the same start tag again and call back with it again.
			await ReadElementsAsync(xmlReader, localName =>
			{
				switch (localName)
				{
					case @"Id": data.Id = xmlReader.ReadElementContentAsUri(); return true;
					case @"ClientURL": data.ClientURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"DocumentTypesURL": data.DocumentTypesURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"LocationsURL": data.LocationsURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"DictationsURL": data.DictationsURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"ProxyUsersURL": data.ProxyUsersURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"TicketsURL": data.TicketsURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"SettingsURL": data.SettingsURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"PasswordURL": data.PasswordURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"WorkflowSearchURL": data.WorkflowSearchURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"AppointmentsURL": data.AppointmentsURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"DictationTemplatesURL": data.DictationTemplatesURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"ResourcesURL": data.ResourcesURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"AppointmentsSearchURL": data.AppointmentsSearchURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"HeaderConfigurationSearchURL": data.HeaderConfigurationSearchURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"ArtifactSearchURL": data.ArtifactSearchURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"ContactInfoURL": data.ContactInfoURL = xmlReader.ReadElementContentAsUri(); return true;
					case @"EmailVerificationURL": data.EmailVerificationURL = xmlReader.ReadElementContentAsUri(); return true;
					// Names not listed here return false, and ReadElementsAsync then skips that
					// child together with its whole subtree.
					default: return false;
				}
			});
			return data;
		}

		#endregion

		#region User

		/// <summary>
		/// An empty string is not null, so it is still written, as an element with no text, and
		/// ReadElementContentAsString reads it back as an empty string rather than null.
		/// </summary>
		async Task IXmlSerializer<User>.SerializeAsync(User element, XmlWriter xmlWriter)
		{
			DeclareNamespace(xmlWriter);
			WriteUri(xmlWriter, @"Id", element.Id);
			WriteString(xmlWriter, @"DictationId", element.DictationId);
			WriteString(xmlWriter, @"UserName", element.UserName);
			WriteString(xmlWriter, @"FullName", element.FullName);
			WriteString(xmlWriter, @"FirstName", element.FirstName);
			WriteString(xmlWriter, @"Prefix", element.Prefix);
			WriteString(xmlWriter, @"MiddleName", element.MiddleName);
			WriteString(xmlWriter, @"LastName", element.LastName);
			WriteString(xmlWriter, @"Suffix", element.Suffix);
			xmlWriter.WriteEndElement();
		}

		async Task<User> IXmlSerializer<User>.DeserializeAsync(XmlReader xmlReader)
		{
			User data = new User();
			await ReadElementsAsync(xmlReader, localName =>
			{
				switch (localName)
				{
					case @"Id": data.Id = xmlReader.ReadElementContentAsUri(); return true;
					case @"DictationId": data.DictationId = xmlReader.ReadElementContentAsString(); return true;
					case @"UserName": data.UserName = xmlReader.ReadElementContentAsString(); return true;
					case @"FullName": data.FullName = xmlReader.ReadElementContentAsString(); return true;
					case @"FirstName": data.FirstName = xmlReader.ReadElementContentAsString(); return true;
					case @"Prefix": data.Prefix = xmlReader.ReadElementContentAsString(); return true;
					case @"MiddleName": data.MiddleName = xmlReader.ReadElementContentAsString(); return true;
					case @"LastName": data.LastName = xmlReader.ReadElementContentAsString(); return true;
					case @"Suffix": data.Suffix = xmlReader.ReadElementContentAsString(); return true;
					default: return false;
				}
			});
			return data;
		}

		#endregion

		#region ClientSettings

		/// <summary>
		/// Null flags leave their child out; true and false are written by XmlConvert in lowercase
		/// as "true" and "false".
		/// </summary>
		async Task IXmlSerializer<ClientSettings>.SerializeAsync(ClientSettings element, XmlWriter xmlWriter)
		{
			DeclareNamespace(xmlWriter);
			WriteUri(xmlWriter, @"Id", element.Id);
			WriteBoolean(xmlWriter, @"CanSaveMobilePassword", element.CanSaveMobilePassword);
			WriteBoolean(xmlWriter, @"CanSaveInSyncPassword", element.CanSaveInSyncPassword);
			WriteBoolean(xmlWriter, @"CanSaveInSyncDictations", element.CanSaveInSyncDictations);
			// The expiration is a TimeSpan written as an XML Schema duration: for example 90
			// minutes becomes "PT1H30M" and one and a half days "P1DT12H".
			if (element.EmailVerificationExpiration != null)
			{
				xmlWriter.WriteElementString(@"EmailVerificationExpiration", NAMESPACE_Database, XmlConvert.ToString(element.EmailVerificationExpiration.Value));
			}
			xmlWriter.WriteEndElement();
		}

		async Task<ClientSettings> IXmlSerializer<ClientSettings>.DeserializeAsync(XmlReader xmlReader)
		{
			ClientSettings data = new ClientSettings();
			await ReadElementsAsync(xmlReader, localName =>
			{
				switch (localName)
				{
					case @"Id": data.Id = xmlReader.ReadElementContentAsUri(); return true;
					case @"CanSaveMobilePassword": data.CanSaveMobilePassword = xmlReader.ReadElementContentAsNullableBoolean(); return true;
					case @"CanSaveInSyncPassword": data.CanSaveInSyncPassword = xmlReader.ReadElementContentAsNullableBoolean(); return true;
					case @"CanSaveInSyncDictations": data.CanSaveInSyncDictations = xmlReader.ReadElementContentAsNullableBoolean(); return true;
					// XmlConvert.ToTimeSpan parses the duration back, so "PT1H30M" gives 1 hour 30
					// minutes; text that is not a valid duration throws a FormatException, which
					// fails the task returned by DeserializeAsync.
					case @"EmailVerificationExpiration": data.EmailVerificationExpiration = XmlConvert.ToTimeSpan(xmlReader.ReadElementContentAsString()); return true;
					default: return false;
				}
			});
			return data;
		}

		#endregion

		#region Labels

		/// <summary>
		/// Children are written in a fixed order, but the reader matches them by name, so any order
		/// of the same children reads back the same Labels.
		/// </summary>
		async Task IXmlSerializer<Labels>.SerializeAsync(Labels element, XmlWriter xmlWriter)
		{
			DeclareNamespace(xmlWriter);
			WriteUri(xmlWriter, @"Id", element.Id);
			WriteString(xmlWriter, @"AccountNumber", element.AccountNumber);
			WriteString(xmlWriter, @"AdmitDate", element.AdmitDate);
			WriteString(xmlWriter, @"Appointment", element.Appointment);
			WriteString(xmlWriter, @"AppointmentDate", element.AppointmentDate);
			WriteString(xmlWriter, @"Appointments", element.Appointments);
			WriteString(xmlWriter, @"Bed", element.Bed);
			WriteString(xmlWriter, @"Birthdate", element.Birthdate);
			WriteString(xmlWriter, @"Dictator", element.Dictator);
			WriteString(xmlWriter, @"DischargeDate", element.DischargeDate);
			WriteString(xmlWriter, @"Encounter", element.Encounter);
			WriteString(xmlWriter, @"Floor", element.Floor);
			WriteString(xmlWriter, @"Gender", element.Gender);
			WriteString(xmlWriter, @"Order", element.Order);
			WriteString(xmlWriter, @"OrderDescription", element.OrderDescription);
			WriteString(xmlWriter, @"OrderNumber", element.OrderNumber);
			WriteString(xmlWriter, @"Orders", element.Orders);
			WriteString(xmlWriter, @"OrdersOrderNumber", element.OrdersOrderNumber);
			WriteString(xmlWriter, @"Patient", element.Patient);
			WriteString(xmlWriter, @"PatientClass", element.PatientClass);
			WriteString(xmlWriter, @"PatientId", element.PatientId);
			WriteString(xmlWriter, @"PatientLetter", element.PatientLetter);
			WriteString(xmlWriter, @"PatientName", element.PatientName);
			WriteString(xmlWriter, @"Patients", element.Patients);
			WriteString(xmlWriter, @"PatientType", element.PatientType);
			WriteString(xmlWriter, @"UserField1", element.UserField1);
			WriteString(xmlWriter, @"UserField2", element.UserField2);
			WriteString(xmlWriter, @"UserField3", element.UserField3);
			WriteString(xmlWriter, @"UserField4", element.UserField4);
			WriteString(xmlWriter, @"UserField5", element.UserField5);
			xmlWriter.WriteEndElement();
		}

		async Task<Labels> IXmlSerializer<Labels>.DeserializeAsync(XmlReader xmlReader)
		{
			Labels data = new Labels();
			await ReadElementsAsync(xmlReader, localName =>
			{
				switch (localName)
				{
					case @"Id": data.Id = xmlReader.ReadElementContentAsUri(); return true;
					case @"AccountNumber": data.AccountNumber = xmlReader.ReadElementContentAsString(); return true;
					case @"AdmitDate": data.AdmitDate = xmlReader.ReadElementContentAsString(); return true;
					case @"Appointment": data.Appointment = xmlReader.ReadElementContentAsString(); return true;
					case @"AppointmentDate": data.AppointmentDate = xmlReader.ReadElementContentAsString(); return true;
					case @"Appointments": data.Appointments = xmlReader.ReadElementContentAsString(); return true;
					case @"Bed": data.Bed = xmlReader.ReadElementContentAsString(); return true;
					case @"Birthdate": data.Birthdate = xmlReader.ReadElementContentAsString(); return true;
					case @"Dictator": data.Dictator = xmlReader.ReadElementContentAsString(); return true;
					case @"DischargeDate": data.DischargeDate = xmlReader.ReadElementContentAsString(); return true;
					case @"Encounter": data.Encounter = xmlReader.ReadElementContentAsString(); return true;
					case @"Floor": data.Floor = xmlReader.ReadElementContentAsString(); return true;
					case @"Gender": data.Gender = xmlReader.ReadElementContentAsString(); return true;
					case @"Order": data.Order = xmlReader.ReadElementContentAsString(); return true;
					case @"OrderDescription": data.OrderDescription = xmlReader.ReadElementContentAsString(); return true;
					case @"OrderNumber": data.OrderNumber = xmlReader.ReadElementContentAsString(); return true;
					case @"Orders": data.Orders = xmlReader.ReadElementContentAsString(); return true;
					case @"OrdersOrderNumber": data.OrdersOrderNumber = xmlReader.ReadElementContentAsString(); return true;
					case @"Patient": data.Patient = xmlReader.ReadElementContentAsString(); return true;
					case @"PatientClass": data.PatientClass = xmlReader.ReadElementContentAsString(); return true;
					case @"PatientId": data.PatientId = xmlReader.ReadElementContentAsString(); return true;
					case @"PatientLetter": data.PatientLetter = xmlReader.ReadElementContentAsString(); return true;
					case @"PatientName": data.PatientName = xmlReader.ReadElementContentAsString(); return true;
					case @"Patients": data.Patients = xmlReader.ReadElementContentAsString(); return true;
					case @"PatientType": data.PatientType = xmlReader.ReadElementContentAsString(); return true;
					case @"UserField1": data.UserField1 = xmlReader.ReadElementContentAsString(); return true;
					case @"UserField2": data.UserField2 = xmlReader.ReadElementContentAsString(); return true;
					case @"UserField3": data.UserField3 = xmlReader.ReadElementContentAsString(); return true;
					case @"UserField4": data.UserField4 = xmlReader.ReadElementContentAsString(); return true;
					case @"UserField5": data.UserField5 = xmlReader.ReadElementContentAsString(); return true;
					default: return false;
				}
			});
			return data;
		}

		#endregion

		#region ContactInfo

		async Task IXmlSerializer<ContactInfo>.SerializeAsync(ContactInfo element, XmlWriter xmlWriter)
		{
			DeclareNamespace(xmlWriter);
			WriteUri(xmlWriter, @"Id", element.Id);
			WriteString(xmlWriter, @"Email", element.Email);
			xmlWriter.WriteEndElement();
		}

		async Task<ContactInfo> IXmlSerializer<ContactInfo>.DeserializeAsync(XmlReader xmlReader)
		{
			ContactInfo data = new ContactInfo();
			await ReadElementsAsync(xmlReader, localName =>
			{
				switch (localName)
				{
					case @"Id": data.Id = xmlReader.ReadElementContentAsUri(); return true;
					case @"Email": data.Email = xmlReader.ReadElementContentAsString(); return true;
					default: return false;
				}
			});
			return data;
		}

		#endregion

		#region DocumentType

		async Task IXmlSerializer<DocumentType>.SerializeAsync(DocumentType element, XmlWriter xmlWriter)
		{
			DeclareNamespace(xmlWriter);
			WriteUri(xmlWriter, @"Id", element.Id);
			WriteString(xmlWriter, @"Code", element.Code);
			WriteString(xmlWriter, @"Name", element.Name);
			if (element.PromptType != null)
			{
				// ToString gives the enum member's name; a value with no named member is written
				// as its number, which Enum.Parse also accepts on read.
				xmlWriter.WriteElementString(@"PromptType", NAMESPACE_Database, element.PromptType.Value.ToString());
			}
			xmlWriter.WriteEndElement();
		}

		async Task<DocumentType> IXmlSerializer<DocumentType>.DeserializeAsync(XmlReader xmlReader)
		{
			DocumentType data = new DocumentType();
			await ReadElementsAsync(xmlReader, localName =>
			{
				switch (localName)
				{
					case @"Id": data.Id = xmlReader.ReadElementContentAsUri(); return true;
					case @"Code": data.Code = xmlReader.ReadElementContentAsString(); return true;
					case @"Name": data.Name = xmlReader.ReadElementContentAsString(); return true;
					// Enum.Parse matches names case-sensitively and throws an ArgumentException
					// for text that is neither a member name nor a number, which fails the
					// returned task.
					case @"PromptType": data.PromptType = (Solridex.ShadowSync.Model.EmulationPromptType)Enum.Parse(typeof(Solridex.ShadowSync.Model.EmulationPromptType), xmlReader.ReadElementContentAsString()); return true;
					default: return false;
				}
			});
			return data;
		}

		#endregion

		#region Location

		async Task IXmlSerializer<Location>.SerializeAsync(Location element, XmlWriter xmlWriter)
		{
			DeclareNamespace(xmlWriter);
			WriteUri(xmlWriter, @"Id", element.Id);
			WriteString(xmlWriter, @"Name", element.Name);
			// The location id and the three padded lengths are int? values, written by XmlConvert
			// in invariant form such as "12" or "-3" whatever the current culture, and left out
			// when null.
			WriteInt32(xmlWriter, @"LocationId", element.LocationId);
			WriteString(xmlWriter, @"PatientIdPrefix", element.PatientIdPrefix);
			WriteString(xmlWriter, @"PatientIdSuffix", element.PatientIdSuffix);
			WriteInt32(xmlWriter, @"PatientIdPaddedLength", element.PatientIdPaddedLength);
			WriteString(xmlWriter, @"AccountNumberPrefix", element.AccountNumberPrefix);
			WriteString(xmlWriter, @"AccountNumberSuffix", element.AccountNumberSuffix);
			WriteInt32(xmlWriter, @"AccountNumberPaddedLength", element.AccountNumberPaddedLength);
			WriteString(xmlWriter, @"OrderNumberPrefix", element.OrderNumberPrefix);
			WriteString(xmlWriter, @"OrderNumberSuffix", element.OrderNumberSuffix);
			WriteInt32(xmlWriter, @"OrderNumberPaddedLength", element.OrderNumberPaddedLength);
			xmlWriter.WriteEndElement();
		}

		async Task<Location> IXmlSerializer<Location>.DeserializeAsync(XmlReader xmlReader)
		{
			Location data = new Location();
			await ReadElementsAsync(xmlReader, localName =>
			{
				switch (localName)
				{
					case @"Id": data.Id = xmlReader.ReadElementContentAsUri(); return true;
					case @"Name": data.Name = xmlReader.ReadElementContentAsString(); return true;
					case @"LocationId": data.LocationId = xmlReader.ReadElementContentAsNullableInt32(); return true;
					case @"PatientIdPrefix": data.PatientIdPrefix = xmlReader.ReadElementContentAsString(); return true;
					case @"PatientIdSuffix": data.PatientIdSuffix = xmlReader.ReadElementContentAsString(); return true;
					case @"PatientIdPaddedLength": data.PatientIdPaddedLength = xmlReader.ReadElementContentAsNullableInt32(); return true;
					case @"AccountNumberPrefix": data.AccountNumberPrefix = xmlReader.ReadElementContentAsString(); return true;
					case @"AccountNumberSuffix": data.AccountNumberSuffix = xmlReader.ReadElementContentAsString(); return true;
					case @"AccountNumberPaddedLength": data.AccountNumberPaddedLength = xmlReader.ReadElementContentAsNullableInt32(); return true;
					case @"OrderNumberPrefix": data.OrderNumberPrefix = xmlReader.ReadElementContentAsString(); return true;
					case @"OrderNumberSuffix": data.OrderNumberSuffix = xmlReader.ReadElementContentAsString(); return true;
					case @"OrderNumberPaddedLength": data.OrderNumberPaddedLength = xmlReader.ReadElementContentAsNullableInt32(); return true;
					default: return false;
				}
			});
			return data;
		}

		#endregion

		#region HeaderConfiguration

		/// <summary>
		/// The configuration itself is written by the header configuration model's own serializer,
		/// in its namespace, inside a Configuration element.
		/// </summary>
		async Task IXmlSerializer<HeaderConfiguration>.SerializeAsync(HeaderConfiguration element, XmlWriter xmlWriter)
		{
			// Unlike the other SerializeAsync methods this one awaits, so the returned task
			// completes only after the nested configuration has been written.
			DeclareNamespace(xmlWriter);
			WriteUri(xmlWriter, @"Id", element.Id);
			if (element.Configuration != null)
			{
				// Configuration is opened here but not ended; the nested serializer must end it
				// before returning, otherwise the WriteEndElement below would close Configuration
				// rather than the header configuration element.
				xmlWriter.WriteStartElement(@"Configuration", NAMESPACE_Database);
				await configurationSerializer.SerializeAsync(element.Configuration, xmlWriter);
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// The Configuration child is handed to configurationSerializer while the reader is on its
		/// start tag, and ReadElementsAsync continues from wherever that serializer leaves the
		/// reader.
		/// </summary>
		async Task<HeaderConfiguration> IXmlSerializer<HeaderConfiguration>.DeserializeAsync(XmlReader xmlReader)
		{
			HeaderConfiguration data = new HeaderConfiguration();
			Configuration configuration = null;
			// The callback is a plain Func<string, bool> and cannot await, so the nested result is
			// taken through Result into a local and copied onto data once the loop has finished.
			await ReadElementsAsync(xmlReader, localName =>
			{
				switch (localName)
				{
					case @"Id": data.Id = xmlReader.ReadElementContentAsUri(); return true;
					// The model's serializer reads synchronously and returns a completed task.
					case @"Configuration": configuration = configurationSerializer.DeserializeAsync(xmlReader).Result; return true;
					default: return false;
				}
			});
			// Assigned whether or not a Configuration child was found, so without one the property
			// is set to null; with two, the last one read is kept.
			data.Configuration = configuration;
			return data;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Adds xmlns:Database to the open start tag only when no prefix for the Database namespace
		/// is in scope, so an entity nested inside an element that already declared it gets no
		/// second declaration.
		/// </summary>
		private static void DeclareNamespace(XmlWriter xmlWriter)
		{
			// LookupPrefix returns an empty string, not null, when the namespace is the current
			// default one, so that case also counts as declared and no attribute is added.
			if (xmlWriter.LookupPrefix(NAMESPACE_Database) == null) { xmlWriter.WriteAttributeString(@"xmlns", @"Database", null, NAMESPACE_Database); }
		}

		/// <summary>
		/// All four writer helpers keep one rule: a null value writes nothing, so null round-trips
		/// as an absent child and the reader leaves that property as the new instance has it.
		/// </summary>
		private static void WriteUri(XmlWriter xmlWriter, string localName, Uri value)
		{
			if (null != value)
			{
				xmlWriter.WriteElementString(localName, NAMESPACE_Database, value.ToString());
			}
		}

		private static void WriteString(XmlWriter xmlWriter, string localName, string value)
		{
			if (value != null)
			{
				xmlWriter.WriteElementString(localName, NAMESPACE_Database, value);
			}
		}

		private static void WriteBoolean(XmlWriter xmlWriter, string localName, bool? value)
		{
			if (value != null)
			{
				xmlWriter.WriteElementString(localName, NAMESPACE_Database, XmlConvert.ToString(value.Value));
			}
		}

		private static void WriteInt32(XmlWriter xmlWriter, string localName, int? value)
		{
			if (value != null)
			{
				xmlWriter.WriteElementString(localName, NAMESPACE_Database, XmlConvert.ToString(value.Value));
			}
		}

		/// <summary>
		/// Reads the children of the element the reader is on, as the Client reader does, and
		/// leaves the reader past its end tag. readElement is given the local name of each child in
		/// the Database namespace and returns false for one it does not read, which is skipped.
		/// </summary>
		private static async Task ReadElementsAsync(XmlReader xmlReader, Func<string, bool> readElement)
		{
			// IsStartElement first moves to content, passing whitespace, comments and processing
			// instructions, and is false unless the reader then stands on a start tag, in which
			// case this throws.
			if (!xmlReader.IsStartElement())
			{
				throw new InvalidOperationException();
			}
			// Taken before Read, because after Read IsEmptyElement describes the next node
			// instead; an empty element has no children and no separate end tag to consume.
			bool wasEmptyElement = xmlReader.IsEmptyElement;
			// Read moves past the start tag; false means the input ended, and an empty element is
			// already fully consumed, so both cases return with every property as constructed.
			if (!xmlReader.Read() || wasEmptyElement)
			{
				return;
			}
			while (true)
			{
				XmlNodeType nodeType = xmlReader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					// A child in another namespace is skipped even when its local name matches a
					// case, so an Id child in no namespace is not read; the callback only sees
					// children in the Database namespace.
					if (xmlReader.NamespaceURI != NAMESPACE_Database || !readElement(xmlReader.LocalName))
					{
						// SkipAsync moves past the whole child including its descendants, so
						// unknown nested content never reaches the callback.
						await xmlReader.SkipAsync();
					}
				}
				else if (nodeType == XmlNodeType.EndElement)
				{
					// Consumes the parent element's own end tag and leaves the reader on the node
					// after it, so the caller can go on with the following siblings.
					xmlReader.ReadEndElement();
					return;
				}
				else
				{
					// Text, whitespace, comments and other non-element nodes between children are
					// stepped over; skipping a node that is not an element moves just to the next
					// node.
					await xmlReader.SkipAsync();
				}
			}
		}

		#endregion
	}
}
