namespace Solridex.ShadowSync.Model
{
	public partial class WorkItemLogEntry
	{
		#region Properties (4)

		/// <summary>
		/// Gets/Sets Initials.
		/// </summary>
		public string Initials { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public NameConstruct Name { get; set; }

		/// <summary>
		/// Gets/Sets UserId.
		/// </summary>
		public int? UserId { get; set; }

		/// <summary>
		/// Gets/Sets UserName.
		/// </summary>
		public string UserName { get; set; }

		#endregion Properties
	}
}
