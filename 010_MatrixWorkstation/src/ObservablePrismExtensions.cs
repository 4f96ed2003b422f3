using System;
using System.Reactive.Linq;
using System.Windows.Threading;

namespace Matrix.Workstation
{
    internal static class ObservablePrismExtensions
    {
        /// <summary>
        /// Subscribes to the event and schedules the action on the ui thread.
        /// </summary>
        public static IDisposable SubscribeUi<T>(this IObservable<T> source, Action<T> onNext)
        {
            // Uses the dispatcher of the thread calling Subscribe, so call it from the UI thread.
            return source.ObserveOnDispatcher(DispatcherPriority.Normal).Subscribe(onNext);
        }
    }
}
