using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Matrix.Common.Ui
{
    /// <summary>
    /// Shows the wait cursor until the application is idle again, i.e. until the work that follows
    /// the call has run.
    /// </summary>
    public static class BusyIndicator
    {
        public static void Show()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // With no application running (tests) there is no idle to wait for.
            Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => Mouse.OverrideCursor = null));
        }
    }
}
