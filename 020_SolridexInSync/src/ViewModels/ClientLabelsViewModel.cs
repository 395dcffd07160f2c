/*
 * Holds the caption text for a set of client label fields and five optional user fields, and
 * raises PropertyChanged on every real change so bound views update. Each setter stores the value
 * and calls OnPropertyChanged, which raises the event and then applies one of two rules. A label
 * set to null gets its built-in default back. A change to a user field recomputes the matching
 * DisplayUserField flag. WriteXml, ReadXml and Clone all assign through these setters, so loaded
 * or copied data follows the same rules.
 */
using System.ComponentModel;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solridex.InSync.Common;

namespace Solridex.InSync.ViewModels
{
    public class ClientLabelsViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        /// <summary>
        /// Default captions, used by the constructor and restored by OnPropertyChanged whenever the
        /// matching label is set to null.
        /// </summary>
        private  const string AppointmentDateDefault = "Appointment Date";
        private const string BirthDateDefault = "Birth Date";
        private const string DictatorDefault = "Dictator";
        private const string GenderDefault = "Gender";
        private const string OrderNumberDefault = "Order Number";
        private const string PatientIDDefault = "Patient ID";
        private const string PatientNameDefault = "Patient Name";
        private const string AccountNumberDefault = "Account Number";
        private const string PreliminaryFolderDefault = "Preliminary Folder";
        #region Fields

        private string _AppointmentDate;
        private string _Birthdate;
        private string _Dictator;
        private string _Gender;
        private string _OrderNumber;
        private string _PatientId;
        private string _PatientName;
        private string _AccountNumber;
        private string _PreliminaryFolder;
        private string _UserField1;
        private string _UserField2;
        private string _UserField3;
        private string _UserField4;
        private string _UserField5;
        /// <summary>
        /// These flags are nullable, but the constructor sets them to false and OnPropertyChanged
        /// only ever assigns true or false, so they are null only if a caller assigns null
        /// directly.
        /// </summary>
        private bool? _DisplayUserField1;
        private bool? _DisplayUserField2;
        private bool? _DisplayUserField3;
        private bool? _DisplayUserField4;
        private bool? _DisplayUserField5;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// set up some defaults here
        /// </summary>
        public ClientLabelsViewModel()
        {
            // Assigning through the setters raises PropertyChanged for each value, but no handler
            // can be attached during construction. The display flags start null in their fields,
            // so setting them to false counts as a change. The user field texts stay null and stay
            // hidden.
            AppointmentDate = AppointmentDateDefault;
            Birthdate = BirthDateDefault;
            Dictator = DictatorDefault;
            Gender = GenderDefault;
            OrderNumber = OrderNumberDefault;
            PatientId = PatientIDDefault;
            PatientName = PatientNameDefault;
            AccountNumber = AccountNumberDefault;
            PreliminaryFolder = PreliminaryFolderDefault;
            DisplayUserField1 = false;
            DisplayUserField2 = false;
            DisplayUserField3 = false;
            DisplayUserField4 = false;
            DisplayUserField5 = false;
        }

