namespace Solridex.ShadowSync.Model
{
	public partial class ClientUserSettings
	{
		#region Properties (9)

		/// <summary>
		/// Gets/Sets CanAccessSearchAll.
		/// </summary>
		public bool? CanAccessSearchAll { get; set; }

		/// <summary>
		/// Gets/Sets CanDictate.
		/// </summary>
		public bool? CanDictate { get; set; }

		/// <summary>
		/// Gets/Sets CanResumeMobileSession.
		/// </summary>
		public bool? CanResumeMobileSession { get; set; }

		/// <summary>
		/// Gets/Sets CanSaveInSyncPassword.
		/// </summary>
		public bool? CanSaveInSyncPassword { get; set; }

		/// <summary>
		/// Gets/Sets CanSaveMobilePassword.
		/// </summary>
		public bool? CanSaveMobilePassword { get; set; }

		/// <summary>
		/// Gets/Sets PreferredTranscriptionFormat.
		/// </summary>
		public System.Uri PreferredTranscriptionFormat { get; set; }

		/// <summary>
		/// Gets/Sets RequiresAdditionalSignature.
		/// </summary>
		public bool? RequiresAdditionalSignature { get; set; }

		/// <summary>
		/// Gets/Sets SessionTimeout.
		/// </summary>
		public int? SessionTimeout { get; set; }

		/// <summary>
		/// Gets/Sets EmailVerificationPolicy.
		/// </summary>
		public string EmailVerificationPolicy { get; set; }

		#endregion Properties
	}
}
