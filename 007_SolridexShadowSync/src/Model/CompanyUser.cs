namespace Solridex.ShadowSync.Model
{
	public partial class CompanyUser
	{
		#region Properties (7)

		/// <summary>
		/// Gets/Sets UserName.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public NameConstruct Name { get; set; }

		/// <summary>
		/// Gets/Sets UserId.
		/// </summary>
		public int? UserId { get; set; }

		/// <summary>
		/// Gets/Sets PasswordDaysLeft.
		/// </summary>
		public int? PasswordDaysLeft { get; set; }

		/// <summary>
		/// Gets/Sets Email.
		/// </summary>
		public string Email { get; set; }

		/// <summary>
		/// Gets/Sets Phone1.
		/// </summary>
		public string Phone1 { get; set; }

		/// <summary>
		/// Gets/Sets Phone2.
		/// </summary>
		public string Phone2 { get; set; }

		#endregion Properties
	}
}
