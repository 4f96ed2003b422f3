/*
 * Base for menu entries. Each carries a name, an IsVisible with change notification that starts
 * true, and a command whose CanExecute always returns true and whose Execute does nothing unless
 * overridden.
 */
using System;
using System.Windows.Input;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal abstract class MenuItemBaseViewModel : BindableBase, ICommand
    {
        private bool _isVisible = true;

        protected MenuItemBaseViewModel(string name)
        {
            Name = name;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) { return true; }

        public virtual void Execute(object parameter) { }

        #endregion

        public string Name { get; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }
    }
}
