/*
 * Wraps an action on a T as a command whose Execute casts the parameter and calls the action,
 * logging any exception rather than passing it on.
 */
using System;
using System.Windows.Input;

namespace MileZa.ModelHelper
{
    /// <summary>
    /// A command that hands its parameter on to an action; it can always run.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public RelayCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            try
            {
                // A parameter that is not a T, or null for a value-type T, fails the cast; that is
                // logged like the action's own errors.
                execute?.Invoke((T)parameter);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RelayCommand => Execute");
            }
        }
    }
}
