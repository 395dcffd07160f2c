namespace Solridex.ShadowSync.Model
{
	public partial class Attestation
	{
		#region Properties (2)

		/// <summary>
		/// Gets/Sets Type.
		/// </summary>
		public string Type { get; set; }

		/// <summary>
		/// Gets/Sets Content.
		/// </summary>
		public string Content { get; set; }

		#endregion Properties
	}
}
