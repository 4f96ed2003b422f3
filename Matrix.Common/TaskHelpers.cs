using System;
using System.Threading;
using System.Threading.Tasks;

namespace Matrix.Common
{
    public static class TaskHelpers
    {
        /// <summary>
        /// Runs the action once on a pool thread after the delay in milliseconds; disposing the
        /// result before then cancels it.
        /// </summary>
        public static IDisposable Delay(Action action, int delay)
        {
            var cancellation = new CancellationTokenSource();
            Task.Delay(delay, cancellation.Token).ContinueWith(t => action(), cancellation.Token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
            return new Cancellation(cancellation);
        }

        private sealed class Cancellation : IDisposable
        {
            private readonly CancellationTokenSource source;

            public Cancellation(CancellationTokenSource source)
            {
                this.source = source;
            }

            public void Dispose() => source.Cancel();
        }
    }
}
