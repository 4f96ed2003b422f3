/*
 * Base for named commands whose Execute does nothing, whose ExecuteAsync completes with no work
 * and whose CanExecute returns false, until a subclass overrides them.
 */
using System;
using System.Threading.Tasks;
using Matrix.Workstation;

namespace Matrix.Workstation.ViewModels
{
    internal class NamedCommand : INamedCommand
    {
        public NamedCommand(string name)
        {
            this.Name = name;
        }

        public event EventHandler CanExecuteChanged;

        public string Name { get; protected set; }

        public virtual void Execute(object parameter)
        {
        }

        public virtual async Task ExecuteAsync(object parameter)
        {
        }

        public virtual bool CanExecute(object parameter)
        {
            return false;
        }

        protected void OnCanExecuteChanged()
        {
            // Lets subclasses tell listeners that CanExecute may have changed; with no subscribers
            // the call does nothing.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
