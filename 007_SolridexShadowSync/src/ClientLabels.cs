namespace Solridex.ShadowSync.Model
{
	public partial class ClientLabels
	{
		#region Properties (29)

		/// <summary>
		/// Gets/Sets Encounter.
		/// </summary>
		public string Encounter { get; set; }

		/// <summary>
		/// Gets/Sets AppointmentDate.
		/// </summary>
		public string AppointmentDate { get; set; }

		/// <summary>
		/// Gets/Sets Birthdate.
		/// </summary>
		public string Birthdate { get; set; }

		/// <summary>
		/// Gets/Sets Dictator.
		/// </summary>
		public string Dictator { get; set; }

		/// <summary>
		/// Gets/Sets Gender.
		/// </summary>
		public string Gender { get; set; }

		/// <summary>
		/// Gets/Sets OrderNumber.
		/// </summary>
		public string OrderNumber { get; set; }

		/// <summary>
		/// Gets/Sets PatientId.
		/// </summary>
		public string PatientId { get; set; }

		/// <summary>
		/// Gets/Sets PatientName.
		/// </summary>
		public string PatientName { get; set; }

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
		/// Gets/Sets PatientLetter.
		/// </summary>
		public string PatientLetter { get; set; }

		/// <summary>
		/// Gets/Sets Patient.
		/// </summary>
		public string Patient { get; set; }

		/// <summary>
		/// Gets/Sets Patients.
		/// </summary>
		public string Patients { get; set; }

		/// <summary>
		/// Gets/Sets AccountNumber.
		/// </summary>
		public string AccountNumber { get; set; }

		/// <summary>
		/// Gets/Sets AdmitDate.
		/// </summary>
		public string AdmitDate { get; set; }

		/// <summary>
		/// Gets/Sets DischargeDate.
		/// </summary>
		public string DischargeDate { get; set; }

		/// <summary>
		/// Gets/Sets PatientClass.
		/// </summary>
		public string PatientClass { get; set; }

		/// <summary>
		/// Gets/Sets PatientType.
		/// </summary>
		public string PatientType { get; set; }

		/// <summary>
		/// Gets/Sets Floor.
		/// </summary>
		public string Floor { get; set; }

		/// <summary>
		/// Gets/Sets Bed.
		/// </summary>
		public string Bed { get; set; }

		/// <summary>
		/// Gets/Sets Orders.
		/// </summary>
		public string Orders { get; set; }

		/// <summary>
		/// Gets/Sets OrdersOrderNumber.
		/// </summary>
		public string OrdersOrderNumber { get; set; }

		/// <summary>
		/// Gets/Sets OrderDescription.
		/// </summary>
		public string OrderDescription { get; set; }

		/// <summary>
		/// Gets/Sets Appointments.
		/// </summary>
		public string Appointments { get; set; }

		/// <summary>
		/// Gets/Sets Appointment.
		/// </summary>
		public string Appointment { get; set; }

		/// <summary>
		/// Gets/Sets Order.
		/// </summary>
		public string Order { get; set; }
		#endregion Properties
	}
}
