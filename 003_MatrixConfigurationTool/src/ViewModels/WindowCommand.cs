using System;
using System.Windows;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A menu entry that creates its window on each run and shows it as a dialog over the main
    /// window; the run ends when the window is closed. The window is typed only where it is shown,
    /// so the menu is created without WPF's window type being loaded.
    /// </summary>
    internal sealed class WindowCommand : MenuCommand
    {
        public WindowCommand(IDialogService dialogService, Func<object> createWindow)
        {
            DialogService = dialogService;
            CreateWindow = createWindow;
        }

        private IDialogService DialogService { get; }

        private Func<object> CreateWindow { get; }

        protected override void Execute() => ((Window)CreateWindow()).TryShowEditor(DialogService, false);
    }
}
