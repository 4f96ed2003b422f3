using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Matrix.Common.Ui
{
    /// <summary>
    /// The wait cursor over the whole program while it is busy on the UI thread.
    /// </summary>
    public static class BusyIndicator
    {
        /// <summary>
        /// Shows the wait cursor until the UI thread has finished its current work and is idle.
        /// </summary>
        public static void Show()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new System.Action(() => Mouse.OverrideCursor = null));
        }
    }
}
