namespace Solridex.ShadowSync.Model
{
	public partial class TranscriptionAppends
	{
		#region Properties (1)

		/// <summary>
		/// Gets/Sets Count.
		/// </summary>
		public int? Count { get; set; }

		#endregion Properties
	}
}
