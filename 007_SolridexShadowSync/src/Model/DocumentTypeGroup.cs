namespace Solridex.ShadowSync.Model
{
	public partial class DocumentTypeGroup
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/Sets DocumentTypes.
		/// </summary>
		public System.Collections.Generic.List<System.Uri> DocumentTypes { get; set; }

		/// <summary>
		/// Gets/Sets Users.
		/// </summary>
		public System.Collections.Generic.List<System.Uri> Users { get; set; }

		#endregion Properties
	}
}
