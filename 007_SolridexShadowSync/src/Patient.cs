namespace Solridex.ShadowSync.Model
{
	public partial class Patient
	{
		#region Properties (13)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public NameConstruct Name { get; set; }

		/// <summary>
		/// Gets/Sets Birthdate.
		/// </summary>
		public System.DateTimeOffset? Birthdate { get; set; }

		/// <summary>
		/// Gets/Sets Gender.
		/// </summary>
		public string Gender { get; set; }

		/// <summary>
		/// Gets/Sets HomePhone.
		/// </summary>
		public string HomePhone { get; set; }

		/// <summary>
		/// Gets/Sets WorkPhone.
		/// </summary>
		public string WorkPhone { get; set; }

		/// <summary>
		/// Gets/Sets Company.
		/// </summary>
		public string Company { get; set; }

		/// <summary>
		/// Gets/Sets AppointmentDate.
		/// </summary>
		public System.DateTimeOffset? AppointmentDate { get; set; }

		/// <summary>
		/// Gets/Sets Address.
		/// </summary>
		public AddressConstruct Address { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public Location Location { get; set; }

		/// <summary>
		/// Gets/Sets Data.
		/// </summary>
		public UserFieldsConstruct Data { get; set; }
        
        /// <summary>
        /// Gets/Sets AddToDB.
        /// </summary>
        public bool? AddToDB { get; set; }

		#endregion Properties
	}
}
