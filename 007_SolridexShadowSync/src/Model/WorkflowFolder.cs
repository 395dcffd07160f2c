namespace Solridex.ShadowSync.Model
{
	public partial class WorkflowFolder
	{
		#region Properties (8)

		/// <summary>
		/// Gets/Sets BracketedFieldBehavior.
		/// </summary>
		public System.Uri BracketedFieldBehavior { get; set; }

		/// <summary>
		/// Gets/Sets CanCompleteAll.
		/// </summary>
		public bool? CanCompleteAll { get; set; }

		/// <summary>
		/// Gets/Sets CompleteLabel.
		/// </summary>
		public string CompleteLabel { get; set; }

		/// <summary>
		/// Gets/Sets IsEnabled.
		/// </summary>
		public bool? IsEnabled { get; set; }

		/// <summary>
		/// Gets/Sets IsLocationBased.
		/// </summary>
		public bool? IsLocationBased { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/Sets Status.
		/// </summary>
		public System.Uri Status { get; set; }

		/// <summary>
		/// Gets/Sets TranscriptionCount.
		/// </summary>
		public int? TranscriptionCount { get; set; }

		#endregion Properties
	}
}
