namespace Matrix.Workstation
{
    using System;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading;

    /// <summary>
    /// Represents an object that is both an observable sequence as well as an observer.
    ///
    /// Delays all values until AppExecution.IsLoaded is true and starts with a default value
    /// </summary>
    /// <typeparam name="T">The type of the elements processed by the subject.</typeparam>
    public class AppLoadBehaviorSubject<T> : ISubject<T>
    {
        private readonly Subject<T> _base;

        /// <summary>
        /// Before load only the latest value is kept; it starts as the initial value and is
        /// replayed once at load.
        /// </summary>
        public AppLoadBehaviorSubject(T initialValue)
        {
            Value = initialValue;
            HasValue = true;
            _base = new Subject<T>();

            AppExecution.Current.IsLoaded.Where(loaded => loaded).Take(1).Subscribe(_ =>
            {
                lock (_base)
                {
                    // A loop, because values set while the lock is released set HasValue again.
                    while (HasValue)
                    {
                        var v = Value;
                        HasValue = false;
                        Monitor.Exit(_base); // release the lock while we talk to the subscriber
                        _base.OnNext(v); //output the last value
                        Monitor.Enter(_base); //get the lock back
                    }
                    IsLoaded = true;
                }
            });
        }

        private bool IsLoaded { get; set; }

        private T Value { get; set; }

        private bool HasValue { get; set; }

        public void OnNext(T value)
        {
            if (!IsLoaded)
            {
                lock (_base)
                {
                    if (!IsLoaded)
                    {
                        // Before load each new value overwrites the previous one, so intermediate
                        // values are dropped.
                        Value = value;
                        HasValue = true;
                        return;
                    }
                }
            }

            // The value is stored so late subscribers get the latest one.
            Value = value;
            _base.OnNext(value);
        }

        public void OnError(Exception error)
        {
            _base.OnError(error);
        }

        public void OnCompleted()
        {
            _base.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // Before load a new subscriber gets no current value; it receives the replayed value
            // at load.
            if (IsLoaded)
            {
                observer.OnNext(Value);
            }

            return _base.Subscribe(observer);
        }
    }
}
