/*
 * Tracks which nodes on one network have an alarm reported by a single zone device, and can send a
 * cancel activation to each of those nodes. The network and its starting node set are fixed at
 * construction, and later node updates only add entries. Alarm state lives per node in the Nodes
 * map. HasFirstStageAlarm and its change event summarise that state, while
 * CanAbortSecondStageAlarm mirrors the logged-in user's silence permission across user changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Users;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;

namespace Matrix.Workstation.Ulc
{
    internal sealed class AlarmSignalCancelService : IDisposable
    {
        /// <summary>
        /// Node address to tracked state, compared ordinally, so addresses match only on exact
        /// characters and case.
        /// </summary>
        private ConcurrentDictionary<string, Node> Nodes { get; } = new ConcurrentDictionary<string, Node>(StringComparer.Ordinal);

        public AlarmSignalCancelService(IEventAggregator eventAggregator, IMatrixDataCache matrixDataCache, IClientController clientTransport, IUserLoginService userLoginService, CommandLogger commandLogger)
        {
            EventAggregator = eventAggregator;
            MatrixDataCache = matrixDataCache;
            ClientTransport = clientTransport;
            UserLoginService = userLoginService;
            CommandLogger = commandLogger;
            // With no logged-in user this starts as false.
            CanAbortSecondStageAlarm = UserLoginService.User?.Permissions.CanSilence == true;

            // The change event fires only when the permission value actually differs from the
            // cached one.
            UserLoginService.UserChanged.Subscribe(_ =>
            {
                if (CanAbortSecondStageAlarm != UserLoginService.User.Permissions.CanSilence)
                {
                    CanAbortSecondStageAlarm = UserLoginService.User.Permissions.CanSilence;
                    CanAbortSecondStageAlarmChanged?.Invoke(this, EventArgs.Empty);
                }
            });

            // Uses the first network whose address is above 1; if there is none, no nodes are
            // tracked, no subscriptions are made and the service stays idle.
            var network = MatrixDataCache.Networks.FirstOrDefault(n => n.Address > 1);
            if (network != null)
            {
                Network = network.Address;
                network.Nodes.Select(node => new Node(node)).ForEach(node => Nodes.TryAdd(node.Address, node));

                Subscriptions = new List<IDisposable>
                {
                    EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Subscribe(OnEventUpdate),
                    EventAggregator.GetEvent<NodeUpdateEvent>().Select(e => e.Node).Subscribe(OnNodeUpdate)
                };
            }
        }

        public event EventHandler HasFirstStageAlarmChanged;
        public event EventHandler CanAbortSecondStageAlarmChanged;

        private IEventAggregator EventAggregator { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private IClientController ClientTransport { get; }
        private IUserLoginService UserLoginService { get; }
        private CommandLogger CommandLogger { get; }

        private int Network { get; }
        /// <summary>
        /// Null when no network was found at construction, which is why Dispose uses a
        /// null-conditional call.
        /// </summary>
        private IEnumerable<IDisposable> Subscriptions { get; }

        public bool HasFirstStageAlarm { get; private set; }
        public bool CanAbortSecondStageAlarm { get; private set; }

        public void Dispose()
        {
            Subscriptions?.ForEach(s => s.Dispose());
        }

        /// <summary>
        /// Sends the cancel activation to each node currently flagged, logging one command per node
        /// under the current user's name. Flags are not cleared here; they change only when later
        /// event updates arrive.
        /// </summary>
        public void Abort()
        {
            Nodes.Values.Where(node => node.HasAlarm).ForEach(node =>
            {
                CommandLogger.Log("Command '%1' sent by user %2".Translate(10906, "Automatic Alarm Signal Cancel".Translate(10665), UserLoginService.User.NameFml), node.Model);
                ClientTransport.Activate(Network, node.Address, "F-Zn0039");
            });
        }

        private void OnEventUpdate(IEvent e)
        {
            // Only events from this network, with zone-on status, raised by that exact device
            // address, affect alarm state.
            if (e.Network.Address == Network && e.StatusId == Status.ZoneOn && e.Device.Address == "F-Zn0037")
            {
                var node = Nodes.GetValueOrDefault(e.Node.Address, null);
                if (node != null)
                {
                    // A deleted event or one back to normal clears the node's flag.
                    node.HasAlarm = !e.IsDeleted && e.IsOffnormal;

                    var count = Nodes.Values.Count(n => n.HasAlarm);
                    HasFirstStageAlarm = count > 0;
                    // Listeners hear only when the count ends at 0 or 1. For example, a first
                    // alarm (count 1) raises the event, a second (count 2) does not, and clearing
                    // both raises it at 1 and again at 0.
                    if (count <= 1)
                    {
                        HasFirstStageAlarmChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        private void OnNodeUpdate(INode node)
        {
            // Nodes appearing later on the tracked network are added; existing entries are kept so
            // their alarm flags survive.
            if (node.Network.Address == Network && !Nodes.ContainsKey(node.Address))
            {
                Nodes.TryAdd(node.Address, new Node(node));
            }
        }

        /// <summary>
        /// Pairs a node model with its alarm flag; the address is read through from the model.
        /// </summary>
        private sealed class Node
        {
            public Node(INode model)
            {
                Model = model;
            }

            public INode Model { get; }
            public string Address => Model.Address;
            public bool HasAlarm { get; set; }
        }
    }
}
