namespace Solridex.ShadowSync.Model
{
	public partial class ProgramVersion
	{
		#region Properties (4)

		/// <summary>
		/// Gets/Sets Info.
		/// </summary>
		public string Info { get; set; }

		/// <summary>
		/// Gets/Sets IsUpgradeAvailable.
		/// </summary>
		public bool? IsUpgradeAvailable { get; set; }

		/// <summary>
		/// Gets/Sets IsUpgradeRequired.
		/// </summary>
		public bool? IsUpgradeRequired { get; set; }

		/// <summary>
		/// Gets/Sets VersionNumber.
		/// </summary>
		public string VersionNumber { get; set; }

		#endregion Properties
	}
}
