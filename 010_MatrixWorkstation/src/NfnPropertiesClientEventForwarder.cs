/*
 * Forwards three client notifications to nfn through ExecuteRunning: transport events, gateway
 * connection faults and transaction deletions raised by the ClientTransport. Transport events are
 * sent with a flag that is false for deleted events. The subscriptions are collected so that the
 * single returned disposable tears all three down together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Workstation.Client;

namespace Matrix.Workstation
{
    internal static class NfnPropertiesClientEventForwarder
    {
        public static IDisposable Run(IEventAggregator eventAggregator, ClientTransport client, NfnProperties nfn)
        {
            var disposables = new List<IDisposable>
            {
                eventAggregator.GetEvent<ClientTransportEventEvent>().Subscribe(e => nfn.ExecuteRunning(n => n.SendEvent(e.Event, !e.IsDeleted))),
                eventAggregator.GetEvent<ClientGatewayConnectionFaultEvent>().Select(e => e.Data).Subscribe(e => nfn.ExecuteRunning(n => n.SendConnectionFault(e))),
                Observable.FromEventPattern<ClientEventDataTrans>(h => client.TransactionDelete += h, h => client.TransactionDelete -= h).Subscribe(e => nfn.ExecuteRunning(n => n.SendTransaction(e.EventArgs))),
            };

            return Disposable.Create(() =>
            {
                disposables.ForEach(disposable => disposable.Dispose());
            });
        }
    }
}
