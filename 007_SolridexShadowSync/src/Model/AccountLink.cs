namespace Solridex.ShadowSync.Model
{
	public partial class AccountLink
	{
		#region Properties (2)

		/// <summary>
		/// Gets/Sets Source.
		/// </summary>
		public System.Uri Source { get; set; }

		/// <summary>
		/// Gets/Sets Target.
		/// </summary>
		public System.Uri Target { get; set; }

		#endregion Properties
	}
}
