namespace Solridex.InSync.Subsystems.UploadManagement
{
	/// <summary>
	/// Flags returned after packaging an upload; both default to false.
	/// </summary>
	public class UploadPackageResult
	{
		public bool DisplayDictationLog { get; set; }

		public bool PrintDictationLog { get; set; }
	}
}
