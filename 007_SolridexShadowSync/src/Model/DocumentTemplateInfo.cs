namespace Solridex.ShadowSync.Model
{
	public partial class DocumentTemplateInfo
	{
		#region Properties (12)

		/// <summary>
		/// Gets/Sets CanDismiss.
		/// </summary>
		public bool? CanDismiss { get; set; }

		/// <summary>
		/// Gets/Sets Client.
		/// </summary>
		public System.Uri Client { get; set; }

		/// <summary>
		/// Gets/Sets ContentType.
		/// </summary>
		public System.Uri ContentType { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets DocumentType.
		/// </summary>
		public System.Uri DocumentType { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public System.Uri Location { get; set; }

		/// <summary>
		/// Gets/Sets MTNotes.
		/// </summary>
		public string MTNotes { get; set; }

		/// <summary>
		/// Gets/Sets NonVisibleCharacters.
		/// </summary>
		public int? NonVisibleCharacters { get; set; }

		/// <summary>
		/// Gets/Sets TemplateNonVisibleCharacters.
		/// </summary>
		public int? TemplateNonVisibleCharacters { get; set; }

		/// <summary>
		/// Gets/Sets TemplateVisibleCharacters.
		/// </summary>
		public int? TemplateVisibleCharacters { get; set; }

		/// <summary>
		/// Gets/Sets User.
		/// </summary>
		public System.Uri User { get; set; }

		/// <summary>
		/// Gets/Sets VisibleCharacters.
		/// </summary>
		public int? VisibleCharacters { get; set; }

		#endregion Properties
	}
}
