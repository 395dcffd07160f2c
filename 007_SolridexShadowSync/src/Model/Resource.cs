namespace Solridex.ShadowSync.Model
{
	public partial class Resource
	{
		#region Properties (3)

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

		#endregion Properties
	}
}
