namespace Solridex.ShadowSync.Model
{
	public partial class FeedbackCounts
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets FeedbackCount.
		/// </summary>
		public int? FeedbackCount { get; set; }

		/// <summary>
		/// Gets/Sets LastChecked.
		/// </summary>
		public System.DateTimeOffset? LastChecked { get; set; }

		/// <summary>
		/// Gets/Sets NewestItemDate.
		/// </summary>
		public System.DateTimeOffset? NewestItemDate { get; set; }

		#endregion Properties
	}
}
