namespace Solridex.ShadowSync.Model
{
	public partial class TranscriptionLogEntry
	{
		#region Properties (4)

		/// <summary>
		/// Gets/Sets DocumentPrice.
		/// </summary>
		public decimal? DocumentPrice { get; set; }

		/// <summary>
		/// Gets/Sets Lines.
		/// </summary>
		public int? Lines { get; set; }

		/// <summary>
		/// Gets/Sets QTLines.
		/// </summary>
		public int? QTLines { get; set; }

		/// <summary>
		/// Gets/Sets Transcription.
		/// </summary>
		public Transcription Transcription { get; set; }

		#endregion Properties
	}
}
