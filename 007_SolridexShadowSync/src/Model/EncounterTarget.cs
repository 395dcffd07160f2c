namespace Solridex.ShadowSync.Model
{
	public partial class EncounterTarget
	{
		#region Properties (5)

		/// <summary>
		/// Gets/Sets Birthdate.
		/// </summary>
		public System.DateTimeOffset? Birthdate { get; set; }

		/// <summary>
		/// Gets/Sets Code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Gets/Sets Gender.
		/// </summary>
		public string Gender { get; set; }

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public NameConstruct Name { get; set; }

		#endregion Properties
	}
}
