namespace Solridex.ShadowSync.Model
{
	public partial class CDASection
	{
		#region Properties (6)

		/// <summary>
		/// Gets/Sets Code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Gets/Sets CodeSystem.
		/// </summary>
		public string CodeSystem { get; set; }

		/// <summary>
		/// Gets/Sets CodeSystemName.
		/// </summary>
		public string CodeSystemName { get; set; }

		/// <summary>
		/// Gets/Sets ParentSectionId.
		/// </summary>
		public int? ParentSectionId { get; set; }

		/// <summary>
		/// Gets/Sets SectionId.
		/// </summary>
		public int? SectionId { get; set; }

		/// <summary>
		/// Gets/Sets Title.
		/// </summary>
		public string Title { get; set; }

		#endregion Properties
	}
}
