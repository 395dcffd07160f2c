namespace Solridex.ShadowSync.Model
{
	public partial class CDAOptions
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets Version.
		/// </summary>
		public int? Version { get; set; }

		/// <summary>
		/// Gets/Sets MaximumDepth.
		/// </summary>
		public int? MaximumDepth { get; set; }

		/// <summary>
		/// Gets/Sets AvailableSections.
		/// </summary>
		public System.Collections.Generic.List<CDASection> AvailableSections { get; set; }

		#endregion Properties
	}
}
