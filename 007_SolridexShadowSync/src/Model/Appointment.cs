namespace Solridex.ShadowSync.Model
{
	public partial class Appointment
	{
		#region Properties (8)

		/// <summary>
		/// Gets/Sets Date.
		/// </summary>
		public System.DateTimeOffset? Date { get; set; }

		/// <summary>
		/// Gets/Sets Patient.
		/// </summary>
		public Patient Patient { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets Data.
		/// </summary>
		public UserFieldsConstruct Data { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public Location Location { get; set; }

		/// <summary>
		/// Gets/Sets HasDictation.
		/// </summary>
		public bool? HasDictation { get; set; }

		/// <summary>
		/// Gets/Sets Resource.
		/// </summary>
		public Resource Resource { get; set; }

		/// <summary>
		/// Gets/Sets AccountNumber.
		/// </summary>
		public string AccountNumber { get; set; }

		#endregion Properties
	}
}
