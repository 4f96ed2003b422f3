using System;
using Matrix.Common;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicClient : IDisposable
    {
        /// <summary>Initializes a new instance of the <see cref="NetLogicClient"/> class.</summary>
        public NetLogicClient(IMatrixDataCache matrixDataCache, NetLogicConfiguration configuration)
        {
            this.MatrixDataCache = matrixDataCache;
            Configuration = configuration;

            // Without the NetLogic licence setting, no client is made; every query then reports
            // false and Dispose does nothing.
            if (Configuration.IsAllowed)
            {
                Client = new Common.Client(Common.Interop.LdcSharedKernel.AppType.NetLogic, "NetLogic Equation Solver".Translate(5041), false);

                foreach (var network in MatrixDataCache.Networks)
                {
                    foreach (var gateway in network.Gateways)
                    {
                        var ipAddress = gateway.IpAddress.ToIPAddress();
                        var networkType = network.NetworkType.Id;
                        // Network type 0 and types the application is not allowed to use get no
                        // gateway connection.
                        if (networkType != 0 && MatrixApplication.IsTypeAllowed((Common.Interop.LdcSharedKernel.AppType)networkType))
                        {
                            Client.AddGatewayConnection(ipAddress, (Common.Interop.LdcSharedKernel.AppType)networkType, network.Address, network.Name);
                        }
                    }
                }

                // Updates and deletes raise the same parameterless event, so listeners have to
                // re-query state rather than read a change.
                Client.EventUpdate += (sender, e) => { EventChange?.Invoke(this, EventArgs.Empty); };
                Client.EventDelete += (sender, e) => { EventChange?.Invoke(this, EventArgs.Empty); };

                Client.Start();

                // Poll the client service periodically.
                PollingTask = TaskHelpers.Poll(() => Client?.Service(), 500);
            }
        }

        private IMatrixDataCache MatrixDataCache { get; }
        private NetLogicConfiguration Configuration { get; }
        private Common.Client Client { get; set; }
        private IDisposable PollingTask { get; }

        public Common.Client InternalClient => Client;

        /// <summary>Raised when an event is reported via the network.</summary>
        public event EventHandler EventChange;

        /// <summary>Determines if an offnormal event exists.</summary>
        /// <param name="network">The network to check on.</param>
        /// <param name="node">The node to check on.</param>
        /// <param name="device">The device to check on.</param>
        /// <param name="deviceType">The type of device to check for.</param>
        /// <param name="status">The status of the device to check for.</param>
        /// <returns>True if found, otherwise false.</returns>
        public bool HasOffnormalEvent(int? network, string node, string device, int? deviceType, int? status)
        {
            // A device type filter is used only when no specific device is given; a named device
            // overrides it.
            deviceType = device == null ? deviceType : null;
            // Any of the listed event states counts as offnormal, including returned to
            // normal but not yet acknowledged.
            return Client?.GetAnyEvent(network, node, device, deviceType, status, Common.Interop.LdcSharedKernel.EvntPlEnumState.OFFNORM_UNACK | Common.Interop.LdcSharedKernel.EvntPlEnumState.RTN_NORM_UNACK | Common.Interop.LdcSharedKernel.EvntPlEnumState.OFFNORM_SIL | Common.Interop.LdcSharedKernel.EvntPlEnumState.OFFNORM_ACK | Common.Interop.LdcSharedKernel.EvntPlEnumState.RTN_UNACK) != null;
        }

        /// <summary>Releases allocated resources.</summary>
        public void Dispose()
        {
            // Polling stops first so Service is not called on a client that is stopping or
            // disposed.
            PollingTask?.Dispose();

            Client?.Stop();
            Client?.Dispose();
            Client = null;
        }
    }
}
