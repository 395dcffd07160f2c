namespace Solridex.ShadowSync.Model
{
	public partial class AssociateType
	{
		#region Properties (2)

		/// <summary>
		/// Gets/Sets ClientCode.
		/// </summary>
		public string ClientCode { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		#endregion Properties
	}
}
