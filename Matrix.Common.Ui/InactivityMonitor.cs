using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Matrix.Common
{
    /// <summary>
    /// Raises Inactivity when the program has had no key, mouse click or wheel input for the timeout, then
    /// counts afresh. Input is watched when an application runs; the event is raised on the thread
    /// that made the monitor when that thread has a synchronization context (the UI thread's).
    /// </summary>
    public sealed class InactivityMonitor : IDisposable
    {
        private readonly int timeout;
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly IDisposable poll;
        private IDisposable input = Disposable.Empty;
        private long lastActivity = DateTime.Now.Ticks;

        /// <param name="timeout">Milliseconds without input.</param>
        /// <param name="period">Milliseconds between checks.</param>
        public InactivityMonitor(int timeout, int period)
        {
            this.timeout = timeout;
            if (Application.Current != null)
                WatchInput();
            poll = TaskHelpers.Poll(Check, period);
        }

        public event EventHandler Inactivity;

        public void Dispose()
        {
            poll.Dispose();
            input.Dispose();
        }

        private void Check()
        {
            if ((DateTime.Now - new DateTime(Interlocked.Read(ref lastActivity))).TotalMilliseconds < timeout)
                return;

            Interlocked.Exchange(ref lastActivity, DateTime.Now.Ticks);
            if (context != null)
                context.Post(state => Inactivity?.Invoke(this, EventArgs.Empty), null);
            else
                Inactivity?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Apart, so that no WPF input type is loaded where no application runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WatchInput()
        {
            PreProcessInputEventHandler handler = (sender, e) =>
            {
                if (e.StagingItem.Input is KeyboardEventArgs || e.StagingItem.Input is MouseButtonEventArgs || e.StagingItem.Input is MouseWheelEventArgs)
                    Interlocked.Exchange(ref lastActivity, DateTime.Now.Ticks);
            };
            InputManager.Current.PreProcessInput += handler;
            input = Disposable.Create(() => InputManager.Current.PreProcessInput -= handler);
        }
    }
}
