namespace Solridex.ShadowSync.Model
{
	public partial class AddressConstruct
	{
		#region Properties (7)

		/// <summary>
		/// Gets/Sets Address1.
		/// </summary>
		public string Address1 { get; set; }

		/// <summary>
		/// Gets/Sets Address2.
		/// </summary>
		public string Address2 { get; set; }

		/// <summary>
		/// Gets/Sets Address3.
		/// </summary>
		public string Address3 { get; set; }

		/// <summary>
		/// Gets/Sets City.
		/// </summary>
		public string City { get; set; }

		/// <summary>
		/// Gets/Sets Country.
		/// </summary>
		public string Country { get; set; }

		/// <summary>
		/// Gets/Sets State.
		/// </summary>
		public string State { get; set; }

		/// <summary>
		/// Gets/Sets ZipCode.
		/// </summary>
		public string ZipCode { get; set; }

		#endregion Properties
	}
}
