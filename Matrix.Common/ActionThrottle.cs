using System;

namespace Matrix.Common
{
    /// <summary>
    /// Keeps at most one pending delayed action; adding a new one cancels the previous before it
    /// runs.
    /// </summary>
    public sealed class ActionThrottle
    {
        public ActionThrottle(int delay)
        {
            Delay = delay;
        }

        private IDisposable DelayedAction { get; set; }
        private int Delay { get; }

        public void AddAction(Action action)
        {
            // Cancelling first means only the latest action within the delay window runs.
            DelayedAction?.Dispose();
            DelayedAction = TaskHelpers.Delay(action, Delay);
        }
    }
}
