using System.Windows;

namespace Matrix.Common
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window centred over its owner, or over the main window when it has none, so it
        /// opens on the screen the operator works on.
        /// </summary>
        public static void ShowOnCurrentScreen(this Window window)
        {
            var mainWindow = Application.Current?.MainWindow;
            if (window.Owner == null && mainWindow != window && mainWindow?.IsVisible == true)
                window.Owner = mainWindow;
            window.WindowStartupLocation = window.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            window.Show();
        }
    }
}
