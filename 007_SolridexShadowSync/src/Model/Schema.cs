namespace Solridex.ShadowSync.Model
{
	public static class Schema
	{
		/// <summary>
		/// The XML namespace of the model's elements.
		/// </summary>
		public const string ModelNamespace = "http://solridex.com/ShadowSync";
	}
}
