using System;
using System.Runtime.InteropServices;

namespace DSS.DssFormat
{
	/// <summary>
	/// Progress callback of the encrypt and decrypt calls; param is the value passed to the call.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate int DssProgressFunc(int percent, int param);
}
