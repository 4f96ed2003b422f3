using System;
using System.Windows.Input;

namespace Matrix.Common
{
    /// <summary>
    /// A command whose action tells whether it went through: false keeps a window open or stops a
    /// close.
    /// </summary>
    public interface ICancelCommand : ICommand
    {
        /// <param name="query">Passed to the action: true when the user asked for it and it may be refused.</param>
        bool Execute(bool query);

        /// <summary>As Execute(query), with a parameter for the action.</summary>
        bool Execute(object parameter, bool query);
    }

    /// <summary>
    /// An ICancelCommand over a function; run as a plain ICommand (a button), it is asked with
    /// query true and its result is dropped.
    /// </summary>
    public class DelegateCancelCommand : ICancelCommand
    {
        private readonly Func<bool, bool> execute;

        public DelegateCancelCommand(Func<bool, bool> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public bool Execute(bool query)
        {
            return execute(query);
        }

        public bool Execute(object parameter, bool query)
        {
            return execute(query);
        }

        void ICommand.Execute(object parameter)
        {
            execute(true);
        }
    }

    /// <summary>
    /// An ICancelCommand over a function of the parameter (of type T) and the query flag.
    /// </summary>
    public class DelegateCancelCommand<T> : ICancelCommand
    {
        private readonly Func<T, bool, bool> execute;

        public DelegateCancelCommand(Func<T, bool, bool> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public bool Execute(bool query)
        {
            return execute(default(T), query);
        }

        public bool Execute(object parameter, bool query)
        {
            return execute((T)parameter, query);
        }

        void ICommand.Execute(object parameter)
        {
            execute((T)parameter, true);
        }
    }
}
