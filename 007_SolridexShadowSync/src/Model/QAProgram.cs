namespace Solridex.ShadowSync.Model
{
	public partial class QAProgram
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets IsActive.
		/// </summary>
		public bool? IsActive { get; set; }

		#endregion Properties
	}
}
