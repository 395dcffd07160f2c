namespace Solridex.ShadowSync.Model
{
	public partial class TranscriptionReportSearch
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets ClientCode.
		/// </summary>
		public string ClientCode { get; set; }

		/// <summary>
		/// Gets/Sets DateDelivered.
		/// </summary>
		public DateRangeConstruct DateDelivered { get; set; }

		/// <summary>
		/// Gets/Sets DateTranscribed.
		/// </summary>
		public DateRangeConstruct DateTranscribed { get; set; }

		#endregion Properties
	}
}
