/*
 * Command backed by a ContactViewModel. It is enabled when the view model's CanSubmit is true, and
 * running it calls the view model's OnSubmit. The view model raises CanExecuteChanged through
 * OnCanExecuteChanged.
 */
using System;
using System.Windows.Input;
using Solridex.InSync.Windows.Tickets.ViewModels;

namespace Solridex.InSync.Windows.Tickets.Commands
{
	public class SubmitCommand : ICommand
	{
        private ContactViewModel viewModel;

		public SubmitCommand(ContactViewModel viewModel)
		{
            this.viewModel = viewModel;
		}

		public bool CanExecute(object parameter)
		{
			// CanSubmit is null until an email or phone value first changes, and GetValueOrDefault
			// turns that null into false.
			return viewModel.CanSubmit.GetValueOrDefault();
		}

        public event EventHandler CanExecuteChanged;

        public void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

		public void Execute(object parameter)
		{
            viewModel.OnSubmit();
		}
	}
}
