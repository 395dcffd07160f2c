namespace Solridex.ShadowSync.Model
{
	public partial class DictationInfo
	{
		#region Properties (21)

		/// <summary>
		/// Gets/Sets AccountNumber.
		/// </summary>
		public string AccountNumber { get; set; }

		/// <summary>
		/// Gets/Sets Appointment.
		/// </summary>
		public System.Uri Appointment { get; set; }

		/// <summary>
		/// Gets/Sets AppointmentDate.
		/// </summary>
		public System.DateTimeOffset? AppointmentDate { get; set; }

		/// <summary>
		/// Gets/Sets AudioFilePath.
		/// </summary>
		public string AudioFilePath { get; set; }

		/// <summary>
		/// Gets/Sets Client.
		/// </summary>
		public System.Uri Client { get; set; }

		/// <summary>
		/// Gets/Sets Data.
		/// </summary>
		public UserFieldsConstruct Data { get; set; }

		/// <summary>
		/// Gets/Sets DateDictated.
		/// </summary>
		public System.DateTimeOffset? DateDictated { get; set; }

		/// <summary>
		/// Gets/Sets DictationLength.
		/// </summary>
		public System.TimeSpan? DictationLength { get; set; }

		/// <summary>
		/// Gets/Sets DictationSource.
		/// </summary>
		public System.Uri DictationSource { get; set; }

		/// <summary>
		/// Gets/Sets DocumentType.
		/// </summary>
		public System.Uri DocumentType { get; set; }

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public int? Id { get; set; }

		/// <summary>
		/// Gets/Sets InTouchFileRateId.
		/// </summary>
		public string InTouchFileRateId { get; set; }

		/// <summary>
		/// Gets/Sets IsStat.
		/// </summary>
		public bool? IsStat { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public System.Uri Location { get; set; }

		/// <summary>
		/// Gets/Sets Patient.
		/// </summary>
		public string Patient { get; set; }

		/// <summary>
		/// Gets/Sets PatientVisit.
		/// </summary>
		public System.Uri PatientVisit { get; set; }

		/// <summary>
		/// Gets/Sets ReceiptCode.
		/// </summary>
		public string ReceiptCode { get; set; }

		/// <summary>
		/// Gets/Sets SourceMachineName.
		/// </summary>
		public string SourceMachineName { get; set; }

		/// <summary>
		/// Gets/Sets User.
		/// </summary>
		public System.Uri User { get; set; }

		/// <summary>
		/// Gets/Sets Comment.
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// Gets/Sets Orders.
		/// </summary>
		public System.Collections.Generic.List<DictationOrderInfo> Orders { get; set; }

		#endregion Properties
	}
}
