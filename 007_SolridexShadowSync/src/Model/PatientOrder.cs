namespace Solridex.ShadowSync.Model
{
	public partial class PatientOrder
	{
		#region Properties (18)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Patient.
		/// </summary>
		public System.Uri Patient { get; set; }

		/// <summary>
		/// Gets/Sets Appointment.
		/// </summary>
		public System.Uri Appointment { get; set; }

		/// <summary>
		/// Gets/Sets AccountNumber.
		/// </summary>
		public string AccountNumber { get; set; }

		/// <summary>
		/// Gets/Sets OrderNumber.
		/// </summary>
		public string OrderNumber { get; set; }

		/// <summary>
		/// Gets/Sets AccessionNumber.
		/// </summary>
		public string AccessionNumber { get; set; }

		/// <summary>
		/// Gets/Sets OrderStatusCode.
		/// </summary>
		public string OrderStatusCode { get; set; }

		/// <summary>
		/// Gets/Sets DateObserved.
		/// </summary>
		public System.DateTimeOffset? DateObserved { get; set; }

		/// <summary>
		/// Gets/Sets DateRequested.
		/// </summary>
		public System.DateTimeOffset? DateRequested { get; set; }

		/// <summary>
		/// Gets/Sets ItemCode.
		/// </summary>
		public string ItemCode { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets Notes.
		/// </summary>
		public string Notes { get; set; }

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
		/// Gets/Sets OrderingPhysician.
		/// </summary>
		public string OrderingPhysician { get; set; }

		#endregion Properties
	}
}
