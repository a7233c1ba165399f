/*
 * Adapts delegates to WPF's ICommand: Execute forwards its parameter to the supplied action, and
 * CanExecute consults the optional predicate, answering true when none was given.
 * CanExecuteChanged hooks CommandManager.RequerySuggested, so bound controls re-query whenever WPF
 * suggests it.
 */
using System;
using System.Windows.Input;

namespace RFIDReaderTool.Common.Model
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _executeAction;
        private readonly Func<object, bool> _canExecute;

        public DelegateCommand(Action<object> execute,
                               Func<object, bool> canExecute = null)
        {
            _executeAction = execute;
            _canExecute = canExecute;
        }

        public void Execute(object parameter = null)
        {
            _executeAction(parameter);
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null ? true : _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
