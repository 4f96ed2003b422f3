using System;
using System.Threading;
using System.Threading.Tasks;

namespace Matrix.Common
{
    /// <summary>
    /// Runs the action on a pool thread the delay in milliseconds after Invoke; Invokes while a
    /// run is pending join it. Dispose cancels the pending run and the token of a running one.
    /// </summary>
    public sealed class DelayedAction : IDisposable
    {
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private int isPending;

        public DelayedAction(Action<CancellationToken> action, int delay)
        {
            Action = action;
            Delay = delay;
        }

        private Action<CancellationToken> Action { get; }

        private int Delay { get; }

        public void Invoke()
        {
            if (cancellation.IsCancellationRequested || Interlocked.Exchange(ref isPending, 1) == 1)
                return;

            var token = cancellation.Token;
            Task.Delay(Delay, token).ContinueWith(t =>
            {
                Interlocked.Exchange(ref isPending, 0);
                Action(token);
            }, token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
        }

        public void Dispose() => cancellation.Cancel();
    }
}
