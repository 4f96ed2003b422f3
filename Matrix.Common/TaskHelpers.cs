using System;
using System.Threading;
using System.Threading.Tasks;

namespace Matrix.Common
{
    public static class TaskHelpers
    {
        /// <summary>Runs the action on a pool thread.</summary>
        public static Task Run(Action action) => Task.Run(action);

        /// <summary>Runs the action on a new single-threaded apartment thread (as WPF windows need).</summary>
        public static Task RunSta(Action action)
        {
            var completion = new TaskCompletionSource<object>();
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                    completion.SetResult(null);
                }
                catch (Exception exception)
                {
                    completion.SetException(exception);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return completion.Task;
        }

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

        /// <summary>As Delay, handing the action the token that disposing cancels.</summary>
        public static IDisposable Delay(this Action<CancellationToken> action, int delay)
        {
            var cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            Task.Delay(delay, token).ContinueWith(t => action(token), token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
            return new Cancellation(cancellation);
        }

        /// <summary>
        /// Runs the action on a pool thread at once and then every period in milliseconds, until the
        /// result is disposed. An action that throws ends the polling.
        /// </summary>
        public static IDisposable Poll(Action action, int period) => Poll(token => action(), period);

        /// <summary>As Poll, handing the action the token that disposing cancels.</summary>
        public static IDisposable Poll(Action<CancellationToken> action, int period)
        {
            var cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    action(token);
                    await Task.Delay(period, token);
                }
            }, token);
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
