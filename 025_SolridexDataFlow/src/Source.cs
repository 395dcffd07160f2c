using System;

namespace Solridex.DataFlow
{
	/// <summary>
	/// The start of a chain of flows: it has no value until it is filled.
	/// </summary>
	public class Source<T> : IFlow<T>
	{
		private readonly Flow<T> flow = new Flow<T>();

		public IDisposable Subscribe(Action<T> onValue, Action onNoValue)
		{
			return flow.Subscribe(onValue, onNoValue);
		}

		public void Fill(T value)
		{
			flow.Set(value);
		}
	}
}
