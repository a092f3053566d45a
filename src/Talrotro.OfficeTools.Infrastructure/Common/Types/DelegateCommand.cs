/*
 * Adapts two delegates to WPF's ICommand. A bound control calls canExecute to decide whether it is
 * enabled and execute when invoked, each with the command parameter passed through unchanged.
 */
namespace Talrotro.OfficeTools.Infrastructure.Common.Types
{
    using System;
    using System.Windows.Input;

    // A command that runs a delegate.
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this._execute = execute;
            this._canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return this._canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            this._execute(parameter);
        }
    }
}
