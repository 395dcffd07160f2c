namespace Solridex.ShadowSync.Model
{
	public partial class DeviceFolder
	{
		#region Properties (5)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public int? Id { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets Configurations.
		/// </summary>
		public System.Collections.Generic.List<DeviceFolderConfigurationOption> Configurations { get; set; }

		/// <summary>
		/// Gets/Sets Folders.
		/// </summary>
		public System.Collections.Generic.List<DeviceFolder> Folders { get; set; }

		#endregion Properties
	}
}
