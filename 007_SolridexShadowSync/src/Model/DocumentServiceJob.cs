namespace Solridex.ShadowSync.Model
{
	public partial class DocumentServiceJob
	{
		#region Properties (10)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Client.
		/// </summary>
		public System.Uri Client { get; set; }

		/// <summary>
		/// Gets/Sets User.
		/// </summary>
		public System.Uri User { get; set; }

		/// <summary>
		/// Gets/Sets DocumentType.
		/// </summary>
		public System.Uri DocumentType { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public System.Uri Location { get; set; }

		/// <summary>
		/// Gets/Sets Artifact.
		/// </summary>
		public System.Uri Artifact { get; set; }

		/// <summary>
		/// Gets/Sets ReceiptCode.
		/// </summary>
		public string ReceiptCode { get; set; }

		/// <summary>
		/// Gets/Sets IsMarkedForClientReview.
		/// </summary>
		public bool? IsMarkedForClientReview { get; set; }

		/// <summary>
		/// Gets/Sets Comment.
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// Gets/Sets Tags.
		/// </summary>
		public System.Collections.Generic.List<string> Tags { get; set; }

		#endregion Properties
	}
}
