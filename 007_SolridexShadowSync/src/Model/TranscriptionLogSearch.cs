namespace Solridex.ShadowSync.Model
{
	public partial class TranscriptionLogSearch
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets Client.
		/// </summary>
		public System.Uri Client { get; set; }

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
