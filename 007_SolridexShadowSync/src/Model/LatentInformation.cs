namespace Solridex.ShadowSync.Model
{
	public partial class LatentInformation
	{
		#region Properties (4)

		/// <summary>
		/// Gets/Sets LatentID.
		/// </summary>
		public int? LatentID { get; set; }

		/// <summary>
		/// Gets/Sets Start.
		/// </summary>
		public System.TimeSpan? Start { get; set; }

		/// <summary>
		/// Gets/Sets End.
		/// </summary>
		public System.TimeSpan? End { get; set; }

		/// <summary>
		/// Gets/Sets SpeedupFactor.
		/// </summary>
		public int? SpeedupFactor { get; set; }

		#endregion Properties
	}
}
