namespace Solridex.ShadowSync.Model
{
	public partial class DeviceFolderConfigurationOption
	{
		#region Properties (5)

		/// <summary>
		/// Gets/Sets ClientId.
		/// </summary>
		public System.Uri ClientId { get; set; }

		/// <summary>
		/// Gets/Sets DocumentId.
		/// </summary>
		public System.Uri DocumentId { get; set; }

		/// <summary>
		/// Gets/Sets IsStat.
		/// </summary>
		public bool? IsStat { get; set; }

		/// <summary>
		/// Gets/Sets LocationId.
		/// </summary>
		public System.Uri LocationId { get; set; }

		/// <summary>
		/// Gets/Sets UserId.
		/// </summary>
		public System.Uri UserId { get; set; }

		#endregion Properties
	}
}
