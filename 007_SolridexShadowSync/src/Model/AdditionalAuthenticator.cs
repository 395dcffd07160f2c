namespace Solridex.ShadowSync.Model
{
	public partial class AdditionalAuthenticator
	{
		#region Properties (2)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		#endregion Properties
	}
}
