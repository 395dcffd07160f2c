namespace Solridex.ShadowSync.Model
{
	public partial class LocationResource
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets Code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		#endregion Properties
	}
}
