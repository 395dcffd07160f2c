namespace Solridex.ShadowSync.Model
{
	public partial class TranscriptionReportEntry
	{
		#region Properties (12)

		/// <summary>
		/// Gets/Sets Author.
		/// </summary>
		public string Author { get; set; }

		/// <summary>
		/// Gets/Sets DocumentPrice.
		/// </summary>
		public decimal? DocumentPrice { get; set; }

		/// <summary>
		/// Gets/Sets DocumentType.
		/// </summary>
		public string DocumentType { get; set; }

		/// <summary>
		/// Gets/Sets IsShadowScribe.
		/// </summary>
		public bool? IsShadowScribe { get; set; }

		/// <summary>
		/// Gets/Sets IsStat.
		/// </summary>
		public bool? IsStat { get; set; }

		/// <summary>
		/// Gets/Sets Lines.
		/// </summary>
		public int? Lines { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public string Location { get; set; }

		/// <summary>
		/// Gets/Sets PatientId.
		/// </summary>
		public string PatientId { get; set; }

		/// <summary>
		/// Gets/Sets PatientName.
		/// </summary>
		public string PatientName { get; set; }

		/// <summary>
		/// Gets/Sets QTLines.
		/// </summary>
		public int? QTLines { get; set; }

		/// <summary>
		/// Gets/Sets ReceiptCode.
		/// </summary>
		public string ReceiptCode { get; set; }

		/// <summary>
		/// Gets/Sets TranscriptionId.
		/// </summary>
		public int? TranscriptionId { get; set; }

		#endregion Properties
	}
}
