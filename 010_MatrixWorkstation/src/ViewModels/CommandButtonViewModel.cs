/*
 * Abstract base for button view models that are themselves an ICommand. Execute(object) drops its
 * parameter and forwards to the subclass's Execute, and CanExecute always returns true. Subclasses
 * therefore show their state through the bindable IsEnabled, which starts true, and IsApplicable,
 * which starts false.
 */
using System;
using System.Windows.Input;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal abstract class CommandButtonViewModel : BindableBase, ICommand
    {
        private bool _isEnabled = true;
        private bool _isApplicable;

        protected CommandButtonViewModel()
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool IsEnabled
        {
            get => _isEnabled;
            protected set => SetProperty(ref _isEnabled, value);
        }

        public bool IsApplicable
        {
            get => _isApplicable;
            protected set => SetProperty(ref _isApplicable, value);
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => Execute();

        protected abstract void Execute();
    }
}
