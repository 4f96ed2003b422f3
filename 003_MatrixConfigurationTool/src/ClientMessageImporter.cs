/*
 * Collects what a Client delivers during one Service call: event updates and deletions are stored
 * as they arrive, and database-data messages for client applications are parsed into ClientNode
 * records. Import attaches the handlers, runs the service pass, detaches them and returns the
 * accumulated list, so only what is raised while Service runs is captured. GatewayAddress and
 * ClientNode are immutable value holders.
 */
using System;
using System.Collections.Generic;
using Matrix.Common;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.ConfigurationTool
{
    internal sealed class ClientMessageImporter
    {
        #region Instance Variables
        /// <summary>
        /// Shared across calls: Import clears it first and returns this same instance, so a caller
        /// holding an earlier result sees it emptied and refilled by the next Import.
        /// </summary>
        private List<Object> Messages { get; } = new List<Object>();

        #endregion

        #region Public Methods
        public IReadOnlyCollection<Object> Import(Client client)
        {
            Messages.Clear();
            if (client != null)
            {
                client.EventUpdate += OnEventUpdate;
                // Deletions use the same handler, so the result mixes deleted and updated events
                // in arrival order.
                client.EventDelete += OnEventUpdate;
                client.Received += OnReceived;
                client.Service();
                client.EventUpdate -= OnEventUpdate;
                client.EventDelete -= OnEventUpdate;
                client.Received -= OnReceived;
            }
            // With a null client the list is returned empty.
            return Messages;
        }
        #endregion

        #region Private Methods
        private void OnEventUpdate(Object sender, EvntPlStructEvent e)
        {
            Messages.Add(e);
        }
        private void OnReceived(Object sender, ClientEventDataRcv e)
        {
            var msg = new MatrixTcpProtocolReader(e.Data);
            // Only database-data messages whose Action equals the client application type are
            // parsed; others are ignored.
            if (msg.MsgCode == ProtEnumMsgCode.peMcDbData && msg.Action == (UInt32)AppType.pnClient)
            {
                // Fields are read in order: address, node type, one skipped string, then
                // description; an empty address drops the record before the other fields are read.
                var address = msg.GetUnicode(255);
                if (!String.IsNullOrEmpty(address))
                {
                    var nodeType = msg.GetValue();
                    msg.GetUnicode(255);
                    var description = msg.GetUnicode(255);
                    Messages.Add(new ClientNode(e.Net, address, nodeType, description));
                }
            }
        }
        #endregion
    }
    internal sealed class GatewayAddress
    {
        #region Public Properties
        public Int32 NetworkId { get; }
        public AppType NetworkType { get; }
        public String IpAddress { get; }
        #endregion

        #region Constructor
        public GatewayAddress(Int32 networkId, AppType networkType, String ipAddress)
        {
            NetworkId = networkId;
            NetworkType = networkType;
            IpAddress = ipAddress;
        }
        #endregion
    }
    internal sealed class ClientNode
    {
        #region Public Properties
        public UInt32 NetworkId { get; }
        public String Address { get; }
        public Int32 NodeType { get; }
        public String Description { get; }
        #endregion

        #region Constructor
        public ClientNode(UInt32 networkId, String address, Int32 nodeType, String description)
        {
            NetworkId = networkId;
            Address = address;
            NodeType = nodeType;
            Description = description;
        }
        #endregion
    }
}
