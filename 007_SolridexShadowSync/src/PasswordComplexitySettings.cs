namespace Solridex.ShadowSync.Model
{
	public partial class PasswordComplexitySettings
	{
		#region Properties (9)

		/// <summary>
		/// Gets/Sets MinimumLength.
		/// </summary>
		public int? MinimumLength { get; set; }

		/// <summary>
		/// Gets/Sets HistoryCount.
		/// </summary>
		public int? HistoryCount { get; set; }

		/// <summary>
		/// Gets/Sets PatternLength.
		/// </summary>
		public int? PatternLength { get; set; }

		/// <summary>
		/// Gets/Sets IsCaseSensitive.
		/// </summary>
		public bool? IsCaseSensitive { get; set; }

		/// <summary>
		/// Gets/Sets RequireUpperCase.
		/// </summary>
		public bool? RequireUpperCase { get; set; }

		/// <summary>
		/// Gets/Sets RequireLowerCase.
		/// </summary>
		public bool? RequireLowerCase { get; set; }

		/// <summary>
		/// Gets/Sets RequireNumerical.
		/// </summary>
		public bool? RequireNumerical { get; set; }

		/// <summary>
		/// Gets/Sets RequireSpecial.
		/// </summary>
		public bool? RequireSpecial { get; set; }

		/// <summary>
		/// Gets/Sets UsernamePatternLength.
		/// </summary>
		public int? UsernamePatternLength { get; set; }
		#endregion Properties
	}
}
