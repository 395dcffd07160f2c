namespace Solridex.ShadowSync.Model
{
	public partial class PatientVisit
	{
		#region Properties (32)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Type.
		/// </summary>
		public System.Uri Type { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public System.Uri Location { get; set; }

		/// <summary>
		/// Gets/Sets Patient.
		/// </summary>
		public System.Uri Patient { get; set; }

		/// <summary>
		/// Gets/Sets AppointmentDate.
		/// </summary>
		public System.DateTimeOffset? AppointmentDate { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets OrderNumber.
		/// </summary>
		public string OrderNumber { get; set; }

		/// <summary>
		/// Gets/Sets UserField1.
		/// </summary>
		public string UserField1 { get; set; }

		/// <summary>
		/// Gets/Sets UserField2.
		/// </summary>
		public string UserField2 { get; set; }

		/// <summary>
		/// Gets/Sets UserField3.
		/// </summary>
		public string UserField3 { get; set; }

		/// <summary>
		/// Gets/Sets UserField4.
		/// </summary>
		public string UserField4 { get; set; }

		/// <summary>
		/// Gets/Sets UserField5.
		/// </summary>
		public string UserField5 { get; set; }

		/// <summary>
		/// Gets/Sets AdmitDate.
		/// </summary>
		public System.DateTimeOffset? AdmitDate { get; set; }

		/// <summary>
		/// Gets/Sets DischargeDate.
		/// </summary>
		public System.DateTimeOffset? DischargeDate { get; set; }

		/// <summary>
		/// Gets/Sets AccountNumber.
		/// </summary>
		public string AccountNumber { get; set; }

		/// <summary>
		/// Gets/Sets Room.
		/// </summary>
		public string Room { get; set; }

		/// <summary>
		/// Gets/Sets Bed.
		/// </summary>
		public string Bed { get; set; }

		/// <summary>
		/// Gets/Sets Floor.
		/// </summary>
		public string Floor { get; set; }

		/// <summary>
		/// Gets/Sets Facility.
		/// </summary>
		public string Facility { get; set; }

		/// <summary>
		/// Gets/Sets PatientLocation.
		/// </summary>
		public string PatientLocation { get; set; }

		/// <summary>
		/// Gets/Sets PatientClass.
		/// </summary>
		public string PatientClass { get; set; }

		/// <summary>
		/// Gets/Sets PatientType.
		/// </summary>
		public string PatientType { get; set; }

		/// <summary>
		/// Gets/Sets ReferringPhysician.
		/// </summary>
		public string ReferringPhysician { get; set; }

		/// <summary>
		/// Gets/Sets AttendingPhysician.
		/// </summary>
		public string AttendingPhysician { get; set; }

		/// <summary>
		/// Gets/Sets ConsultingPhysician.
		/// </summary>
		public string ConsultingPhysician { get; set; }

		/// <summary>
		/// Gets/Sets AdmittingPhysician.
		/// </summary>
		public string AdmittingPhysician { get; set; }

		/// <summary>
		/// Gets/Sets PrimaryCarePhysician.
		/// </summary>
		public string PrimaryCarePhysician { get; set; }

		/// <summary>
		/// Gets/Sets AppointmentStatusID.
		/// </summary>
		public string AppointmentStatusID { get; set; }

		/// <summary>
		/// Gets/Sets AppointmentClientCode.
		/// </summary>
		public string AppointmentClientCode { get; set; }

		/// <summary>
		/// Gets/Sets DictationCount.
		/// </summary>
		public int? DictationCount { get; set; }

		/// <summary>
		/// Gets/Sets TranscriptionCount.
		/// </summary>
		public int? TranscriptionCount { get; set; }

		/// <summary>
		/// Gets/Sets ScheduleResource.
		/// </summary>
		public System.Uri ScheduleResource { get; set; }

		#endregion Properties
	}
}
