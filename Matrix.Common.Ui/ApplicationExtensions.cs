using System;
using System.Windows;

namespace Matrix.Common
{
    public static class ApplicationExtensions
    {
        /// <summary>
        /// Runs the action on the application's UI thread and waits for it; at once when already
        /// there, or when there is no application.
        /// </summary>
        public static void InvokeUi(this Application application, Action action)
        {
            var dispatcher = application?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }
    }
}
