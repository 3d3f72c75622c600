/*
 * Wraps a pair of delegates as a WPF command. CanExecute defers to the optional predicate.
 * RaiseCanExecuteChanged notifies command listeners and also bindings on IsExecutable, so the UI
 * re-queries whether the command is available.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace HotFolder
{
    public class DelegateCommand : ICommand, INotifyPropertyChanged
    {
        private readonly Predicate<object> _canExecute;
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Evaluates the predicate with a null parameter, so it suits predicates that ignore their
        /// argument; bindings learn of a change only through RaiseCanExecuteChanged.
        /// </summary>
        public bool IsExecutable
        {
            get { return CanExecute(null); }
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // With no predicate supplied, the command is executable for every parameter.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
            OnPropertyChanged("IsExecutable");
        }

        #endregion

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
