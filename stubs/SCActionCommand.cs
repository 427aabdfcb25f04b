// Stand-in for the outside controls library's action command.
using System;
using System.Windows.Input;

namespace Siemens.SAF.Controls
{
    /// <summary>
    /// A command that runs an action with its parameter; it can always execute.
    /// </summary>
    public class SCActionCommand : ICommand
    {
        private readonly Action<object> _action;

        public SCActionCommand(Action<object> action)
        {
            _action = action;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _action(parameter);
        }
    }
}
