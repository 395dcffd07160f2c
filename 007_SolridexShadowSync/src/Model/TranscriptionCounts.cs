namespace Solridex.ShadowSync.Model
{
	public partial class TranscriptionCounts
	{
		#region Properties (10)

		/// <summary>
		/// Gets/Sets CharacterCountType.
		/// </summary>
		public System.Uri CharacterCountType { get; set; }

		/// <summary>
		/// Gets/Sets CharactersPerUnit.
		/// </summary>
		public int? CharactersPerUnit { get; set; }

		/// <summary>
		/// Gets/Sets QTCharacterCount.
		/// </summary>
		public int? QTCharacterCount { get; set; }

		/// <summary>
		/// Gets/Sets QTLineCount.
		/// </summary>
		public int? QTLineCount { get; set; }

		/// <summary>
		/// Gets/Sets StandardCharacterCount.
		/// </summary>
		public int? StandardCharacterCount { get; set; }

		/// <summary>
		/// Gets/Sets StandardLineCount.
		/// </summary>
		public int? StandardLineCount { get; set; }

		/// <summary>
		/// Gets/Sets TotalCharacterCount.
		/// </summary>
		public int? TotalCharacterCount { get; set; }

		/// <summary>
		/// Gets/Sets TotalLineCount.
		/// </summary>
		public int? TotalLineCount { get; set; }

		/// <summary>
		/// Gets/Sets UseAAMT.
		/// </summary>
		public bool? UseAAMT { get; set; }

		/// <summary>
		/// Gets/Sets UseQT.
		/// </summary>
		public bool? UseQT { get; set; }

		#endregion Properties
	}
}
