// Stand-in for Prism's DelegateCommand: the members that the suite calls.
using System;
using System.Linq.Expressions;

namespace Prism.Commands
{
    /// <summary>
    /// A command that calls an action, enabled while its predicate (if any) holds.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        protected override void Execute(object parameter)
        {
            executeMethod();
        }

        protected override bool CanExecute(object parameter)
        {
            return canExecuteMethod();
        }

        /// <summary>
        /// Re-queries the command whenever the property raises PropertyChanged.
        /// </summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }
    }
}
