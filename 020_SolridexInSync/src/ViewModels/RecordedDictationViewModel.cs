/*
 * Holds the state of one recorded dictation for data binding. It covers who recorded it, the
 * document type, location, patient, appointment and orders, plus status flags, free-text fields
 * and recording metadata. Each property setter stores the new value and raises PropertyChanged
 * only when that value differs. OnPropertyChanged also re-derives DictationStatusType whenever
 * DictationStatus changes. The static BindingPath strings give callers property paths, including
 * dotted paths into the nested appointment and patient objects, so fields can be bound by name.
 * Clone builds a new instance with the same values and shares every referenced object with the
 * original.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Solridex.InSync.Common;

namespace Solridex.InSync.ViewModels
{
	/// <summary>
	/// Change notification flows only through this instance's PropertyChanged event, so subscribers
	/// of one instance hear nothing from a copy made by Clone.
	/// </summary>
	public class RecordedDictationViewModel : INotifyPropertyChanged
	{
		//NOTE: Whenever adding a property to this class, be sure to also add the corresponding property to the Clone() function.

		#region Static properties
		public static readonly string BindingPath_OrderNumber = nameof(OrderNumber);
		/// <summary>
		/// nameof keeps these top-level paths in step with the property names at compile time, so
		/// renaming a property here updates its path automatically.
		/// </summary>
		public static readonly string BindingPath_UserField1 = nameof(UserField1);
		public static readonly string BindingPath_UserField2 = nameof(UserField2);
		public static readonly string BindingPath_UserField3 = nameof(UserField3);
		public static readonly string BindingPath_UserField4 = nameof(UserField4);
		public static readonly string BindingPath_UserField5 = nameof(UserField5);
		public static readonly string BindingPath_AccountNumber = nameof(AccountNumber);
		public static readonly string BindingPath_PatientCode = nameof(PatientCode);
		public static readonly string BindingPath_AppointmentDate = nameof(AppointmentDate);
		public static readonly string BindingPath_Appointment = nameof(Appointment);
		/// <summary>
		/// Nested paths are built by string concatenation, so this one is
		/// "Appointment.AppointmentDate". Segments after the first dot are plain literals that the
		/// compiler does not check against AppointmentViewModel.
		/// </summary>
		public static readonly string BindingPath_Appointment_AppointmentDate = BindingPath_Appointment + ".AppointmentDate";
		public static readonly string BindingPath_Appointment_AccountNumber = BindingPath_Appointment + ".AccountNumber";
		public static readonly string BindingPath_Appointment_AdmitDate = BindingPath_Appointment + ".AdmitDate";
		public static readonly string BindingPath_Appointment_Bed = BindingPath_Appointment + ".Bed";
		public static readonly string BindingPath_Appointment_Description = BindingPath_Appointment + ".Description";
		public static readonly string BindingPath_Appointment_DischargeDate = BindingPath_Appointment + ".DischargeDate";
		public static readonly string BindingPath_Appointment_Floor = BindingPath_Appointment + ".Floor";
		public static readonly string BindingPath_Appointment_AdmittingPhysician = BindingPath_Appointment + ".AdmittingPhysician";
		public static readonly string BindingPath_Appointment_AttendingPhysician = BindingPath_Appointment + ".AttendingPhysician";
		public static readonly string BindingPath_Appointment_ConsultingPhysician = BindingPath_Appointment + ".ConsultingPhysician";
		public static readonly string BindingPath_Appointment_PatientClass = BindingPath_Appointment + ".PatientClass";
		public static readonly string BindingPath_Appointment_PatientType = BindingPath_Appointment + ".PatientType";
		public static readonly string BindingPath_Appointment_PrimaryCarePhysician = BindingPath_Appointment + ".PrimaryCarePhysician";
		public static readonly string BindingPath_Appointment_ReferringPhysician= BindingPath_Appointment + ".ReferringPhysician";
		public static readonly string BindingPath_Appointment_UserFields= BindingPath_Appointment + ".UserFields";
		/// <summary>
		/// Paths compose more than one level deep: this yields
		/// "Appointment.UserFields.OrderNumber". These are separate from the top-level OrderNumber
		/// and UserField1..5 properties of this class.
		/// </summary>
		public static readonly string BindingPath_Appointment_UserFields_OrderNumber = BindingPath_Appointment_UserFields + ".OrderNumber";
		public static readonly string BindingPath_Appointment_UserFields_UF1 = BindingPath_Appointment_UserFields + ".UserField1";
		public static readonly string BindingPath_Appointment_UserFields_UF2 = BindingPath_Appointment_UserFields + ".UserField2";
		public static readonly string BindingPath_Appointment_UserFields_UF3 = BindingPath_Appointment_UserFields + ".UserField3";
		public static readonly string BindingPath_Appointment_UserFields_UF4 = BindingPath_Appointment_UserFields + ".UserField4";
		public static readonly string BindingPath_Appointment_UserFields_UF5 = BindingPath_Appointment_UserFields + ".UserField5";
		public static readonly string BindingPath_Appointment_Location = BindingPath_Appointment + ".Location";
		public static readonly string BindingPath_Appointment_Location_Name = BindingPath_Appointment_Location + ".Name";
		/// <summary>
		/// The segment is ".ScheduleResource" even though the field is named Resource, so the Name
		/// path below is "Appointment.ScheduleResource.Name".
		/// </summary>
		public static readonly string BindingPath_Appointment_Resource = BindingPath_Appointment + ".ScheduleResource";
		public static readonly string BindingPath_Appointment_Resource_Name = BindingPath_Appointment_Resource + ".Name";
		public static readonly string BindingPath_Patient = nameof(Patient);
		public static readonly string BindingPath_Patient_Birthdate = BindingPath_Patient + ".Birthdate";
		public static readonly string BindingPath_Patient_Code = BindingPath_Patient + ".Code";
		public static readonly string BindingPath_Patient_Gender = BindingPath_Patient + ".Gender";
		public static readonly string BindingPath_Patient_Name = BindingPath_Patient + ".Name";
		/// <summary>
		/// Three levels deep, giving "Patient.Name.FullName".
		/// </summary>
		public static readonly string BindingPath_Patient_Name_Full = BindingPath_Patient_Name + ".FullName";
		public static readonly string BindingPath_Patient_UserFields = BindingPath_Patient + ".UserFields";
		public static readonly string BindingPath_Patient_UserFields_OrderNumber = BindingPath_Patient_UserFields + ".OrderNumber";
		public static readonly string BindingPath_Patient_UserFields_UF1 = BindingPath_Patient_UserFields + ".UserField1";
		public static readonly string BindingPath_Patient_UserFields_UF2 = BindingPath_Patient_UserFields + ".UserField2";
		public static readonly string BindingPath_Patient_UserFields_UF3 = BindingPath_Patient_UserFields + ".UserField3";
		public static readonly string BindingPath_Patient_UserFields_UF4 = BindingPath_Patient_UserFields + ".UserField4";
		public static readonly string BindingPath_Patient_UserFields_UF5 = BindingPath_Patient_UserFields + ".UserField5";
		#endregion

		#region Instance fields
		/// <summary>
		/// Backing fields for the notifying properties below; writing them directly bypasses
		/// PropertyChanged and the DictationStatusType derivation.
		/// </summary>
		UserViewModel _User;
		DocumentTypeViewModel _DocumentType;
		LocationViewModel _Location;
		PatientViewModel _Patient;
		AppointmentViewModel _Appointment;
		ObservableCollection<OrderViewModel> _Orders;
		DictationStatuses _DictationStatus;
		/// <summary>
		/// Normally derived from _DictationStatus in OnPropertyChanged, but it has its own public
		/// setter and can be assigned independently.
		/// </summary>
		DictationStatusTypes _DictationStatusType;
		bool _IsHidden;
		bool _IsStat;
		bool _IsRecordingComplete;
		bool _IsRecordingEmpty;
		bool _IsPrimary;
		bool _IsNew;
		DateTimeOffset? _AppointmentDate;
		string _AccountNumber;
		string _OrderNumber;
		string _UserField1;
		string _UserField2;
		string _UserField3;
		string _UserField4;
		string _UserField5;
		string _FileName;
		string _TrackDictation;
		DateTimeOffset? _DateDictated;
		TimeSpan? _DictationLength;
		string _SourceMachine;
		string _PatientCode;
		#endregion

		#region Construction
		/// <summary>
		/// Only Orders is initialised, so a new instance has an empty, non-null Orders collection,
		/// while every other reference and nullable property starts as null.
		/// </summary>
		public RecordedDictationViewModel()
		{
			this.Orders = new ObservableCollection<OrderViewModel>();
		}
		#endregion

		#region INotifyPropertyChanged members

		/// <summary>
		/// Raised once per effective change; setters that receive an equal value stay silent.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Every setter routes through here, so any side effect added to this method applies to all
		/// properties.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			// The null-conditional call means no subscribers is not an error.
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			// The DictationStatus notification is raised before DictationStatusType is recomputed,
			// so handlers of that first event still see the old type. Assigning the type goes
			// through its own setter, which raises a second notification only if the derived type
			// actually differs.
			if (propertyName == nameof(DictationStatus))
				this.DictationStatusType = Solridex.InSync.Common.DictationStatusesExtensions.GetStatusType(this.DictationStatus);
		}

		#endregion

		#region Instance properties
		public UserViewModel User
		{
			get => _User;
			set
			{
				// For string properties != compares text, and for the nullable date and time
				// properties null equals null. For the view-model references the comparison uses
				// whatever equality operator those types define.
				if (_User != value)
				{
					_User = value;
					OnPropertyChanged(nameof(User));
				}
			}
		}

		public DocumentTypeViewModel DocumentType
		{
			get => _DocumentType;
			set
			{
				if (_DocumentType != value)
				{
					_DocumentType = value;
					OnPropertyChanged(nameof(DocumentType));
				}
			}
		}

		public LocationViewModel Location
		{
			get => _Location;
			set
			{
				if (_Location != value)
				{
					_Location = value;
					OnPropertyChanged(nameof(Location));
				}
			}
		}

		public PatientViewModel Patient
		{
			get => _Patient;
			set
			{
				if (_Patient != value)
				{
					_Patient = value;
					OnPropertyChanged(nameof(Patient));
				}
			}
		}

		public AppointmentViewModel Appointment
		{
			get => _Appointment;
			set
			{
				if (_Appointment != value)
				{
					_Appointment = value;
					OnPropertyChanged(nameof(Appointment));
				}
			}
		}
		/// <summary>
		/// Replacing the collection raises Orders here, but adding or removing items inside it is
		/// reported only by the collection's own CollectionChanged event.
		/// </summary>
		public ObservableCollection<OrderViewModel> Orders
		{
			get => _Orders;
			set
			{
				if (_Orders != value)
				{
					_Orders = value;
					OnPropertyChanged(nameof(Orders));
				}
			}
		}

		/// <summary>
		/// Setting this property also updates DictationStatusType through OnPropertyChanged.
		/// Example: status A to B raises DictationStatus, then DictationStatusType only when
		/// GetStatusType(B) differs from the current type.
		/// </summary>
		public DictationStatuses DictationStatus
		{
			get => _DictationStatus;
			set
			{
				if (_DictationStatus != value)
				{
					_DictationStatus = value;
					OnPropertyChanged(nameof(DictationStatus));
				}
			}
		}

		/// <summary>
		/// A direct assignment here is not checked against DictationStatus and holds until the next
		/// status change overwrites it.
		/// </summary>
		public DictationStatusTypes DictationStatusType
		{
			get => _DictationStatusType;
			set
			{
				if (_DictationStatusType != value)
				{
					_DictationStatusType = value;
					OnPropertyChanged(nameof(DictationStatusType));
				}
			}
		}

		public bool IsHidden
		{
			get => _IsHidden;
			set
			{
				if (_IsHidden != value)
				{
					_IsHidden = value;
					OnPropertyChanged(nameof(IsHidden));
				}
			}
		}

		public bool IsStat
		{
			get => _IsStat;
			set
			{
				if (_IsStat != value)
				{
					_IsStat = value;
					OnPropertyChanged(nameof(IsStat));
				}
			}
		}

		public bool IsRecordingComplete
		{
			get => _IsRecordingComplete;
			set
			{
				if (_IsRecordingComplete != value)
				{
					_IsRecordingComplete = value;
					OnPropertyChanged(nameof(IsRecordingComplete));
				}
			}
		}

		public bool IsRecordingEmpty
		{
			get => _IsRecordingEmpty;
			set
			{
				if (_IsRecordingEmpty != value)
				{
					_IsRecordingEmpty = value;
					OnPropertyChanged(nameof(IsRecordingEmpty));
				}
			}
		}

		public bool IsPrimary
		{
			get => _IsPrimary;
			set
			{
				if (_IsPrimary != value)
				{
					_IsPrimary = value;
					OnPropertyChanged(nameof(IsPrimary));
				}
			}
		}

		public bool IsNew
		{
			get => _IsNew;
			set
			{
				if (_IsNew != value)
				{
					_IsNew = value;
					OnPropertyChanged(nameof(IsNew));
				}
			}
		}

		/// <summary>
		/// Independent of Appointment.AppointmentDate: nothing in this class copies one to the
		/// other.
		/// </summary>
		public DateTimeOffset? AppointmentDate
		{
			get => _AppointmentDate;
			set
			{
				if (_AppointmentDate != value)
				{
					_AppointmentDate = value;
					OnPropertyChanged(nameof(AppointmentDate));
				}
			}
		}

		/// <summary>
		/// Like OrderNumber, UserField1..5 and PatientCode, this stands apart from the same-named
		/// values reachable through Appointment or Patient and is never synchronised with them.
		/// </summary>
		public string AccountNumber
		{
			get => _AccountNumber;
			set
			{
				if (_AccountNumber != value)
				{
					_AccountNumber = value;
					OnPropertyChanged(nameof(AccountNumber));
				}
			}
		}

		public string OrderNumber
		{
			get => _OrderNumber;
			set
			{
				if (_OrderNumber != value)
				{
					_OrderNumber = value;
					OnPropertyChanged(nameof(OrderNumber));
				}
			}
		}

		public string UserField1
		{
			get => _UserField1;
			set
			{
				if (_UserField1 != value)
				{
					_UserField1 = value;
					OnPropertyChanged(nameof(UserField1));
				}
			}
		}

		public string UserField2
		{
			get => _UserField2;
			set
			{
				if (_UserField2 != value)
				{
					_UserField2 = value;
					OnPropertyChanged(nameof(UserField2));
				}
			}
		}

		public string UserField3
		{
			get => _UserField3;
			set
			{
				if (_UserField3 != value)
				{
					_UserField3 = value;
					OnPropertyChanged(nameof(UserField3));
				}
			}
		}

		public string UserField4
		{
			get => _UserField4;
			set
			{
				if (_UserField4 != value)
				{
					_UserField4 = value;
					OnPropertyChanged(nameof(UserField4));
				}
			}
		}

		public string UserField5
		{
			get => _UserField5;
			set
			{
				if (_UserField5 != value)
				{
					_UserField5 = value;
					OnPropertyChanged(nameof(UserField5));
				}
			}
		}

		public string FileName
		{
			get => _FileName;
			set
			{
				if (_FileName != value)
				{
					_FileName = value;
					OnPropertyChanged(nameof(FileName));
				}
			}
		}

		public string TrackDictation
		{
			get => _TrackDictation;
			set
			{
				if (_TrackDictation != value)
				{
					_TrackDictation = value;
					OnPropertyChanged(nameof(TrackDictation));
				}
			}
		}

		public DateTimeOffset? DateDictated
		{
			get => _DateDictated;
			set
			{
				if (_DateDictated != value)
				{
					_DateDictated = value;
					OnPropertyChanged(nameof(DateDictated));
				}
			}
		}

		/// <summary>
		/// Null means no length has been set; a zero TimeSpan is a distinct value and would raise a
		/// change from null.
		/// </summary>
		public TimeSpan? DictationLength
		{
			get => _DictationLength;
			set
			{
				if (_DictationLength != value)
				{
					_DictationLength = value;
					OnPropertyChanged(nameof(DictationLength));
				}
			}
		}

		public string SourceMachine
		{
			get => _SourceMachine;
			set
			{
				if (_SourceMachine != value)
				{
					_SourceMachine = value;
					OnPropertyChanged(nameof(SourceMachine));
				}
			}
		}

		public string PatientCode
		{
			get => _PatientCode;
			set
			{
				if (_PatientCode != value)
				{
					_PatientCode = value;
					OnPropertyChanged(nameof(PatientCode));
				}
			}
		}

		#endregion

		#region Functions
		/// <summary>
		/// Shallow copy. Value-typed and string members are copied, but User, DocumentType,
		/// Location, Patient, Appointment and the Orders collection are the same instances. For
		/// example, adding an order to the copy's Orders also adds it to the original's.
		/// </summary>
		public RecordedDictationViewModel Clone()
		{
			// Initialisers run in the listed order, which matters for status. Setting
			// DictationStatus first derives a type on the copy, then DictationStatusType is
			// assigned the original's value, so the copy keeps whatever type the original had even
			// if it had been set apart from its status. The Orders collection created by the
			// constructor is discarded in favour of the shared one.
			var copy = new RecordedDictationViewModel
			{
				User = User
				,DocumentType = DocumentType
				,Location = Location
				,Patient = Patient
				,Appointment = Appointment
				,Orders = Orders
				,DictationStatus = DictationStatus
				,DictationStatusType = DictationStatusType
				,IsHidden = IsHidden
				,IsStat = IsStat
				,IsRecordingComplete = IsRecordingComplete
				,IsRecordingEmpty = IsRecordingEmpty
				,IsPrimary = IsPrimary
				,IsNew = IsNew
				,AppointmentDate = AppointmentDate
				,AccountNumber = AccountNumber
				,OrderNumber = OrderNumber
				,UserField1 = UserField1
				,UserField2 = UserField2
				,UserField3 = UserField3
				,UserField4 = UserField4
				,UserField5 = UserField5
				,FileName = FileName
				,TrackDictation = TrackDictation
				,DateDictated = DateDictated
				,DictationLength = DictationLength
				,SourceMachine = SourceMachine
				,PatientCode = PatientCode
			};
			// The copy starts with no PropertyChanged subscribers, so notifications raised while
			// initialising it reached no one.
			return copy;
		}
		#endregion
	}
}
