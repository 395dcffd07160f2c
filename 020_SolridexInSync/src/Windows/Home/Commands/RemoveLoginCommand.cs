/*
 * Exposes the login-removal action of ManageLoginsViewModel as an ICommand for buttons, taking its
 * enabled state from that view model's CanRemoveLogin.
 */
using System;
using System.Windows.Input;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Commands
{
    public class RemoveLoginCommand : ICommand
    {
        private ManageLoginsViewModel viewModel;

        public RemoveLoginCommand(ManageLoginsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            // CanRemoveLogin is nullable, so null counts as not executable.
            return this.viewModel.CanRemoveLogin == true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The view model calls this when CanRemoveLogin changes, prompting bound controls to
        /// re-query CanExecute.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            EventHandler canExecuteChanged = CanExecuteChanged;
            if (canExecuteChanged != null)
            {
                canExecuteChanged(this, EventArgs.Empty);
            }
        }

        public void Execute(object parameter)
        {
            // The command parameter is ignored; the view model's current selection decides what is
            // removed.
            this.viewModel.DoRemoveLogin();
        }
    }
}
