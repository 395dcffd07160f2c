namespace Solridex.ShadowSync.Model
{
	public partial class InTouchUser
	{
		#region Properties (12)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public NameConstruct Name { get; set; }

		/// <summary>
		/// Gets/Sets ClientCode.
		/// </summary>
		public string ClientCode { get; set; }

		/// <summary>
		/// Gets/Sets DictationId.
		/// </summary>
		public string DictationId { get; set; }

		/// <summary>
		/// Gets/Sets UserName.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Gets/Sets DictationEmulationId.
		/// </summary>
		public int? DictationEmulationId { get; set; }

		/// <summary>
		/// Gets/Sets InTouchDID.
		/// </summary>
		public string InTouchDID { get; set; }

		/// <summary>
		/// Gets/Sets InTouchReviewPIN.
		/// </summary>
		public int? InTouchReviewPIN { get; set; }

		/// <summary>
		/// Gets/Sets InTouchId.
		/// </summary>
		public string InTouchId { get; set; }

		/// <summary>
		/// Gets/Sets UserId.
		/// </summary>
		public int UserId { get; set; }

		/// <summary>
		/// Gets/Sets LocationId.
		/// </summary>
		public int? LocationId { get; set; }

		/// <summary>
		/// Gets/Sets InTouchGreeting.
		/// </summary>
		public string InTouchGreeting { get; set; }

		#endregion Properties
	}
}
