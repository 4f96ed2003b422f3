using System;
using System.Windows;
using System.Windows.Input;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Creates a window on each run and shows it through the launcher; the run ends when the
    /// window is closed. The parameter is not used: the window's view model holds the item.
    /// </summary>
    internal sealed class DialogCommand : ICommand
    {
        public DialogCommand(IDialogLauncher launcher, Func<Window> createWindow)
        {
            Launcher = launcher;
            CreateWindow = createWindow;
        }

        public event EventHandler CanExecuteChanged;

        private IDialogLauncher Launcher { get; }

        private Func<Window> CreateWindow { get; }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => Launcher.Show(CreateWindow());
    }

    /// <summary>
    /// Shows a window as a modal dialog; a failure is reported through the dialog service.
    /// </summary>
    internal sealed class DialogLauncher : IDialogLauncher
    {
        public DialogLauncher(IDialogService dialogService)
        {
            DialogService = dialogService;
        }

        private IDialogService DialogService { get; }

        public void Show(Window window) => window.TryShowWindow(DialogService);
    }
}
