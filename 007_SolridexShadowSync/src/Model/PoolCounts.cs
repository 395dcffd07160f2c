namespace Solridex.ShadowSync.Model
{
	public partial class PoolCounts
	{
		#region Properties (2)

		/// <summary>
		/// Gets/Sets LastChecked.
		/// </summary>
		public System.DateTimeOffset? LastChecked { get; set; }

		/// <summary>
		/// Gets/Sets PoolCount.
		/// </summary>
		public int? PoolCount { get; set; }

		#endregion Properties
	}
}
