namespace Solridex.ShadowSync.Model
{
	public partial class Checkout
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets WorkItemTypes.
		/// </summary>
		public System.Collections.Generic.List<System.Uri> WorkItemTypes { get; set; }

		/// <summary>
		/// Gets/Sets LocalWorkItems.
		/// </summary>
		public System.Collections.Generic.List<System.Uri> LocalWorkItems { get; set; }

		/// <summary>
		/// Gets/Sets CorrectionItem.
		/// </summary>
		public CorrectionItem CorrectionItem { get; set; }

		#endregion Properties
	}
}
