namespace Solridex.ShadowSync.Model
{
	public partial class ProblemListCategory
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/Sets Order.
		/// </summary>
		public int? Order { get; set; }

		#endregion Properties
	}
}
