using System;
using System.Windows.Input;

namespace Solridex.InSync
{
    /// <summary>
    /// A command that runs an action. It can always execute.
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly Action action;

        public ActionCommand(Action action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            action();
        }
    }

    /// <summary>
    /// A command that runs an action with the command parameter. It can always execute.
    /// </summary>
    public class ActionCommand<T> : ICommand
    {
        private readonly Action<T> action;

        public ActionCommand(Action<T> action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            action((T)parameter);
        }
    }
}
