/*
 * P/Invoke declarations for the native DSSFormat.dll. Every entry point returns a DssHeaderResult
 * code rather than throwing. String arguments use the W entry points, marshaled as UTF-16 through
 * CharSet.Unicode.
 */
using System;
using System.Runtime.InteropServices;

namespace DSS.DssFormat
{
	/// <summary>
	/// Declarations of the calls into the vendor's native DSSFormat.dll, which is installed with
	/// the recorder software and is not part of this program.
	/// </summary>
	internal static class DssFormatWrapper
	{
		/// <summary>
		/// Resolved by the normal DLL search on the first call; if it is absent, that call throws
		/// DllNotFoundException.
		/// </summary>
		private const string DssFormatDll = "DSSFormat.dll";

		[DllImport(DssFormatDll, CharSet=CharSet.Unicode)]
		internal static extern DssHeaderResult DssEncryptW(string dest, string source, string password, DssProgressFunc callback, int param);

		/// <summary>
		/// Same arguments as DssEncryptW, plus a version value that is passed through unchanged.
		/// </summary>
		[DllImport(DssFormatDll, CharSet=CharSet.Unicode)]
		internal static extern DssHeaderResult DssEncryptExW(string dest, string source, string password, DssProgressFunc callback, int param, UInt32 version);

		[DllImport(DssFormatDll, CharSet=CharSet.Unicode)]
		internal static extern DssHeaderResult DssDecryptW(string dest, string source, string password, DssProgressFunc callback, int param);

		[DllImport(DssFormatDll)]
		internal static extern DssHeaderResult DssHeaderInitialize();

		[DllImport(DssFormatDll)]
		internal static extern DssHeaderResult DssHeaderFinalize();

		/// <summary>
		/// The returned handle stays open until DssCloseHeader; DssHeaderControl.Dispose makes that
		/// call once and then clears its copy.
		/// </summary>
		[DllImport(DssFormatDll, CharSet=CharSet.Unicode)]
		internal static extern DssHeaderResult DssOpenHeaderW(string filePath, out IntPtr header);

		[DllImport(DssFormatDll)]
		internal static extern DssHeaderResult DssCloseHeader(IntPtr header);

		/// <summary>
		/// Fills the struct through the fixed-size string fields declared on DssHeaderInfo.
		/// </summary>
		[DllImport(DssFormatDll, CharSet=CharSet.Unicode)]
		internal static extern DssHeaderResult DssGetHeaderInfoW(IntPtr header, out DssHeaderInfo headerInfo);

		[DllImport(DssFormatDll, CharSet=CharSet.Unicode)]
		internal static extern DssHeaderResult DssGetOptionalInfoW(IntPtr header, out DssOptionalInfo optionalInfo);
	}
}
