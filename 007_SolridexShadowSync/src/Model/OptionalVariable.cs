namespace Solridex.ShadowSync.Model
{
	public partial class OptionalVariable
	{
		#region Properties (2)

		/// <summary>
		/// Gets/Sets Name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/Sets Value.
		/// </summary>
		public string Value { get; set; }

		#endregion Properties
	}
}
