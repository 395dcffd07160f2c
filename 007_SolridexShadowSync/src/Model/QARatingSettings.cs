namespace Solridex.ShadowSync.Model
{
	public partial class QARatingSettings
	{
		#region Properties (4)

		/// <summary>
		/// Gets/Sets Program.
		/// </summary>
		public System.Uri Program { get; set; }

		/// <summary>
		/// Gets/Sets IsFeedbackGraded.
		/// </summary>
		public bool? IsFeedbackGraded { get; set; }

		/// <summary>
		/// Gets/Sets CanChangeIsFeedbackGraded.
		/// </summary>
		public bool? CanChangeIsFeedbackGraded { get; set; }

		/// <summary>
		/// Gets/Sets RatingsEnabled.
		/// </summary>
		public bool? RatingsEnabled { get; set; }

		#endregion Properties
	}
}
