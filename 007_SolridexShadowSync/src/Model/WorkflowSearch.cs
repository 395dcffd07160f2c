namespace Solridex.ShadowSync.Model
{
	public partial class WorkflowSearch
	{
		#region Properties (10)

		/// <summary>
		/// Gets/Sets AdditionalAuthenticator.
		/// </summary>
		public System.Uri AdditionalAuthenticator { get; set; }

		/// <summary>
		/// Gets/Sets AppointmentDate.
		/// </summary>
		public DateRangeConstruct AppointmentDate { get; set; }

		/// <summary>
		/// Gets/Sets Clinician.
		/// </summary>
		public System.Uri Clinician { get; set; }

		/// <summary>
		/// Gets/Sets DateDictated.
		/// </summary>
		public DateRangeConstruct DateDictated { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public System.Uri Location { get; set; }

		/// <summary>
		/// Gets/Sets Patient.
		/// </summary>
		public Patient Patient { get; set; }

		/// <summary>
		/// Gets/Sets ReceiptCode.
		/// </summary>
		public string ReceiptCode { get; set; }

		/// <summary>
		/// Gets/Sets TID.
		/// </summary>
		public int? TID { get; set; }

		/// <summary>
		/// Gets/Sets WorkType.
		/// </summary>
		public System.Uri WorkType { get; set; }

		/// <summary>
		/// Gets/Sets Data.
		/// </summary>
		public UserFieldsConstruct Data { get; set; }

		#endregion Properties
	}
}
