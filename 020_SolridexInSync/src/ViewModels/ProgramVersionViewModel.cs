/*
 * Holds version details for a program: identifiers, a version number, upgrade flags, an upgrade
 * message and a link. It raises PropertyChanged whenever a setter stores a different value.
 * WriteXml and ReadXml turn it into the child elements of an enclosing element and read it back,
 * and Clone copies every member from another instance. Nullable members let each value be absent,
 * and WriteXml writes no element for an absent one.
 */
namespace Solridex.InSync.ViewModels
{
	using Solridex.InSync.Common;
	using System;
	using System.ComponentModel;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	public class ProgramVersionViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
	{
		#region Fields

		private Uri _Id;
		private Uri _ProgramUri;
		private int? _ProgramId;
		private string _VersionNumber;
		private bool? _IsUpgradeRequired;
		private bool? _IsUpgradeAvailable;
		private string _UpgradeMessage;
		private Uri _UpgradeUri;

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Methods

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region Properties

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

		public Uri ProgramUri
		{
			get => this._ProgramUri;

			set
			{
				if (this._ProgramUri != value)
				{
					this._ProgramUri = value;
					OnPropertyChanged("ProgramUri");
				}
			}
		}

		public int? ProgramId
		{
			get => this._ProgramId;

			set
			{
				if (this._ProgramId != value)
				{
					this._ProgramId = value;
					OnPropertyChanged("ProgramId");
				}
			}
		}

		public string VersionNumber
		{
			get => this._VersionNumber;

			set
			{
				if (this._VersionNumber != value)
				{
					this._VersionNumber = value;
					OnPropertyChanged("VersionNumber");
				}
			}
		}

		public bool? IsUpgradeRequired
		{
			get => this._IsUpgradeRequired;

			set
			{
				if (this._IsUpgradeRequired != value)
				{
					this._IsUpgradeRequired = value;
					OnPropertyChanged("IsUpgradeRequired");
				}
			}
		}

		public bool? IsUpgradeAvailable
		{
			get => this._IsUpgradeAvailable;

			set
			{
				if (this._IsUpgradeAvailable != value)
				{
					this._IsUpgradeAvailable = value;
					OnPropertyChanged("IsUpgradeAvailable");
				}
			}
		}

		public string UpgradeMessage
		{
			get => this._UpgradeMessage;

			set
			{
				if (this._UpgradeMessage != value)
				{
					this._UpgradeMessage = value;
					OnPropertyChanged("UpgradeMessage");
				}
			}
		}

		public Uri UpgradeUri
		{
			get => this._UpgradeUri;

			set
			{
				if (this._UpgradeUri != value)
				{
					this._UpgradeUri = value;
					OnPropertyChanged("UpgradeUri");
				}
			}
		}

		#endregion

		#region Methods (IXmlSerializable)

		public void WriteXml(XmlWriter writer)
		{
			// A typed null Uri; comparing against it with != goes through Uri's operator and
			// amounts to a null check.
			var nullUri = null as Uri;

			if (nullUri != this.Id)
			{
				writer.WriteElementString("Id", this.Id.ToString());
			}

			if (nullUri != this.ProgramUri)
			{
				writer.WriteElementString("ProgramUri", this.ProgramUri.ToString());
			}

			if (this.ProgramId != null)
			{
				writer.WriteElementString("ProgramId", this.ProgramId.ToString());
			}

			if (VersionNumber != null)
			{
				writer.WriteElementString("VersionNumber", VersionNumber.ToString());
			}

			if (IsUpgradeRequired != null)
			{
				// bool.ToString writes True or False, which bool.TryParse in ReadXml accepts
				// regardless of case, so the flags round-trip.
				writer.WriteElementString("IsUpgradeRequired", IsUpgradeRequired.ToString());
			}

			if (IsUpgradeAvailable != null)
			{
				writer.WriteElementString("IsUpgradeAvailable", IsUpgradeAvailable.ToString());
			}

			if (UpgradeMessage != null)
			{
				writer.WriteElementString("UpgradeMessage", this.UpgradeMessage);
			}

			if (nullUri != this.UpgradeUri)
			{
				writer.WriteElementString("UpgradeUri", this.UpgradeUri.ToString());
			}
		}

		public void ReadXml(XmlReader reader)
		{
			// Expects the reader on the enclosing start tag. ReadString stops on each child's end
			// tag, and the next Read steps past it, so only the enclosing end tag reaches the
			// EndElement case and returns.
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// Self-closing elements are skipped and leave the matching property
						// unchanged.
						if (!reader.IsEmptyElement)
						{
							switch (reader.LocalName)
							{
								case "Id":
									this.Id = new Uri(reader.ReadString());
									break;

								case "ProgramUri":
									this.ProgramUri = new Uri(reader.ReadString());
									break;

								case "ProgramId":
									// Unparseable text clears ProgramId instead of keeping the old
									// value: 42 gives 42, while abc gives null.
									var parseInt = 0;
									if (int.TryParse(reader.ReadString(), out parseInt))
									{
										this.ProgramId = parseInt;
									}
									else
									{
										ProgramId = null;
									}

									break;

								case "VersionNumber":
									this.VersionNumber = reader.ReadString();
									break;

								case "IsUpgradeRequired":
									var parseUpgradeRequired = false;
									// The flags follow the same rule: true or False parse, while
									// yes sets the property to null.
									if (bool.TryParse(reader.ReadString(), out parseUpgradeRequired))
									{
										this.IsUpgradeRequired = parseUpgradeRequired;
									}
									else
									{
										IsUpgradeRequired = null;
									}

									break;

								case "IsUpgradeAvailable":
									var parseIsUpgradeAvailable = false;
									if (bool.TryParse(reader.ReadString(), out parseIsUpgradeAvailable))
									{
										this.IsUpgradeAvailable = parseIsUpgradeAvailable;
									}
									else
									{
										IsUpgradeAvailable = null;
									}

									break;

								case "UpgradeMessage":
									this.UpgradeMessage = reader.ReadString();
									break;

								case "UpgradeUri":
									// Text that is not an absolute URI makes the Uri constructor
									// throw UriFormatException.
									this.UpgradeUri = new Uri(reader.ReadString());
									break;

								default:
									// Disposing the subtree reader moves this reader to the
									// unknown element's end tag and skips everything inside it.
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

		#endregion

		public void Clone(ICacheable cloneObject)
		{
			// Throws InvalidCastException for another ICacheable type. Each assignment goes
			// through a setter, so only members that differ raise PropertyChanged.
			ProgramVersionViewModel o = (ProgramVersionViewModel)cloneObject;

			this.Id = o.Id;
			this.ProgramUri = o.ProgramUri;
			this.ProgramId = o.ProgramId;
			this.VersionNumber = o.VersionNumber;
			this.IsUpgradeRequired = o.IsUpgradeRequired;
			this.IsUpgradeAvailable = o.IsUpgradeAvailable;
			this.UpgradeMessage = o.UpgradeMessage;
			this.UpgradeUri = o.UpgradeUri;
		}
	}
}
