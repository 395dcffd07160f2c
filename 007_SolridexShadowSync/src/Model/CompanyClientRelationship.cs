namespace Solridex.ShadowSync.Model
{
	public partial class CompanyClientRelationship
	{
		#region Properties (10)

		/// <summary>
		/// Gets/Sets AutomaticDictationCheckIn.
		/// </summary>
		public System.TimeSpan? AutomaticDictationCheckIn { get; set; }

		/// <summary>
		/// Gets/Sets CanAddAssociates.
		/// </summary>
		public bool? CanAddAssociates { get; set; }

		/// <summary>
		/// Gets/Sets CanKeepWorkLocal.
		/// </summary>
		public bool? CanKeepWorkLocal { get; set; }

		/// <summary>
		/// Gets/Sets EnableClientFeedback.
		/// </summary>
		public bool? EnableClientFeedback { get; set; }

		/// <summary>
		/// Gets/Sets EnableRetrieveAndCorrect.
		/// </summary>
		public bool? EnableRetrieveAndCorrect { get; set; }

		/// <summary>
		/// Gets/Sets IsClientPrimaryCompany.
		/// </summary>
		public bool? IsClientPrimaryCompany { get; set; }

		/// <summary>
		/// Gets/Sets MarkTextFromPriorTranscriptionAsQT.
		/// </summary>
		public bool? MarkTextFromPriorTranscriptionAsQT { get; set; }

		/// <summary>
		/// Gets/Sets QABeforeRelease.
		/// </summary>
		public bool? QABeforeRelease { get; set; }

		/// <summary>
		/// Gets/Sets QAIsOptional.
		/// </summary>
		public bool? QAIsOptional { get; set; }

		/// <summary>
		/// Gets/Sets StatusLevels.
		/// </summary>
		public int? StatusLevels { get; set; }

		#endregion Properties
	}
}
