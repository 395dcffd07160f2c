namespace Solridex.ShadowSync.Model
{
	public partial class TranscriptionTag
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets Color.
		/// </summary>
		public string Color { get; set; }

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
