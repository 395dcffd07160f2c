namespace Solridex.ShadowSync.Model
{
	public partial class NameConstruct
	{
		#region Properties (7)

		/// <summary>
		/// Gets/Sets FullName.
		/// </summary>
		public string FullName { get; set; }

		/// <summary>
		/// Gets/Sets First.
		/// </summary>
		public string First { get; set; }

		/// <summary>
		/// Gets/Sets Middle.
		/// </summary>
		public string Middle { get; set; }

		/// <summary>
		/// Gets/Sets Last.
		/// </summary>
		public string Last { get; set; }

		/// <summary>
		/// Gets/Sets Prefix.
		/// </summary>
		public string Prefix { get; set; }

		/// <summary>
		/// Gets/Sets Suffix.
		/// </summary>
		public string Suffix { get; set; }

		/// <summary>
		/// Gets/Sets UseCommaBeforeSuffix.
		/// </summary>
		public bool? UseCommaBeforeSuffix { get; set; }

		#endregion Properties
	}
}
