using System;
using System.Collections.Generic;

namespace Solridex.DataFlow
{
	/// <summary>
	/// Holds the current value of a flow and the callbacks attached to it.
	/// </summary>
	internal class Flow<T> : IFlow<T>
	{
		private readonly List<Observer> observers = new List<Observer>();
		private bool hasValue;
		private T value;

		public IDisposable Subscribe(Action<T> onValue, Action onNoValue)
		{
			var observer = new Observer(this, onValue, onNoValue);
			observers.Add(observer);
			if (hasValue)
				onValue?.Invoke(value);
			return observer;
		}

		/// <summary>
		/// An equal value is passed on again only when force is set.
		/// </summary>
		public void Set(T newValue, bool force = false)
		{
			if (hasValue && !force && EqualityComparer<T>.Default.Equals(value, newValue))
				return;
			hasValue = true;
			value = newValue;
			foreach (var observer in observers.ToArray())
			{
				// A callback before this one may have set another value or detached this one.
				if (observer.IsAttached && hasValue && EqualityComparer<T>.Default.Equals(value, newValue))
					observer.OnValue?.Invoke(newValue);
			}
		}

		public void Reset()
		{
			if (!hasValue)
				return;
			hasValue = false;
			value = default(T);
			foreach (var observer in observers.ToArray())
			{
				if (observer.IsAttached && !hasValue)
					observer.OnNoValue?.Invoke();
			}
		}

		private sealed class Observer : IDisposable
		{
			private Flow<T> flow;

			public Observer(Flow<T> flow, Action<T> onValue, Action onNoValue)
			{
				this.flow = flow;
				OnValue = onValue;
				OnNoValue = onNoValue;
			}

			public Action<T> OnValue { get; }

			public Action OnNoValue { get; }

			public bool IsAttached => flow != null;

			public void Dispose()
			{
				flow?.observers.Remove(this);
				flow = null;
			}
		}
	}
}
