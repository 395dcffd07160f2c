namespace Solridex.ShadowSync.Model
{
	public partial class CompanySupportInformation
	{
		#region Properties (2)

		/// <summary>
		/// Gets/Sets LicenseDescription.
		/// </summary>
		public string LicenseDescription { get; set; }

		/// <summary>
		/// Gets/Sets SystemName.
		/// </summary>
		public string SystemName { get; set; }

		#endregion Properties
	}
}
