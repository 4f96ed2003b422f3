/*
 * Gathers debug snapshots from the client controller and the data cache, and tells listeners when
 * those snapshots may have changed. The constructor turns three event-aggregator events into the
 * plain GatewayUpdated, TransactionUpdated and EventUpdated notifications, ignoring their
 * payloads. It keeps the subscription tokens until Dispose releases them. The Get methods convert
 * raw interop structs into GatewayDebugInfo, TransactionDebugInfo and EventDebugInfo objects whose
 * values are already formatted as display strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Matrix.Common;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Ui.ViewModels;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// Provides methods and properties to support viewing client debug information.
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    /// <seealso cref="IDisposable"/>
    internal sealed class ClientDebuggerService : IDisposable
    {
        public ClientDebuggerService(IMatrixDataCache matrixDataCache, IClientController clientTransport, IEventAggregator eventAggregator)
        {
            MatrixDataCache = matrixDataCache;
            ClientTransport = clientTransport;
            EventAggregator = eventAggregator;

            // Gateway updates are driven only by connection-fault events; the ?. skips raising the
            // notification when nobody listens.
            Subscriptions.Add(EventAggregator.GetEvent<ClientTransportEventEvent>().Subscribe(e =>
                {
                    EventUpdated?.Invoke(this, EventArgs.Empty);
                }
            ));

            Subscriptions.Add(EventAggregator.GetEvent<ClientTransportTransactionEvent>().Subscribe(e =>
                {
                    TransactionUpdated?.Invoke(this, EventArgs.Empty);
                }
            ));

            Subscriptions.Add(EventAggregator.GetEvent<ClientGatewayConnectionFaultEvent>().Subscribe(e =>
                {
                    GatewayUpdated?.Invoke(this, EventArgs.Empty);
                }
            ));
        }

        public event EventHandler GatewayUpdated;

        public event EventHandler TransactionUpdated;

        public event EventHandler EventUpdated;

        private IMatrixDataCache MatrixDataCache { get; }

        private IClientController ClientTransport { get; }

        private IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Holds every token returned by Subscribe, so Dispose can release them in one pass.
        /// </summary>
        private ICollection<IDisposable> Subscriptions { get; } = new List<IDisposable>();

        /// <summary>
        /// Clears all client event subscriptions.
        /// </summary>
        public void Dispose()
        {
            Subscriptions.ForEach(s => s.Dispose());
        }

        /// <summary>
        /// This is an iterator: the controller is queried only when the result is enumerated, and
        /// again on each enumeration. The two methods below instead return a filled list.
        /// </summary>
        public IEnumerable<GatewayDebugInfo> GetGateways()
        {
            foreach (ClientStructConn connection in ClientTransport.GetGatewayConnections())
            {
                ClientStructConn capturedConnection = connection;
                INetwork gateway = MatrixDataCache.GetNetwork(capturedConnection.Net);
                // Connections whose network is not in the data cache are left out of the result
                // entirely.
                if (gateway != null)
                {
                    // The address's application type is cast to the shared-kernel AppType so that
                    // MatrixApplication can supply the short name shown as the network type.
                    var application = new MatrixApplication((Common.Interop.LdcSharedKernel.AppType)capturedConnection.Addr.AppType);
                    yield return new GatewayDebugInfo(capturedConnection, gateway.Name, application.ShortName);
                }
            }
        }

        public IEnumerable<TransactionDebugInfo> GetTransactions()
        {
            return ClientTransport.GetTransactions().Select(t => new TransactionDebugInfo(t)).ToList();
        }

        /// <summary>
        /// Here a network missing from the cache does not drop the event; its name is passed as
        /// null.
        /// </summary>
        public IEnumerable<EventDebugInfo> GetEvents()
        {
            return ClientTransport.GetEvents().
                Select(e => new EventDebugInfo(e, MatrixDataCache.GetNetwork(e.Addr.Net)?.Name)).ToList();
        }
    }

    internal sealed class GatewayDebugInfo
    {
        public GatewayDebugInfo(ClientStructConn connection, string networkName,
            string appType)
        {
            NetworkId = connection.Net;
            NetworkName = networkName;
            // The gateway is identified by its IP address rendered as a string, not by a name.
            Name = connection.Addr.IP.ToIPAddressString();
            NetworkType = appType;
            ConnectionCount = connection.Diag.ConnectCount;
            // Both times are formatted with the current culture, so their text varies with the
            // user's regional settings.
            ConnectionTime = connection.Diag.ConnectTime.ToDateTime().ToString(CultureInfo.CurrentCulture);
            DisconnectTime = connection.Diag.DisconnectTime.ToDateTime().ToString(CultureInfo.CurrentCulture);
            State = connection.State.ToDisplayString();
        }

        /// <summary>
        /// Gets the name of the remote gateway.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the connection state of the remote gateway.
        /// </summary>
        public string State { get; }

        public int ConnectionCount { get; }

        public string ConnectionTime { get; }

        public string DisconnectTime { get; }

        public int NetworkId { get; }

        public string NetworkName { get; }

        public string NetworkType { get; }
    }

    /// <summary>
    /// Copies the transaction's fields unchanged, renaming RetriesLeft and Desc.
    /// </summary>
    internal sealed class TransactionDebugInfo
    {
        public TransactionDebugInfo(ClientStructTrans transaction)
        {
            Network = transaction.Net;
            Node = transaction.Node;
            RetriesRemaining = transaction.RetriesLeft;
            Description = transaction.Desc;
        }

        /// <summary>
        /// Gets the network.
        /// </summary>
        public int Network { get; }

        public int RetriesRemaining { get; }

        /// <summary>
        /// Gets the node.
        /// </summary>
        public string Node { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; }
    }

    internal sealed class EventDebugInfo
    {
        public EventDebugInfo(Common.Interop.LdcSharedKernel.EvntPlStructEvent e, string networkName)
        {
            string status;
            // The state's integer value picks the text: 126 or below uses the normal text with
            // NormID, and 127 or above uses the off-normal text with OffId.
            if ((int)e.State <= 126)
            {
                status = e.Status.EngNorm.Translate((int)e.Status.NormID);
            }
            else
            {
                status = e.Status.EngOff.Translate((int)e.Status.OffId);
            }

            Status = status;
            State = GetEventState(e.State);
            // Built as network number, dash, network name, node, point. With a null name the
            // interpolation leaves that part empty: network 3, node A, point B gives "3 -  A B".
            Address = $"{e.Addr.Net.ToString(CultureInfo.CurrentCulture)} - {networkName} {e.Addr.Node} {e.Addr.Point}" + "";

            // Only kEvntPlAcked shows as acknowledged; every other acknowledgement value shows as
            // unacknowledged.
            AcknowledgeState = e.AckState == Common.Interop.LdcSharedKernel.EvntPlEnumAckState.kEvntPlAcked
                ? "Acked".Translate() : "Unacked".Translate();
        }

        public string AcknowledgeState { get; }

        public string Address { get; }

        public string State { get; }

        public string Status { get; }

        /// <summary>
        /// Maps the four listed states to display text; any other state yields null, leaving State
        /// null.
        /// </summary>
        private static string GetEventState(Common.Interop.LdcSharedKernel.EvntPlEnumState state)
        {
            switch (state)
            {
                case Common.Interop.LdcSharedKernel.EvntPlEnumState.kEvntPlNormWait:
                    return "Normal".Translate();

                case Common.Interop.LdcSharedKernel.EvntPlEnumState.kEvntPlAckedNorm:
                    return "Acked Normal".Translate();

                case Common.Interop.LdcSharedKernel.EvntPlEnumState.kEvntPlOffNormWait:
                    return "Offnormal".Translate();

                case Common.Interop.LdcSharedKernel.EvntPlEnumState.kEvntPlAckedOffNorm:
                    return "Acked Offnormal".Translate();

                default:
                    return null;
            }
        }
    }
}
