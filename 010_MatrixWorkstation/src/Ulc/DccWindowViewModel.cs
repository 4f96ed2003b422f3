/*
 * Backs one control dialog, listing the affected nodes with readable descriptions. For a control
 * request it offers grant and deny, with a countdown that grants automatically. Both grant and
 * deny call back into DccControlService and then raise Exit so the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.Ulc
{
    internal sealed class DccWindowViewModel : BindableBase
    {
        /// <summary>
        /// Null unless the window is a control request, in which case it counts down from 10.
        /// </summary>
        private int? _remainingTime;

        public event EventHandler Exit;

        public ICollection<DccNodeViewModel> Nodes { get; } = new List<DccNodeViewModel>();

        public DccWindowViewModel( DccControlService dccControlService, string status, bool isControlRequest, int network
                                 , IMatrixDataCache matrixDataCache, IEnumerable<string> nodes = null )
        {
            DccControlService = dccControlService;
            Status = status;
            Network = network;
            MatrixDataCache = matrixDataCache;

            ExitCommand = new DelegateCommand( ExitView );
            GrantCommand = new DelegateCommand( () => Grant( false ) );
            DenyCommand = new DelegateCommand( Deny );

            if ( nodes != null )
            {
                foreach ( string nodeAddress in nodes )
                {
                    INode node = MatrixDataCache.GetNode( Node.GetKey( network, nodeAddress ) );
                    // The text is the address, then ": description" when the description is not
                    // blank, then the node type name in parentheses. For address A, description
                    // Lobby and type T it reads "A: Lobby (T)". A node missing from the cache
                    // shows just its address.
                    StringBuilder sb = new StringBuilder( nodeAddress );
                    if ( node != null )
                    {
                        if ( !string.IsNullOrWhiteSpace( node.Description ) )
                        {
                            sb.Append( ": " ).Append( node.Description );
                        }

                        sb.Append( " (" ).Append( node.NodeType.Name ).Append( ")" );
                    }

                    Nodes.Add( new DccNodeViewModel( nodeAddress, sb.ToString() ) );
                }
            }

            if ( isControlRequest )
            {
                CanGrantOrDeny = true;
                RemainingTime = 10;
                // Each poll tick lowers RemainingTime by one. After ten ticks it reaches 0 and
                // Grant( true ) runs, which logs the grant as sent by the workstation.
                Timer = TaskHelpers.Poll( () =>
                                          {
                                              --RemainingTime;
                                              if ( RemainingTime == 0 )
                                                  Grant( true );
                                          }, 1000 );
            }
        }

        private DccControlService DccControlService { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        private int Network { get; }

        private IDisposable Timer { get; }

        public string Status { get; }

        public int? RemainingTime
        {
            get { return _remainingTime; }
            set { SetProperty( ref _remainingTime, value ); }
        }

        /// <summary>
        /// Request windows offer grant and deny; informational windows offer only exit.
        /// </summary>
        public bool CanExit => !CanGrantOrDeny;

        public bool CanGrantOrDeny { get; }

        public ICommand ExitCommand { get; }

        public ICommand GrantCommand { get; }

        public ICommand DenyCommand { get; }

        private void ExitView()
        {
            Timer?.Dispose();
            Exit?.Invoke( this, EventArgs.Empty );
        }

        private void Deny()
        {
            DccControlService.DenyControl( Network, Nodes.Select( n => n.NodeAddress ) );
            ExitView();
        }

        private void Grant( bool isAutomatic )
        {
            // The timer is stopped before sending, so the countdown cannot fire an automatic grant
            // after a manual one. ExitView disposes it again, which also covers Deny.
            Timer?.Dispose();
            DccControlService.GrantControl( isAutomatic, Network, Nodes.Select( n => n.NodeAddress ) );
            ExitView();
        }
    }
}
