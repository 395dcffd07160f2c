namespace Solridex.ShadowSync.Model
{
	public partial class CompanyUserSettings
	{
		#region Properties (11)

		/// <summary>
		/// Gets/Sets CanAddAssociates.
		/// </summary>
		public bool? CanAddAssociates { get; set; }

		/// <summary>
		/// Gets/Sets CanCheckForNewDictations.
		/// </summary>
		public bool? CanCheckForNewDictations { get; set; }

		/// <summary>
		/// Gets/Sets CanCreateNewTranscriptions.
		/// </summary>
		public bool? CanCreateNewTranscriptions { get; set; }

		/// <summary>
		/// Gets/Sets CanEditPatient.
		/// </summary>
		public bool? CanEditPatient { get; set; }

		/// <summary>
		/// Gets/Sets CanPrint.
		/// </summary>
		public bool? CanPrint { get; set; }

		/// <summary>
		/// Gets/Sets CanViewPool.
		/// </summary>
		public bool? CanViewPool { get; set; }

		/// <summary>
		/// Gets/Sets CanViewPriorTranscriptions.
		/// </summary>
		public bool? CanViewPriorTranscriptions { get; set; }

		/// <summary>
		/// Gets/Sets MaximumIncompleteLocalWorkItemCount.
		/// </summary>
		public int? MaximumIncompleteLocalWorkItemCount { get; set; }

		/// <summary>
		/// Gets/Sets MaximumLocalWorkItemCount.
		/// </summary>
		public int? MaximumLocalWorkItemCount { get; set; }

		/// <summary>
		/// Gets/Sets QALevel.
		/// </summary>
		public int? QALevel { get; set; }

		/// <summary>
		/// Gets/Sets ShowFinalCounts.
		/// </summary>
		public bool? ShowFinalCounts { get; set; }

		#endregion Properties
	}
}
