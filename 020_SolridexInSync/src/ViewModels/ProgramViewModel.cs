/*
 * Holds a program's identifier, the identifier and link of its latest version, and a numeric
 * program id, and raises PropertyChanged whenever a setter stores a different value. WriteXml
 * writes each non-null member as a child element, ReadXml reads them back under the same names,
 * and Clone copies all four members from another instance.
 */
namespace Solridex.InSync.ViewModels
{
	using Solridex.InSync.Common;
	using System;
	using System.ComponentModel;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	public class ProgramViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
	{
		private Uri _Id;
		private Uri _LatestVersionId;
		private Uri _LatestVersionUri;
		private int? _ProgramId;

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

		public Uri LatestVersionId
		{
			get => this._LatestVersionId;

			set
			{
				// Uri's != compares by value, so assigning an equal Uri raises nothing.
				if (this._LatestVersionId != value)
				{
					this._LatestVersionId = value;
					OnPropertyChanged("LatestVersionId");
				}
			}
		}

		public Uri LatestVersionUri
		{
			get => this._LatestVersionUri;

			set
			{
				if (this._LatestVersionUri != value)
				{
					this._LatestVersionUri = value;
					OnPropertyChanged("LatestVersionUri");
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

		#endregion

		#region Methods (IXmlSerializable)

		public void WriteXml(XmlWriter writer)
		{
			// Comparing with this typed null through Uri's != operator is a null check; null
			// members get no element.
			var nullUri = null as Uri;

			if (nullUri != this.Id)
			{
				writer.WriteElementString("Id", Id.ToString());
			}

			if (nullUri != this.LatestVersionId)
			{
				writer.WriteElementString("LatestVersionId", LatestVersionId.ToString());
			}

			if (nullUri != this.LatestVersionUri)
			{
				writer.WriteElementString("LatestVersionUri", LatestVersionUri.ToString());
			}

			if (this.ProgramId != null)
			{
				writer.WriteElementString("ProgramId", this.ProgramId.ToString());
			}
		}

		public void ReadXml(XmlReader reader)
		{
			// Starts on the enclosing start tag and returns at the first end tag at this level.
			// ReadString leaves the reader on each child's end tag, and the next Read steps past
			// it.
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						if (!reader.IsEmptyElement)
						{
							switch (reader.LocalName)
							{
								case "Id":
									this.Id = new Uri(reader.ReadString());
									break;

								case "LatestVersionId":
									// Text that is not an absolute URI makes the Uri constructor
									// throw UriFormatException.
									this.LatestVersionId = new Uri(reader.ReadString());
									break;

								case "LatestVersionUri":
									this.LatestVersionUri = new Uri(reader.ReadString());
									break;

								case "ProgramId":
									var parseInt = 0;
									// Text that is not an integer clears ProgramId, so 7 gives 7
									// and x7 gives null. An empty ProgramId element is skipped
									// above and keeps the old value.
									if (int.TryParse(reader.ReadString(), out parseInt))
									{
										this.ProgramId = parseInt;
									}
									else
									{
										ProgramId = null;
									}

									break;

								default:
									// Disposing the subtree reader skips an unknown element along
									// with all its content.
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
			// A cloneObject of another type throws InvalidCastException.
			ProgramViewModel o = (ProgramViewModel)cloneObject;

			this.Id = o.Id;
			this.LatestVersionId = o.LatestVersionId;
			this.LatestVersionUri = o.LatestVersionUri;
			this.ProgramId = o.ProgramId;
		}
	}
}
