/*
 * Builds the property list for one gateway entry in the system explorer tree. The constructor
 * keeps the gateway and the client controller. The base class calls Load each time the entry
 * becomes selected, and Load rebuilds the list from the gateway's configuration and from live
 * connection figures asked of the controller at that moment.
 */
namespace Matrix.Workstation.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using Matrix.Common;
    using Matrix.Common.Interop.LdcClientKernel;
    using Matrix.Common.Interop.LdcSharedKernel;
    using Matrix.Workstation.Client;

    /// <summary>
    /// System Explorer Gateway View Model
    /// </summary>
    /// <seealso cref="Matrix.Workstation.ViewModels.SystemExplorerObjectViewModel" />
    internal sealed class SystemExplorerGatewayViewModel : SystemExplorerObjectViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemExplorerGatewayViewModel"/> class.
        /// </summary>
        /// <param name="gateway">The gateway.</param>
        /// <param name="clientTransport">The client transport.</param>
        public SystemExplorerGatewayViewModel(IGateway gateway, IClientController clientTransport)
            : base(gateway.IpAddress)
        {
            this.ClientTransport = clientTransport;
            this.Gateway = gateway;
        }

        /// <summary>
        /// Gets the client transport.
        /// </summary>
        private IClientController ClientTransport { get; }

        /// <summary>
        /// Gets the gateway.
        /// </summary>
        private IGateway Gateway { get; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        public ObservableCollection<SystemExplorerPropertyValueViewModel> Properties { get; } = new ObservableCollection<SystemExplorerPropertyValueViewModel>();

        /// <summary>
        /// Loads this instance.
        /// </summary>
        protected override void Load()
        {
            // Clearing is needed because Load runs on every selection; without it rows would pile
            // up, and rebuilding keeps the connection figures current.
            this.Properties.Clear();
            this.Properties.Add(new SystemExplorerPropertyValueViewModel(2169, "Description", this.Gateway.Network.Name));
            this.Properties.Add(new SystemExplorerPropertyValueViewModel(5464, "IP Address", this.Gateway.IpAddress));
            this.Properties.Add(new SystemExplorerPropertyValueViewModel(4787, "Application", this.Gateway.Network.NetworkType.Name));

            // A connection matches only when both the network address and the IP string agree,
            // because one network can list several gateways. With no match only the three
            // configuration rows appear; each match adds its own group of four rows.
            foreach (ClientStructConn conn in this.ClientTransport.GetGatewayConnections()
                .Where(g => (long)g.Net == this.Gateway.Network.Address && this.Gateway.IpAddress == g.Addr.IP.ToIPAddressString()))
            {
                this.Properties.Add(new SystemExplorerPropertyValueViewModel(1715, "Status", conn.State.ToDisplayString()));
                this.Properties.Add(new SystemExplorerPropertyValueViewModel(5998, "Connection Count", conn.Diag.ConnectCount.ToString(CultureInfo.CurrentCulture)));
                // Both timestamps are converted to DateTime and formatted in the current culture,
                // so the display follows the user's locale.
                this.Properties.Add(new SystemExplorerPropertyValueViewModel(5999, "Connect Time/Date", conn.Diag.ConnectTime.ToDateTime().ToString(CultureInfo.CurrentCulture)));
                this.Properties.Add(new SystemExplorerPropertyValueViewModel(6000, "Disconnect Time/Date", conn.Diag.DisconnectTime.ToDateTime().ToString(CultureInfo.CurrentCulture)));
            }
        }
    }
}
