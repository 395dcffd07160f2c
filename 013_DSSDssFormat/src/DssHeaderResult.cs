using System;

namespace DSS.DssFormat
{
	/// <summary>
	/// Result of a call into DSSFormat.dll. ErrorFail is also what the wrapper returns when the
	/// call itself fails, e.g. when the library is not installed.
	/// </summary>
	public enum DssHeaderResult : int
	{
		DSS_Normal = 0,
		ErrorFail = -1
	}
}
