using System;
using System.Runtime.InteropServices;

namespace DSS.DssFormat
{
	/// <summary>
	/// The main header fields of a DSS or DS2 file. RecStartTime is a file time, 0 when the
	/// recording start is not set.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	public struct DssHeaderInfo
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)]
		public string AuthorID;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=17)]
		public string WorkTypeID;

		public long RecStartTime;

		public DssPriorityStatus Priority;
	}

	/// <summary>
	/// The optional header fields of a DSS or DS2 file.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	public struct DssOptionalInfo
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=101)]
		public string Notes;
	}
}
