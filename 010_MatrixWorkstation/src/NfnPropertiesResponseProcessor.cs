/*
 * Pairs driver data replies with waiting observers and runs their callbacks on a poll. Each
 * non-async DataReceived dequeues the next queued observer and schedules OnNext or OnError,
 * followed by OnCompleted. Async data goes to the tree-update callback instead. Every 200 ms the
 * poll services the driver, then drains the scheduled actions in order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

using Matrix.Common;

namespace Matrix.Workstation
{
    internal static class NfnPropertiesResponseProcessor
    {
        public static IDisposable Run(Matrix.Common.NfnProperties nfn, ConcurrentQueue<object> queue, Action<IReadOnlyCollection<Matrix.Common.NfnTreeItem>> asyncTreeUpdate)
        {

            // Callbacks are queued rather than invoked inside the event handler, so they run on
            // the poll instead.
            var actionQueue = new ConcurrentQueue<Action>();

            var disposables = new List<IDisposable>
            {
                Observable
                    .FromEventPattern<NfnDataReceivedEventArgs>(
                        h => nfn.DataReceived += h,
                        h => nfn.DataReceived -= h)
                    .Select(e => e.EventArgs)
                    .Subscribe(e =>
                    {
                        if (e.IsAsync)
                        {
                            actionQueue.Enqueue(() => asyncTreeUpdate?.Invoke(e.Data as IReadOnlyCollection<NfnTreeItem>));
                            return;
                        }

                        // Replies are matched to observers purely by arrival order; when no
                        // observer is waiting, the reply is dropped.
                        if (!queue.TryDequeue(out var observer))
                        {
                            return;
                        }

                        // Occasionally the driver will return "NfnError"
                        // objects. When that happens, send the observer an OnError call.
                        if (e.Data is NfnError)
                        {
                            // Observers are called by reflection using the method name, so any
                            // queued object exposing OnNext, OnError or OnCompleted works, and a
                            // missing method is skipped.
                            actionQueue.Enqueue(() =>
                                observer.GetType().GetMethod("OnError")
                                    ?.Invoke(observer, new object[] { new Exception((e.Data as NfnError)?.TargetId) }));
                        }
                        else
                        {
                            actionQueue.Enqueue(() =>
                                observer.GetType().GetMethod("OnNext")
                                    ?.Invoke(observer, new[] { e.Data }));
                        }

                        actionQueue.Enqueue(() =>
                            observer.GetType().GetMethod("OnCompleted")
                                ?.Invoke(observer, new object[] { }));
                    }),

                TaskHelpers.Poll(() =>
                    {
                        nfn.ExecuteRunning(n => n.Service());

                        while (actionQueue.TryDequeue(out var action))
                        {
                            action();
                        }
                    }, 200)
            };

            var disposable = Disposable.Create(() =>
           {
               disposables.ForEach(d => d.Dispose());
               // Clearing the captured callback makes any async action that runs afterwards do
               // nothing.
               asyncTreeUpdate = null;
           });

            return disposable;
        }
    }
}
