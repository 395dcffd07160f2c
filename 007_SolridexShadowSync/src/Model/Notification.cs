namespace Solridex.ShadowSync.Model
{
	public partial class Notification
	{
		#region Properties (3)

		/// <summary>
		/// Gets/Sets Message.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Gets/Sets Source.
		/// </summary>
		public System.Uri Source { get; set; }

		/// <summary>
		/// Gets/Sets Type.
		/// </summary>
		public System.Uri Type { get; set; }

		#endregion Properties
	}
}
