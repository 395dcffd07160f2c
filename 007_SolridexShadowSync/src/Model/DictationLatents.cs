namespace Solridex.ShadowSync.Model
{
	public partial class DictationLatents
	{
		#region Properties (1)

		/// <summary>
		/// Gets/Sets Latents.
		/// </summary>
		public System.Collections.Generic.List<LatentInformation> Latents { get; set; }

		#endregion Properties
	}
}
