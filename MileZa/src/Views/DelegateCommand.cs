/*
 * Wraps a parameterless action as a command that is enabled only while an action is set, ignores
 * its parameter, and logs rather than rethrows any exception the action raises.
 */
using System;
using System.Windows.Input;
using MileZa.ModelHelper;

namespace MileZa.Views
{
    /// <summary>
    /// A parameterless command that runs the action it is given.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        public Action CommandAction { get; set; }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Setting CommandAction later raises no CanExecuteChanged itself; the UI sees the
            // change at WPF's next requery.
            return CommandAction != null;
        }

        public void Execute(object parameter)
        {
            try
            {
                CommandAction?.Invoke();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DelegateCommand => Execute");
            }
        }
    }
}
