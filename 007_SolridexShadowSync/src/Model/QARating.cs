namespace Solridex.ShadowSync.Model
{
	public partial class QARating
	{
		#region Properties (6)

		/// <summary>
		/// Gets/Sets Category.
		/// </summary>
		public System.Uri Category { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets Points.
		/// </summary>
		public decimal? Points { get; set; }

		/// <summary>
		/// Gets/Sets SortOrder.
		/// </summary>
		public int? SortOrder { get; set; }

		/// <summary>
		/// Gets/Sets IsActive.
		/// </summary>
		public bool? IsActive { get; set; }

		/// <summary>
		/// Gets/Sets Shortcut.
		/// </summary>
		public string Shortcut { get; set; }

		#endregion Properties
	}
}
