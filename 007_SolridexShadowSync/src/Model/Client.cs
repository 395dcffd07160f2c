namespace Solridex.ShadowSync.Model
{
	public partial class Client
	{
		#region Properties (8)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/Sets IsActive.
		/// </summary>
		public bool? IsActive { get; set; }

		/// <summary>
		/// Gets/Sets Address.
		/// </summary>
		public AddressConstruct Address { get; set; }

		/// <summary>
		/// Gets/Sets ClientId.
		/// </summary>
		public int? ClientId { get; set; }

		/// <summary>
		/// Gets/Sets InTouchSuspendedAutoUploadHours.
		/// </summary>
		public int? InTouchSuspendedAutoUploadHours { get; set; }

		/// <summary>
		/// Gets/Sets InTouchGreeting.
		/// </summary>
		public string InTouchGreeting { get; set; }

		#endregion Properties
	}
}
