namespace Solridex.ShadowSync.Model
{
	public partial class Encounter
	{
		#region Properties (13)

		/// <summary>
		/// Gets/Sets AdmitDate.
		/// </summary>
		public System.DateTimeOffset? AdmitDate { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets DischargeDate.
		/// </summary>
		public System.DateTimeOffset? DischargeDate { get; set; }

		/// <summary>
		/// Gets/Sets Id.
		/// </summary>
		public System.Uri Id { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public System.Uri Location { get; set; }

		/// <summary>
		/// Gets/Sets OrderNumber.
		/// </summary>
		public string OrderNumber { get; set; }

		/// <summary>
		/// Gets/Sets Target.
		/// </summary>
		public EncounterTarget Target { get; set; }

		/// <summary>
		/// Gets/Sets Type.
		/// </summary>
		public System.Uri Type { get; set; }

		/// <summary>
		/// Gets/Sets UserField1.
		/// </summary>
		public string UserField1 { get; set; }

		/// <summary>
		/// Gets/Sets UserField2.
		/// </summary>
		public string UserField2 { get; set; }

		/// <summary>
		/// Gets/Sets UserField3.
		/// </summary>
		public string UserField3 { get; set; }

		/// <summary>
		/// Gets/Sets UserField4.
		/// </summary>
		public string UserField4 { get; set; }

		/// <summary>
		/// Gets/Sets UserField5.
		/// </summary>
		public string UserField5 { get; set; }

		#endregion Properties
	}
}
