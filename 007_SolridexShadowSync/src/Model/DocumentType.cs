namespace Solridex.ShadowSync.Model
{
	public partial class DocumentType
	{
		#region Properties (4)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/Sets EmulationPromptType.
		/// </summary>
		public EmulationPromptType? EmulationPromptType { get; set; }

		#endregion Properties
	}
}
