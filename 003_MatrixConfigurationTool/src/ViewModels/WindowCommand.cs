using System;
using System.Windows;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A menu entry that creates its window on each run and shows it as a dialog over the main
    /// window; the run ends when the window is closed.
    /// </summary>
    internal sealed class WindowCommand : MenuCommand
    {
        public WindowCommand(IDialogService dialogService, Func<Window> createWindow)
        {
            DialogService = dialogService;
            CreateWindow = createWindow;
        }

        private IDialogService DialogService { get; }

        private Func<Window> CreateWindow { get; }

        protected override void Execute() => CreateWindow().TryShowEditor(DialogService, false);
    }
}
