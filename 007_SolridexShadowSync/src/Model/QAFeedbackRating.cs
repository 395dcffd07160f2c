namespace Solridex.ShadowSync.Model
{
	public partial class QAFeedbackRating
	{
		#region Properties (4)

		/// <summary>
		/// Gets/Sets QARating.
		/// </summary>
		public System.Uri QARating { get; set; }

		/// <summary>
		/// Gets/Sets Comment.
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// Gets/Sets ErrorMarker.
		/// </summary>
		public string ErrorMarker { get; set; }

		/// <summary>
		/// Gets/Sets DictationTime.
		/// </summary>
		public System.TimeSpan? DictationTime { get; set; }

		#endregion Properties
	}
}
