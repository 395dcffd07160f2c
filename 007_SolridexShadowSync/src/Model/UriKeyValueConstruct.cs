namespace Solridex.ShadowSync.Model
{
	public partial class UriKeyValueConstruct
	{
		#region Properties (2)

		/// <summary>
		/// Gets/Sets Key.
		/// </summary>
		public System.Uri Key { get; set; }

		/// <summary>
		/// Gets/Sets Value.
		/// </summary>
		public System.Uri Value { get; set; }

		#endregion Properties
	}
}
