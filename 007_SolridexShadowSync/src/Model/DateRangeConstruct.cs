namespace Solridex.ShadowSync.Model
{
	public partial class DateRangeConstruct
	{
		#region Properties (2)

		/// <summary>
		/// Gets/Sets End.
		/// </summary>
		public System.DateTimeOffset? End { get; set; }

		/// <summary>
		/// Gets/Sets Start.
		/// </summary>
		public System.DateTimeOffset? Start { get; set; }

		#endregion Properties
	}
}
