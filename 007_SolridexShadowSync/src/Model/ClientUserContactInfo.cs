namespace Solridex.ShadowSync.Model
{
	public partial class ClientUserContactInfo
	{
		#region Properties (1)

		/// <summary>
		/// Gets/Sets Email.
		/// </summary>
		public string Email { get; set; }

		#endregion Properties
	}
}
