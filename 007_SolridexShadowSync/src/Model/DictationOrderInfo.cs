namespace Solridex.ShadowSync.Model
{
	public partial class DictationOrderInfo
	{
		#region Properties (1)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		#endregion Properties
	}
}
