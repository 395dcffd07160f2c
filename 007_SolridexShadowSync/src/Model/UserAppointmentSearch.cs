namespace Solridex.ShadowSync.Model
{
	public partial class UserAppointmentSearch
	{
		#region Properties (1)

		/// <summary>
		/// Gets/Sets AppointmentDate.
		/// </summary>
		public DateRangeConstruct AppointmentDate { get; set; }

		#endregion Properties
	}
}
