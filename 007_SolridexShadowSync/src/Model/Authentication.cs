namespace Solridex.ShadowSync.Model
{
	public partial class Authentication
	{
		#region Properties (5)

		/// <summary>
		/// Gets/Sets Authorizer.
		/// </summary>
		public System.Uri Authorizer { get; set; }

		/// <summary>
		/// Gets/Sets Authenticator.
		/// </summary>
		public System.Uri Authenticator { get; set; }

		/// <summary>
		/// Gets/Sets DateSigned.
		/// </summary>
		public System.DateTimeOffset? DateSigned { get; set; }

		/// <summary>
		/// Gets/Sets Attestation.
		/// </summary>
		public Attestation Attestation { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		#endregion Properties
	}
}
