using System;

namespace Solridex.InSync.Wpf.Controls
{
	/// <summary>
	/// A navigation of the browser that failed: the address and the status code it failed with
	/// (an HTTP status, or an Internet Explorer error code).
	/// </summary>
	public class NavigationErrorEventArgs : EventArgs
	{
		public NavigationErrorEventArgs(string url, int statusCode)
		{
			Url = url;
			StatusCode = statusCode;
		}

		public string Url { get; }

		public int StatusCode { get; }
	}
}
