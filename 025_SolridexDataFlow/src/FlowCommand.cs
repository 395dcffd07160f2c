using System;
using System.Windows.Input;

namespace Solridex.DataFlow
{
	/// <summary>
	/// A command whose can-execute follows a flow: it can execute while the flow has a value.
	/// </summary>
	internal sealed class FlowCommand<T> : ICommand
	{
		private readonly Action<object, T> action;
		private bool hasValue;
		private T value;

		public FlowCommand(IFlow<T> flow, Action<object, T> action)
		{
			this.action = action;
			flow.Attach(
				i =>
				{
					bool changed = !hasValue;
					hasValue = true;
					value = i;
					if (changed)
						CanExecuteChanged?.Invoke(this, EventArgs.Empty);
				},
				() =>
				{
					hasValue = false;
					value = default(T);
					CanExecuteChanged?.Invoke(this, EventArgs.Empty);
				});
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return hasValue;
		}

		public void Execute(object parameter)
		{
			if (hasValue)
				action(parameter, value);
		}
	}
}
