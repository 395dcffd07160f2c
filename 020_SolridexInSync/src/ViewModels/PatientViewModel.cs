/*
 * Holds one patient's identifiers, code, birthdate, gender and nested client, name and user-field
 * view models, and raises PropertyChanged whenever a setter stores a different value. WriteXml and
 * ReadXml turn it into the child elements of an enclosing element and read it back from them. The
 * caller writes that enclosing element or positions the reader on it, and nested objects are
 * handed to their own WriteXml and ReadXml. Clone copies another instance into this one and clones
 * into nested instances that already exist.
 */
namespace Solridex.InSync.ViewModels
{
	using Solridex.InSync.Common;
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	public class PatientViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
	{
		private Uri _PatientURL;
		private Uri _Id;
		private string _Code;
		private ClientViewModel _Client;
		private NameViewModel _Name;
		private DateTimeOffset? _Birthdate;
		private string _Gender;
		private SolridexUserFieldsViewModel _UserFields;

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public Uri PatientURL
		{
			get => this._PatientURL;
			set
			{
				// Uri's != operator compares by value, so assigning an equal but distinct Uri
				// stores nothing and raises no event.
				if (this._PatientURL != value)
				{
					this._PatientURL = value;
					OnPropertyChanged("PatientURL");
				}
			}
		}

		public Uri Id
		{
			get => this._Id;
			set
			{
				if (this._Id != value)
				{
					this._Id = value;
					OnPropertyChanged("Id");
				}
			}
		}

		public string Code
		{
			get => this._Code;
			set
			{
				if (this._Code != value)
				{
					this._Code = value;
					OnPropertyChanged("Code");
				}
			}
		}

		public ClientViewModel Client
		{
			get => this._Client;
			set
			{
				if (this._Client != value)
				{
					this._Client = value;
					OnPropertyChanged("Client");
				}
			}
		}

		public NameViewModel Name
		{
			get => this._Name;
			set
			{
				if (this._Name != value)
				{
					this._Name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public DateTimeOffset? Birthdate
		{
			get => this._Birthdate;
			set
			{
				// DateTimeOffset equality compares instants, so a value naming the same moment
				// with a different offset counts as unchanged and is not stored.
				if (this._Birthdate != value)
				{
					this._Birthdate = value;
					OnPropertyChanged("Birthdate");
				}
			}
		}

		public string Gender
		{
			get => this._Gender;
			set
			{
				if (this._Gender != value)
				{
					this._Gender = value;
					OnPropertyChanged("Gender");
				}
			}
		}

		public SolridexUserFieldsViewModel UserFields
		{
			get => this._UserFields;
			set
			{
				if (this._UserFields != value)
				{
					this._UserFields = value;
					OnPropertyChanged("UserFields");
				}
			}
		}

		/// <summary>
		/// Writes only non-null members, in this fixed order, as child elements of the current
		/// element; a null member leaves no element at all.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (Id != null)
			{
				writer.WriteElementString("Id", Id.ToString());
			}

			if (PatientURL != null)
			{
				writer.WriteElementString("PatientURL", PatientURL.ToString());
			}

			if (Code != null)
			{
				writer.WriteElementString("Code", Code.ToString());
			}

			if (Client != null)
			{
				writer.WriteStartElement("Client");
				Client.WriteXml(writer);
				writer.WriteEndElement();
			}

			if (Name != null)
			{
				writer.WriteStartElement("Name");
				Name.WriteXml(writer);
				writer.WriteEndElement();
			}

			if (UserFields != null)
			{
				writer.WriteStartElement("UserFields");
				UserFields.WriteXml(writer);
				writer.WriteEndElement();
			}

			// Written in the round-trip "o" format with the invariant culture.
			if (Birthdate != null)
			{
				writer.WriteElementString("Birthdate", Birthdate.Value.ToString("o", CultureInfo.InvariantCulture));
			}

			if (Gender != null)
			{
				writer.WriteElementString("Gender", Gender.ToString());
			}
		}

		public void ReadXml(XmlReader reader)
		{
			// Expects the reader on the enclosing start tag; the first end tag reached at this
			// level is the enclosing one, and it ends the read.
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// Self-closing elements are skipped, so a property written as an empty
						// element keeps its current value.
						if (!reader.IsEmptyElement)
						{
							switch (reader.LocalName)
							{
								case "Id":
									// Text that is not an absolute URI makes the Uri constructor
									// throw UriFormatException. ReadString stops on this child's
									// end tag, and the next Read steps past it before the
									// EndElement case can see it.
									Id = new Uri(reader.ReadString());
									break;

								case "PatientURL":
									PatientURL = new Uri(reader.ReadString());
									break;

								case "Code":
									Code = reader.ReadString();
									break;

								case "Client":
									// A new instance replaces any existing one; its ReadXml has to
									// return on the Client end tag so that tag is stepped past
									// here instead of ending this loop.
									Client = new ClientViewModel();
									Client.ReadXml(reader);
									break;

								case "Name":
									Name = new NameViewModel();
									Name.ReadXml(reader);
									break;

								case "Birthdate":
									// Text in any other format is parsed with the current culture.
									if (SimpleDateTimeOffsetSerializer.TryParse(reader.ReadString(), out var date))
									{
										// If parsing fails, Birthdate keeps its previous value.
										Birthdate = date;
									}

									break;

								case "Gender":
									Gender = reader.ReadString();
									break;

								case "UserFields":
									UserFields = new SolridexUserFieldsViewModel();
									UserFields.ReadXml(reader);
									break;

								default:
									// Disposing the subtree reader leaves this reader on the
									// unknown element's end tag, so its content is skipped and
									// nested end tags cannot end the loop.
									using (var subReader = reader.ReadSubtree())
									{
									}

									break;
							}
						}

						break;

					case XmlNodeType.EndElement:
						return;
				}
			}
		}

		public XmlSchema GetSchema()
		{
			throw new NotImplementedException();
		}

		public void Clone(ICacheable cloneObject)
		{
			// A cloneObject of another type throws InvalidCastException; a null one fails at the
			// first member access.
			var o = (PatientViewModel)cloneObject;

			this.Id = o.Id;
			this.Code = o.Code;
			this.PatientURL = o.PatientURL;

			// An existing Name is reused and cloned into, so anything bound to it sees new values
			// rather than a replaced object; one is created only when missing.
			if (o.Name != null)
			{
				if (this.Name == null)
				{
					this.Name = new NameViewModel();
				}

				this.Name.Clone(o.Name);
			}
			else
			{
				this.Name = null;
			}

			if (o.Client != null)
			{
				if (this.Client == null)
				{
					this.Client = new ClientViewModel();
				}

				this.Client.Clone(o.Client);
			}
			else
			{
				this.Client = null;
			}

			if (o.UserFields != null)
			{
				if (this.UserFields == null)
				{
					this.UserFields = new SolridexUserFieldsViewModel();
				}

				this.UserFields.Clone(o.UserFields);
			}
			else
			{
				this.UserFields = null;
			}

			this.Birthdate = o.Birthdate;
			this.Gender = o.Gender;
		}
	}
}
