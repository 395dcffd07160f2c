using System;

namespace DSS.DssFormat
{
	/// <summary>
	/// Priority recorded in a DSS header.
	/// </summary>
	public enum DssPriorityStatus : int
	{
		DSS_PRIORITY_NORMAL = 0,
		DSS_PRIORITY_EMERGENCY = 1
	}
}
