namespace Solridex.ShadowSync.Model
{
	public partial class EncounterSearch
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets OrderNumber.
		/// </summary>
		public string OrderNumber { get; set; }

		/// <summary>
		/// Gets/Sets PatientId.
		/// </summary>
		public string PatientId { get; set; }

		/// <summary>
		/// Gets/Sets PatientName.
		/// </summary>
		public string PatientName { get; set; }

		#endregion Properties
	}
}
