/*
 * Abstracts showing a WPF Window through a single Show method.
 */
using System.Windows;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal interface IDialogLauncher
    {
        void Show(Window window);
    }
}
