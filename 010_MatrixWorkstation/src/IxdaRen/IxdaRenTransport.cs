/*
 * Drives the request and reply exchange with one node over ClientTransport. Requests wait in a
 * queue whose head is the only one in flight; each is sent as a user message tagged with its hash
 * code. Replies arrive through the TransactionDelete event that Start subscribes to. The handler
 * removes the head, parses tree or property data with IxdaRenMessageReader, raises TreeUpdate,
 * PropertyUpdate or ErrorReceived, and then sends the next request. Tree items are cached by
 * device id, and the cache gates sub-tree, property and command lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Matrix.Common;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenTransport
    {
        /// <summary>
        /// First-in, first-out queue. Requests[0] is the request awaiting a reply, and follow-up
        /// packets are inserted at the front.
        /// </summary>
        private List<IxdaRenRequest> Requests { get; } = new List<IxdaRenRequest>();

        /// <summary>
        /// The latest tree item seen for each device id, compared ordinally; it is filled only from
        /// successful tree replies.
        /// </summary>
        private Dictionary<string, IxdaRenTreeItem> TreeItems { get; } = new Dictionary<string, IxdaRenTreeItem>(StringComparer.Ordinal);

        public IxdaRenTransport(ClientTransport clientTransport, IxdaRenCommandAccessor ixdaRenCommandAccessor, IUserLoginService userLoginService, CommandLogger commandLogger, INode node)
        {
            Node = node;
            UserLoginService = userLoginService;
            CommandLogger = commandLogger;
            ClientTransport = clientTransport;
            IxdaRenCommandAccessor = ixdaRenCommandAccessor;
        }

        public event EventHandler<IxdaRenErrorEventArgs> ErrorReceived;

        public event EventHandler<IxdaRenTreeEventArgs> TreeUpdate;

        public event EventHandler<IxdaRenPropertyPageEventArgs> PropertyUpdate;

        private INode Node { get; }

        private ClientTransport ClientTransport { get; }

        private IxdaRenCommandAccessor IxdaRenCommandAccessor { get; }

        private IUserLoginService UserLoginService { get; }

        private CommandLogger CommandLogger { get; }

        /// <summary>
        /// Without this subscription replies are not processed and the queue never advances past
        /// its head.
        /// </summary>
        public void Start()
        {
            ClientTransport.TransactionDelete += OnClientTransactionDelete;
        }

        public void Stop()
        {
            ClientTransport.TransactionDelete -= OnClientTransactionDelete;
        }

        /// <summary>
        /// The root is addressed with RootDeviceId, which the reader recognises in order to build
        /// top-level items.
        /// </summary>
        public void RequestTreeRoot()
        {
            QueueRequest(IxdaRenMessageReader.RootDeviceId, 1, IxdaRenRequestType.Tree);
        }

        /// <summary>
        /// Unknown ids and items without a sub-tree are ignored silently, so a tree reply must have
        /// cached the item first.
        /// </summary>
        public void RequestSubTree(string deviceId)
        {
            if (TreeItems.GetValueOrDefault(deviceId) is IxdaRenTreeItem treeItem && treeItem.HasSubTree)
            {
                QueueRequest(deviceId, 1, IxdaRenRequestType.Tree);
            }
        }

        public void RequestPropertyPage(string deviceId)
        {
            if (TreeItems.GetValueOrDefault(deviceId) is IxdaRenTreeItem treeItem && treeItem.HasProperties)
            {
                QueueRequest(deviceId, 1, IxdaRenRequestType.Property);
            }
        }

        /// <summary>
        /// Unlike tree and property requests, commands are not checked against the cache.
        /// </summary>
        public void RequestCommandExecution(string deviceId, IxdaRenRequestType command)
        {
            QueueRequest(deviceId, 1, command);
        }

        /// <summary>
        /// Passes the cached item's command value to the accessor, and returns an empty sequence
        /// for ids not yet seen.
        /// </summary>
        public IEnumerable<IxdaRenCommand> GetCommands(string deviceId)
        {
            if (TreeItems.GetValueOrDefault(deviceId) is IxdaRenTreeItem treeItem)
            {
                return IxdaRenCommandAccessor.GetCommands(treeItem.Commands);
            }

            return Enumerable.Empty<IxdaRenCommand>();
        }

        /// <summary>
        /// Sends at once only when the queue was empty before this add; otherwise the reply handler
        /// sends the request when it reaches the head.
        /// </summary>
        private void QueueRequest(string deviceId, int packetNumber, IxdaRenRequestType requestType)
        {
            Requests.Add(new IxdaRenRequest(deviceId, packetNumber, requestType));

            if (Requests.Count == 1)
            {
                SendNextRequest();
            }
        }

        private void SendNextRequest()
        {
            if (Requests.Count == 0)
            {
                return;
            }

            IxdaRenRequest request = Requests[0];
            IxdaRenMessageWriter message = new IxdaRenMessageWriter();

            string ixdaRenMessage = null;
            string command = null;

            // Command types produce both a message and a log label. Tree and Property produce only
            // a message, so they are not logged.
            switch (request.RequestType)
            {
                case IxdaRenRequestType.Acknowledge:
                    ixdaRenMessage = message.WriteAcknowledge(request.DeviceId);
                    command = "Acknowledge".Translate();
                    break;
                case IxdaRenRequestType.ActivateInput:
                    ixdaRenMessage = message.WriteActivateInput(request.DeviceId);
                    command = "Activate Input".Translate();
                    break;
                case IxdaRenRequestType.ActivateOutput:
                    ixdaRenMessage = message.WriteActivateOutput(request.DeviceId);
                    command = "Activate Output (Disable)".Translate();
                    break;
                case IxdaRenRequestType.AutoCreateDevices:
                    ixdaRenMessage = message.WriteAutoCreateDevices(request.DeviceId);
                    command = "Autocreate Devices".Translate();
                    break;
                case IxdaRenRequestType.DeactivateOutput:
                    ixdaRenMessage = message.WriteDeactivateOutput(request.DeviceId);
                    command = "Deactivate Output (Disable)".Translate();
                    break;
                case IxdaRenRequestType.Disable:
                    ixdaRenMessage = message.WriteDisable(request.DeviceId);
                    command = "Disable".Translate();
                    break;
                case IxdaRenRequestType.Enable:
                    ixdaRenMessage = message.WriteEnable(request.DeviceId);
                    command = "Enable".Translate();
                    break;
                case IxdaRenRequestType.Reset:
                    ixdaRenMessage = message.WriteReset();
                    command = "Reset".Translate();
                    break;
                case IxdaRenRequestType.Silence:
                    ixdaRenMessage = message.WriteSilence();
                    command = "Silence".Translate();
                    break;
                case IxdaRenRequestType.Property:
                    ixdaRenMessage = message.WritePropertyRequest(request.DeviceId, request.PacketNumber);
                    break;
                case IxdaRenRequestType.Tree:
                    ixdaRenMessage = message.WriteTreeRequest(request.DeviceId, request.PacketNumber);
                    break;
            }

            if (ixdaRenMessage != null)
            {
                if (command != null)
                {
                    // Logged before sending, with the current user's name, against this node.
                    CommandLogger.Log("Command '%1' sent by user %2".Translate(command, UserLoginService.User.NameFml), Node);
                }

                using (MatrixTcpProtocolWriter protocol = WrapIxdaRenMessage(ixdaRenMessage, Node.Address))
                {
                    // The request's hash code is stored with the transaction so its reply can be
                    // matched to Requests[0].
                    ClientTransport.SendMessage(Node.Network.Address, protocol, request.GetHashCode());
                }
            }
        }

        private static MatrixTcpProtocolWriter WrapIxdaRenMessage(string ixdaRenMessage, string node)
        {
            // The message goes out as a user message addressed to the node, as fixed-length ASCII.
            MatrixTcpProtocolWriter protocol = new MatrixTcpProtocolWriter(ProtEnumMsgCode.MsgUser, 0, 0, 0);
            protocol.AppendAddress(node, string.Empty);
            protocol.AppendAsciiFixedLength(ixdaRenMessage);
            return protocol;
        }

        /// <summary>
        /// Skips the address and two fixed fields of 18 and 2 characters, then converts the
        /// remaining text to bytes for the reader.
        /// </summary>
        private static byte[] GetIxdaRenMessage(Prot prot)
        {
            MatrixTcpProtocolReader reader = new MatrixTcpProtocolReader(prot);
            reader.GetAddress();
            reader.GetAsciiFixedLength(18);
            reader.GetAsciiFixedLength(2);
            return HasciiConvert.ToByteArray(reader.GetAsciiFixedLength(-1));
        }

        /// <summary>
        /// Runs on the UI dispatcher, so the queue, the cache and the event handlers are used from
        /// the application thread.
        /// </summary>
        private void OnClientTransactionDelete(object sender, ClientEventDataTrans e) => Application.Current.Dispatcher.Invoke(() =>
        {
            ClientStructTrans transaction = e.Trans;

            // Only transactions from this node's network that carry the head's tag are handled;
            // any other transaction leaves the queue untouched.
            if (Requests.Count > 0 && transaction.Net == Node.Network.Address && transaction.UserLong == Requests[0].GetHashCode())
            {
                IxdaRenRequest request = Requests.First();
                Requests.Remove(request);

                if (transaction.ResultCode == ProtEnumTransResultEnum.TransOK)
                {
                    IxdaRenMessageReader reader = new IxdaRenMessageReader();
                    var ixdaRenMessage = GetIxdaRenMessage(transaction.RespProt);

                    switch (request.RequestType)
                    {
                        case IxdaRenRequestType.Tree:
                            IxdaRenMessageData<IEnumerable<IxdaRenTreeItem>> treeItems = reader.ReadTreeItems(ixdaRenMessage, Node.Address);

                            // More packets remain: a reply that is packet 1 of 3 queues packet 2
                            // at the front, so the rest arrives before other requests. A short
                            // reply reads as 0 of 0 and ends the chain.
                            if (treeItems.PacketNumber != treeItems.TotalPacketCount)
                            {
                                Requests.Insert(0, new IxdaRenRequest(request.DeviceId, treeItems.PacketNumber + 1, IxdaRenRequestType.Tree));
                            }

                            // Materialised once so the cache and the event see the same instances.
                            var treeItemList = treeItems.Data.ToList();

                            foreach (IxdaRenTreeItem treeItem in treeItemList)
                            {
                                // Remove followed by Add overwrites an existing entry, because Add
                                // alone would throw on a duplicate id.
                                TreeItems.Remove(treeItem.DeviceId);
                                TreeItems.Add(treeItem.DeviceId, treeItem);
                            }

                            TreeUpdate?.Invoke(this, new IxdaRenTreeEventArgs(request, treeItemList));
                            break;
                        case IxdaRenRequestType.Property:
                            IxdaRenMessageData<IxdaRenPropertyPage> propertyPage = reader.ReadPropertyPage(ixdaRenMessage);

                            if (propertyPage.PacketNumber != propertyPage.TotalPacketCount)
                            {
                                Requests.Insert(0, new IxdaRenRequest(request.DeviceId, propertyPage.PacketNumber + 1, IxdaRenRequestType.Property));
                            }

                            PropertyUpdate?.Invoke(this, new IxdaRenPropertyPageEventArgs(request, propertyPage.Data));
                            break;
                    }
                }
                else
                {
                    string error = transaction.GetErrorMessage() ?? "Unknown Error".Translate();
                    ErrorReceived?.Invoke(this, new IxdaRenErrorEventArgs(request, error));
                }

                // Runs after success and failure alike, so the queue keeps moving after an error.
                SendNextRequest();
            }
        });
    }
}
