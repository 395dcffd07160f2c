namespace Solridex.ShadowSync.Model
{
	public partial class AddressConfiguration
	{
		#region Properties (8)

		/// <summary>
		/// Gets/Sets Address1Label.
		/// </summary>
		public string Address1Label { get; set; }

		/// <summary>
		/// Gets/Sets Address2Label.
		/// </summary>
		public string Address2Label { get; set; }

		/// <summary>
		/// Gets/Sets Address3Label.
		/// </summary>
		public string Address3Label { get; set; }

		/// <summary>
		/// Gets/Sets CityLabel.
		/// </summary>
		public string CityLabel { get; set; }

		/// <summary>
		/// Gets/Sets StateLabel.
		/// </summary>
		public string StateLabel { get; set; }

		/// <summary>
		/// Gets/Sets ZipLabel.
		/// </summary>
		public string ZipLabel { get; set; }

		/// <summary>
		/// Gets/Sets CompanyLabel.
		/// </summary>
		public string CompanyLabel { get; set; }

		/// <summary>
		/// Gets/Sets CountryLabel.
		/// </summary>
		public string CountryLabel { get; set; }

		#endregion Properties
	}
}
