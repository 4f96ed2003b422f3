/*
 * Splits the monitor's nodes that hold control into two bindable address lists, one for control
 * centers and one for all other nodes. LoadNodes rebuilds both lists from a snapshot and runs
 * whenever the monitor reports that the node set changed. A single node's control change is
 * applied incrementally instead. Both paths take the same lock on this object.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Infragistics.Collections;
using Prism.Commands;

namespace Matrix.Workstation.Ulc
{
    internal sealed class DccNodesPaneViewModel
    {
        public ObservableCollectionExtended<string> NetworkControlNodes { get; } = new ObservableCollectionExtended<string>();

        public ObservableCollectionExtended<string> LocalControlNodes { get; } = new ObservableCollectionExtended<string>();

        public DccNodesPaneViewModel( DccNodeControlMonitor dccNodeControlMonitor, ViewPermission viewPermission )
        {
            DccNodeControlMonitor = dccNodeControlMonitor;
            ViewPermission = viewPermission;
            LoadCommand = new DelegateCommand( LoadNodes );
            CloseCommand = new DelegateCommand( Close );

            DccNodeControlMonitor.DccNodesChanged += OnNodeListChanged;
            DccNodeControlMonitor.DccControlChanged += OnNodeControlChanged;
        }

        private DccNodeControlMonitor DccNodeControlMonitor { get; }

        public ViewPermission ViewPermission { get; }

        public ICommand LoadCommand { get; }

        public ICommand CloseCommand { get; }

        private void LoadNodes()
        {
            lock ( this )
            {
                // The clear and refill of both lists sit between BeginUpdate and EndUpdate, so the
                // changes are grouped into one update per list.
                NetworkControlNodes.BeginUpdate();
                LocalControlNodes.BeginUpdate();

                NetworkControlNodes.Clear();
                DccNodeControlMonitor.DccNodes.Where( n => n.IsControlCenter && n.HasControl ).ForEach( n => NetworkControlNodes.Add( n.Address ) );

                LocalControlNodes.Clear();
                DccNodeControlMonitor.DccNodes.Where( n => !n.IsControlCenter && n.HasControl ).ForEach( n => LocalControlNodes.Add( n.Address ) );
            }

            NetworkControlNodes.EndUpdate();
            LocalControlNodes.EndUpdate();
        }

        private void Close()
        {
            NetworkControlNodes.Clear();
            LocalControlNodes.Clear();
        }

        private void OnNodeListChanged( object sender, EventArgs e )
        {
            // A full rebuild also moves a node whose control-center flag changed into the other
            // list, which the incremental path cannot do because it only looks at the current
            // flag.
            LoadNodes();
        }

        private void OnNodeControlChanged( object sender, DccNode dccNode )
        {
            lock ( this )
            {
                // The list is chosen by the node's current flag. The Contains check keeps an
                // address from being added twice, and removing an absent address changes nothing.
                ObservableCollectionExtended<string> nodes = dccNode.IsControlCenter ? NetworkControlNodes : LocalControlNodes;
                if ( dccNode.HasControl )
                {
                    if ( !nodes.Contains( dccNode.Address ) )
                    {
                        nodes.Add( dccNode.Address );
                    }
                }
                else
                {
                    nodes.Remove( dccNode.Address );
                }
            }
        }
    }
}
