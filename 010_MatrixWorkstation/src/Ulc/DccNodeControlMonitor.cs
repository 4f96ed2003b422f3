/*
 * Tracks the nodes of one chosen network by address, noting for each whether it is a control
 * center and whether it holds control. The network and its starting nodes are read from the data
 * cache once, at construction. Afterwards, node updates add nodes or change their control-center
 * flag and raise DccNodesChanged. Event updates set a node's control flag and raise
 * DccControlChanged with that node. With no qualifying network nothing is subscribed and the node
 * set stays empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using System.Reactive.Linq;
using Matrix.Common.Db;

namespace Matrix.Workstation.Ulc
{
    internal sealed class DccNodeControlMonitor : IDisposable
    {
        /// <summary>
        /// Keyed by node address with ordinal comparison; entries are added or updated, but nothing
        /// in this class removes them.
        /// </summary>
        private readonly ConcurrentDictionary<string, DccNode> _nodes = new ConcurrentDictionary<string, DccNode>( StringComparer.Ordinal );

        public DccNodeControlMonitor( IEventAggregator eventAggregator, IMatrixDataCache matrixDataCache )
        {
            EventAggregator = eventAggregator;
            MatrixDataCache = matrixDataCache;

            // Only the first network with an address above 1 is watched, and its stored address
            // filters every later update.
            INetwork network = MatrixDataCache.Networks.FirstOrDefault( n => n.Address > 1 );
            if ( network != null )
            {
                DccNetwork = network.Address;
                network.Nodes.Where( node => Nfn.IsNode( node.Address ) )
                       .Select( node => new DccNode( node.Address, IsNfnGatewayOrNca( node.NodeType.Id ) ) )
                       .ForEach( node => _nodes.TryAdd( node.Address, node ) );

                Subscriptions = new List<IDisposable>
                {
                    EventAggregator.GetEvent<EventUpdateEvent>().Select( e => e.Event ).Subscribe( OnEventUpdate )
                  , EventAggregator.GetEvent<NodeUpdateEvent>().Select( e => e.Node ).Subscribe( OnNodeUpdate )
                };
            }
        }

        public event EventHandler DccNodesChanged;

        public event EventHandler<DccNode> DccControlChanged;

        private IEventAggregator EventAggregator { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        private IEnumerable<IDisposable> Subscriptions { get; }

        private int DccNetwork { get; }

        /// <summary>
        /// Returns a snapshot array, so callers can enumerate it while updates change the
        /// dictionary.
        /// </summary>
        public IEnumerable<DccNode> DccNodes => _nodes.Values.ToArray();

        public void Dispose()
        {
            Subscriptions?.ForEach( s => s.Dispose() );
        }

        private void OnEventUpdate( IEvent e )
        {
            // Only a ZoneOn event for this one device address on the watched network reports
            // control; events for nodes not already in the dictionary are dropped.
            if ( e.Network.Address == DccNetwork && e.StatusId == Status.ZoneOn && e.Device.Address == "F-Zn0036" )
            {
                DccNode node = _nodes.GetValueOrDefault( e.Node.Address, null );
                if ( node != null )
                {
                    // A deleted event clears the flag even when it is offnormal and reliable.
                    node.HasControl = !e.IsDeleted && e.IsOffnormal && e.IsReliable;
                    DccControlChanged?.Invoke( this, node );
                }
            }
        }

        private void OnNodeUpdate( INode node )
        {
            if ( node.Network.Address == DccNetwork && Nfn.IsNode( node.Address ) )
            {
                DccNode dccNode = _nodes.GetValueOrDefault( node.Address, null );
                if ( dccNode == null )
                {
                    // A node first seen here starts without control until a matching event update
                    // arrives.
                    _nodes.TryAdd( node.Address, new DccNode( node.Address, IsNfnGatewayOrNca( node.NodeType.Id ) ) );
                    DccNodesChanged?.Invoke( this, EventArgs.Empty );
                }
                else
                {
                    bool isNfnGatewayOrNca = IsNfnGatewayOrNca( node.NodeType.Id );
                    if ( dccNode.IsControlCenter != isNfnGatewayOrNca )
                    {
                        dccNode.IsControlCenter = isNfnGatewayOrNca;
                        DccNodesChanged?.Invoke( this, EventArgs.Empty );
                    }
                }
            }
        }

        private static bool IsNfnGatewayOrNca( int nodeType )
        {
            return nodeType.In( NodeType.Gm, NodeType.Gm3, NodeType.Gm4, NodeType.Net, NodeType.Nca, NodeType.GmVlan
                              , NodeType.Bat, NodeType.Backup, NodeType.Backup2, NodeType.Backup3, NodeType.Backup4, NodeType.Backup5, NodeType.Backup6,
                                NodeType.Backup7, NodeType.Backup8 );
        }
    }
}
