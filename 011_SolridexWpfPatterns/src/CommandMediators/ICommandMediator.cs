/*
 * Contract for objects that answer a routed command's CanExecute query through the event
 * arguments.
 */
using System.Windows.Input;

namespace Solridex.WpfPatterns.CommandMediators {
    public interface ICommandMediator {
        #region Methods
        void OnCanExecute(CanExecuteRoutedEventArgs e);
        #endregion
    }
}
