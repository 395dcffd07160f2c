namespace Solridex.ShadowSync.Model
{
	public partial class Ticket
	{
		#region Properties (14)

		/// <summary>
		/// Gets/Sets Application.
		/// </summary>
		public System.Uri Application { get; set; }

		/// <summary>
		/// Gets/Sets Assignee.
		/// </summary>
		public System.Uri Assignee { get; set; }

		/// <summary>
		/// Gets/Sets Caller.
		/// </summary>
		public string Caller { get; set; }

		/// <summary>
		/// Gets/Sets DateClosed.
		/// </summary>
		public System.DateTimeOffset? DateClosed { get; set; }

		/// <summary>
		/// Gets/Sets DateOpened.
		/// </summary>
		public System.DateTimeOffset? DateOpened { get; set; }

		/// <summary>
		/// Gets/Sets EmailAddress.
		/// </summary>
		public string EmailAddress { get; set; }

		/// <summary>
		/// Gets/Sets Message.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Gets/Sets Number.
		/// </summary>
		public int? Number { get; set; }

		/// <summary>
		/// Gets/Sets PhoneNumber.
		/// </summary>
		public string PhoneNumber { get; set; }

		/// <summary>
		/// Gets/Sets Priority.
		/// </summary>
		public System.Uri Priority { get; set; }

		/// <summary>
		/// Gets/Sets Status.
		/// </summary>
		public System.Uri Status { get; set; }

		/// <summary>
		/// Gets/Sets Submitter.
		/// </summary>
		public System.Uri Submitter { get; set; }

		/// <summary>
		/// Gets/Sets TranscriptionID.
		/// </summary>
		public int? TranscriptionID { get; set; }

		/// <summary>
		/// Gets/Sets User.
		/// </summary>
		public System.Uri User { get; set; }

		#endregion Properties
	}
}
