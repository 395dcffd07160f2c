namespace Solridex.ShadowSync.Model
{
	public partial class UserFieldsConstruct
	{
		#region Properties (6)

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

		/// <summary>
		/// Gets/Sets OrderNumber.
		/// </summary>
		public string OrderNumber { get; set; }

		#endregion Properties
	}
}
