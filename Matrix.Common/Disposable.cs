using System;
using System.Threading;

namespace Matrix.Common
{
    /// <summary>
    /// Disposables made from an action.
    /// </summary>
    public static class Disposable
    {
        /// <summary>A disposable that does nothing.</summary>
        public static IDisposable Empty { get; } = new ActionDisposable(null);

        /// <summary>
        /// A disposable that runs the action on its first Dispose only.
        /// </summary>
        public static IDisposable Create(Action dispose)
        {
            return new ActionDisposable(dispose);
        }

        private sealed class ActionDisposable : IDisposable
        {
            private Action dispose;

            public ActionDisposable(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose() => Interlocked.Exchange(ref dispose, null)?.Invoke();
        }
    }
}
