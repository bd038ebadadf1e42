// Stand-in for Livet (MVVM library, not served by NuGet): only the members this program calls.
using System;
using System.Windows.Input;

namespace Livet.Commands
{
    /// <summary>
    /// ICommand over an action and an optional can-execute test. RaiseCanExecuteChanged may be
    /// called from any thread: the bound controls are told on the UI thread.
    /// </summary>
    public class ViewModelCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<bool> _canExecute;

        public ViewModelCommand(Action execute, Func<bool> canExecute = null)
            : this(parameter => execute(), canExecute)
        {
        }

        protected ViewModelCommand(Action<object> execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            DispatcherHelper.BeginInvoke(DispatcherHelper.UIDispatcher, () => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }
    }

    /// <summary>
    /// A ViewModelCommand whose action takes the command parameter.
    /// </summary>
    public class ListenerCommand<T> : ViewModelCommand
    {
        public ListenerCommand(Action<T> execute, Func<bool> canExecute = null)
            : base(parameter => execute((T)parameter), canExecute)
        {
        }
    }
}
