namespace Solridex.ShadowSync.Model
{
	public partial class Transcription
	{
		#region Properties (19)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public int? Id { get; set; }

		/// <summary>
		/// Gets/Sets DocumentType.
		/// </summary>
		public string DocumentType { get; set; }

		/// <summary>
		/// Gets/Sets DateDictated.
		/// </summary>
		public System.DateTimeOffset? DateDictated { get; set; }

		/// <summary>
		/// Gets/Sets AppointmentDate.
		/// </summary>
		public System.DateTimeOffset? AppointmentDate { get; set; }

		/// <summary>
		/// Gets/Sets User.
		/// </summary>
		public ClientUser User { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public Location Location { get; set; }

		/// <summary>
		/// Gets/Sets Patient.
		/// </summary>
		public Patient Patient { get; set; }

		/// <summary>
		/// Gets/Sets Data.
		/// </summary>
		public UserFieldsConstruct Data { get; set; }

		/// <summary>
		/// Gets/Sets Comment.
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// Gets/Sets CurrentSignature.
		/// </summary>
		public Authentication CurrentSignature { get; set; }

		/// <summary>
		/// Gets/Sets WorkType.
		/// </summary>
		public DocumentType WorkType { get; set; }

		/// <summary>
		/// Gets/Sets Actions.
		/// </summary>
		public System.Collections.Generic.List<string> Actions { get; set; }

		/// <summary>
		/// Gets/Sets Authorizers.
		/// </summary>
		public System.Collections.Generic.List<System.Uri> Authorizers { get; set; }

		/// <summary>
		/// Gets/Sets Tags.
		/// </summary>
		public System.Collections.Generic.List<string> Tags { get; set; }

		/// <summary>
		/// Gets/Sets Appends.
		/// </summary>
		public TranscriptionAppends Appends { get; set; }

		/// <summary>
		/// Gets/Sets ReceiptCode.
		/// </summary>
		public string ReceiptCode { get; set; }

		/// <summary>
		/// Gets/Sets Folder.
		/// </summary>
		public System.Uri Folder { get; set; }

		/// <summary>
		/// Gets/Sets IsStat.
		/// </summary>
		public bool? IsStat { get; set; }

		/// <summary>
		/// Gets/Sets DateArchived.
		/// </summary>
		public System.DateTimeOffset? DateArchived { get; set; }

		#endregion Properties
	}
}
