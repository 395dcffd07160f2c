namespace Solridex.ShadowSync.Model
{
	public partial class AppointmentSearch
	{
		#region Properties (2)

		/// <summary>
		/// Gets/Sets MatchAnyCriteria.
		/// </summary>
		public bool? MatchAnyCriteria { get; set; }

		/// <summary>
		/// Gets/Sets Criteria.
		/// </summary>
		public Appointment Criteria { get; set; }

		#endregion Properties
	}
}
