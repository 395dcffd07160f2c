namespace Solridex.ShadowSync.Model
{
	public partial class ClientUser
	{
		#region Properties (5)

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

		#endregion Properties
	}
}
