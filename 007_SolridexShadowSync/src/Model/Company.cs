namespace Solridex.ShadowSync.Model
{
	public partial class Company
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets Code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Gets/Sets IsActive.
		/// </summary>
		public bool? IsActive { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		#endregion Properties
	}
}
