/*
 * Turns incoming control request and status messages into dialog windows or a tracked control
 * state, and sends grant, deny and request commands through the client controller. The two
 * subscriptions made at construction are the only inbound path. A request opens a window whose
 * view model later calls GrantControl or DenyControl. A status message either opens an
 * informational window or sets ControlState and raises ControlStateChanged. Each outbound command
 * is written to the command log against a network before it is sent, and Dispose ends both
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Collections;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;
using Prism.Events;

namespace Matrix.Workstation.Ulc
{
    internal sealed class DccControlService : IDisposable
    {
        public DccControlService( IEventAggregator eventAggregator
                                , IClientController clientTransport
                                , DccWindowLauncher dccWindowLauncher
                                , IMatrixDataCache matrixDataCache
                                , CommandLogger commandLogger
                                , IUserLoginService userLoginService )
        {
            EventAggregator = eventAggregator;
            ClientTransport = clientTransport;
            DccWindowLauncher = dccWindowLauncher;
            MatrixDataCache = matrixDataCache;
            CommandLogger = commandLogger;
            UserLoginService = userLoginService;

            // Both subscriptions are kept so Dispose can end them; until then OnRequest and
            // OnStatus run for every published message.
            Subscriptions = new List<IDisposable>
            {
                  EventAggregator.GetEvent<DccControlRequestEvent>().SubscribeUi( OnRequest )
                , EventAggregator.GetEvent<DccControlStatusEvent>().SubscribeUi( OnStatus )
            };
        }

        public event EventHandler ControlStateChanged;

        private IEventAggregator EventAggregator { get; set; }

        private IClientController ClientTransport { get; set; }

        private DccWindowLauncher DccWindowLauncher { get; set; }

        private IMatrixDataCache MatrixDataCache { get; set; }

        private CommandLogger CommandLogger { get; set; }

        private IUserLoginService UserLoginService { get; set; }

        private IEnumerable<IDisposable> Subscriptions { get; set; }

        /// <summary>
        /// Holds the enum's default value until OnStatus receives a Full, None or Partial status.
        /// </summary>
        public DccControlState ControlState { get; private set; }

        public void Dispose()
        {
            Subscriptions.ForEach( s => s.Dispose() );
        }

        private void OnRequest( DccControlRequestEvent message )
        {
            // Passing true makes the window a control request, which starts its countdown and
            // offers grant and deny instead of exit.
            LaunchDccWindow( "Node % 1 is requesting control of the following nodes: ".Translate( 6780, message.RequestingNode ), true, message.Network, message.Nodes );
        }

        private void OnStatus( DccControlStatusEvent status )
        {
            // Grant, deny and requesting statuses only inform the user through a non-request
            // window, while Full, None and Partial change ControlState and open nothing. Any other
            // status value is ignored.
            switch ( status.Status )
            {
                case DccStatusEnum.GrantAll:
                    LaunchDccWindow( "Full network control has been granted.".Translate( 4736 ), false, status.Network, status.Nodes );
                    break;
                case DccStatusEnum.Deny:
                    LaunchDccWindow( "Control has been denied.".Translate( 4758 ), false, status.Network, status.Nodes );
                    break;
                case DccStatusEnum.GrantOnly:
                    LaunchDccWindow( "Control has been granted for the following nodes:".Translate( 4737 ), false, status.Network, status.Nodes );
                    break;
                case DccStatusEnum.Requesting:
                    LaunchDccWindow( "Currently requesting control of the following nodes:".Translate( 4735 ), false, status.Network, status.Nodes );
                    break;
                case DccStatusEnum.Full:
                    ControlState = DccControlState.Full;
                    ControlStateChanged?.Invoke( this, EventArgs.Empty );
                    break;
                case DccStatusEnum.None:
                    ControlState = DccControlState.None;
                    ControlStateChanged?.Invoke( this, EventArgs.Empty );
                    break;
                case DccStatusEnum.Partial:
                    ControlState = DccControlState.Partial;
                    ControlStateChanged?.Invoke( this, EventArgs.Empty );
                    break;
            }
        }

        public void GrantControl( bool isAutomatic, int networkId, IEnumerable<string> nodes )
        {
            // Falls back to a new Network built from the id when the cache has no entry, so the
            // log line still has a network to attach to.
            INetwork network = MatrixDataCache.GetNetwork( networkId ) ?? new Network( networkId );
            // For an automatic grant, such as the window's countdown reaching zero, the log names
            // the workstation instead of the logged-in user.
            string username = isAutomatic ? "Workstation".Translate( 1955 ) : UserLoginService.User.NameFml;
            CommandLogger.Log( "Command '%1' sent by user %2".Translate( 10906, "Grant Control".Translate( 10907 ), username ), network );

            // The same transport call serves both grant and deny; false here marks a grant, and
            // DenyControl passes true.
            ClientTransport.GrantDccControl( networkId, nodes, false );
        }

        public void DenyControl( int networkId, IEnumerable<string> nodes )
        {
            INetwork network = MatrixDataCache.GetNetwork( networkId ) ?? new Network( networkId );
            CommandLogger.Log( "Command '%1' sent by user %2".Translate( 10906, "Deny Control".Translate( 10908 ), UserLoginService.User.NameFml ), network );

            ClientTransport.GrantDccControl( networkId, nodes, true );
        }

        public void RequestControl()
        {
            // Picks the first cached network whose address is above 1, the same rule
            // DccNodeControlMonitor uses; with no such network nothing is logged or sent.
            INetwork network = MatrixDataCache.Networks.FirstOrDefault( n => n.Address > 1 );
            if ( network != null )
            {
                CommandLogger.Log( "Command '%1' sent by user %2".Translate( 10906, "DCC Node Control Request".Translate( 6086 ), UserLoginService.User.NameFml ), network );
                ClientTransport.RequestDccControl( network.Address );
            }
        }

        private void LaunchDccWindow( string title, bool isControlRequest, int network, IEnumerable<string> nodes = null )
        {
            DccWindowLauncher.Launch( new DccWindowViewModel( this, title, isControlRequest, network, MatrixDataCache, nodes ) );
        }
    }
}
