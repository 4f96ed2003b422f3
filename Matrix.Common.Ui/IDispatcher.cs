using System;
using System.Windows;

namespace Matrix.Common.Ui
{
    /// <summary>
    /// Runs work on the UI thread.
    /// </summary>
    public interface IDispatcher
    {
        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        void Invoke(Action action);

        /// <summary>Queues the action on the UI thread, to run once it is idle.</summary>
        void InvokeUiIdle(Action action);
    }

    /// <summary>
    /// The application's UI thread; with no application, the actions run at once.
    /// </summary>
    public sealed class DispatcherWrapper : IDispatcher
    {
        public void Invoke(Action action) => Application.Current.InvokeUi(action);

        public void InvokeUiIdle(Action action) => Application.Current.InvokeUiIdle(action);
    }
}
