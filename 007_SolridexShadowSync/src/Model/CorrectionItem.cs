namespace Solridex.ShadowSync.Model
{
	public partial class CorrectionItem
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets Client.
		/// </summary>
		public System.Uri Client { get; set; }

		/// <summary>
		/// Gets/Sets CorrectionTranscriptionID.
		/// </summary>
		public int? CorrectionTranscriptionID { get; set; }

		/// <summary>
		/// Gets/Sets OriginalTranscriptionID.
		/// </summary>
		public int? OriginalTranscriptionID { get; set; }

		#endregion Properties
	}
}