        #endregion Constructors

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Methods
        /// <summary>
        /// Always default to the default account labels if the value is null.
        /// The server does not send a value when the value is default since the default value is handled by the client.  However,
        /// The client must be displayed to make sure theh textboxes don't show an empty string, which would be fine
        /// so long as that textbox did not have a label value already when it was switched to an empty string.
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // The event fires before the null check below. When a label is set to null, handlers
            // first see null and then get a second notification carrying the default text.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            // Worked case: setting PatientName to null stores null and raises the event. This
            // switch then assigns "Patient Name" through the setter, which raises the event again
            // and re-enters here. This time the value is not null, so the self-assignment hits the
            // setter's equality check and returns, ending the recursion. Only null is replaced: an
            // empty or whitespace string is kept as it is.
            switch (propertyName)
            {
                case "AppointmentDate": AppointmentDate = AppointmentDate ?? AppointmentDateDefault;
                    break;
                case "Birthdate": Birthdate = Birthdate ?? BirthDateDefault;
                    break;
                // These two cases use the default constants as labels. Their text equals the
                // property names "Dictator" and "Gender", so they match the names passed by those
                // setters.
                case DictatorDefault: Dictator = Dictator ?? DictatorDefault;
                    break;
                case GenderDefault: Gender = Gender ?? GenderDefault;
                    break;
                case "OrderNumber": OrderNumber = OrderNumber ?? OrderNumberDefault;
                    break;
                case "PatientId": PatientId = PatientId ?? PatientIDDefault;
                    break;
                case "PatientName": PatientName = PatientName ?? PatientNameDefault;
                    break;
                case "AccountNumber": AccountNumber = AccountNumber ?? AccountNumberDefault;
                    break;
                case "PreliminaryFolder": PreliminaryFolder = PreliminaryFolder ?? PreliminaryFolderDefault;
                    break;
                // A user field is shown only when it has non-whitespace text. UserField1 = "Ward"
                // sets DisplayUserField1 to true, while null, "" or "   " sets it to false. Names
                // that hit no case, such as the DisplayUserField ones, only raise the event.
                case "UserField1": DisplayUserField1 = !string.IsNullOrWhiteSpace(UserField1);
                    break;
                case "UserField2": DisplayUserField2 = !string.IsNullOrWhiteSpace(UserField2);
                    break;
                case "UserField3": DisplayUserField3 = !string.IsNullOrWhiteSpace(UserField3);
                    break;
                case "UserField4": DisplayUserField4 = !string.IsNullOrWhiteSpace(UserField4);
                    break;
                case "UserField5": DisplayUserField5 = !string.IsNullOrWhiteSpace(UserField5);
                    break;
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Every setter compares with == (ordinal for strings) and returns on an equal value. This
        /// avoids redundant events, and it also stops the re-entry from OnPropertyChanged after a
        /// default is restored.
        /// </summary>
        public string AppointmentDate
        {
            get { return _AppointmentDate; }
            set
            {
                if (_AppointmentDate == value) return;
                _AppointmentDate = value;
                OnPropertyChanged("AppointmentDate");
            }
        }
        public string Birthdate
        {
            get { return _Birthdate; }
            set
            {
                if (_Birthdate == value) return;
                _Birthdate = value;
                OnPropertyChanged("Birthdate");
            }
        }
        public string Dictator
        {
            get { return _Dictator; }
            set
            {
                if (_Dictator == value) return;
                _Dictator = value;
                OnPropertyChanged("Dictator");
            }
        }
        public string Gender
        {
            get { return _Gender; }
            set
            {
                if (_Gender == value) return;
                _Gender = value;
                OnPropertyChanged("Gender");
            }
        }
        public string OrderNumber
        {
            get { return _OrderNumber; }
            set
            {
                if (_OrderNumber == value) return;
                _OrderNumber = value;
                OnPropertyChanged("OrderNumber");
            }
        }
        public string PatientId
        {
            get { return _PatientId; }
            set
            {
                if (_PatientId == value) return;
                _PatientId = value;
                OnPropertyChanged("PatientId");
            }
        }
        public string PatientName
        {
            get { return _PatientName; }
            set
            {
                if (_PatientName == value) return;
                _PatientName = value;
                OnPropertyChanged("PatientName");
            }
        }
        public string AccountNumber
        {
            get { return _AccountNumber; }
            set
            {
                if (_AccountNumber == value) return;
                _AccountNumber = value;
                OnPropertyChanged("AccountNumber");
            }
        }
        public string PreliminaryFolder
        {
            get { return _PreliminaryFolder; }
            set
            {
                if (_PreliminaryFolder == value) return;
                _PreliminaryFolder = value;
                OnPropertyChanged("PreliminaryFolder");
            }
        }
        /// <summary>
        /// User field texts have no default. Null is kept here and only hides the field through its
        /// display flag.
        /// </summary>
        public string UserField1
        {
            get { return _UserField1; }
            set
            {
                if (_UserField1 == value) return;
                _UserField1 = value;
                OnPropertyChanged("UserField1");
            }
        }
        public string UserField2
        {
            get { return _UserField2; }
            set
            {
                if (_UserField2 == value) return;
                _UserField2 = value;
                OnPropertyChanged("UserField2");
            }
        }
        public string UserField3
        {
            get { return _UserField3; }
            set
            {
                if (_UserField3 == value) return;
                _UserField3 = value;
                OnPropertyChanged("UserField3");
            }
        }
        public string UserField4
        {
            get { return _UserField4; }
            set
            {
                if (_UserField4 == value) return;
                _UserField4 = value;
                OnPropertyChanged("UserField4");
            }
        }
        public string UserField5
        {
            get { return _UserField5; }
            set
            {
                if (_UserField5 == value) return;
                _UserField5 = value;
                OnPropertyChanged("UserField5");
            }
        }
        /// <summary>
        /// Should default to false.  Property is here rather than on the xml since it also involves checkboxes that need
        /// to be enabled or disabled
        /// </summary>
        public bool? DisplayUserField1
        {
            get{return _DisplayUserField1;}
            set
            {
                if (_DisplayUserField1 == value) return;
                // Setting a display flag directly hits no case in OnPropertyChanged. The value
                // therefore stands until the matching UserField text next changes.
                _DisplayUserField1 = value;
                OnPropertyChanged("DisplayUserField1");
            }
        }
        public bool? DisplayUserField2
        {
            get { return _DisplayUserField2; }
            set
            {
                if (_DisplayUserField2 == value) return;
                _DisplayUserField2 = value;
                OnPropertyChanged("DisplayUserField2");
            }
        }
        public bool? DisplayUserField3
        {
            get { return _DisplayUserField3; }
            set
            {
                if (_DisplayUserField3 == value) return;
                _DisplayUserField3 = value;
                OnPropertyChanged("DisplayUserField3");
            }
        }
        public bool? DisplayUserField4
        {
            get { return _DisplayUserField4; }
            set
            {
                if (_DisplayUserField4 == value) return;
                _DisplayUserField4 = value;
                OnPropertyChanged("DisplayUserField4");
            }
        }
        public bool? DisplayUserField5
        {
            get { return _DisplayUserField5; }
            set
            {
                if (_DisplayUserField5 == value) return;
                _DisplayUserField5 = value;
                OnPropertyChanged("DisplayUserField5");
            }
        }
        #endregion Properties
        #region IXmlSerializable
        /// <summary>
        /// Writes one child element per non-null text, named after its property, inside whatever
        /// element the caller has opened. The DisplayUserField flags are not written; ReadXml
        /// recreates them as it sets each user field.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
		{
			// Labels never stay null, since a null assignment is replaced by its default, so these
			// label elements are always written. In practice only a null user field produces no
			// element.
			if (AppointmentDate != null) writer.WriteElementString("AppointmentDate", AppointmentDate);
			if (Birthdate != null) writer.WriteElementString("Birthdate", Birthdate);
			if (Dictator != null) writer.WriteElementString("Dictator", Dictator);
			if (Gender != null) writer.WriteElementString("Gender", Gender);
			if (OrderNumber != null) writer.WriteElementString("OrderNumber", OrderNumber);
			if (PatientId != null) writer.WriteElementString("PatientId", PatientId);
			if (PatientName != null) writer.WriteElementString("PatientName", PatientName);
			if (AccountNumber != null) writer.WriteElementString("AccountNumber", AccountNumber);
			if (PreliminaryFolder != null) writer.WriteElementString("PreliminaryFolder", PreliminaryFolder);
			if (UserField1 != null) writer.WriteElementString("UserField1", UserField1);
			if (UserField2 != null) writer.WriteElementString("UserField2", UserField2);
			if (UserField3 != null) writer.WriteElementString("UserField3", UserField3);
			if (UserField4 != null) writer.WriteElementString("UserField4", UserField4);
			if (UserField5 != null) writer.WriteElementString("UserField5", UserField5);
		}

        /// <summary>
        /// Each Read steps to the next node. Child elements are matched by name in any order, and
        /// whitespace or text between them falls through the switch. The first end tag met at this
        /// level returns, leaving the reader on it.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
		{
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element:
						{
							// An empty element such as <Gender/> is skipped, so the property keeps
							// its current value, for example the constructor's default.
							if (reader.IsEmptyElement) break;
							var name = reader.LocalName;

							switch (name)
							{
								case "AppointmentDate":
									// ReadString returns the element's text and leaves the reader
									// on the child's end tag. The loop's next Read then passes
									// that tag, so it is never taken for the wrapper's end.
									// Assigning a user field here also sets its display flag.
									AppointmentDate = reader.ReadString();
									break;

								case "Birthdate":
									Birthdate = reader.ReadString();
									break;

								case "Dictator":
									Dictator = reader.ReadString();
									break;

								case "Gender":
									Gender = reader.ReadString();
									break;

								case "OrderNumber":
									OrderNumber = reader.ReadString();
									break;

								case "PatientId":
									PatientId = reader.ReadString();
									break;

								case "PatientName":
									PatientName = reader.ReadString();
									break;

								case "AccountNumber":
									AccountNumber = reader.ReadString();
									break;

								case "PreliminaryFolder":
									PreliminaryFolder = reader.ReadString();
									break;

								case "UserField1":
									UserField1 = reader.ReadString();
									break;

								case "UserField2":
									UserField2 = reader.ReadString();
									break;

								case "UserField3":
									UserField3 = reader.ReadString();
									break;

								case "UserField4":
									UserField4 = reader.ReadString();
									break;

								case "UserField5":
									UserField5 = reader.ReadString();
									break;

								default:
									// Unknown elements are skipped whole. Disposing the unread
									// subtree reader leaves this reader on that element's end tag,
									// so no nested content or inner end tag reaches this loop.
									using (reader.ReadSubtree())
									{
									}
									break;
							}
							break;
						}
					case System.Xml.XmlNodeType.EndElement:
						return;
				}
			}

		}
		public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Copies every text property from another instance of this class through the setters.
        /// Events fire only for values that differ, and display flags are recomputed only for user
        /// fields whose text changes. Any other ICacheable type throws InvalidCastException at the
        /// cast.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            var other = (ClientLabelsViewModel)cloneObject;
            AppointmentDate = other.AppointmentDate;
            Birthdate = other.Birthdate;
            Dictator = other.Dictator;
            Gender = other.Gender;
            OrderNumber = other.OrderNumber;
            PatientId = other.PatientId;
            PatientName = other.PatientName;
            AccountNumber = other.AccountNumber;
            PreliminaryFolder = other.PreliminaryFolder;
            UserField1 = other.UserField1;
            UserField2 = other.UserField2;
            UserField3 = other.UserField3;
            UserField4 = other.UserField4;
            UserField5 = other.UserField5;
        }
        #endregion IXmlSerializable
    }
}
