namespace Solridex.ShadowSync.Model
{
	/// <summary>
	/// A patient visit with its encounter target.
	/// </summary>
	public partial class PatientVisit_WITHPATIENT : PatientVisit
	{
		#region Properties (1)

		/// <summary>
		/// Gets/Sets Target.
		/// </summary>
		public EncounterTarget Target { get; set; }

		#endregion Properties
	}
}
