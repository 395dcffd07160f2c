namespace Solridex.ShadowSync.Model
{
	public partial class TicketAttachment
	{
		#region Properties (1)

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		#endregion Properties
	}
}
