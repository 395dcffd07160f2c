namespace Solridex.ShadowSync.Model
{
	public partial class PatientLetter
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets DocumentType.
		/// </summary>
		public System.Uri DocumentType { get; set; }

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		#endregion Properties
	}
}
