/*
 * Builds the shared control-request action. Each call logs the command against the node with the
 * logged-in user's name, then asks the transport for control of that node by network address and
 * node address.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.NodeControl
{
    internal sealed class NodeControlRequestAction
    {
        public static Action<INode> Create(ClientTransport clientTransport, CommandLogger commandLogger, IUserLoginService userLoginService)
        {
            return node =>
            {
                commandLogger.Log("Command '%1' sent by user %2".Translate("Activate Control for Node".Translate(), userLoginService.User.NameFml), node);
                clientTransport.RequestNodeControl(node.Network.Address, node.Address);
            };
        }
    }
}
