using System;

namespace Solridex.DataFlow
{
	/// <summary>
	/// A value that may or may not be there, and that tells whoever is attached when it comes,
	/// changes or goes away. Callers attach through FlowExtensions.Attach.
	/// </summary>
	public interface IFlow<T>
	{
		/// <summary>
		/// onValue runs at once when the flow already has a value and again on every new value;
		/// onNoValue runs whenever the flow loses its value. Disposing the result detaches both.
		/// </summary>
		IDisposable Subscribe(Action<T> onValue, Action onNoValue);
	}
}
