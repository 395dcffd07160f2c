namespace Solridex.ShadowSync.Model
{
	public partial class ClientSettings
	{
		#region Properties (11)

		/// <summary>
		/// Gets/Sets CanSaveInSyncDictations.
		/// </summary>
		public bool? CanSaveInSyncDictations { get; set; }

		/// <summary>
		/// Gets/Sets CanSaveInSyncPassword.
		/// </summary>
		public bool? CanSaveInSyncPassword { get; set; }

		/// <summary>
		/// Gets/Sets CanSaveMobilePassword.
		/// </summary>
		public bool? CanSaveMobilePassword { get; set; }

		/// <summary>
		/// Gets/Sets DefaultDocumentType.
		/// </summary>
		public System.Uri DefaultDocumentType { get; set; }

		/// <summary>
		/// Gets/Sets DefaultLocation.
		/// </summary>
		public System.Uri DefaultLocation { get; set; }

		/// <summary>
		/// Gets/Sets IsBenchmarkKBEnabled.
		/// </summary>
		public bool? IsBenchmarkKBEnabled { get; set; }

		/// <summary>
		/// Gets/Sets PreferredTranscriptionFormat.
		/// </summary>
		public System.Uri PreferredTranscriptionFormat { get; set; }

		/// <summary>
		/// Gets/Sets ShowCommentOnCopy.
		/// </summary>
		public bool? ShowCommentOnCopy { get; set; }

		/// <summary>
		/// Gets/Sets UseProblemList.
		/// </summary>
		public bool? UseProblemList { get; set; }

		/// <summary>
		/// Gets/Sets WorkflowType.
		/// </summary>
		public System.Uri WorkflowType { get; set; }

		/// <summary>
		/// Gets/Sets EmailVerificationExpiration.
		/// </summary>
		public System.TimeSpan? EmailVerificationExpiration { get; set; }

		#endregion Properties
	}
}
