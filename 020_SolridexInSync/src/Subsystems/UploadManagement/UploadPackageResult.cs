namespace Solridex.InSync.Subsystems.UploadManagement
{
	/// <summary>
	/// Flags returned after packaging an upload; both default to false.
	/// ArchivePath is where the sent package was archived, the key of its archived record.
	/// </summary>
	public class UploadPackageResult
	{
		public bool DisplayDictationLog { get; set; }

		public bool PrintDictationLog { get; set; }

		public string ArchivePath { get; set; }
	}
}
