namespace Matrix.Workstation
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading;

    /// <summary>
    /// Represents an object that is both an observable sequence and an observer.
    ///
    /// Delays all values until AppExecution.IsLoaded is true
    /// </summary>
    /// <typeparam name="T">The type of the elements processed by the subject.</typeparam>
    public sealed class AppLoadSubject<T> : ISubject<T>
    {
        private readonly ISubject<T> _base;

        /// <summary>
        /// Values published before load are queued and replayed in order once AppExecution reports
        /// loaded.
        /// </summary>
        public AppLoadSubject()
        {
            _base = new Subject<T>();
            Values = new Queue<T>();

            // Take(1) means the replay runs only on the first loaded signal.
            AppExecution.Current.IsLoaded.Where(loaded => loaded).Take(1).Subscribe(_ =>
            {
                lock (Values)
                {
                    while (Values.Count > 0)
                    {
                        var v = Values.Dequeue();
                        // Values published during replay are still queued, because IsLoaded stays
                        // false until the queue is empty.
                        Monitor.Exit(Values); // release the lock while we talk to the subscriber
                        _base.OnNext(v); //output the next value
                        Monitor.Enter(Values); //get the lock back
                    }
                    // Set under the lock after the queue is drained, so OnNext cannot bypass
                    // values that are still waiting.
                    IsLoaded = true;
                }
            });
        }

        private bool IsLoaded { get; set; }

        private Queue<T> Values { get; }

        public void OnNext(T value)
        {
            // The check outside the lock avoids locking after load; the check inside catches a
            // load that finishes in between.
            if (!IsLoaded)
            {
                lock (Values)
                {
                    if (!IsLoaded)
                    {
                        Values.Enqueue(value);
                        return;
                    }
                }
            }

            _base.OnNext(value);
        }

        public void OnError(Exception error)
        {
            // Errors and completion are passed through at once, without waiting for load.
            _base.OnError(error);
        }

        public void OnCompleted()
        {
            _base.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return _base.Subscribe(observer);
        }
    }
}
