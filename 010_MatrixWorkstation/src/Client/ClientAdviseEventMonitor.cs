namespace Matrix.Workstation.Client;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.AdviseEvents;

/// <summary>
/// Monitor the matrix event stream events and pass information about advise events to the workstation
/// advise reporter.
/// </summary>
internal sealed class ClientAdviseEventMonitor : IDisposable
{
    public ClientAdviseEventMonitor(
        IEventAggregator eventAggregator,
        IAdviseEventReporter adviseEventReporter,
        IMatrixDataCache matrixDataCache)
    {
        EventAggregator = eventAggregator;
        AdviseEventReporter = adviseEventReporter;
        MatrixDataCache = matrixDataCache;

        Subscriptions = new List<IDisposable>
            {
                EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Subscribe(OnEventUpdate),
                EventAggregator.GetEvent<ClientTransportTransactionEvent>().Subscribe(OnClientTransaction)
            };
    }

    private IEventAggregator EventAggregator { get; }

    private IAdviseEventReporter AdviseEventReporter { get; }

    private IMatrixDataCache MatrixDataCache { get; }

    private IEnumerable<IDisposable> Subscriptions { get; }

    public void Dispose()
    {
        Subscriptions.ForEach(s => s.Dispose());
    }

    private void OnEventUpdate(IEvent e)
    {
        // An active advise event must be active, monitored, and not deleted.
        if (e.IsAdvise && e.IsMonitored && !e.IsDeleted)
        {
            AdviseEventReporter.Add(new AdviseEvent(e));
        }
    }

    /// <summary>
    /// Reports failed communication transactions that produce an error message as advise events.
    /// </summary>
    private void OnClientTransaction(ClientTransportTransactionEvent e)
    {
        ClientStructTrans transaction = e.Transaction;

        // There is no need to consider monitoring profiles here because when a user removes a
        // network or a node that has a specific address, the reports that still exist on the
        // system refer to that address. If a node or device is referred to in an advise event,
        // then we should announce it regardless of other considerations.

        // Check for advise network commuications result message
        if (transaction.ResultCode != ProtEnumTransResultEnum.COMM_NORMAL)
        {
            string message = transaction.GetErrorMessage();
            if (message != null)
            {
                // Do not need to announce pings to node 0.
                if (transaction.Node == "N000")
                {
                    return;
                }

                // The network for the transaction's network number is looked up in the data cache
                // for the report.
                var network = MatrixDataCache.GetNetwork((int)transaction.Net);

                AdviseEventReporter.Add(new AdviseEvent(message, network.Address, network.Name, transaction.Node));
            }
        }
    }
}
