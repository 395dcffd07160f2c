namespace Solridex.ShadowSync.Model
{
	public partial class QACategory
	{
		#region Properties (5)

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/Sets MaxErrorCount.
		/// </summary>
		public int? MaxErrorCount { get; set; }

		/// <summary>
		/// Gets/Sets MaxErrorDeduction.
		/// </summary>
		public decimal? MaxErrorDeduction { get; set; }

		/// <summary>
		/// Gets/Sets SortOrder.
		/// </summary>
		public int? SortOrder { get; set; }

		/// <summary>
		/// Gets/Sets IsActive.
		/// </summary>
		public bool? IsActive { get; set; }

		#endregion Properties
	}
}
