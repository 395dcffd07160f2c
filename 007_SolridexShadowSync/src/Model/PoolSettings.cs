namespace Solridex.ShadowSync.Model
{
	public partial class PoolSettings
	{
		#region Properties (15)

		/// <summary>
		/// Gets/Sets QAIsOptional.
		/// </summary>
		public bool? QAIsOptional { get; set; }

		/// <summary>
		/// Gets/Sets QAPercent.
		/// </summary>
		public int? QAPercent { get; set; }

		/// <summary>
		/// Gets/Sets CanCorrect.
		/// </summary>
		public bool? CanCorrect { get; set; }

		/// <summary>
		/// Gets/Sets CanChooseQALevel.
		/// </summary>
		public bool? CanChooseQALevel { get; set; }

		/// <summary>
		/// Gets/Sets CanDeliverToClient.
		/// </summary>
		public bool? CanDeliverToClient { get; set; }

		/// <summary>
		/// Gets/Sets CanViewPrior.
		/// </summary>
		public bool? CanViewPrior { get; set; }

		/// <summary>
		/// Gets/Sets CanPrint.
		/// </summary>
		public bool? CanPrint { get; set; }

		/// <summary>
		/// Gets/Sets MarkPriorAsQT.
		/// </summary>
		public bool? MarkPriorAsQT { get; set; }

		/// <summary>
		/// Gets/Sets CanInvalidate.
		/// </summary>
		public bool? CanInvalidate { get; set; }

		/// <summary>
		/// Gets/Sets DefaultWorkflowOverride.
		/// </summary>
		public System.Uri DefaultWorkflowOverride { get; set; }

		/// <summary>
		/// Gets/Sets AlwaysSearchForPatientRelatedArtifactsOnLoad.
		/// </summary>
		public bool? AlwaysSearchForPatientRelatedArtifactsOnLoad { get; set; }

		/// <summary>
		/// Gets/Sets AlwaysShowSinglePatientArtifact.
		/// </summary>
		public bool? AlwaysShowSinglePatientArtifact { get; set; }

		/// <summary>
		/// Gets/Sets AlwaysShowSinglePatientRelatedArtifact.
		/// </summary>
		public bool? AlwaysShowSinglePatientRelatedArtifact { get; set; }

		/// <summary>
		/// Gets/Sets AlwaysLoadFirstPatientVisitArtifact.
		/// </summary>
		public bool? AlwaysLoadFirstPatientVisitArtifact { get; set; }

		/// <summary>
		/// Gets/Sets AlwaysShowSinglePatientArtifactFromAuthorListing.
		/// </summary>
		public bool? AlwaysShowSinglePatientArtifactFromAuthorListing { get; set; }

		#endregion Properties
	}
}
