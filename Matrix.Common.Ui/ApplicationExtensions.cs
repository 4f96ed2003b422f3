using System;
using System.Windows;
using System.Windows.Threading;

namespace Matrix.Common
{
    public static class ApplicationExtensions
    {
        /// <summary>
        /// Runs the action on the application's UI thread and waits for it; at once when already
        /// there, or when there is no application. (Invoke(Action) sends at this priority too; Mono's
        /// WindowsBase, under which the tests run, lacks that overload.)
        /// </summary>
        public static void InvokeUi(this Application application, Action action)
        {
            var dispatcher = application?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(DispatcherPriority.Send, action);
        }

        /// <summary>
        /// Queues the action on the application's UI thread, to run once it is idle; at once when
        /// there is no application.
        /// </summary>
        public static void InvokeUiIdle(this Application application, Action action)
        {
            var dispatcher = application?.Dispatcher;
            if (dispatcher == null)
                action();
            else
                dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, action);
        }
    }
}
