using System.Windows;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// Shows a window modally over the program's main window, which is dimmed meanwhile.
    /// </summary>
    public static class LightBoxDialog
    {
        public static bool? ShowDialog(Window window)
        {
            var owner = Application.Current?.MainWindow;
            if (owner == null || owner == window || !owner.IsVisible || !(owner.Content is UIElement content))
                return window.ShowDialog();

            window.Owner = owner;
            var opacity = content.Opacity;
            content.Opacity = 0.4;
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                content.Opacity = opacity;
            }
        }
    }
}
