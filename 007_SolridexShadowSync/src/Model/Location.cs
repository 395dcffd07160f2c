namespace Solridex.ShadowSync.Model
{
	public partial class Location
	{
		#region Properties (7)

		/// <summary>
		/// Gets/Sets ClientCode.
		/// </summary>
		public string ClientCode { get; set; }

		/// <summary>
		/// Gets/Sets Code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Gets/Sets DictationId.
		/// </summary>
		public string DictationId { get; set; }

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets InTouchId.
		/// </summary>
		public string InTouchId { get; set; }

		/// <summary>
		/// Gets/Sets LocationId.
		/// </summary>
		public int? LocationId { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		#endregion Properties
	}
}
