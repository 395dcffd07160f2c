namespace Solridex.ShadowSync.Model
{
	public partial class DocumentTypeSettings
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets PreferredTranscriptionFormat.
		/// </summary>
		public System.Uri PreferredTranscriptionFormat { get; set; }

		/// <summary>
		/// Gets/Sets RequiresAdditionalSignature.
		/// </summary>
		public bool? RequiresAdditionalSignature { get; set; }

		/// <summary>
		/// Gets/Sets UpdateAllArtifactFieldsOnApply.
		/// </summary>
		public bool? UpdateAllArtifactFieldsOnApply { get; set; }

		#endregion Properties
	}
}
