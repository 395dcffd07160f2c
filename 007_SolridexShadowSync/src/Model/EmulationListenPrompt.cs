namespace Solridex.ShadowSync.Model
{
	public partial class EmulationListenPrompt
	{
		#region Properties (6)

		/// <summary>
		/// Gets/Sets EmulationId.
		/// </summary>
		public int? EmulationId { get; set; }

		/// <summary>
		/// Gets/Sets EmulationListenPromptId.
		/// </summary>
		public int? EmulationListenPromptId { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/Sets TagName.
		/// </summary>
		public string TagName { get; set; }

		/// <summary>
		/// Gets/Sets SortOrder.
		/// </summary>
		public int? SortOrder { get; set; }

		/// <summary>
		/// Gets/Sets EmulationPromptType.
		/// </summary>
		public EmulationPromptType EmulationPromptType { get; set; }

		#endregion Properties
	}
}
