/*
 * Runs native file encryption and decryption through DssFormatWrapper and turns any exception into
 * a failure code. Each encrypt or decrypt method starts from ErrorFail and returns it if the
 * wrapper call throws. IsSupported256bitEncription checks at runtime whether DSSFormat.dll exports
 * DssEncryptExW, the name EncryptFileEx's wrapper method uses.
 */
using System;
using System.Runtime.InteropServices;

namespace DSS.DssFormat
{
	public sealed class DssCrypt
	{
		/// <summary>
		/// The private constructor means the class is used only through its static methods.
		/// </summary>
		private DssCrypt()
		{
		}

		[DllImport("kernel32", CharSet=CharSet.Unicode)]
		static extern IntPtr LoadLibrary(string lpLibFileName);

		[DllImport("kernel32", CharSet=CharSet.Unicode)]
		static extern bool FreeLibrary(IntPtr hModule);
    
		[DllImport("kernel32", CharSet=CharSet.Ansi, SetLastError=true)]
		static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

		public static DssHeaderResult EncryptFile(string dest, string source, string password, DssProgressFunc callback, int param)
		{
			// This is returned unchanged when the call throws, for example when the native library
			// cannot be loaded.
			DssHeaderResult dssres = DssHeaderResult.ErrorFail;

			try
			{
				dssres = DssFormatWrapper.DssEncryptW(dest, source, password, callback, param);
			}
				
			catch
			{
			}

			return dssres;
		}

		public static bool IsSupported256bitEncription()
		{
			bool res = false;

			try
			{
				IntPtr hMod = LoadLibrary("DSSFormat.dll");

				if (hMod != IntPtr.Zero) 
				{
					IntPtr pProc = GetProcAddress(hMod, "DssEncryptExW");

					if (pProc != IntPtr.Zero) 
					{ 
						res = true;
					}
					// The library is freed whether or not the export was found, so the check holds
					// no module reference afterwards.
					FreeLibrary(hMod);
				}
			}
				
			catch
			{
			}
    
			return res;
		}

		public static DssHeaderResult EncryptFileEx(string dest, string source, string password, DssProgressFunc callback, int param, EncryptionVersion version)
		{
			DssHeaderResult dssres = DssHeaderResult.ErrorFail;

			try
			{
				// The enum value is passed as its number: Standard gives 1 and High gives 2.
				dssres = DssFormatWrapper.DssEncryptExW(dest, source, password, callback, param, (UInt32)version);
			}
				
			catch
			{
			}

			return dssres;
		}

		public static DssHeaderResult DecryptFile(string dest, string source, string password, DssProgressFunc callback, int param)
		{
			DssHeaderResult dssres = DssHeaderResult.ErrorFail;

			try
			{
				dssres = DssFormatWrapper.DssDecryptW(dest, source, password, callback, param);
			}
				
			catch
			{
			}

			return dssres;
		}

		public enum EncryptionVersion : int
		{
			Standard = 1,
			High = 2
		}
	}
}
