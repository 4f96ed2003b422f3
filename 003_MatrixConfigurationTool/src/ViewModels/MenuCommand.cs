using System;
using System.Windows.Input;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A menu entry's command: always executable, shown while IsVisible is true.
    /// </summary>
    internal abstract class MenuCommand : BindableBase, ICommand
    {
        private bool _isVisible = true;

        public event EventHandler CanExecuteChanged;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool CanExecute(object parameter) => true;

        void ICommand.Execute(object parameter) => Execute();

        /// <summary>
        /// Performs the command's action.
        /// </summary>
        protected abstract void Execute();
    }
}
