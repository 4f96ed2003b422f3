using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Adds to the open system the nodes that gateways report through the client of the shared
    /// connection. A gateway stays connected from its first import until Dispose.
    /// </summary>
    internal sealed class GatewayImporter : IDisposable
    {
        #region Constructor
        public GatewayImporter(ClientConnection clientConnection, IDataStore dataStore)
        {
            ClientConnection = clientConnection;
            DataStore = dataStore;
        }
        #endregion

        #region Instance Variables
        private ClientConnection ClientConnection { get; }
        private IDataStore DataStore { get; }
        private ClientMessageImporter MessageImporter { get; } = new ClientMessageImporter();
        private List<GatewayAddress> Gateways { get; } = new List<GatewayAddress>();
        #endregion

        #region Public Methods
        /// <summary>
        /// Connects the gateway if it is not yet connected, then services the client once and
        /// writes every node reported since the last import (by any connected gateway) into its
        /// network; nodes whose address the network already holds are left as they are. Returns the
        /// number of nodes added.
        /// </summary>
        public Int32 Import(GatewayAddress gateway)
        {
            if (!Gateways.Any(g => g.NetworkId == gateway.NetworkId && g.IpAddress == gateway.IpAddress))
            {
                ClientConnection.Client.AddGatewayConnection(IPAddress.Parse(gateway.IpAddress).GetAddressBytes(), gateway.NetworkType, gateway.NetworkId, String.Empty);
                Gateways.Add(gateway);
            }

            var added = 0;
            foreach (var node in MessageImporter.Import(ClientConnection.Client).OfType<ClientNode>())
            {
                var record = default(DbNode);
                if (!DataStore.MatrixDb.GetNode(ref record, (Int32)node.NetworkId, node.Address))
                {
                    DataStore.MatrixDb.NewNode(ref record, (Int32)node.NetworkId, node.Address, node.Description, node.NodeType);
                    added++;
                }
            }
            return added;
        }

        /// <summary>
        /// Disconnects the gateways; the connection itself belongs to the caller.
        /// </summary>
        public void Dispose()
        {
            foreach (var gateway in Gateways)
            {
                ClientConnection.Client.DeleteGatewayConnection(IPAddress.Parse(gateway.IpAddress).GetAddressBytes(), gateway.NetworkType);
            }
            Gateways.Clear();
        }
        #endregion
    }
}
