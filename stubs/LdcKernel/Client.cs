// Stand-in: the client of the native network kernel, the program's seam to the panel network. It
// connects to no panel: Service raises, in order, the messages, events, connections and transactions
// that were handed in through Deliver (a test does that), and keeps the latest of each for the Get
// calls; gateway connections are only listed, and every command is recorded in Sent.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    public sealed class Client : IDisposable
    {
        private readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();
        private readonly ConcurrentQueue<SentCommand> sent = new ConcurrentQueue<SentCommand>();
        private readonly List<EvntPlStructEvent> events = new List<EvntPlStructEvent>();
        private readonly List<ClientStructConn> connections = new List<ClientStructConn>();
        private readonly List<ClientStructTrans> transactions = new List<ClientStructTrans>();
        private GCHandle handle;

        public Client()
        {
            handle = GCHandle.Alloc(this, GCHandleType.Weak);
            Current = this;
        }

        /// <summary>
        /// A client of the application type; title names it on the network, and useNodeControl
        /// says whether it may control nodes.
        /// </summary>
        public Client(AppType appType, string title, bool useNodeControl)
            : this()
        {
        }

        /// <summary>
        /// The client made last: where a test finds the client that the program made.
        /// </summary>
        public static Client Current { get; private set; }

        /// <summary>
        /// The kernel handle of the client, which other kernel parts are given.
        /// </summary>
        public IntPtr Handle => handle.IsAllocated ? GCHandle.ToIntPtr(handle) : IntPtr.Zero;

        /// <summary>
        /// The commands given so far, oldest first.
        /// </summary>
        public IEnumerable<SentCommand> Sent => sent;

        /// <summary>
        /// The minutes between reminders of unacknowledged events of each kind (0: none).
        /// </summary>
        public int TroubleReminderFrequency { get; set; }

        public int SupervisoryReminderFrequency { get; set; }

        public int FireReminderFrequency { get; set; }

        public int CoAlarmReminderFrequency { get; set; }

        public event EventHandler<ClientEventDataRcv> Received;

        public event EventHandler<EvntPlStructEvent> EventUpdate;

        public event EventHandler<EvntPlStructEvent> EventDelete;

        public event EventHandler<ClientEventDataConn> ConnectionUpdate;

        public event EventHandler<ClientEventDataConn> ConnectionDelete;

        public event EventHandler<ClientEventDataConnFault> ConnectionFault;

        public event EventHandler<ClientEventDataTrans> TransactionUpdate;

        public event EventHandler<ClientEventDataTrans> TransactionDelete;

        /// <summary>
        /// The client of a handle (see Handle), or null.
        /// </summary>
        public static Client FromHandle(IntPtr clientHandle)
        {
            return clientHandle == IntPtr.Zero ? null : GCHandle.FromIntPtr(clientHandle).Target as Client;
        }

        /// <summary>
        /// Queues a received message for the next Service.
        /// </summary>
        public void Deliver(ClientEventDataRcv message)
        {
            pending.Enqueue(() => Received?.Invoke(this, message));
        }

        /// <summary>
        /// Queues an event update (or, with isDelete, an event delete) for the next Service.
        /// </summary>
        public void Deliver(EvntPlStructEvent panelEvent, bool isDelete = false)
        {
            pending.Enqueue(() =>
            {
                Keep(events, panelEvent, e => e.Addr.Net == panelEvent.Addr.Net && e.Addr.Node == panelEvent.Addr.Node && e.Addr.Point == panelEvent.Addr.Point && e.Status.Num == panelEvent.Status.Num, isDelete);
                (isDelete ? EventDelete : EventUpdate)?.Invoke(this, panelEvent);
            });
        }

        /// <summary>
        /// Queues a gateway connection update (or, with isDelete, its delete) for the next Service.
        /// </summary>
        public void Deliver(ClientStructConn connection, bool isDelete = false)
        {
            pending.Enqueue(() =>
            {
                Keep(connections, connection, c => IsSameGateway(c, connection.Addr.IP, connection.Addr.AppType), isDelete);
                (isDelete ? ConnectionDelete : ConnectionUpdate)?.Invoke(this, new ClientEventDataConn(connection));
            });
        }

        /// <summary>
        /// Queues a gateway connection fault for the next Service.
        /// </summary>
        public void Deliver(ClientEventDataConnFault fault)
        {
            pending.Enqueue(() => ConnectionFault?.Invoke(this, fault));
        }

        /// <summary>
        /// Queues a transaction update (or, with isDelete, its end) for the next Service. A
        /// transaction is known by its network, node and description.
        /// </summary>
        public void Deliver(ClientStructTrans transaction, bool isDelete = false)
        {
            pending.Enqueue(() =>
            {
                Keep(transactions, transaction, t => t.Net == transaction.Net && t.Node == transaction.Node && t.Desc == transaction.Desc, isDelete);
                (isDelete ? TransactionDelete : TransactionUpdate)?.Invoke(this, new ClientEventDataTrans(transaction));
            });
        }

        /// <summary>
        /// Raises what was delivered since the last call, on the calling thread, to the handlers
        /// attached at that moment.
        /// </summary>
        public void Service()
        {
            while (pending.TryDequeue(out var raise))
                raise();
        }

        /// <summary>
        /// The kernel would open its gateway connections here; the stand-in has no network.
        /// </summary>
        public void Start()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Lists a gateway connection, not connected.
        /// </summary>
        public void AddGatewayConnection(byte[] ipAddress, AppType appType, int network, string name)
        {
            var connection = new ClientStructConn { Net = network, Addr = new AppAddr { IP = ipAddress, AppType = (int)appType } };
            Keep(connections, connection, c => IsSameGateway(c, ipAddress, (int)appType), false);
        }

        public void AddGatewayConnection(IPAddress ipAddress, AppType appType, int network, string name)
        {
            AddGatewayConnection(ipAddress.GetAddressBytes(), appType, network, name);
        }

        public void DeleteGatewayConnection(byte[] ipAddress, AppType appType)
        {
            Keep(connections, default, c => IsSameGateway(c, ipAddress, (int)appType), true);
        }

        /// <summary>
        /// The events held of the kinds asked for; the stand-in holds only events handed in, of any kind.
        /// </summary>
        public EvntPlStructEvent[] GetEvents(EvntPlEnumEventType eventTypes) => Snapshot(events);

        /// <summary>
        /// The first event held on the address with the point type and status (a null part matches
        /// any), or null. The states are a mask of event-list states; the stand-in holds only events
        /// handed in, and matches them in any state.
        /// </summary>
        public EvntPlStructEvent? GetAnyEvent(int? network, string node, string device, int? pointType, int? status, EvntPlEnumState states)
        {
            return Snapshot(events).Where(e => (network == null || e.Addr.Net == network) && (node == null || e.Addr.Node == node) && (device == null || e.Addr.Point == device)
                && (pointType == null || e.PointType == pointType) && (status == null || e.Status.Num == status)).Cast<EvntPlStructEvent?>().FirstOrDefault();
        }

        public ClientStructTrans[] GetTransactions() => Snapshot(transactions);

        public ClientStructConn[] GetGatewayConnections() => Snapshot(connections);

        /// <summary>
        /// The applications connected to this client: none connects to the stand-in.
        /// </summary>
        public AppAddr[] GetClientConnections() => new AppAddr[0];

        /// <summary>
        /// Sends a protocol message (as MatrixTcpProtocolWriter.Handle gives it) to a network.
        /// </summary>
        public void Send(int network, byte[] message, string description, int userData) => Record(nameof(Send), network, message, description, userData);

        public void SendEvent(string device, int pointType, int status, EvntPlEnumState state, string description, string eventDescription, string action) =>
            Record(nameof(SendEvent), device, pointType, status, state, description, eventDescription, action);

        public void AddEvent(int network, DateTime time, string node, string device, int nodeType, int pointType, int status, EvntPlEnumState state, EvntPlEnumAckState ackState, string description, string eventDescription, string action) =>
            Record(nameof(AddEvent), network, time, node, device, nodeType, pointType, status, state, ackState, description, eventDescription, action);

        public void Acknowledge(int network, string node, string device, int status, EvntPlEnumState ackState, string action, int ackMode) =>
            Record(nameof(Acknowledge), network, node, device, status, ackState, action, ackMode);

        public void ClearEvent(EvntPlEnumClearScope scope, int network, string node, string device, int cardNumber, string cardFacCode, int status, string action, bool isLocal) =>
            Record(nameof(ClearEvent), scope, network, node, device, cardNumber, cardFacCode, status, action, isLocal);

        public void Silence(int network, string node, int state) => Record(nameof(Silence), network, node, state);

        public void Reset(int network, string node, int state, int status) => Record(nameof(Reset), network, node, state, status);

        public void Activate(int network, string node, string device, int state) => Record(nameof(Activate), network, node, device, state);

        public void Disable(int network, string node, string device, int state) => Record(nameof(Disable), network, node, device, state);

        public void Evacuate(int network, string node, string device, int state) => Record(nameof(Evacuate), network, node, device, state);

        /// <summary>
        /// Drops what was delivered and not yet serviced, and frees the handle.
        /// </summary>
        public void Dispose()
        {
            while (pending.TryDequeue(out _))
            {
            }

            if (handle.IsAllocated)
                handle.Free();
        }

        private static bool IsSameGateway(ClientStructConn connection, byte[] ipAddress, int appType)
        {
            return connection.Addr.AppType == appType && connection.Addr.IP.SequenceEqual(ipAddress);
        }

        /// <summary>
        /// Replaces the items that match with item, or with isDelete removes them.
        /// </summary>
        private static void Keep<T>(List<T> items, T item, Predicate<T> match, bool isDelete)
        {
            lock (items)
            {
                items.RemoveAll(match);
                if (!isDelete)
                    items.Add(item);
            }
        }

        private static T[] Snapshot<T>(List<T> items)
        {
            lock (items)
                return items.ToArray();
        }

        internal void Record(string name, params object[] arguments) => sent.Enqueue(new SentCommand(name, arguments));
    }

    /// <summary>
    /// A command given to the client: the name of the call and its arguments, in order.
    /// </summary>
    public sealed class SentCommand
    {
        public SentCommand(string name, object[] arguments)
        {
            Name = name;
            Arguments = arguments;
        }

        public string Name { get; }

        public object[] Arguments { get; }
    }
}
