namespace Solridex.ShadowSync.Model
{
	public partial class Device
	{
		#region Properties (6)

		/// <summary>
		/// Gets/Sets TypeId.
		/// </summary>
		public int? TypeId { get; set; }

		/// <summary>
		/// Gets/Sets IsConfigured.
		/// </summary>
		public bool? IsConfigured { get; set; }

		/// <summary>
		/// Gets/Sets Identifier.
		/// </summary>
		public string Identifier { get; set; }

		/// <summary>
		/// Gets/Sets RootFolder.
		/// </summary>
		public DeviceFolder RootFolder { get; set; }

		/// <summary>
		/// Gets/Sets ShowsDictationLog.
		/// </summary>
		public bool? ShowsDictationLog { get; set; }

		/// <summary>
		/// Gets/Sets PrintsDictationLog.
		/// </summary>
		public bool? PrintsDictationLog { get; set; }

		#endregion Properties
	}
}
