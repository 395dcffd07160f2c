namespace Solridex.ShadowSync.Model
{
	public partial class ClientSupportInformation
	{
		#region Properties (17)

		/// <summary>
		/// Gets/Sets CompanyEmail.
		/// </summary>
		public string CompanyEmail { get; set; }

		/// <summary>
		/// Gets/Sets CompanyURL.
		/// </summary>
		public string CompanyURL { get; set; }

		/// <summary>
		/// Gets/Sets HelpDeskEMail.
		/// </summary>
		public string HelpDeskEMail { get; set; }

		/// <summary>
		/// Gets/Sets HelpDeskPhone.
		/// </summary>
		public string HelpDeskPhone { get; set; }

		/// <summary>
		/// Gets/Sets HelpDeskURL.
		/// </summary>
		public string HelpDeskURL { get; set; }

		/// <summary>
		/// Gets/Sets InQuiryHelpURL.
		/// </summary>
		public string InQuiryHelpURL { get; set; }

		/// <summary>
		/// Gets/Sets InQuiryLogo.
		/// </summary>
		public string InQuiryLogo { get; set; }

		/// <summary>
		/// Gets/Sets InQuiryURL.
		/// </summary>
		public string InQuiryURL { get; set; }

		/// <summary>
		/// Gets/Sets InScribeHelpURL.
		/// </summary>
		public string InScribeHelpURL { get; set; }

		/// <summary>
		/// Gets/Sets InScribeLogo.
		/// </summary>
		public string InScribeLogo { get; set; }

		/// <summary>
		/// Gets/Sets InSyncHelpURL.
		/// </summary>
		public string InSyncHelpURL { get; set; }

		/// <summary>
		/// Gets/Sets InSyncLogo.
		/// </summary>
		public string InSyncLogo { get; set; }

		/// <summary>
		/// Gets/Sets LicenseDescription.
		/// </summary>
		public string LicenseDescription { get; set; }

		/// <summary>
		/// Gets/Sets MobileInstructions.
		/// </summary>
		public string MobileInstructions { get; set; }

		/// <summary>
		/// Gets/Sets SoftwareURL.
		/// </summary>
		public string SoftwareURL { get; set; }

		/// <summary>
		/// Gets/Sets SystemName.
		/// </summary>
		public string SystemName { get; set; }

		/// <summary>
		/// Gets/Sets WelcomeURL.
		/// </summary>
		public string WelcomeURL { get; set; }

		#endregion Properties
	}
}
