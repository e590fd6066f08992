/*
 * Wraps a parameterless action as a WPF command: the command parameter is ignored, and
 * availability is re-queried whenever the command manager raises RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace PrintScanHub.Common
{
    public class DelegateCommand : ICommand
    {
        public Action CommandAction { get; set; }
        public Func<bool> CanExecuteFunc { get; set; }

        public void Execute(object parameter)
        {
            CommandAction();
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate assigned, the command is always executable.
            return CanExecuteFunc == null || CanExecuteFunc();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
