namespace Solridex.ShadowSync.Model
{
	public partial class Associate
	{
		#region Properties (19)

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets AutoFax.
		/// </summary>
		public bool? AutoFax { get; set; }

		/// <summary>
		/// Gets/Sets BusinessName.
		/// </summary>
		public string BusinessName { get; set; }

		/// <summary>
		/// Gets/Sets Code.
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Gets/Sets DeliveryType.
		/// </summary>
		public System.Uri DeliveryType { get; set; }

		/// <summary>
		/// Gets/Sets Email.
		/// </summary>
		public string Email { get; set; }

		/// <summary>
		/// Gets/Sets Fax.
		/// </summary>
		public string Fax { get; set; }

		/// <summary>
		/// Gets/Sets Greeting.
		/// </summary>
		public string Greeting { get; set; }

		/// <summary>
		/// Gets/Sets Phone.
		/// </summary>
		public string Phone { get; set; }

		/// <summary>
		/// Gets/Sets Specialty.
		/// </summary>
		public string Specialty { get; set; }

		/// <summary>
		/// Gets/Sets Address.
		/// </summary>
		public AddressConstruct Address { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public NameConstruct Name { get; set; }

		/// <summary>
		/// Gets/Sets IsInformal.
		/// </summary>
		public bool? IsInformal { get; set; }

		/// <summary>
		/// Gets/Sets IsPrimary.
		/// </summary>
		public bool? IsPrimary { get; set; }

		/// <summary>
		/// Gets/Sets IsPCP.
		/// </summary>
		public bool? IsPCP { get; set; }

		/// <summary>
		/// Gets/Sets AddToDB.
		/// </summary>
		public bool? AddToDB { get; set; }

		/// <summary>
		/// Gets/Sets AssociateTypes.
		/// </summary>
		public System.Collections.Generic.List<System.Uri> AssociateTypes { get; set; }

		/// <summary>
		/// Gets/Sets ReferralLocation.
		/// </summary>
		public System.Uri ReferralLocation { get; set; }

		/// <summary>
		/// Gets/Sets ReferralUser.
		/// </summary>
		public System.Uri ReferralUser { get; set; }

		#endregion Properties
	}
}
