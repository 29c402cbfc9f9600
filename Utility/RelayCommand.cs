using System;
using System.Windows.Input;

namespace Utility
{
    /// <summary>
    /// A command whose CanExecute and Execute are the lambdas set on it.
    /// </summary>
    public class RelayCommand : ICommand
    {
        public Func<Object, Boolean> CanExecuteAction;

        public Action<Object> ExecuteAction;

        /// <summary>
        /// Never raised: the actions set on it do not change.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public Boolean CanExecute(Object parameter)
        {
            return CanExecuteAction == null || CanExecuteAction(parameter);
        }

        public void Execute(Object parameter)
        {
            if (ExecuteAction != null)
            {
                ExecuteAction(parameter);
            }
        }
    }
}
